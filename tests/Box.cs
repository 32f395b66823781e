/*
 * Runs stubs/boxsim with a new temporary path as its only argument and exposes that path as Port.
 * The constructor returns once the program prints its first line; Pause sends SIGSTOP so the
 * process stops answering, and Dispose kills it if it is still running, waits for it and deletes
 * the path.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Runs the stand-in box of stubs/ on a pseudo-terminal linked at Port.
    /// </summary>
    sealed class Box : IDisposable
    {
        public readonly string Port;
        private readonly Process _process;

        public static string Root(string path)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..", path));
        }

        public Box()
        {
            // Eight hex digits of a new GUID keep each instance's path apart from the others.
            Port = Path.Combine(Path.GetTempPath(), "box-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            ProcessStartInfo start = new ProcessStartInfo(Root("stubs/boxsim"), Port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            _process = Process.Start(start);
            _process.StandardOutput.ReadLine();
        }

        // the box stops answering
        public void Pause()
        {
            Process.Start("kill", "-STOP " + _process.Id).WaitForExit();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.WaitForExit();
            File.Delete(Port);
        }
    }
}
