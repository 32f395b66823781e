using System;
using System.Diagnostics;
using System.IO;

namespace ValviDor.Framework
{
    /// <summary>
    /// The program's log: a file under the user's local application data, company/product, that
    /// receives every Trace line.
    /// </summary>
    public class ApplicationLog
    {
        public static ApplicationLog Instance { get; set; }

        private TextWriterTraceListener _listener;

        public ApplicationLog(string company, string product, string version)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), company);
            path = Path.Combine(path, product);
            Directory.CreateDirectory(path);
            FileName = Path.Combine(path, product + ".log");

            _listener = new TextWriterTraceListener(new StreamWriter(FileName, true));
            Trace.Listeners.Add(_listener);
            Trace.AutoFlush = true;
            Trace.TraceInformation("{0} {1} {2} started", company, product, version);
        }

        public string FileName { get; private set; }
    }
}
