/*
 * Lists the sensor IDs found in a folder as checkable items, and when the accept button is clicked
 * copies the checked IDs and the overwrite choice into public fields for the caller to read after
 * the dialog closes. The import flag changes only the visible texts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValviDor.Windows.Forms;
using TPMSConfigUtility.Controller;

namespace TPMSConfigUtility
{
    public partial class SelectPincodeForm : Form
    {
        private string _folder;
        public List<uint> SelectedSensors;
        public bool Overwrite;

        public SelectPincodeForm(string folder, bool import)
        {
            _folder = folder;
            Overwrite = false;
            InitializeComponent();
            uxSensorList.ListViewItemSorter = new ListViewItemComparer();
            if (import)
            {
                Text = "Import TPMS Sensor Pincodes";
                uxInfo.Text = "Please select the sensor pincodes to import:";
                uxExport.Text = "Import";
            }
            ActiveControl = uxSensorList;
        }

        private void SelectPincodeForm_Shown(object sender, EventArgs e)
        {
            // DoEvents lets the form paint and show the wait cursor before the folder scan runs.
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();

            // Get all TPMS sensors in the folder
            var allSensorIds = tpmsSensorId.GetSensorArray(_folder, SystemCode.Unknown);
            foreach (uint sensorId in allSensorIds)
            {
                uxSensorList.Items.Add(sensorId.ToString());
            }
            Cursor = Cursors.Default;
        }

        private void uxExport_Click(object sender, EventArgs e)
        {
            // SelectedSensors stays null until accept is clicked, and each click rebuilds it.
            SelectedSensors = new List<uint>();
            foreach (ListViewItem i in uxSensorList.CheckedItems)
            {
                // Item text came from uint.ToString, so parsing it back gives the same ID.
                SelectedSensors.Add(uint.Parse(i.Text));
            }
            Overwrite = uxOverwrite.Checked;
        }

        private void uxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling Select All overrides every individual check.
            foreach (ListViewItem i in uxSensorList.Items)
            {
                i.Checked = uxSelectAll.Checked;
            }
        }
    }
}
