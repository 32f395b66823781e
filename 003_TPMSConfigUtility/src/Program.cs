/*
 * Creates the shared application log, reads the simulate and engineering switches from the command
 * line into static flags, then runs the main form. The flags are set before the form is created,
 * so later code sees the parsed values.
 */
using System;
using System.Windows.Forms;
using ValviDor.Framework;

namespace TPMSConfigUtility
{
    static class Program
    {
        public static bool Simulate = false;

        public static bool Engineering = false;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Load the application instance.
            ApplicationLog.Instance = new ApplicationLog(
                Application.CompanyName,
                Application.ProductName,
                Application.ProductVersion);

            // Load start-up arguments.
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments shorter than two characters are skipped, so the lone "/" or "-" is
                // ignored and the index below stays in range.
                if ( args[i].Length >= 2 )
                {
                    if ( args[i][0] == '/' || args[i][0] == '-' )
                    {
                        // Only the second character counts, so "/sim" and "-S" both set Simulate;
                        // other letters are ignored.
                        switch ( args[i][1] )
                        {
                            case 's' :
                            case 'S' :
                                Simulate = true;
                                break;
                            case 'e' :
                            case 'E' :
                                Engineering = true;
                                break;
                        }
                    }
                }
            }

            // Load main window.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
