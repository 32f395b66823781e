/*
 * Exits with 2 when fewer than three arguments are given, 1 when reading, the channel lookup, the
 * rescale or the write fails, and 0 otherwise. The channel's scaling is printed before and after
 * the rescale, and the output goes back over the input file unless a fourth argument names
 * another.
 */
using System;
using ValviDor.Framework.DataPro;
using ValviDor.Framework.UnitsOfMeasure;

namespace DefinitionRescale
{
    /// <summary>
    /// Reads a definition file, rescales one channel to another unit and writes the file out.
    /// Usage: DefinitionRescale.exe file channel unit [outFile]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: DefinitionRescale.exe file channel unit [outFile]");
                return 2;
            }

            DefinitionFile file = new DefinitionFile();
            // A file that reads but holds nothing is treated the same as a failed read.
            if (!file.Read(args[0]) || file.IsEmpty)
            {
                Console.Error.WriteLine("cannot read a definition from {0}", args[0]);
                return 1;
            }

            ScalingItem scaling = file.GetScaling(args[1]);
            if (scaling == null)
            {
                Console.Error.WriteLine("no scaling for channel {0}", args[1]);
                return 1;
            }

            UnitType unit = new Units(args[2]).GetUnitType();
            Console.WriteLine("before: {0}", scaling);
            try
            {
                // Any exception from the rescale is reduced to its message, nothing is written,
                // and the program exits with 1.
                scaling = file.Rescale(args[1], unit);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Console.WriteLine("after:  {0}", scaling);

            string output = args.Length > 3 ? args[3] : args[0];
            if (!file.Write(output, false))
            {
                Console.Error.WriteLine("cannot write {0}", output);
                return 1;
            }
            Console.WriteLine("written to {0}", output);
            return 0;
        }
    }
}
