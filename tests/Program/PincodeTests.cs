/*
 * Tests the pincode paths that refuse input or list nothing: typed pincodes of full length and too
 * short, an import from a folder whose only file holds a bad pincode, and an export with nothing
 * stored. PickFolderThenNothing answers every window those buttons open, so each run ends with an
 * empty list and an "Aborted" message.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TPMSConfigUtility;
using TPMSConfigUtility.Controller;
using Xunit;

namespace Tests.Program
{
    /// <summary>
    /// No valid pincode exists here: these tests start behind the pincode check.
    /// </summary>
    public class PincodeTests
    {
        [Fact]
        public void ABadTypedPincodeIsRefused()
        {
            using (App app = new App(true))
            {
                // A full-length pincode and a three-letter one get the same message, so having the
                // right length is not enough to pass.
                app.Find<TextBox>("uxPincode").Text = new string('Y', tpmsSensorId.PINCODE_LENGTH);
                Assert.Equal(new[] { "Invalid Pincode: Invalid Pincode!" }, app.Click("uxAuthorise").ToArray());

                app.Find<TextBox>("uxPincode").Text = "ABC";
                Assert.Equal(new[] { "Invalid Pincode: Invalid Pincode!" }, app.Click("uxAuthorise").ToArray());
                // After both refusals, nothing is stored for a null folder and an unknown system
                // code.
                Assert.Empty(tpmsSensorId.GetSensorArray(null, SystemCode.Unknown));
            }
        }

        // answers the folder dialog with OK and the pincode list with its import/export button
        static void PickFolderThenNothing(Form form, ref int listed)
        {
            // The one callback sees every window a click opens. The pincode list records its row
            // count and presses its import/export button, and any other window has its OK button
            // pressed.
            SelectPincodeForm select = form as SelectPincodeForm;
            if (select != null)
            {
                // The pump lets the list fill before its items are counted; listed is passed by
                // ref so the caller can see the count.
                Ui.Pump(100);
                listed = Ui.Find<ListView>(select, "uxSensorList").Items.Count;
                Ui.Find<Button>(select, "uxExport").PerformClick();
                return;
            }
            foreach (Control c in form.Controls)
            {
                Button ok = c as Button;
                // Ampersands are removed so that a mnemonic caption such as "&OK" still matches.
                if (ok != null && ok.Text.Replace("&", "") == "OK")
                {
                    ok.PerformClick();
                    return;
                }
            }
        }

        [Fact]
        public void ImportFromAFolderOfBadPincodesListsNothing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pincodes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The only file holds one line of 'Q' characters at the full pincode length.
            File.WriteAllText(Path.Combine(folder, "Pro_5.txt"), new string('Q', tpmsSensorId.PINCODE_LENGTH) + "\n");
            TPMSConfigUtility.Properties.Settings.Default.ImportFolder = folder;
            try
            {
                // The folder already yields no sensors here, so the empty list in the window below
                // comes from the bad pincode itself.
                Assert.Empty(tpmsSensorId.GetSensorArray(folder, SystemCode.Unknown));
                using (App app = new App(true))
                {
                    int listed = -1;
                    var shown = app.Click("uxImport", f => PickFolderThenNothing(f, ref listed));
                    Assert.Equal(0, listed);
                    Assert.Contains("Import Aborted: No pincodes selected!", shown);
                    // The abort still leaves the chosen folder in ImportFolder.
                    Assert.Equal(folder, TPMSConfigUtility.Properties.Settings.Default.ImportFolder);
                }
            }
            finally
            {
                // The folder is deleted recursively in finally, so it and its file go even when an
                // assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExportWithNoStoredPincodesListsNothing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            TPMSConfigUtility.Properties.Settings.Default.ExportFolder = folder;
            try
            {
                using (App app = new App(true))
                {
                    int listed = -1;
                    var shown = app.Click("uxExport", f => PickFolderThenNothing(f, ref listed));
                    Assert.Equal(0, listed);
                    Assert.Contains("Export Aborted: No pincodes selected!", shown);
                    // The abort must leave no file in the export folder.
                    Assert.Empty(Directory.GetFiles(folder));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
