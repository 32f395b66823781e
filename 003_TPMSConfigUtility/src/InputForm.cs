/*
 * A small fixed dialog that asks for a text value and one corner choice, which callers read
 * through Value and Corner after it closes. Closing with OK while the value is blank is refused,
 * and the dialog stays open.
 */
using System.Windows.Forms;

namespace TPMSConfigUtility
{
    public class InputForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox uxValue;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.RadioButton uxFL;
        private System.Windows.Forms.RadioButton uxFR;
        private System.Windows.Forms.RadioButton uxRL;
        private System.Windows.Forms.RadioButton uxRR;
        private System.Windows.Forms.RadioButton uxAll;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// uxOK and uxCancel carry DialogResult values and are set as the Accept and Cancel
        /// buttons, so Enter and Esc close the dialog; FL starts checked, so Corner defaults to 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.uxOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.uxValue = new System.Windows.Forms.TextBox();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxFL = new System.Windows.Forms.RadioButton();
            this.uxFR = new System.Windows.Forms.RadioButton();
            this.uxRL = new System.Windows.Forms.RadioButton();
            this.uxRR = new System.Windows.Forms.RadioButton();
            this.uxAll = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Location = new System.Drawing.Point(43, 88);
            this.uxOK.Name = "uxOK";
            this.uxOK.Size = new System.Drawing.Size(75, 23);
            this.uxOK.TabIndex = 2;
            this.uxOK.Text = "OK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Value:";
            // 
            // uxValue
            // 
            this.uxValue.Location = new System.Drawing.Point(58, 12);
            this.uxValue.Name = "uxValue";
            this.uxValue.Size = new System.Drawing.Size(100, 20);
            this.uxValue.TabIndex = 1;
            // 
            // uxCancel
            // 
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Location = new System.Drawing.Point(124, 88);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 3;
            this.uxCancel.Text = "Cancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxFL
            // 
            this.uxFL.AutoSize = true;
            this.uxFL.Checked = true;
            this.uxFL.Location = new System.Drawing.Point(18, 49);
            this.uxFL.Name = "uxFL";
            this.uxFL.Size = new System.Drawing.Size(37, 17);
            this.uxFL.TabIndex = 4;
            this.uxFL.TabStop = true;
            this.uxFL.Text = "FL";
            this.uxFL.UseVisualStyleBackColor = true;
            // 
            // uxFR
            // 
            this.uxFR.AutoSize = true;
            this.uxFR.Location = new System.Drawing.Point(61, 49);
            this.uxFR.Name = "uxFR";
            this.uxFR.Size = new System.Drawing.Size(39, 17);
            this.uxFR.TabIndex = 5;
            this.uxFR.Text = "FR";
            this.uxFR.UseVisualStyleBackColor = true;
            // 
            // uxRL
            // 
            this.uxRL.AutoSize = true;
            this.uxRL.Location = new System.Drawing.Point(104, 49);
            this.uxRL.Name = "uxRL";
            this.uxRL.Size = new System.Drawing.Size(39, 17);
            this.uxRL.TabIndex = 6;
            this.uxRL.Text = "RL";
            this.uxRL.UseVisualStyleBackColor = true;
            // 
            // uxRR
            // 
            this.uxRR.AutoSize = true;
            this.uxRR.Location = new System.Drawing.Point(147, 49);
            this.uxRR.Name = "uxRR";
            this.uxRR.Size = new System.Drawing.Size(41, 17);
            this.uxRR.TabIndex = 7;
            this.uxRR.Text = "RR";
            this.uxRR.UseVisualStyleBackColor = true;
            // 
            // uxAll
            // 
            this.uxAll.AutoSize = true;
            this.uxAll.Location = new System.Drawing.Point(188, 49);
            this.uxAll.Name = "uxAll";
            this.uxAll.Size = new System.Drawing.Size(36, 17);
            this.uxAll.TabIndex = 8;
            this.uxAll.Text = "All";
            this.uxAll.UseVisualStyleBackColor = true;
            // 
            // InputForm
            // 
            this.AcceptButton = this.uxOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.ClientSize = new System.Drawing.Size(238, 126);
            this.ControlBox = false;
            this.Controls.Add(this.uxAll);
            this.Controls.Add(this.uxRR);
            this.Controls.Add(this.uxRL);
            this.Controls.Add(this.uxFR);
            this.Controls.Add(this.uxFL);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxValue);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "InputForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data Snapshot";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InputForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public InputForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Returns the raw text, so leading and trailing spaces that the validation trims are kept
        /// here.
        /// </summary>
        public string Value
        {
            get
            {
                return uxValue.Text;
            }
        }

        /// <summary>
        /// FL, FR, RL and RR map to 0–3; All, or no button checked, gives -1.
        /// </summary>
        public int Corner
        {
            get
            {
                if (uxFL.Checked)
                    return 0;
                if (uxFR.Checked)
                    return 1;
                if (uxRL.Checked)
                    return 2;
                if (uxRR.Checked)
                    return 3;

                return -1;
            }
        }

        /// <summary>
        /// Only OK closes are checked; a Cancel close skips this check. A value of spaces alone is
        /// refused: e.Cancel keeps the form open and focus returns to the text box.
        /// </summary>
        private void InputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                string inputVal = uxValue.Text.Trim();
                if (string.IsNullOrEmpty(inputVal))
                {
                    MessageBox.Show("Please supply a value!", "No Value Supplied",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    this.ActiveControl = uxValue;

                    e.Cancel = true;
                }
            }
        }
    }
}
