using System;

namespace TPMSConfigUtility
{
    partial class SelectPincodeForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.uxSensorList = new System.Windows.Forms.ListView();
            this.uxExport = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxSelectAll = new System.Windows.Forms.CheckBox();
            this.uxInfo = new System.Windows.Forms.Label();
            this.uxOverwrite = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxSensorList
            // 
            this.uxSensorList.CheckBoxes = true;
            this.uxSensorList.Location = new System.Drawing.Point(12, 25);
            this.uxSensorList.Name = "uxSensorList";
            this.uxSensorList.Size = new System.Drawing.Size(449, 209);
            this.uxSensorList.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.uxSensorList.TabIndex = 0;
            this.uxSensorList.UseCompatibleStateImageBehavior = false;
            this.uxSensorList.View = System.Windows.Forms.View.List;
            // 
            // uxExport
            // 
            this.uxExport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxExport.Location = new System.Drawing.Point(304, 240);
            this.uxExport.Name = "uxExport";
            this.uxExport.Size = new System.Drawing.Size(75, 23);
            this.uxExport.TabIndex = 1;
            this.uxExport.Text = "Export";
            this.uxExport.UseVisualStyleBackColor = true;
            this.uxExport.Click += new System.EventHandler(this.uxExport_Click);
            // 
            // uxCancel
            // 
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Location = new System.Drawing.Point(385, 240);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 2;
            this.uxCancel.Text = "Cancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxSelectAll
            // 
            this.uxSelectAll.AutoSize = true;
            this.uxSelectAll.Location = new System.Drawing.Point(12, 240);
            this.uxSelectAll.Name = "uxSelectAll";
            this.uxSelectAll.Size = new System.Drawing.Size(70, 17);
            this.uxSelectAll.TabIndex = 3;
            this.uxSelectAll.Text = "Select All";
            this.uxSelectAll.UseVisualStyleBackColor = true;
            this.uxSelectAll.CheckedChanged += new System.EventHandler(this.uxSelectAll_CheckedChanged);
            // 
            // uxInfo
            // 
            this.uxInfo.AutoSize = true;
            this.uxInfo.Location = new System.Drawing.Point(9, 9);
            this.uxInfo.Name = "uxInfo";
            this.uxInfo.Size = new System.Drawing.Size(215, 13);
            this.uxInfo.TabIndex = 4;
            this.uxInfo.Text = "Please select the sensor pincodes to export:";
            // 
            // uxOverwrite
            // 
            this.uxOverwrite.AutoSize = true;
            this.uxOverwrite.Location = new System.Drawing.Point(107, 240);
            this.uxOverwrite.Name = "uxOverwrite";
            this.uxOverwrite.Size = new System.Drawing.Size(155, 17);
            this.uxOverwrite.TabIndex = 5;
            this.uxOverwrite.Text = "Overwrite existing pincodes";
            this.uxOverwrite.UseVisualStyleBackColor = true;
            // 
            // SelectPincodeForm
            // 
            this.AcceptButton = this.uxExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.ClientSize = new System.Drawing.Size(472, 270);
            this.Controls.Add(this.uxOverwrite);
            this.Controls.Add(this.uxInfo);
            this.Controls.Add(this.uxSelectAll);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxExport);
            this.Controls.Add(this.uxSensorList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPincodeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export TPMS Sensor Pincodes";
            this.Shown += new System.EventHandler(this.SelectPincodeForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView uxSensorList;
        private System.Windows.Forms.Button uxExport;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.CheckBox uxSelectAll;
        private System.Windows.Forms.Label uxInfo;
        private System.Windows.Forms.CheckBox uxOverwrite;
    }
}
