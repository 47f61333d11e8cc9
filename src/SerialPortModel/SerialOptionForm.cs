/*
 * Serial-port options dialog that shows the owning main form's port settings and writes them back.
 * The settings travel as a two-element string array: the port name, then "Y" or "N" for
 * auto-detection. On load, the combo box is filled from the port's system port list and both
 * controls show the current values. On closing with OK, a new array is built from the controls and
 * assigned back to the port.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using TuffFirmwareUpgrade.ResourceModel;

namespace TuffFirmwareUpgrade.SerialPortModel
{
	/// <summary>
	/// Form for configuring the SerialPort
	/// </summary>
	public class SerialOptionForm : DevExpress.XtraEditors.XtraForm
	{
		#region Event Handlers

		private void SerialOptionForm_Load(object sender, System.EventArgs e)
		{
			Icon icon = Resource.GetIcon(@"Icons.ApplicationIcon.ico");
			if (icon != null)
			{
				Icon = icon;
			}
					
			// The form is null when the parameterless constructor was used, so nothing is loaded
			// here and nothing is saved on close.
			if (form != null)
			{	
				SerialPort port = form.Port;
				string[] commSettings = port.CommunicationSettings;
				if (commSettings != null)
				{
					// Only an array of exactly two elements is shown; any other length leaves the
					// controls empty.
					if (commSettings.Length == 2)
					{
						StringCollection availablePorts = port.SystemPorts;
				
						// Add all the port choices
						foreach (string p in availablePorts)
						{
							serialPorts.Properties.Items.Add(new DevExpress.XtraEditors.Controls.ComboBoxItem(p));
						}
				
						// Display the current setting
						serialPorts.EditValue = commSettings[0];

						// Display the current setting
						autoDetect.Checked = (commSettings[1] == "Y");
					}
				}
			}
		}

		private void SerialOptionForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
		}

		private void SerialOptionForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// OK comes from the ok button or the Enter key through AcceptButton; Cancel or Escape
			// closes without changing the port.
			if (this.DialogResult == DialogResult.OK)
			{
				if (form != null)
				{	
					SerialPort port = form.Port;
					// Element order must match what the load handler reads: port name first, then
					// the "Y"/"N" flag.
					string[] commSettings = new string[2];
					
					// Get the serial port setting
					commSettings[0] = (string)serialPorts.EditValue;

					// Get the auto detect setting
					commSettings[1] = (autoDetect.Checked ? "Y" : "N");
					port.CommunicationSettings = commSettings;
				}
			}
		}

		/// <summary>
		/// Do not allow user to input the port if you are automatically detecting it.
		/// </summary>
		private void autoDetect_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checking auto-detect greys out the port list, but the chosen port is still saved at
			// index 0.
			serialPorts.Enabled = !autoDetect.Checked;
		}
		
		#endregion

		#region Construction Methods/Code
		
		public SerialOptionForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Override the constructor to allow setting of member variables
		/// </summary>
		public SerialOptionForm(MainForm formIn):this()
		{
			form = formIn;
		}

		/// <summary>
		/// Clean up any resources being used by this form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#endregion
		
		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
			this.serialPorts = new DevExpress.XtraEditors.ComboBoxEdit();
			this.autoDetect = new DevExpress.XtraEditors.CheckEdit();
			this.cancel = new DevExpress.XtraEditors.SimpleButton();
			this.ok = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
			this.groupControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.serialPorts.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.autoDetect.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// groupControl1
			// 
			this.groupControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupControl1.Controls.Add(this.autoDetect);
			this.groupControl1.Controls.Add(this.serialPorts);
			this.groupControl1.Location = new System.Drawing.Point(12, 12);
			this.groupControl1.Name = "groupControl1";
			this.groupControl1.Size = new System.Drawing.Size(337, 66);
			this.groupControl1.TabIndex = 0;
			this.groupControl1.Text = "Serial port";
			// 
			// serialPorts
			// 
			this.serialPorts.Location = new System.Drawing.Point(5, 30);
			this.serialPorts.Name = "serialPorts";
			this.serialPorts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.serialPorts.Size = new System.Drawing.Size(100, 20);
			this.serialPorts.TabIndex = 0;
			// 
			// autoDetect
			// 
			this.autoDetect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.autoDetect.Location = new System.Drawing.Point(111, 30);
			this.autoDetect.Name = "autoDetect";
			this.autoDetect.Properties.Caption = "Automatically detect IR interface";
			this.autoDetect.Size = new System.Drawing.Size(221, 19);
			this.autoDetect.TabIndex = 1;
			this.autoDetect.CheckedChanged += new System.EventHandler(this.autoDetect_CheckedChanged);
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(274, 90);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 1;
			this.cancel.Text = "Cancel";
			// 
			// ok
			// 
			this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok.Location = new System.Drawing.Point(193, 90);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(75, 23);
			this.ok.TabIndex = 2;
			this.ok.Text = "OK";
			// 
			// SerialOptionForm
			// 
			this.AcceptButton = this.ok;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(361, 125);
			this.Controls.Add(this.ok);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.groupControl1);
			this.Name = "SerialOptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options - Serial communications";
			this.Load += new System.EventHandler(this.SerialOptionForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SerialOptionForm_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SerialOptionForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
			this.groupControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.serialPorts.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.autoDetect.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Private Member Variables

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		#region Main Form Controls

		private DevExpress.XtraEditors.GroupControl groupControl1;
		private DevExpress.XtraEditors.ComboBoxEdit serialPorts;
		private DevExpress.XtraEditors.CheckEdit autoDetect;
		private DevExpress.XtraEditors.SimpleButton cancel;
		private DevExpress.XtraEditors.SimpleButton ok;

		#endregion
		#region Main Form Reference

		/// <summary>
		/// Owner whose Port is read on load and updated on OK.
		/// </summary>
		private MainForm form;
		#endregion
		#endregion
	}
}
