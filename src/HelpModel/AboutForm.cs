/*
 * Shows an About dialog listing the application name and version as two read-only rows.
 * InitializeComponent builds the button and the two-column tree list and hooks Load to
 * AboutForm_Load, which sets the icon and fills the rows.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Data;
using TuffFirmwareUpgrade.ResourceModel;
using TuffFirmwareUpgrade.Strings;
using TuffFirmwareUpgrade.VersionModel;

namespace TuffFirmwareUpgrade.HelpModel
{
	public class AboutForm : DevExpress.XtraEditors.XtraForm
	{
        private DevExpress.XtraEditors.SimpleButton ok;
		private DevExpress.XtraTreeList.TreeList infoList;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn2;
     	private Container components = null;
		public AboutForm()
		{
			InitializeComponent();
            // Set after InitializeComponent, so it replaces the designer's "About" caption.
            Text = SRGeneral.NiceApplicationName;
            ShowInTaskbar = false;
		}
		private void AboutForm_Load(object sender, EventArgs e)
		{
            Icon icon = Resource.GetIcon("Icons.ApplicationIcon.ico");
            // If the lookup returns null, the form keeps its default icon.
            if(icon != null)
            {
                Icon = icon;
            }
            try
            {
                infoList.BeginUnboundLoad();
                // Values fill the Item and Description columns in order; parent -1 adds a
                // top-level node.
                infoList.AppendNode(new object[] {SRGeneral.Application, Application.ProductName}, -1);
                infoList.AppendNode(new object[] {SRGeneral.Version, VersionClass.Version}, -1);
            }
            catch (Exception)
            {
            }
            finally
            {
                // In finally, so the list always leaves unbound-load mode, even when an append
                // throws.
                infoList.EndUnboundLoad();
            }
		}
        protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
            this.ok = new DevExpress.XtraEditors.SimpleButton();
            this.infoList = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.infoList)).BeginInit();
            this.SuspendLayout();
            // 
            // ok
            // 
            this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ok.Location = new System.Drawing.Point(205, 137);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 0;
            this.ok.Text = "OK";
            // 
            // infoList
            // 
            this.infoList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.infoList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1,
            this.treeListColumn2});
            this.infoList.Location = new System.Drawing.Point(12, 12);
            this.infoList.Name = "infoList";
            this.infoList.OptionsView.ShowIndicator = false;
            this.infoList.OptionsView.ShowRoot = false;
            this.infoList.Size = new System.Drawing.Size(268, 119);
            this.infoList.TabIndex = 1;
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "Item";
            this.treeListColumn1.FieldName = "Item";
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.OptionsColumn.AllowEdit = false;
            this.treeListColumn1.OptionsColumn.AllowFocus = false;
            this.treeListColumn1.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // treeListColumn2
            // 
            this.treeListColumn2.Caption = "Description";
            this.treeListColumn2.FieldName = "Description";
            this.treeListColumn2.Name = "treeListColumn2";
            this.treeListColumn2.OptionsColumn.AllowEdit = false;
            this.treeListColumn2.OptionsColumn.AllowFocus = false;
            this.treeListColumn2.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
            this.treeListColumn2.Visible = true;
            this.treeListColumn2.VisibleIndex = 1;
            // 
            // AboutForm
            // 
            this.AcceptButton = this.ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 172);
            this.Controls.Add(this.infoList);
            this.Controls.Add(this.ok);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.infoList)).EndInit();
            this.ResumeLayout(false);

		}
	}
}
