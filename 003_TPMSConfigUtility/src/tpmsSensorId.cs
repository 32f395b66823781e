using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ProductKeys;
using TPMSConfigUtility.Controller;

namespace TPMSConfigUtility
{
    class tpmsSensorId
    {
        const string pinFolder = "Sensors";

        public const int PINCODE_LENGTH = 70;

        static string Encrypt(byte type, uint sensorId, ushort[] cal)
        {
            byte[] data = new byte[5 + cal.Length * 2];

            data[0] = type;

            Array.Copy(BitConverter.GetBytes(sensorId), 0, data, 1, 4);

            for ( int i = 0; i < cal.Length; i++ )
            {
                Array.Copy(BitConverter.GetBytes(cal[i]), 0, data, 5 + i * 2, 2);
            }

            return Pincode.Encrypt(data);
        }

        static bool Decrypt(string cipher, ref byte type, ref uint sensorId, ref ushort[] cal)
        {
            byte[] data = null;

            bool success = Pincode.Decrypt(cipher, ref data);

            if ( success )
            {
                type = data[0];

                sensorId = BitConverter.ToUInt32(data, 1);

                cal = new ushort[(data.Length - 5) / 2];

                int j = 0;
                for ( int i = 5; i < data.Length; i+= 2 )
                {
                    cal[j++] = BitConverter.ToUInt16(data, i );
                }
            }

            return success;
        }

        static string GetSensorFilePath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            path = Path.Combine(path, Application.CompanyName);

            path = Path.Combine(path, Application.ProductName);

            path = Path.Combine(path, pinFolder);

            if ( !Directory.Exists(path) )
            {
                Directory.CreateDirectory(path);

#if !DEBUG
                FileAttributes attributes = File.GetAttributes(path) | FileAttributes.Hidden;

                File.SetAttributes(path, attributes);
#endif
            }

            return path;
        }

        public static uint[] GetSensorArray(string folder, SystemCode code)
        {
            List<uint> sensors = new List<uint>();

            if ( String.IsNullOrEmpty(folder))
            {
                folder = GetSensorFilePath();
            }

            byte type = 0;
            uint sensorId = 0;
            ushort[] cal = null;

            try
            {
                string[] files = Directory.GetFiles(folder, "*.txt", SearchOption.TopDirectoryOnly);

                foreach (string file in files)
                {
                    if (ExtractData(file, ref type, ref sensorId, ref cal))
                    {
                        if ((ushort)code == 0 || type == (byte)(ushort)code || code == SystemCode.Lite )
                        {
                            sensors.Add(sensorId);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            sensors.Sort();

            return sensors.ToArray();
        }

        public static bool GetSensorPincode(SystemType model, uint sensorId, ref string pincode)
        {
            string path = GetSensorFilePath();

            string file = Path.Combine(path, GetPincodeFileName(model, sensorId));

            if (!File.Exists(file))
            {
                if (model.Code == SystemCode.Lite)
                {
                    file = Path.Combine(path, GetPincodeFileName(new SystemType(1), sensorId));

                    if (!File.Exists(file))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            using (StreamReader sr = new StreamReader(file, new System.Text.ASCIIEncoding()))
            {
                pincode = sr.ReadLine();
            }

            return !String.IsNullOrEmpty(pincode) && pincode.Length == PINCODE_LENGTH;
        }

        private static string GetPincodeFileName(SystemType model, UInt32 sensorId)
        {
            return String.Format("{0}_{1}.txt", model.ToString(), sensorId);
        }

        private static bool GetPincodeFileName(string path, UInt32 sensorId, ref string file)
        {
            if ( String.IsNullOrEmpty(path))
            {
                return false;
            }

            string filter = String.Format("*_{0}.txt", sensorId);

            string[] files = Directory.GetFiles(path, filter, SearchOption.TopDirectoryOnly);

            if ( files.Length == 0 )
            {
                return false;
            }

            file = Path.GetFileName(files[0]);

            return true;
        }

        public static bool Import(Form owner)
        {
            FolderBrowserDialog folderbrowserdialog1 = new FolderBrowserDialog();

            folderbrowserdialog1.Description = "Please select the folder containing the new TMPS sensor pincode(s):";

            folderbrowserdialog1.ShowNewFolderButton = false;

            if (!String.IsNullOrEmpty(Properties.Settings.Default.ImportFolder) && Directory.Exists(Properties.Settings.Default.ImportFolder) )
            {
                folderbrowserdialog1.SelectedPath = Properties.Settings.Default.ImportFolder;
            }

            if (folderbrowserdialog1.ShowDialog(owner) != DialogResult.OK || String.IsNullOrEmpty(folderbrowserdialog1.SelectedPath) )
            {
                return false;
            }

            Properties.Settings.Default.ImportFolder = folderbrowserdialog1.SelectedPath;

            Properties.Settings.Default.Save();

            SelectPincodeForm selectpincodeform = new SelectPincodeForm(folderbrowserdialog1.SelectedPath, true);

            if ( selectpincodeform.ShowDialog(owner) != DialogResult.OK || selectpincodeform.SelectedSensors == null )
            {
                return false;
            }

            if (selectpincodeform.SelectedSensors.Count == 0)
            {
                MessageBox.Show(owner, "No pincodes selected!", "Import Aborted", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            owner.Cursor = Cursors.WaitCursor;

            Application.DoEvents();

            CopyPincodes(selectpincodeform.SelectedSensors, folderbrowserdialog1.SelectedPath, GetSensorFilePath(), selectpincodeform.Overwrite);

            owner.Cursor = Cursors.Default;

            return true;
        }

        public static bool ImportPincode(Form owner, string pincode)
        {
            byte type = 0;

            uint sensorId = 0;

            ushort[] cal = null;

            //Check pincode format
            if (String.IsNullOrEmpty(pincode) || !Decrypt(pincode, ref type, ref sensorId, ref cal))
            {
                MessageBox.Show(owner, "Invalid Pincode!", "Invalid Pincode", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            SystemType model = new SystemType(type);

            string path = GetSensorFilePath();

            string file = Path.Combine(path, GetPincodeFileName(model, sensorId) );

            if (File.Exists(file))
            {
                if (MessageBox.Show(owner, "Pincode already exists!\nOverwrite?", "Overwrite Pincode", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return false;
                }

                File.Delete(file);
            }

            bool success = false;

            try
            {
                using (StreamWriter sw = new StreamWriter(file, false, new System.Text.ASCIIEncoding()))
                {
                    sw.WriteLine(pincode);

                    sw.Flush();

                    sw.Close();
                }

#if !DEBUG
                FileAttributes attribute = File.GetAttributes(file) | FileAttributes.Hidden;

                File.SetAttributes(file, attribute);
#endif
                
                success = true;
            }
            catch (Exception)
            {

            }

            if (success)
            {
                MessageBox.Show(owner, String.Format("Sensor {0} pincode authorized", sensorId), "Pincode Authorized");
            }
            else
            {
                MessageBox.Show(owner, String.Format("Sensor {0} pincode import failed!", sensorId), "Pincode Import Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return success;
        }

        public static bool Export(Form owner)
        {
            FolderBrowserDialog folderbrowserdialog1 = new FolderBrowserDialog();

            folderbrowserdialog1.Description = "Please select the folder where the TMPS sensor pincode(s) should be exported to:";

            folderbrowserdialog1.ShowNewFolderButton = true;

            if (!String.IsNullOrEmpty(Properties.Settings.Default.ExportFolder) && Directory.Exists(Properties.Settings.Default.ExportFolder))
            {
                folderbrowserdialog1.SelectedPath = Properties.Settings.Default.ExportFolder;
            }

            if (folderbrowserdialog1.ShowDialog(owner) != DialogResult.OK || String.IsNullOrEmpty(folderbrowserdialog1.SelectedPath))
            {
                return false;
            }

            Properties.Settings.Default.ExportFolder = folderbrowserdialog1.SelectedPath;

            Properties.Settings.Default.Save();

            SelectPincodeForm selectpincodeform = new SelectPincodeForm(GetSensorFilePath(), false);

            if (selectpincodeform.ShowDialog(owner) != DialogResult.OK || selectpincodeform.SelectedSensors == null)
            {
                return false;
            }

            if (selectpincodeform.SelectedSensors.Count == 0)
            {
                MessageBox.Show(owner, "No pincodes selected!", "Export Aborted", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            owner.Cursor = Cursors.WaitCursor;

            Application.DoEvents();

            CopyPincodes(selectpincodeform.SelectedSensors, GetSensorFilePath(), folderbrowserdialog1.SelectedPath, selectpincodeform.Overwrite);

            owner.Cursor = Cursors.Default;

            return true;
        }

        private static void CopyPincodes(List<uint> pincodes, string sourcePath, string targetPath, bool overwrite)
        {
            string targetFile = String.Empty;

            string sourceFile = String.Empty;

            string fileName = String.Empty;

#if !DEBUG
            FileAttributes attribute;
#endif

            foreach (uint sensorId in pincodes)
            {
                try
                {
                    if (!GetPincodeFileName(sourcePath, sensorId, ref fileName))
                    {
                        continue;
                    }
                    
                    targetFile = Path.Combine(targetPath, fileName);

                    if (File.Exists(targetFile))
                    {
                        if (!overwrite)
                        {
                            continue;
                        }

                        File.Delete(targetFile);
                    }

                    sourceFile = Path.Combine(sourcePath, fileName);

                    File.Copy(sourceFile, targetFile, true);

#if !DEBUG
                    attribute = File.GetAttributes(targetFile) & ~FileAttributes.Hidden;

                    File.SetAttributes(targetFile, attribute);
#endif
                }
                catch (Exception)
                {

                }
            }
        }

        private static bool ExtractData(string file, ref byte type, ref uint sensorId, ref ushort[] cal)
        {
            if (String.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }

            string cipher;

            using ( StreamReader sr = new StreamReader(file, new System.Text.ASCIIEncoding()) )
            {
                cipher = sr.ReadLine();
            }

            if (String.IsNullOrEmpty(cipher))
            {
                return false;
            }

            return Decrypt(cipher, ref type, ref sensorId, ref cal);
        }
    }
}
