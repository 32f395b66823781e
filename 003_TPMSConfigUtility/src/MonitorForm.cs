/*
 * Shows four DataMonitor panels, one per corner index 0 to 3, and refreshes them on each timer
 * tick with readings from Form1.Comms for the current measType. measType must be set before the
 * form loads, because Load uses it to pick a layout: a 2x2 grid for Simple, or one row of four
 * columns for Advanced. A panel's size button maximizes or restores it by zeroing or resetting row
 * and column sizes, and raises CornerSelect. The context menu changes colors on one panel, and
 * changes format flags and grid lines on all four. In engineering mode, F10 appends each panel's
 * current fields to per-corner CSV files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ValviDor.Windows.Forms;

namespace TPMSConfigUtility
{
	public partial class MonitorForm : Form
	{
		/// <summary>
		/// After 20 invalid polls in a row a panel is cleared so it shows its NullDataString; fewer
		/// than that keep the last valid reading on screen.
		/// </summary>
		private const int NO_DATA_COUNT = 20;

		/// <summary>
		/// Consecutive invalid readings per corner, in dataMonitor1..4 order; a valid reading
		/// resets the count to 0.
		/// </summary>
		private int[] dead = new int[4];

		/// <summary>
		/// Also passed to each GetMeasurement call; with None, Load and the size button leave the
		/// designer layout unchanged.
		/// </summary>
		public TPMSConfigUtility.Controller.MeasurementType measType = TPMSConfigUtility.Controller.MeasurementType.None;
		
		/// <summary>
		/// Raised with the panel index when a panel is maximized, or -1 when it is restored.
		/// </summary>
		public event EventHandler<CornerSelectEventArgs> CornerSelect;
		
		protected virtual void OnCornerSelect(Int32 corner)
		{
			EventHandler<CornerSelectEventArgs> cornerSelect = CornerSelect;
			if (cornerSelect != null) cornerSelect(this, new CornerSelectEventArgs(corner));
		}
		
		public MonitorForm()
		{
			InitializeComponent();
			// Two-way binding, so each resize writes the new size into the setting straight away.
			DataBindings.Add("Size", Properties.Settings.Default, "MonitorFormSize", true, DataSourceUpdateMode.OnPropertyChanged);
			dataMonitor1.NullDataString = "No Signal";
			dataMonitor2.NullDataString = "No Signal";
			dataMonitor3.NullDataString = "No Signal";
			dataMonitor4.NullDataString = "No Signal";
		}
		
		private void MonitorForm_Load(object sender, EventArgs e)
		{
			// Any other measType, None included, matches no case and keeps the designer layout.
			switch (measType)
			{
				case TPMSConfigUtility.Controller.MeasurementType.Simple:
					InitSimpleLayout();
					break;
					
				case TPMSConfigUtility.Controller.MeasurementType.Advanced:
					InitAdvancedLayout();
					break;
			}
		}
		
		private void timer1_Tick(object sender, EventArgs e)
		{
			UpdateMeasurements();
		}

		private void UpdateMeasurements()
		{
			lock (this)
			{
				for (int i = 0; i < 4; i++)
				{
					// Looks up the panel by control name, so index i maps to dataMonitor(i+1);
					// this relies on those four names staying children of tableLayoutPanel1.
					DataMonitor m = (DataMonitor)tableLayoutPanel1.Controls["dataMonitor" + (i + 1).ToString()];
					ValviDor.Windows.Forms.IMonitorObject obj = Form1.Comms.GetMeasurement(i, measType);
					if (obj.Valid)
					{
						m.DataObject = obj;
						dead[i] = 0;
					}
					else
					{
						// With NO_DATA_COUNT at 20, ticks 1 to 19 without data keep the old value
						// and tick 20 clears the panel. The count keeps rising until a valid
						// reading resets it.
						dead[i]++;
						if (dead[i] >= NO_DATA_COUNT)
							m.DataObject = null;
					}
				}
			}
		}
		
		private void dataMonitor_SizeButtonClick(object sender, SizeButtonClickEventArgs e)
		{
			if (sender is DataMonitor)
			{
				Int32 monitor = GetMonitorIndex((DataMonitor)sender);
				// Maximizing panel 2 raises CornerSelect(2); restoring any panel raises
				// CornerSelect(-1).
				OnCornerSelect(e.Size == DataMonitorSize.Maximized ? monitor : -1);
				switch (measType)
				{
					case TPMSConfigUtility.Controller.MeasurementType.Simple:
						LayoutSimpleMeasurement(monitor, e.Size);
						break;
						
					case TPMSConfigUtility.Controller.MeasurementType.Advanced:
						LayoutAdvancedMeasurement(monitor, e.Size);
						break;
				}
			}
		}
		
		/// <summary>
		/// Returns the same 0 to 3 corner index that GetMeasurement and the layout methods use, or
		/// -1 for any other control, which no layout case handles.
		/// </summary>
		private Int32 GetMonitorIndex(DataMonitor dm)
		{
			if (dm.Equals(dataMonitor1))
				return 0;
			
			if (dm.Equals(dataMonitor2))
				return 1;
			
			if (dm.Equals(dataMonitor3))
				return 2;
			
			if (dm.Equals(dataMonitor4))
				return 3;
			
			return -1;
		}
		
		private void InitSimpleLayout()
		{
			var l = tableLayoutPanel1;
			l.SuspendLayout();
			
			// Columns 2 and 3 get zero width, so only the 2x2 grid of the first two rows and
			// columns takes space.
			l.RowStyles[0].Height = 50;
			l.RowStyles[1].Height = 50;
			l.ColumnStyles[0].Width = 50;
			l.ColumnStyles[1].Width = 50;
			l.ColumnStyles[2].Width = 0;
			l.ColumnStyles[3].Width = 0;
			l.SetRow(dataMonitor1, 0); l.SetColumn(dataMonitor1, 0);
			l.SetRow(dataMonitor2, 0); l.SetColumn(dataMonitor2, 1);
			l.SetRow(dataMonitor3, 1); l.SetColumn(dataMonitor3, 0);
			l.SetRow(dataMonitor4, 1); l.SetColumn(dataMonitor4, 1);

			l.ResumeLayout();
		}
		
		private void InitAdvancedLayout()
		{
			var l = tableLayoutPanel1;
			l.SuspendLayout();
			
			// All four panels share row 0, so row 1 is collapsed and the width is split equally.
			l.RowStyles[0].Height = 100;
			l.RowStyles[1].Height = 0;
			l.ColumnStyles[0].Width = 25;
			l.ColumnStyles[1].Width = 25;
			l.ColumnStyles[2].Width = 25;
			l.ColumnStyles[3].Width = 25;
			l.SetRow(dataMonitor1, 0); l.SetColumn(dataMonitor1, 0);
			l.SetRow(dataMonitor2, 0); l.SetColumn(dataMonitor2, 1);
			l.SetRow(dataMonitor3, 0); l.SetColumn(dataMonitor3, 2);
			l.SetRow(dataMonitor4, 0); l.SetColumn(dataMonitor4, 3);

			l.ResumeLayout();
		}
		
		private void LayoutSimpleMeasurement(Int32 monitor, DataMonitorSize size)
		{
			var l = tableLayoutPanel1;
			l.SuspendLayout();
			
			// Panel i sits in row i/2 and column i%2. Monitor 2, for example, gets row 1 and
			// column 0 at 100, while row 0 and column 1 drop to 0.
			if (size == DataMonitorSize.Maximized)
			{
				switch (monitor)
				{
					case 0:
						l.RowStyles[0].Height = 100;
						l.RowStyles[1].Height = 0;
						l.ColumnStyles[0].Width = 100;
						l.ColumnStyles[1].Width = 0;
						break;
						
					case 1:
						l.RowStyles[0].Height = 100;
						l.RowStyles[1].Height = 0;
						l.ColumnStyles[0].Width = 0;
						l.ColumnStyles[1].Width = 100;
						break;
						
					case 2:
						l.RowStyles[0].Height = 0;
						l.RowStyles[1].Height = 100;
						l.ColumnStyles[0].Width = 100;
						l.ColumnStyles[1].Width = 0;
						break;
						
					case 3:
						l.RowStyles[0].Height = 0;
						l.RowStyles[1].Height = 100;
						l.ColumnStyles[0].Width = 0;
						l.ColumnStyles[1].Width = 100;
						break;
				}
			}
			else
			{
				// Restoring does not depend on which panel was clicked; it returns the grid to
				// equal quarters.
				l.RowStyles[0].Height = 50;
				l.RowStyles[1].Height = 50;
				l.ColumnStyles[0].Width = 50;
				l.ColumnStyles[1].Width = 50;
			}

			l.ResumeLayout();
		}
		
		private void LayoutAdvancedMeasurement(Int32 monitor, DataMonitorSize size)
		{
			var l = tableLayoutPanel1;
			l.SuspendLayout();
			
			// Only widths change here, because every panel sits in row 0.
			if (size == DataMonitorSize.Maximized)
			{
				switch (monitor)
				{
					case 0:
						l.ColumnStyles[0].Width = 100;
						l.ColumnStyles[1].Width = 0;
						l.ColumnStyles[2].Width = 0;
						l.ColumnStyles[3].Width = 0;
						break;
						
					case 1:
						l.ColumnStyles[0].Width = 0;
						l.ColumnStyles[1].Width = 100;
						l.ColumnStyles[2].Width = 0;
						l.ColumnStyles[3].Width = 0;
						break;
						
					case 2:
						l.ColumnStyles[0].Width = 0;
						l.ColumnStyles[1].Width = 0;
						l.ColumnStyles[2].Width = 100;
						l.ColumnStyles[3].Width = 0;
						break;
						
					case 3:
						l.ColumnStyles[0].Width = 0;
						l.ColumnStyles[1].Width = 0;
						l.ColumnStyles[2].Width = 0;
						l.ColumnStyles[3].Width = 100;
						break;
				}
			}
			else
			{
				l.ColumnStyles[0].Width = 25;
				l.ColumnStyles[1].Width = 25;
				l.ColumnStyles[2].Width = 25;
				l.ColumnStyles[3].Width = 25;
			}
			
			tableLayoutPanel1.ResumeLayout();
		}
		
		private void menuTextColor_Click(object sender, EventArgs e)
		{
			// SourceControl is the panel the menu was opened on, so only that panel's color
			// changes.
			if (contextMenuStrip1.SourceControl is DataMonitor)
			{
				var dm = contextMenuStrip1.SourceControl as DataMonitor;
				colorDialog1.Color = dm.ForeColor;
				if (colorDialog1.ShowDialog(this) == DialogResult.OK)
				{
					dm.ForeColor = colorDialog1.Color;
				}
			}
		}
		
		private void menuBackColor_Click(object sender, EventArgs e)
		{
			if (contextMenuStrip1.SourceControl is DataMonitor)
			{
				var dm = contextMenuStrip1.SourceControl as DataMonitor;
				colorDialog1.Color = dm.BackColor;
				if (colorDialog1.ShowDialog(this) == DialogResult.OK)
				{
					dm.BackColor = colorDialog1.Color;
				}
			}
		}
		
		private void menuTemperature_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips the change events caused by the Opening handler setting SelectedIndex before
			// the menu is shown, so only a user choice rewrites the flags.
			if (!contextMenuStrip1.Visible) return;
			
			contextMenuStrip1.Hide();
			// dataMonitor1's flags are taken as the reference and copied to all four panels, which
			// keeps them identical. Index 0 clears bit 0x01 and any other index sets it.
			UInt32 flags = dataMonitor1.FormatFlags;
			if (menuTemperature.SelectedIndex == 0) flags &= ~(UInt32)0x01;
			else flags |= 0x01;
			
			dataMonitor1.FormatFlags = flags;
			dataMonitor2.FormatFlags = flags;
			dataMonitor3.FormatFlags = flags;
			dataMonitor4.FormatFlags = flags;
			
			// Polls at once instead of waiting for the next tick.
			UpdateMeasurements();
		}
		
		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Syncs the menu with dataMonitor1's current bits, which the change handlers treat as
			// shared by all panels.
			if ((dataMonitor1.FormatFlags & 0x01) == 0x01) menuTemperature.SelectedIndex = 1;
			else menuTemperature.SelectedIndex = 0;
			
			if ((dataMonitor1.FormatFlags & 0x02) == 0x02) menuPressure.SelectedIndex = 1;
			else menuPressure.SelectedIndex = 0;
			
			menuGridLines.Checked = dataMonitor1.GridLines;
		}
		
		private void menuPressure_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!contextMenuStrip1.Visible) return;
			
			contextMenuStrip1.Hide();
			UInt32 flags = dataMonitor1.FormatFlags;
			if (menuPressure.SelectedIndex == 0) flags &= ~(UInt32)0x02;
			else flags |= 0x02;
			
			dataMonitor1.FormatFlags = flags;
			dataMonitor2.FormatFlags = flags;
			dataMonitor3.FormatFlags = flags;
			dataMonitor4.FormatFlags = flags;
			
			UpdateMeasurements();
		}
		
		private void gridLinesToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			// This also fires when the Opening handler copies dataMonitor1's value into the menu,
			// and then that value is applied to every panel.
			dataMonitor1.GridLines = menuGridLines.Checked;
			dataMonitor2.GridLines = menuGridLines.Checked;
			dataMonitor3.GridLines = menuGridLines.Checked;
			dataMonitor4.GridLines = menuGridLines.Checked;
		}
		
		private void MonitorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Stops polling before the form goes away, so no further tick calls
			// UpdateMeasurements.
			timer1.Enabled = false;
		}
		
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.F10 && Program.Engineering)
			{
				// Captured before the dialog opens, so the rows hold the values present when F10
				// was pressed, not after the user finished typing.
				var sl = SnapshotData();
				var f = new InputForm();
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					string[] corners = new string[] { "FL", "FR", "RL", "RR" };
					for (int i = 0; i < sl.Count; i++)
					{
						// Corner -1 writes every corner that has data; Corner 2, for example,
						// writes only RL_snapshot.csv. A null entry, meaning a panel with no
						// string fields, is skipped.
						if ((i == f.Corner || f.Corner == -1) && sl[i] != null)
						{
							var s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
							s = System.IO.Path.Combine(s, corners[i] + "_snapshot.csv");
							// The true argument opens the file in append mode, so each F10 press
							// adds one line and a missing file is created.
							using (var sw = new System.IO.StreamWriter(s, true))
							{
								sw.WriteLine(f.Value + "," + sl[i]);
							}
						}
					}
				}
				f.Dispose();
				// Returning true marks F10 as handled, so it is not processed further.
				return true;
			}
			else
			{
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
		
		/// <summary>
		/// This builds one comma-joined line per panel, with fields in sorted key order so the
		/// columns stay stable. Only string values are used; a panel with none adds null, so no row.
		/// </summary>
		private System.Collections.Specialized.StringCollection SnapshotData()
		{
			System.Collections.Specialized.StringCollection sl = new System.Collections.Specialized.StringCollection();
			for (int i = 0; i < 4; i++)
			{
				DataMonitor m = tableLayoutPanel1.Controls["dataMonitor" + (i + 1).ToString()] as DataMonitor;
				var d = m.CopyFieldCache();
				var n = new string[d.Keys.Count];
				d.Keys.CopyTo(n, 0);
				// Column positions depend on sorted key names, not on how the panel displays its
				// fields. If a key's value stops being a string, later columns shift left.
				Array.Sort<string>(n);
				
				var l = new System.Collections.ArrayList();
				foreach (var k in n)
				{
					if (d[k] is string) l.Add(StripUnits((string)d[k]));
				}
				sl.Add(l.Count > 0 ? string.Join(",", (string[])l.ToArray(typeof(string))) : null);
			}
			
			return sl;
		}
		
		private string StripUnits(string s)
		{
			// Trims trailing non-digit characters back to the last digit, so "32.5 psi" becomes
			// "32.5". A value with no digits, or an empty one, ends up empty and is returned as
			// "NaN".
			for (int i = s.Length - 1; i >= 0; i--)
			{
				if (Char.IsDigit(s[i])) return s;
				s = s.Remove(i, 1);
			}
			if (String.IsNullOrEmpty(s)) s = "NaN";
			return s;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
				// Drops CornerSelect subscribers as part of disposal so the form no longer holds
				// references to them.
				CornerSelect = null;
			}
			base.Dispose(disposing);
		}
	}
}
