/*
 * Lets the user pick a firmware image, checks its header fields and checksums, and then, on a
 * BackgroundWorker, asks the instrument over the serial port for its firmware version and battery
 * voltage before streaming the image to it. Two wire formats are used. Queries go through
 * SendCommand as framed packets: a sync byte, an ack byte, a size code, an ASCII payload and a
 * table-driven CRC. The upgrade steps send raw transfer buffers closed by a 16-bit additive
 * checksum. CheckFile fills the static TransferMembers fields that UpgradeFirmware and SendCode
 * later read, so it must succeed first. OnIdle polls the worker's mode to enable controls, and a
 * locked cancel flag is polled between send attempts.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TuffFirmwareUpgrade.Strings;
using TuffFirmwareUpgrade.HelpModel;
using TuffFirmwareUpgrade.IniFileModel;
using TuffFirmwareUpgrade.ResourceModel;
using TuffFirmwareUpgrade.ConversionModel;
using TuffFirmwareUpgrade.SerialPortModel;
using TuffFirmwareUpgrade.CommandLineModel;

namespace TuffFirmwareUpgrade
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        #region Variables
        /// <summary>
        /// Instance
        /// </summary>
        /// 
        private static MainForm instance = null;

        /// <summary>
        /// Kept so that MainForm_FormClosed can detach the same handler that MainForm_Shown
        /// attached to Application.Idle.
        /// </summary>
        private System.EventHandler idleEventHandler;

        /// <summary>
        /// Backing field for CancelClicked. It is touched only under locker because the UI thread
        /// sets it and the worker thread polls it.
        /// </summary>
        private bool cancelClicked;

        /// <summary>
        /// Stays null until the first upgrade starts; OnIdle treats null the same as an idle
        /// worker.
        /// </summary>
        private CommunicationThread communicationWorkerThread;
        #endregion

        #region Designer variables
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.Ribbon.RibbonControl mainRibbon;
        private DevExpress.XtraBars.Ribbon.RibbonPage applicationPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup fileGroup;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
        private DevExpress.XtraEditors.PanelControl clientPanel;
        private DevExpress.XtraBars.BarButtonItem exitItem;
        private DevExpress.XtraBars.BarButtonItem aboutItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup helpGroup;
        /// <summary>
        /// Starts hidden. OnIdle shows it together with statusCancelItem only while the worker is
        /// not IDLE.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem statusBarProgress;
        private DevExpress.XtraEditors.GroupControl firmwareGroup;
        private DevExpress.XtraEditors.SimpleButton browseImageFilePath;
        /// <summary>
        /// Read-only in the designer; its text is written only by the ImageFilePathText setter,
        /// which shows a shortened form of the full path.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit imageFilePath;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.GroupControl statusGroup;
        private DevExpress.XtraEditors.SimpleButton performUpgrade;
        private DevExpress.XtraBars.BarButtonItem communicationItem;
        private DevExpress.XtraBars.Ribbon.RibbonPage instrumentPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup optionsGroup;
        /// <summary>
        /// Written only through UpdateStatusHistory, which appends to the whole text and scrolls to
        /// the end.
        /// </summary>
        private DevExpress.XtraEditors.MemoEdit statusHistory;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar statusBarProgressBar;
        private DevExpress.XtraBars.BarButtonItem statusCancelItem;
        #endregion

        #region Constants
        /// <summary>
        /// Fallback when the INI file has no communication settings. MainForm_Shown splits it on
        /// commas into port.CommunicationSettings and MainForm_FormClosed joins it back.
        /// </summary>
        public const string DEFAULT_SETTINGS = "COM1,Y";

        public const string COMMAND_TERMINATION = ")\r";

        public const string GLSERIAL_COMMAND = "glserial";

        public const string GVERSION_COMMAND = "gversion";

        /// <summary>
        /// Ends with an open bracket; ReadBatteryVoltage appends '0' and COMMAND_CLOSE_BRACKET to
        /// form the eight-character command "gdata(0)".
        /// </summary>
        public const string GDATA_COMMAND = "gdata(";

        public const string GMODEL_COMMAND = "gmodel";

        public const string ZSRV_COMMAND = "zsrv";

        public const string GTESTZL_3_COMMAND = "gtestzl(3)";

        public const string DSDL_M_COMMAND = "dsdl(m)";

        public const string DSDL_COMMAND = "dsdl";

        public const string COMMAND_OPEN_BRACKET = "(";

        public const string COMMAND_CLOSE_BRACKET = ")";

        public const string COMMAND_DELIMITER = ",";
        #endregion

        #region Constants
        /// <summary>
        /// Size of a framed command buffer: 3 header bytes, up to 64 payload bytes and 2 CRC bytes.
        /// SendCode also writes it into txBuffer[2] as a word count, which gives 138-byte transfer
        /// packets.
        /// </summary>
        public const int MAX_PACKET_SIZE = 69;

        /// <summary>
        /// First byte of every frame built by BuildCommand.
        /// </summary>
        public const byte SYNC_BYTE = 84;

        /// <summary>
        /// Written as byte 1 of outgoing frames. SendCommand treats a reply as acknowledged only
        /// when its byte 1 equals ACK_RESPONSE_BYTE.
        /// </summary>
        public const byte ACK_BYTE = 01;

        public const byte ACK_RESPONSE_BYTE = 02;

        public const byte NACK_RESPONSE_BYTE = 03;

        /// <summary>
        /// OnDoWork starts the upgrade only when the measured voltage is at least this value,
        /// unless engineering mode is on. The low-battery message also shows it.
        /// </summary>
        public const double BATTERY_CUT_OFF = 4.88;

        /// <summary>
        /// With int.MaxValue, the retry loops in SendRestartInDownload, StartBootStrap and SendCode
        /// end in practice only on success or when CancelClicked becomes true.
        /// </summary>
        public const int RETRY_COUNT = int.MaxValue;

        /// <summary>
        /// Result of CompareVersion. DIFFERENT_TYPE means the three-digit base numbers differ;
        /// OLDER and NEWER compare the image against the instrument.
        /// </summary>
        public enum EFirmwareCompareResult
        {
            UNKNOWN,
            SAME,
            OLDER,
            NEWER,
            DIFFERENT_TYPE
        }

        /// <summary>
        /// Region ids stored in TransferMembers.codeArea by SendBootCode, SendBaseCode and
        /// SendPagedCode. SendCode switches on them to choose a file offset and a size; page n uses
        /// id n + 2.
        /// </summary>
        const uint BOOT_CODE = 0;
        const uint BASE_CODE = 1;
        const uint PAGE0_CODE = 2;
        const uint PAGE1_CODE = 3;
        const uint PAGE2_CODE = 4;
        const uint PAGE3_CODE = 5;
        const uint PAGE4_CODE = 6;
        const uint PAGE5_CODE = 7;
        #endregion

        #region Firmware Variants
        /// <summary>
        /// Three-digit base numbers, matching the first three characters of the version strings
        /// that CompareVersion parses.
        /// </summary>
        public const string FIRMWARE_STD = "109";

        public const string FIRMWARE_PRO_PLUS = "026";
        #endregion

        #region SDU Models
        /// <summary>
        /// Inputs to FirmwareRequired. MODEL_X has no case there, so it maps to null.
        /// </summary>
        private const string MODEL_X = "666";
        private const string MODEL_600 = "600";
        private const string MODEL_601 = "601";
        private const string MODEL_602 = "602";
        private const string MODEL_610 = "610";
        private const string MODEL_611 = "611";
        private const string MODEL_612 = "612";
        #endregion
        /// <summary>
        /// Guards both cancelClicked and currentFirmware, which the UI thread and the worker thread
        /// share.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// A single port is shared by the command path and the upgrade path. SendCommand opens and
        /// closes it on each call, and UpgradeFirmware keeps it open for the whole sequence.
        /// </summary>
        private TuffFirmwareUpgrade.SerialPortModel.SerialPort port = new TuffFirmwareUpgrade.SerialPortModel.SerialPort();
        private uint BOOT_HEADER_START;
        /// <summary>
        /// Destination address that SendBaseCode places in TransferMembers.destinationOffset for
        /// base code blocks.
        /// </summary>
        private uint BASE_START_ADDRESS;
        /// <summary>
        /// Byte offsets inside the image file. Each region's code starts 48 bytes after its header:
        /// the boot header is read from the file start and its code is at 48, while the base header
        /// is at 8192 and its code at 8240. Page headers are 20480 (0x5000) bytes apart, the same
        /// step CheckFile adds per page.
        /// </summary>
        private uint BOOT_CODE_START = 48;
        private uint BASE_HEADER_START = 8192;
        private uint BASE_CODE_START = 8240;
        private uint PAGE0_HEADER_START = 45056;
        private uint PAGE0_CODE_START = 45104;
        private uint PAGE1_HEADER_START = 65536;
        private uint PAGE1_CODE_START = 65584;
        private uint PAGE2_HEADER_START = 86016;
        private uint PAGE2_CODE_START = 86064;
        private uint PAGE3_HEADER_START = 106496;
        private uint PAGE3_CODE_START = 106544;
        private uint PAGE4_HEADER_START = 126976;
        private uint PAGE4_CODE_START = 127024;
        private uint PAGE5_HEADER_START = 147456;
        private uint PAGE5_CODE_START = 147504;
        /// <summary>
        /// Addresses on the instrument side. Boot blocks go to BOOT_START_ADDRESS (0xE000).
        /// SendPagedCode sends pages with destinationOffset 0 and carries the page number in byte 6
        /// of each block.
        /// </summary>
        private uint BOOT_START_ADDRESS = 57344;
        private uint BASE_MAX_ADDRESS = 32767;
        private uint PAGE0_START_ADDRESS = 32768;
        private uint PAGE1_START_ADDRESS = 98304;
        private uint PAGE2_START_ADDRESS = 163840;
        private uint PAGE3_START_ADDRESS = 229376;
        private uint PAGE4_START_ADDRESS = 294912;
        private uint PAGE5_START_ADDRESS = 360448;
        /// <summary>
        /// Offsets within a header. The size is 5 ASCII digits at offset 5, the checksum 5 ASCII
        /// digits at 11 and the page count 4 ASCII digits at 17; CheckFile parses each with
        /// uint.Parse.
        /// </summary>
        private uint SIZE_OFFSET = 5;
        private uint CHECKSUM_OFFSET = 11;
        private uint PAGENO_OFFSET = 17;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MainForm: Set/Get
        /// </summary>
        public static MainForm Instance
        {
            // Creates the form on first access and returns that same object afterwards. The public
            // constructor still allows other instances.
            get
            {
                // create new instance if required
                if (instance == null)
                {
                    instance = new MainForm();
                }

                return instance;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainRibbon = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.exitItem = new DevExpress.XtraBars.BarButtonItem();
            this.aboutItem = new DevExpress.XtraBars.BarButtonItem();
            this.statusBarProgress = new DevExpress.XtraBars.BarEditItem();
            this.statusBarProgressBar = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.communicationItem = new DevExpress.XtraBars.BarButtonItem();
            this.applicationPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.fileGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.helpGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.instrumentPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.optionsGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.clientPanel = new DevExpress.XtraEditors.PanelControl();
            this.statusGroup = new DevExpress.XtraEditors.GroupControl();
            this.statusHistory = new DevExpress.XtraEditors.MemoEdit();
            this.firmwareGroup = new DevExpress.XtraEditors.GroupControl();
            this.performUpgrade = new DevExpress.XtraEditors.SimpleButton();
            this.browseImageFilePath = new DevExpress.XtraEditors.SimpleButton();
            this.imageFilePath = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.statusCancelItem = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarProgressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clientPanel)).BeginInit();
            this.clientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusGroup)).BeginInit();
            this.statusGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusHistory.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.firmwareGroup)).BeginInit();
            this.firmwareGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageFilePath.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // mainRibbon
            // 
            this.mainRibbon.ApplicationButtonKeyTip = "";
            this.mainRibbon.ApplicationIcon = null;
            this.mainRibbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.exitItem,
            this.aboutItem,
            this.statusBarProgress,
            this.communicationItem,
            this.statusCancelItem});
            this.mainRibbon.Location = new System.Drawing.Point(0, 0);
            this.mainRibbon.MaxItemId = 6;
            this.mainRibbon.Name = "mainRibbon";
            this.mainRibbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.applicationPage,
            this.instrumentPage});
            this.mainRibbon.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.statusBarProgressBar});
            this.mainRibbon.SelectedPage = this.applicationPage;
            this.mainRibbon.Size = new System.Drawing.Size(442, 143);
            this.mainRibbon.StatusBar = this.ribbonStatusBar;
            // 
            // exitItem
            // 
            this.exitItem.Caption = "Exit";
            this.exitItem.Id = 0;
            this.exitItem.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("exitItem.LargeGlyph")));
            this.exitItem.Name = "exitItem";
            this.exitItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.exitItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.exitItem_ItemClick);
            // 
            // aboutItem
            // 
            this.aboutItem.Caption = "About";
            this.aboutItem.Id = 1;
            this.aboutItem.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("aboutItem.LargeGlyph")));
            this.aboutItem.Name = "aboutItem";
            this.aboutItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.aboutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.aboutItem_ItemClick);
            // 
            // statusBarProgress
            // 
            this.statusBarProgress.Edit = this.statusBarProgressBar;
            this.statusBarProgress.Id = 3;
            this.statusBarProgress.Name = "statusBarProgress";
            this.statusBarProgress.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.statusBarProgress.Width = 200;
            // 
            // statusBarProgressBar
            // 
            this.statusBarProgressBar.DisplayFormat.FormatString = "0\\%";
            this.statusBarProgressBar.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.statusBarProgressBar.Name = "statusBarProgressBar";
            this.statusBarProgressBar.ShowTitle = true;
            // 
            // communicationItem
            // 
            this.communicationItem.Caption = "Communication";
            this.communicationItem.Id = 4;
            this.communicationItem.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("communicationItem.LargeGlyph")));
            this.communicationItem.Name = "communicationItem";
            this.communicationItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.communicationItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.communicationItem_ItemClick);
            // 
            // applicationPage
            // 
            this.applicationPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.fileGroup,
            this.helpGroup});
            this.applicationPage.KeyTip = "";
            this.applicationPage.Name = "applicationPage";
            this.applicationPage.Text = "Application";
            // 
            // fileGroup
            // 
            this.fileGroup.ItemLinks.Add(this.exitItem);
            this.fileGroup.KeyTip = "";
            this.fileGroup.Name = "fileGroup";
            this.fileGroup.Text = "File";
            // 
            // helpGroup
            // 
            this.helpGroup.ItemLinks.Add(this.aboutItem);
            this.helpGroup.KeyTip = "";
            this.helpGroup.Name = "helpGroup";
            this.helpGroup.Text = "Help";
            // 
            // instrumentPage
            // 
            this.instrumentPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.optionsGroup});
            this.instrumentPage.KeyTip = "";
            this.instrumentPage.Name = "instrumentPage";
            this.instrumentPage.Text = "Instrument";
            // 
            // optionsGroup
            // 
            this.optionsGroup.ItemLinks.Add(this.communicationItem);
            this.optionsGroup.KeyTip = "";
            this.optionsGroup.Name = "optionsGroup";
            this.optionsGroup.Text = "Options";
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.ItemLinks.Add(this.statusBarProgress);
            this.ribbonStatusBar.ItemLinks.Add(this.statusCancelItem);
            this.ribbonStatusBar.Location = new System.Drawing.Point(0, 397);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.mainRibbon;
            this.ribbonStatusBar.Size = new System.Drawing.Size(442, 25);
            // 
            // clientPanel
            // 
            this.clientPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.clientPanel.Controls.Add(this.statusGroup);
            this.clientPanel.Controls.Add(this.firmwareGroup);
            this.clientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clientPanel.Location = new System.Drawing.Point(0, 143);
            this.clientPanel.Name = "clientPanel";
            this.clientPanel.Size = new System.Drawing.Size(442, 254);
            this.clientPanel.TabIndex = 2;
            // 
            // statusGroup
            // 
            this.statusGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.statusGroup.Controls.Add(this.statusHistory);
            this.statusGroup.Location = new System.Drawing.Point(12, 106);
            this.statusGroup.Name = "statusGroup";
            this.statusGroup.Size = new System.Drawing.Size(418, 142);
            this.statusGroup.TabIndex = 1;
            this.statusGroup.Text = "Status/History";
            // 
            // statusHistory
            // 
            this.statusHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.statusHistory.Location = new System.Drawing.Point(5, 23);
            this.statusHistory.Name = "statusHistory";
            this.statusHistory.Size = new System.Drawing.Size(408, 114);
            this.statusHistory.TabIndex = 1;
            // 
            // firmwareGroup
            // 
            this.firmwareGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.firmwareGroup.Controls.Add(this.performUpgrade);
            this.firmwareGroup.Controls.Add(this.browseImageFilePath);
            this.firmwareGroup.Controls.Add(this.imageFilePath);
            this.firmwareGroup.Controls.Add(this.labelControl1);
            this.firmwareGroup.Location = new System.Drawing.Point(12, 6);
            this.firmwareGroup.Name = "firmwareGroup";
            this.firmwareGroup.Size = new System.Drawing.Size(418, 94);
            this.firmwareGroup.TabIndex = 0;
            this.firmwareGroup.Text = "Firmware image";
            // 
            // performUpgrade
            // 
            this.performUpgrade.Location = new System.Drawing.Point(31, 49);
            this.performUpgrade.Name = "performUpgrade";
            this.performUpgrade.Size = new System.Drawing.Size(111, 23);
            this.performUpgrade.TabIndex = 3;
            this.performUpgrade.Text = "Perform upgrade";
            this.performUpgrade.Click += new System.EventHandler(this.performUpgrade_Click);
            // 
            // browseImageFilePath
            // 
            this.browseImageFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseImageFilePath.Location = new System.Drawing.Point(388, 23);
            this.browseImageFilePath.Name = "browseImageFilePath";
            this.browseImageFilePath.Size = new System.Drawing.Size(25, 23);
            this.browseImageFilePath.TabIndex = 2;
            this.browseImageFilePath.Text = "...";
            this.browseImageFilePath.Click += new System.EventHandler(this.browseImageFilePath_Click);
            // 
            // imageFilePath
            // 
            this.imageFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.imageFilePath.Location = new System.Drawing.Point(31, 23);
            this.imageFilePath.Name = "imageFilePath";
            this.imageFilePath.Properties.ReadOnly = true;
            this.imageFilePath.Size = new System.Drawing.Size(351, 20);
            this.imageFilePath.TabIndex = 1;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(5, 26);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(20, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "File:";
            // 
            // statusCancelItem
            // 
            this.statusCancelItem.Caption = "Cancel";
            this.statusCancelItem.Id = 5;
            this.statusCancelItem.Name = "statusCancelItem";
            this.statusCancelItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.statusCancelItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.statusCancelItem_ItemClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 422);
            this.Controls.Add(this.clientPanel);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.mainRibbon);
            this.Name = "MainForm";
            this.Ribbon = this.mainRibbon;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarProgressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clientPanel)).EndInit();
            this.clientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusGroup)).EndInit();
            this.statusGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusHistory.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.firmwareGroup)).EndInit();
            this.firmwareGroup.ResumeLayout(false);
            this.firmwareGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageFilePath.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region System event handlers
        /// <summary>
        /// Sets the icon and title, minimises the ribbon and restores the last image path.
        /// Restoring goes through the ImageFilePathText setter, which also recomputes the image
        /// version and the shortened display text.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            // Set icon
            System.Drawing.Icon mainFormIcon = Resource.GetIcon("Icons.ApplicationIcon.ico");
            // If the resource lookup gives null, the form keeps its default icon.
            if (mainFormIcon != null)
            {
                this.Icon = mainFormIcon;
            }

            Text = SRGeneral.NiceApplicationName;

            // Set application icon
            System.Drawing.Bitmap appIcon = Resource.GetBitmap("Bitmaps.Flash_24x24.gif");
            if (appIcon != null)
            {
                mainRibbon.ApplicationIcon = appIcon;
            }

            // Minimise ribbon
            mainRibbon.Minimized = true;

            // Load last image file path
            ImageFilePathText = IniFile.ReadString(IniFile.MAIN_FORM, IniFile.PATH, SRGeneral.SelectImagePath);
        }

        /// <summary>
        /// Shows a wait cursor while it loads port settings from the INI file and attaches the idle
        /// handler. The handler is attached here rather than in Load, so OnIdle starts only once
        /// the form is visible.
        /// </summary>
        private void MainForm_Shown(object sender, System.EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            // Show warnings
            port.hideWarnings = false;

            // Get last settings
            port.CommunicationSettings = IniFile.ReadString(IniFile.COMMUNICATIONS, IniFile.SETTINGS, DEFAULT_SETTINGS).Split(',');

            // IrDA means each comms is stand alone
            port.infraRed = true;

            // Set idle handler
            idleEventHandler = new EventHandler(OnIdle);
            // From here on, OnIdle runs whenever the message loop goes idle. It keeps button
            // enabling and the visibility of the progress bar and cancel item in step with the
            // worker's mode.
            System.Windows.Forms.Application.Idle += idleEventHandler;

            Cursor = Cursors.Default;
        }

        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// The idle handler is detached first so that OnIdle no longer touches controls during
        /// shutdown. Stopping the worker only requests cancellation and does not wait for it. The
        /// INI file is written only when something changed it.
        /// </summary>
        private void MainForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Remove event handlers
            System.Windows.Forms.Application.Idle -= idleEventHandler;

            // Kill any communications
            KillInstrumentCommunicationThread();

            // Save last image file path
            IniFile.WriteString(IniFile.MAIN_FORM, IniFile.PATH, ImageFilePathText);

            // Save last settings
            IniFile.WriteString(IniFile.COMMUNICATIONS, IniFile.SETTINGS, string.Join(",", port.CommunicationSettings));

            // Save settings to file
            if (IniFile.IsDirty)
            {
                IniFile.Write();
            }
        }

        /// <summary>
        /// Close raises MainForm_FormClosed, which saves the image path and the port settings.
        /// </summary>
        private void exitItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A modal dialog that receives this form. OnIdle disables this item while the worker is
        /// busy, so port settings cannot be changed during a transfer.
        /// </summary>
        private void communicationItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SerialOptionForm soForm = new SerialOptionForm(this);

            soForm.ShowDialog();
        }

        private void aboutItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Recomputes three UI states on every idle tick. For example, with the placeholder path
        /// shown, performUpgrade stays disabled; with a real path and an IDLE or absent worker, it
        /// is enabled.
        /// </summary>
        private void OnIdle(object sender, EventArgs e)
        {
            bool state;

            // Enable when image file selected
            state = ((ImageFilePathText.Length > 0) & (ImageFilePathText != SRGeneral.SelectImagePath));
            // An active worker also disables the upgrade button, so a second upgrade cannot start
            // over a running one.
            if (communicationWorkerThread != null)
            {
                state &= (communicationWorkerThread.CommunicationMode == CommunicationThread.ECommunicationMode.IDLE);
            }
            performUpgrade.Enabled = state;

            // Enable when serial port not busy
            state = true;
            if (communicationWorkerThread != null)
            {
                state &= (communicationWorkerThread.CommunicationMode == CommunicationThread.ECommunicationMode.IDLE);
            }
            communicationItem.Enabled = state;

            // Depends on worker communication thread busy state
            BarItemVisibility iVisibility = BarItemVisibility.Never;
            // Both items are shown only while the worker is in a non-IDLE mode, that is,
            // UPGRADING.
            if (communicationWorkerThread != null)
            {
                if (communicationWorkerThread.CommunicationMode != CommunicationThread.ECommunicationMode.IDLE)
                {
                    iVisibility = BarItemVisibility.Always;
                }
            }
            statusBarProgress.Visibility = iVisibility;
            statusCancelItem.Visibility = iVisibility;
        }
        #endregion

        #region Main objects event handlers
        #region performUpgrade
        /// <summary>
        /// Clears the history and validates the image with CheckFile. CheckFile also stores the
        /// region sizes and page count that the upgrade needs. Only after that does it start the
        /// worker in UPGRADING mode; a corrupt image stops here with a message and no worker.
        /// </summary>
        private void performUpgrade_Click(object sender, EventArgs e)
        {
            // Initialise output
            statusHistory.Text = string.Empty;

            // Checking firmware supplied
            UpdateStatusHistory(SRGeneral.CheckingImageFile, EStatusHistoryNewLine.AFTER);
            // Must run before the worker starts, because TotalNumberOfBlocks and SendCode read the
            // sizes that CheckFile places in TransferMembers.
            if (!CheckFile(ImageFilePathText))
            {
                UpdateStatusHistory(SRGeneral.ImageFileCorrupt, EStatusHistoryNewLine.AFTER);
                return;
            }

            // Set the progress bar caption
            statusBarProgress.Caption = SRGeneral.UpgradingTuff;

            // Make the status history the focus
            statusHistory.Focus();

            // Start a communication thread going
            StartInstrumentCommunicationThread(CommunicationThread.ECommunicationMode.UPGRADING);
        }
        #endregion
        #endregion

        #region Dialog box helpers
        /// <summary>
        /// Shows a message box for this application.
        /// </summary>
        /// <param name="text">Message.</param>
        /// <param name="caption">Title of message box.</param>
        /// <param name="buttons">Buttons on message box.</param>
        /// <param name="icon">Icon of message box.</param>
        /// <returns>Dialog result from message box.</returns>
        private delegate DialogResult ShowApplicationMessageBoxDelegate(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        /// <summary>
        /// Safe to call from the worker: when InvokeRequired is true, it re-enters itself on the UI
        /// thread through Invoke. Invoke blocks the worker until the user answers, so the caller
        /// receives the real DialogResult.
        /// </summary>
        private DialogResult ShowApplicationMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (InvokeRequired)
            {
                ShowApplicationMessageBoxDelegate showApplicationMessageBoxDelegate = new ShowApplicationMessageBoxDelegate(ShowApplicationMessageBox);
                return (DialogResult)Invoke(showApplicationMessageBoxDelegate, text, caption, buttons, icon);
            }

            return XtraMessageBox.Show(this, text, caption, buttons, icon);
        }
        #endregion

        #region Main form members
        #region Progress helpers
        /// <summary>
        /// Update status history.
        /// </summary>
        private enum EStatusHistoryNewLine
        {
            NONE,
            BEFORE,
            AFTER,
            BOTH
        }
        private delegate void UpdateStatusHistoryDelegate(string message, EStatusHistoryNewLine newLine);
        /// <summary>
        /// Uses the same Invoke marshalling as ShowApplicationMessageBox. It rebuilds the whole
        /// memo text each time, and any exception is swallowed so that a status line never stops
        /// the transfer. EndUpdate in the finally block always pairs with BeginUpdate.
        /// </summary>
        private void UpdateStatusHistory(string message, EStatusHistoryNewLine newLine)
        {
            if (InvokeRequired)
            {
                UpdateStatusHistoryDelegate updateStatusHistoryDelegate = new UpdateStatusHistoryDelegate(UpdateStatusHistory);
                Invoke(updateStatusHistoryDelegate, message, newLine);
                return;
            }

            try
            {
                // Start update
                statusHistory.Properties.BeginUpdate();

                // Get already selected text
                string selectedText = statusHistory.Text;

                // Append new contents
                switch (newLine)
                {
                    case EStatusHistoryNewLine.BEFORE:
                        selectedText = selectedText + System.Environment.NewLine + message;
                        break;

                    // Example: the text "A" + NewLine, then message "B" with AFTER, gives "A",
                    // NewLine, "B", NewLine, so the next AFTER call starts on a fresh line.
                    case EStatusHistoryNewLine.AFTER:
                        selectedText = selectedText + message + System.Environment.NewLine;
                        break;

                    case EStatusHistoryNewLine.BOTH:
                        selectedText = selectedText + System.Environment.NewLine + message + System.Environment.NewLine;
                        break;

                    default:
                        selectedText += message;
                        break;
                }

                // Update text
                statusHistory.Text = selectedText;

                // Force box to scroll to the bottom
                statusHistory.SelectionStart = statusHistory.Text.Length;
                // Putting the caret at the end first makes ScrollToCaret bring the newest line
                // into view.
                statusHistory.ScrollToCaret();
            }
            catch (Exception)
            {
            }
            finally
            {
                // End update
                statusHistory.Properties.EndUpdate();
            }
        }

        /// <summary>
        /// Initialise the progress bar.
        /// </summary>
        private delegate void InitialiseProgressDelegate(int minimum, int maximum, int value);
        /// <summary>
        /// Called once by UpgradeFirmware with 0..TotalNumberOfBlocks. The range is set before the
        /// value so the value falls inside the new range.
        /// </summary>
        private void InitialiseProgress(int minimum, int maximum, int value)
        {
            if (InvokeRequired)
            {
                InitialiseProgressDelegate initialiseProgressDelegate = new InitialiseProgressDelegate(InitialiseProgress);
                Invoke(initialiseProgressDelegate, minimum, maximum, value);
                return;
            }

            try
            {
                // Start update
                statusBarProgress.BeginUpdate();

                // Update progress and status
                statusBarProgressBar.Minimum = minimum;
                statusBarProgressBar.Maximum = maximum;
                statusBarProgress.EditValue = value;
            }
            catch (Exception)
            {
            }
            finally
            {
                // End update
                statusBarProgress.EndUpdate();
            }
        }

        /// <summary>
        /// Set the progress bar.
        /// </summary>
        private delegate void SetProgressDelegate(int value);
        /// <summary>
        /// SendCode calls this once per 128-byte block. Through Invoke, each block waits briefly
        /// for the UI thread.
        /// </summary>
        private void SetProgress(int value)
        {
            if (InvokeRequired)
            {
                SetProgressDelegate setProgressDelegate = new SetProgressDelegate(SetProgress);
                Invoke(setProgressDelegate, value);
                return;
            }

            try
            {
                // Start update
                statusBarProgress.BeginUpdate();

                // Update progress and status
                statusBarProgress.EditValue = value;
            }
            catch (Exception)
            {
            }
            finally
            {
                // End update
                statusBarProgress.EndUpdate();
            }
        }
        #endregion

        #region Cancel members
        /// <summary>
        /// Set true only by statusCancelItem_ItemClick and reset to false by
        /// StartInstrumentCommunicationThread. The upgrade steps poll it at each send attempt.
        /// </summary>
        public bool CancelClicked
        {
            get
            {
                bool result;

                lock (locker)
                {
                    result = cancelClicked;
                }

                return result;
            }
            set
            {
                lock (locker)
                {
                    cancelClicked = value;
                }
            }
        }

        /// <summary>
        /// Cancelling needs two Yes answers; a No at either prompt leaves the flag unchanged and
        /// the transfer carries on. Once the flag is set, the next retry check returns false, and
        /// in SendCode every remaining block is skipped, so the call fails.
        /// </summary>
        private void statusCancelItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DialogResult dResult;

            // Ask the user if they really want to abort
            dResult = ShowApplicationMessageBox(SRGeneral.CancelAreYouSureQuestion, System.Windows.Forms.Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dResult == DialogResult.Yes)
            {
                // Ask the user if they really want to cancel upgrade
                dResult = ShowApplicationMessageBox(SRGeneral.CancelUpgradeQuestion, System.Windows.Forms.Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dResult == DialogResult.Yes)
                {
                    CancelClicked = true;
                }
            }
        }
        #endregion

        #region Serial port
        /// <summary>
        /// Port: get
        /// </summary>
        public TuffFirmwareUpgrade.SerialPortModel.SerialPort Port
        {
            get { return port; }
        }
        #endregion

        #region CommunicationThread
        /// <summary>
        /// Communication Worker thread
        /// </summary>
        public CommunicationThread CommunicationWorkerThread
        {
            get { return communicationWorkerThread; }
        }

        /// <summary>
        /// Starts worker thread communicating
        /// </summary>
        private void StartInstrumentCommunicationThread(CommunicationThread.ECommunicationMode mode)
        {
            // Clear cancel flag
            CancelClicked = false;

            // See if there is an existing thread
            if (communicationWorkerThread != null)
            {
                // This only requests cancellation and does not wait. The old worker is dropped and
                // a new one is created.
                KillInstrumentCommunicationThread();
                communicationWorkerThread = null;
            }

            // Create new worker thread
            communicationWorkerThread = new CommunicationThread(this);
            // The mode must be set before RunWorkerAsync, because OnDoWork reads it when it starts
            // and OnIdle uses a non-IDLE mode to lock the UI.
            communicationWorkerThread.CommunicationMode = mode;
            // Runs OnDoWork on a thread-pool thread. OnRunWorkerCompleted resets the mode to IDLE.
            communicationWorkerThread.RunWorkerAsync();
        }

        /// <summary>
        /// Cancels any existing communication thread if busy
        /// </summary>
        private void KillInstrumentCommunicationThread()
        {
            // CancelAsync only sets CancellationPending, which OnDoWork checks at its start and
            // DelayFor checks between sleeps.
            if (communicationWorkerThread != null)
            {
                if (communicationWorkerThread.IsBusy == true)
                {
                    communicationWorkerThread.CancelAsync();
                }
            }
        }

        /// <summary>
        /// CommunicationThreadComplete
        /// </summary>
        private void CommunicationThreadComplete()
        {
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Builds a frame: SYNC_BYTE, ACK_BYTE, 0x40 OR the size code, the ASCII payload padded
        /// with zeros to the block size, then a big-endian CRC over bytes 1 through blockSize + 2.
        /// Example: "gversion" has 8 characters, giving block size 8, byte 2 = 0x48, the CRC over
        /// bytes 1..10 stored at indices 11 and 12, and a 13-byte result.
        /// </summary>
        private byte[] BuildCommand(string command)
        {
            // Calculate the buffer size
            int blockSize = CalcBlockSizeMin(command.Length);

            // Build command
            byte[] block = new byte[MainForm.MAX_PACKET_SIZE];

            // Clear to zero
            System.Array.Clear(block, 0, block.Length);

            // Set header etc.
            block[0] = SYNC_BYTE;
            block[1] = ACK_BYTE;
            // CalcBufferBlockSize masks off the 0x40 bit, so only the low nibble carries the size.
            block[2] = (byte)(0x40 | CalcBlockSizeCode(blockSize));

            // Add command, converted into ASCII, to buffer
            int i = 3;
            foreach (char cCode in command)
            {
                // Each char is cast straight to a byte, so the command text is sent one byte per
                // character.
                block[i++] = (byte)cCode;
            }

            // Calculate CRC and append to end
            ushort crc = CalculateCRC(ref block, 1, (ushort)(blockSize + 2));
            // The CRC is stored high byte first, right after the payload; CheckBlock reads it back
            // the same way.
            block[blockSize + 3] = (byte)(crc >> 8);
            block[blockSize + 4] = (byte)(crc & 0xFF);

            // Copy into return array
            byte[] result = new byte[blockSize + 5];
            // Only the used part of the 69-byte work buffer is returned: blockSize + 5 bytes.
            System.Array.Copy(block, 0, result, 0, result.Length);

            return result;
        }

        /// <summary>
        /// Calc minimum block size
        /// </summary>
        private byte CalcBlockSizeMin(int length)
        {
            byte code;

            // Rounds a payload length up to a block size. Lengths 0 to 8 are kept, 9 to 15 become
            // 16, up to 32 become 32, and anything longer becomes 64. Example: 12 becomes 16.
            if (length <= 8)
            {
                code = (byte)length;
            }
            else if (length < 16)
            {
                code = 16;
            }
            else if (length <= 32)
            {
                code = 32;
            }
            else
            {
                code = 64;
            }

            return code;
        }

        /// <summary>
        /// Calc block size code for given length
        /// </summary>
        private byte CalcBlockSizeCode(int length)
        {
            // Encodes a block size as a nibble. Sizes 0 to 8 are used as is, and 16, 32 and 64
            // become 9, 10 and 11. Example: 20 falls under "<= 32" and gives 10.
            byte code;

            // Work out buffer code
            if (length <= 8)
            {
                code = (byte)length;
            }
            else if (length <= 16)
            {
                code = 9;
            }
            else if (length <= 32)
            {
                code = 10;
            }
            else
            {
                code = 11;
            }

            return code;
        }

        /// <summary>
        /// Calc byte buffer size
        /// </summary>
        private int CalcBufferBlockSize(byte blockSizeCode)
        {
            // Mask off bottom nybble
            blockSizeCode &= 0x0F;

            // The inverse of CalcBlockSizeCode after masking the low nibble. For example, 0x4A
            // gives 10 and then 32. Codes 12 to 15 also give 64.
            byte length;

            // Work out length
            if (blockSizeCode <= 8)
            {
                length = blockSizeCode;
            }
            else if (blockSizeCode == 9)
            {
                length = 16;
            }
            else if (blockSizeCode == 10)
            {
                length = 32;
            }
            else
            {
                length = 64;
            }

            return length;
        }

        /// <summary>
        /// Check payload buffer
        /// </summary>
        private bool CheckBlock(ref byte[] buffer)
        {
            // Check we have been passed a buffer
            if (buffer == null)
            {
                return false;
            }

            // Check buffer length
            if (buffer.Length < 3)
            {
                // At least 3 bytes are needed before the size code at index 2 can be read.
                return false;
            }

            // Check buffer block size required vs actual
            int blockSize = CalcBufferBlockSize(buffer[2]);
            // A frame is 3 header bytes, the payload and 2 CRC bytes. Example: size code 0x48
            // needs 13 bytes. Shorter buffers are rejected before the CRC bytes are indexed, and
            // extra trailing bytes are ignored.
            if (buffer.Length < blockSize + 5)
            {
                return false;
            }

            // Calculate CRC for buffer contents
            ushort crcCalc = CalculateCRC(ref buffer, 1, (ushort)(blockSize + 2));

            // Calculate received CRC
            ushort crcRead = (ushort)((buffer[blockSize + 3] << 8) | buffer[blockSize + 4]);

            // Compare calculated with reecived
            if (crcCalc != crcRead)
            {
                // On a mismatch, SendCommand leaves reply null and ackReply false.
                return false;
            }

            // Accept
            return true;
        }

        /// <summary>
        /// CalculateCRC
        /// </summary>
        private ushort CalculateCRC(ref byte[] data, int startIndex, ushort iLength)
        {
            ushort i;
            // A table-driven CRC that takes the top byte first. Starting from 0, each byte is
            // XORed with the top byte of the running value to pick a crcTable entry, and that
            // entry is XORed into the value shifted left by 8.
            ushort CRCv = 0;
            byte temp;

            // iLength counts the bytes left and i walks forward from startIndex. BuildCommand and
            // CheckBlock both pass start 1 and blockSize + 2, so the CRC covers the ack byte, the
            // size byte and the payload.
            for (i = (ushort)startIndex; iLength > 0; iLength--)
            {
                temp = (byte)((CRCv >> 8) & 0xFF);
                temp ^= data[i];
                CRCv <<= 8;
                // crcTable holds shorts, so negative entries are sign-extended in the XOR; the
                // ushort cast keeps only the low 16 bits.
                CRCv = (ushort)(CRCv ^ crcTable[temp]);
                i++;
            }

            return CRCv;
        }

        /// <summary>
        /// Convert SDU model to firmware required
        /// </summary>
        private string FirmwareRequired(string model)
        {
            // Any model without a case, including MODEL_X, returns null.
            string firmware = null;

            switch (model)
            {
                case MODEL_600:
                    firmware = FIRMWARE_STD;
                    break;

                case MODEL_601:
                    firmware = FIRMWARE_PRO_PLUS;
                    break;

                case MODEL_602:
                    firmware = FIRMWARE_PRO_PLUS;
                    break;

                case MODEL_610:
                    firmware = FIRMWARE_STD;
                    break;

                case MODEL_611:
                    firmware = FIRMWARE_PRO_PLUS;
                    break;

                case MODEL_612:
                    firmware = FIRMWARE_PRO_PLUS;
                    break;

                default:
                    break;
            }

            return firmware;
        }
        #endregion

        #region Upgrade command sequence
        /// <summary>
        /// ReadFirmware
        /// </summary>
        /// 
        public string ReadFirmware()
        {
            string reply = null;
            bool ackReply = false;

            // Sends "gversion" and waits for a framed reply. reply is set only when the reply
            // frame is valid and acknowledged, so null covers no port, a timeout, a bad CRC and a
            // non-ack reply.
            SendCommand(GVERSION_COMMAND, true, out reply, out ackReply);
            if (reply != null)
            {
                // Trailing carriage returns are removed so that CompareVersion's fixed Substring
                // positions line up. Example: "109.08-45\r" becomes "109.08-45".
                reply = reply.TrimEnd('\r');
            }
            return reply;
        }
        /// <summary>
        /// Runs on the worker thread. It opens the port once and runs restart, bootstrap, boot
        /// send, boot execute, base and paged sends, and the final flash step, each only if every
        /// earlier step succeeded. It closes the port if it opened it and writes one success or
        /// failure line. The progress bar spans TotalNumberOfBlocks as computed from the CheckFile
        /// sizes.
        /// </summary>
        public bool UpgradeFirmware()
        {
            // Assume failure.
            bool result = false;

            // Initialise progress
            InitialiseProgress(0, (int)TotalNumberOfBlocks, 0);

            // Initialise block count
            TransferMembers.totalBlocksSent = 0;

            // Get the path of the image file
            TransferMembers.path = ImageFilePathText;

            // Open serial port
            if (port.Open())
            {
                // Send restart in download
                UpdateStatusHistory(SRGeneral.SendingRestart, EStatusHistoryNewLine.AFTER);
                if (SendRestartInDownload())
                {

                    // Start bootstrap
                    UpdateStatusHistory(SRGeneral.SendingStartBootstrap, EStatusHistoryNewLine.AFTER);
                    if (StartBootStrap())
                    {

                        // Send boot code
                        UpdateStatusHistory(SRGeneral.SendingBootCode, EStatusHistoryNewLine.AFTER);
                        if (SendBootCode())
                        {

                            // Execute boot code
                            UpdateStatusHistory(SRGeneral.ExecutingBootCode, EStatusHistoryNewLine.AFTER);
                            // Must follow SendBootCode directly, because ExecuteBootCode sends the
                            // destinationOffset that SendBootCode left at BOOT_START_ADDRESS.
                            if (ExecuteBootCode())
                            {

                                // Send base code
                                UpdateStatusHistory(SRGeneral.SendingBaseCode, EStatusHistoryNewLine.AFTER);
                                // The && means paged code is sent only after the base code
                                // succeeds. SendPagedCode writes its own status line for each
                                // page.
                                if (SendBaseCode() && SendPagedCode())
                                {

                                    // Eprom to flash
                                    UpdateStatusHistory(SRGeneral.Eeprom2Flash, EStatusHistoryNewLine.AFTER);
                                    // Eeprom2Flash always returns true, so reaching this step
                                    // makes the upgrade count as successful.
                                    if (Eeprom2Flash())
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Close port
                port.Close();
            }

            // Provide result
            if (result)
            {
                UpdateStatusHistory(SRGeneral.UpgradeSuccess, EStatusHistoryNewLine.AFTER);
            }
            else
            {
                UpdateStatusHistory(SRGeneral.UpgradeFail, EStatusHistoryNewLine.AFTER);
            }
            return result;
        }

        /// <summary>
        /// CheckFile
        /// </summary>
        private bool CheckFile(string path)
        {
            // Parses the boot, base and page headers and verifies each region's checksum. It
            // stores the sizes, page count and start address into TransferMembers for the
            // transfer. Any exception, such as a missing file, non-digit text or a read past the
            // end of the file, turns into false.
            bool result = false;

            if (path == null)
            {
                return false;
            }

            // Open the file
            FileStream stream = null;
            BinaryReader reader = null;
            try
            {

                stream = System.IO.File.OpenRead(path);
                reader = new System.IO.BinaryReader(stream);

                // Get boot size
                reader.BaseStream.Seek(SIZE_OFFSET, SeekOrigin.Begin);
                string sizeString = new string(reader.ReadChars(5));
                // uint.Parse accepts leading zeros and surrounding spaces, so "01234" and " 1234"
                // both give 1234; other characters throw and make the file count as corrupt.
                TransferMembers.bootFSize = uint.Parse(sizeString);

                reader.BaseStream.Seek(CHECKSUM_OFFSET, SeekOrigin.Begin);
                string checksumString = new string(reader.ReadChars(5));
                TransferMembers.checksum = uint.Parse(checksumString);

                // Get start address
                TransferMembers.startAddress = BOOT_START_ADDRESS;

                // Get pages
                reader.BaseStream.Seek(PAGENO_OFFSET, SeekOrigin.Begin);
                string pageString = new string(reader.ReadChars(4));
                // pageFSize has six slots. A page count above 6 makes the loop below index out of
                // range, which is caught, so CheckFile returns false.
                TransferMembers.pages = uint.Parse(pageString);

                // Compute file checksum
                uint computeChecksum = 0;
                // The boot checksum is a 16-bit sum of little-endian words over bootFSize bytes
                // starting at byte 48, and it must equal the header value. Example: bytes 0x34
                // then 0x12 add the word 0x1234.
                ChecksumAreaOfFile(reader, BOOT_CODE_START, BOOT_CODE_START + TransferMembers.bootFSize, ref computeChecksum);
                if (computeChecksum != TransferMembers.checksum)
                {
                    throw new System.Exception(SRGeneral.ImageFileCorruptException);
                }

                // Get base size
                reader.BaseStream.Seek(BASE_HEADER_START + SIZE_OFFSET, SeekOrigin.Begin);
                string baseString = new string(reader.ReadChars(5));
                TransferMembers.baseFSize = uint.Parse(baseString);

                // Compute file checksum
                computeChecksum = 0;
                // The base sum covers three ranges and skips bytes 2–3 and 126–511 of the base
                // code. The first range has size 1 but still reads one word (bytes 0–1), because
                // ChecksumAreaOfFile steps by 2. The third range has odd size 32253 and reads
                // bytes 512–32765.
                ChecksumAreaOfFile(reader, BASE_CODE_START, BASE_CODE_START + 1, ref computeChecksum);
                ChecksumAreaOfFile(reader, BASE_CODE_START + 4, BASE_CODE_START + 126, ref computeChecksum);
                ChecksumAreaOfFile(reader, BASE_CODE_START + 512, BASE_CODE_START + 32765, ref computeChecksum);

                // The base region ends with a little-endian check word. Adding it must bring the
                // 16-bit total to 0. Example: if the words sum to 0xF000, the stored word must be
                // 0x1000.
                reader.BaseStream.Seek(BASE_CODE_START + 32766, SeekOrigin.Begin);
                uint fileChecksumLo = reader.ReadByte();
                uint fileChecksumHi = reader.ReadByte();
                uint fileChecksum = (fileChecksumHi << 8) | fileChecksumLo;
                computeChecksum += fileChecksum;
                computeChecksum &= 0xFFFF;
                if (computeChecksum != 0)
                {
                    throw new System.Exception(SRGeneral.ImageFileCorruptException);
                }

                // Get paged sizes
                uint pagedFileOffset = 0;
                for (var pageIndex = 0; pageIndex < TransferMembers.pages; pageIndex++)
                {
                    // Get size
                    reader.BaseStream.Seek(PAGE0_HEADER_START + SIZE_OFFSET + pagedFileOffset, SeekOrigin.Begin);
                    sizeString = new string(reader.ReadChars(5));
                    TransferMembers.pageFSize[pageIndex] = uint.Parse(sizeString);

                    reader.BaseStream.Seek(PAGE0_HEADER_START + CHECKSUM_OFFSET + pagedFileOffset, SeekOrigin.Begin);
                    checksumString = new string(reader.ReadChars(5));
                    // TransferMembers.checksum is reused for each page's header value, overwriting
                    // the boot value; SendTxBuffer later uses the same field for packet checksums.
                    TransferMembers.checksum = uint.Parse(checksumString);

                    // Compute file checksum
                    computeChecksum = 0;
                    ChecksumAreaOfFile(reader, PAGE0_CODE_START + pagedFileOffset, PAGE0_CODE_START + pagedFileOffset + TransferMembers.pageFSize[pageIndex], ref computeChecksum);
                    if (TransferMembers.checksum != computeChecksum)
                    {
                        throw new System.Exception(SRGeneral.ImageFileCorruptException);
                    }

                    // 0x5000 = 20480 bytes, the same spacing as the PAGEn_HEADER_START constants.
                    pagedFileOffset += 0x5000;
                }
                result = true;
            }
            catch (System.Exception)
            {
                result = false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (stream != null)
                {
                    stream.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Total bytes divided by 128, plus one, sets the progress bar maximum. Example: boot 1000,
        /// base 30000 and one page of 5000 give 36000 bytes, 36000 / 128 = 281, so 282.
        /// </summary>
        private uint TotalNumberOfBlocks
        {
            get
            {
                uint bytes = TransferMembers.baseFSize + TransferMembers.bootFSize;
                for (int index = 0; index < TransferMembers.pages; index++)
                {
                    bytes += TransferMembers.pageFSize[index];
                }
                return (bytes / 128) + 1;
            }
        }

        /// <summary>
        /// Adds little-endian words from start up to end into checksum, modulo 0x10000, and also
        /// returns it. The loop reads two bytes per step, so an odd size reads one byte past end.
        /// Reading past the end of the stream throws, which CheckFile treats as corrupt.
        /// </summary>
        private uint ChecksumAreaOfFile(BinaryReader reader, uint start, uint end, ref uint checksum)
        {
            uint word;
            uint dataRead;
            uint dataByte;
            uint size = end - start;

            reader.BaseStream.Seek(start, SeekOrigin.Begin);
            for (ulong index = 0; index < size; index += 2)
            {
                dataRead = reader.ReadByte();
                dataByte = reader.ReadByte();
                word = dataByte << 8 | dataRead;
                checksum += word;
                // The running sum stays below 0x10000 and each word is at most 0xFFFF, so one
                // subtraction is always enough to wrap.
                if (checksum >= 0x10000)
                {
                    checksum -= 0x10000;
                }
            }
            return checksum;
        }

        /// <summary>
        /// SendRestartInDownload
        /// </summary>
        private bool SendRestartInDownload()
        {
            // Check for cancel clicked
            for (int index = 0; index < RETRY_COUNT; index++)
            {
                // Checked at the start of every attempt, so cancelling ends the wait at the next
                // one-second cycle.
                if (CancelClicked)
                {
                    return false;
                }

                ClearTxBuffer();
                // Draining the port input before writing stops a stale reply from being taken as
                // the answer to this attempt.
                ClearRxBuffer();

                // A plain text string sent without framing. The one-second sleep gives the
                // instrument time to answer before the read.
                port.WriteString("spdnld1234");

                Thread.Sleep(1000);

                string buffer = port.ReadString();
                if (buffer != null)
                {
                    // Only a reply starting with "a" counts as accepted. A null or any other reply
                    // leads to another attempt.
                    if (buffer.StartsWith("a"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// StartBootstrap
        /// </summary>
        private bool StartBootStrap()
        {
            for (int index = 0; index < RETRY_COUNT; index++)
            {
                // Check for cancel clicked
                if (CancelClicked)
                {
                    return false;
                }

                ClearTxBuffer();
                ClearRxBuffer();

                TransferMembers.txBuffer[4] = 0xB6;
                TransferMembers.txBuffer[5] = 0xA6;
                TransferMembers.txBuffer[0] = 0xE8;
                TransferMembers.txBuffer[1] = 0xC6;
                // Byte 2 is the packet length in 16-bit words: 0x0B means SendTxBuffer sends 22
                // bytes, with its checksum in indices 20 and 21.
                TransferMembers.txBuffer[2] = 0x0B;
                TransferMembers.txBuffer[3] = 0x7B;
                // Waits up to two seconds for a 22-byte reply and starts another attempt on a
                // timeout.
                if (SendTxBuffer(true))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// SendBootCode
        /// </summary>
        private bool SendBootCode()
        {
            // Page 0xFF marks a region that is not paged. SendCode ORs 0x80 into it on the last
            // block, and 0xFF is unchanged by that. SendCode takes the size from codeArea itself.
            TransferMembers.destinationOffset = BOOT_START_ADDRESS;
            TransferMembers.page = 0xFF;
            TransferMembers.codeArea = BOOT_CODE;

            return SendCode();
        }

        /// <summary>
        /// ExecuteBootCode
        /// </summary>
        private bool ExecuteBootCode()
        {
            ClearTxBuffer();
            ClearRxBuffer();

            TransferMembers.txBuffer[0] = 0xF8;
            TransferMembers.txBuffer[1] = 0xD6;
            TransferMembers.txBuffer[2] = 0x45;
            // The address goes in high byte first: 0xE000 gives byte 5 = 0xE0 and byte 6 = 0x00.
            // Byte 2 is 0x45 = 69 words, so 138 bytes are sent in one attempt without retry.
            TransferMembers.txBuffer[5] = (byte)(TransferMembers.destinationOffset / 256);
            TransferMembers.txBuffer[6] = (byte)(TransferMembers.destinationOffset % 256);
            TransferMembers.txBuffer[3] = 0x72;
            return SendTxBuffer(true);
        }

        /// <summary>
        /// SendBaseCode
        /// </summary>
        private bool SendBaseCode()
        {
            // SendCode reassigns fSize from codeArea, so the value set here does not decide how
            // many bytes are sent.
            TransferMembers.fSize = TransferMembers.baseFSize;
            TransferMembers.destinationOffset = BASE_START_ADDRESS;
            TransferMembers.page = 0xFF;
            TransferMembers.codeArea = BASE_CODE;
            return SendCode();
        }

        /// <summary>
        /// PagedCode
        /// </summary>
        private bool SendPagedCode()
        {
            // status stays true only while every page succeeds; the loop stops at the first failed
            // page.
            var status = true;

            for (int page = 0; page < TransferMembers.pages; page++)
            {
                UpdateStatusHistory(SRGeneral.SendingPage(page), EStatusHistoryNewLine.AFTER);

                // Set currrent size
                TransferMembers.destinationOffset = 0;
                TransferMembers.page = (uint)page;

                switch (page)
                {
                    case 0:
                        TransferMembers.codeArea = PAGE0_CODE;
                        break;

                    case 1:
                        TransferMembers.codeArea = PAGE1_CODE;
                        break;

                    case 2:
                        TransferMembers.codeArea = PAGE2_CODE;
                        break;

                    case 3:
                        TransferMembers.codeArea = PAGE3_CODE;
                        break;

                    case 4:
                        TransferMembers.codeArea = PAGE4_CODE;
                        break;

                    case 5:
                        TransferMembers.codeArea = PAGE5_CODE;
                        break;
                }

                // Buffers are cleared after each page so leftovers from this page cannot reach the
                // next page's first packet.
                status &= SendCode();
                ClearTxBuffer();
                ClearRxBuffer();

                // Break if failed
                if (!status)
                {
                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Eeprom2Flash
        /// </summary>
        private bool Eeprom2Flash()
        {
            ClearTxBuffer();
            ClearRxBuffer();

            // Uses whatever destinationOffset the last SendCode call left: 0 after any page, or
            // BASE_START_ADDRESS when the image has no pages.
            TransferMembers.txBuffer[5] = (byte)(TransferMembers.destinationOffset / 256);
            TransferMembers.txBuffer[6] = (byte)(TransferMembers.destinationOffset % 256);
            TransferMembers.txBuffer[0] = 0xF8;
            TransferMembers.txBuffer[1] = 0xD6;
            TransferMembers.txBuffer[2] = 0x45;
            TransferMembers.txBuffer[3] = 0x71;
            // Sent without waiting for a reply. The method returns true whatever SendTxBuffer
            // reports.
            SendTxBuffer(false);
            return true;
        }

        /// <summary>
        /// SendCode
        /// </summary>
        private bool SendCode()
        {
            // Streams one region in 138-byte packets. Bytes 0–3 are a fixed header with byte 2 =
            // 69 words, byte 4 is the address low byte, byte 5 the address high byte, byte 6 the
            // page with bit 7 set on the last block, bytes 7–134 hold 128 data bytes, and bytes
            // 136–137 the checksum. Returns false for a size-0 region, on any exception or on
            // cancel.
            bool status = false;

            // Open the file
            FileStream stream = null;
            BinaryReader reader = null;
            try
            {
                stream = System.IO.File.OpenRead(TransferMembers.path);
                reader = new System.IO.BinaryReader(stream);

                switch (TransferMembers.codeArea)
                {
                    case BOOT_CODE:
                        reader.BaseStream.Seek(BOOT_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.bootFSize;
                        break;

                    case BASE_CODE:
                        reader.BaseStream.Seek(BASE_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.baseFSize;
                        break;

                    case PAGE0_CODE:
                        reader.BaseStream.Seek(PAGE0_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.pageFSize[0];
                        break;

                    case PAGE1_CODE:
                        reader.BaseStream.Seek(PAGE1_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.pageFSize[1];
                        break;

                    case PAGE2_CODE:
                        reader.BaseStream.Seek(PAGE2_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.pageFSize[2];
                        break;

                    case PAGE3_CODE:
                        reader.BaseStream.Seek(PAGE3_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.pageFSize[3];
                        break;

                    case PAGE4_CODE:
                        reader.BaseStream.Seek(PAGE4_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.pageFSize[4];
                        break;

                    case PAGE5_CODE:
                        reader.BaseStream.Seek(PAGE5_CODE_START, SeekOrigin.Begin);
                        TransferMembers.fSize = TransferMembers.pageFSize[5];
                        break;
                }

                TransferMembers.block = 0;
                TransferMembers.ad = 0;

                // ad is the offset within the region. Example: with fSize 300, blocks start at 0,
                // 128 and 256, and only the third meets ad + 0x80 >= fSize, so only it gets the
                // last-block bit.
                while (TransferMembers.ad < TransferMembers.fSize)
                {

                    // Advance progress bar
                    SetProgress((int)TransferMembers.totalBlocksSent++);

                    TransferMembers.block++;
                    // Example: boot code at 0xE000 with ad = 0x80 gives addr 0xE080, so byte 4 =
                    // 0x80 and byte 5 = 0xE0.
                    TransferMembers.addr = TransferMembers.ad + TransferMembers.destinationOffset;
                    ClearTxBuffer();
                    if (TransferMembers.ad + 0x80 >= TransferMembers.fSize)
                    {
                        TransferMembers.txBuffer[6] = (byte)(TransferMembers.page | 0x80);
                    }
                    else
                    {
                        TransferMembers.txBuffer[6] = (byte)(TransferMembers.page);
                    }
                    TransferMembers.txBuffer[5] = (byte)(TransferMembers.addr / 256);
                    TransferMembers.txBuffer[4] = (byte)(TransferMembers.addr % 256);
                    // ClearTxBuffer zeroed the packet first, so a short read at the end of the
                    // file leaves zeros in the unfilled data bytes.
                    byte[] buffer = reader.ReadBytes(0x80);
                    buffer.CopyTo(TransferMembers.txBuffer, 7);
                    ClearRxBuffer();

                    for (int retryCount = 0; retryCount < RETRY_COUNT; retryCount++)
                    {
                        // Check for cancel clicked
                        if (CancelClicked)
                        {
                            status = false;
                            break;
                        }

                        TransferMembers.txBuffer[0] = 0xF8;
                        TransferMembers.txBuffer[1] = 0xD6;
                        TransferMembers.txBuffer[2] = MAX_PACKET_SIZE;
                        TransferMembers.txBuffer[3] = 0x70;
                        // Only the last attempt's result matters: a success breaks out, and
                        // otherwise the loop retries the same block.
                        status = SendTxBuffer(true);

                        if (status)
                        {
                            break;
                        }
                    }
                    TransferMembers.ad += 0x80;
                }
            }
            catch (System.Exception)
            {
                status = false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return status;
        }

        /// <summary>
        /// SendTxBuffer
        /// </summary>
        private bool SendTxBuffer(bool waitForReply)
        {
            // txBuffer[2] holds the length in 16-bit words, so 69 gives 138 bytes and 0x0B gives
            // 22.
            TransferMembers.txSize = TransferMembers.txBuffer[2] * 2u;

            // Calculate checksum
            TransferMembers.checksum = 0;

            // Sums little-endian words over every byte except the last two. For 138 bytes, i runs
            // 0..134 and covers bytes 0–135.
            for (int i = 0; i < TransferMembers.txSize - 3; i += 2)
            {
                uint data = ((uint)TransferMembers.txBuffer[i + 1] << 8) | TransferMembers.txBuffer[i];
                TransferMembers.checksum += data;
                if (TransferMembers.checksum > 0xFFFF)
                {
                    TransferMembers.checksum -= 0x10000;
                }
            }

            // The two's complement makes all words, including the checksum, add up to 0 modulo
            // 0x10000. Example: a sum of 0x1234 gives 0xEDCC, stored low byte 0xCC at txSize-2 and
            // high byte 0xED at txSize-1. A sum of 0 gives 0x10000, which stores as two zero
            // bytes.
            TransferMembers.checksum = (0x10000 - TransferMembers.checksum);
            TransferMembers.txBuffer[TransferMembers.txSize - 1] = (byte)(TransferMembers.checksum / 256);
            TransferMembers.txBuffer[TransferMembers.txSize - 2] = (byte)(TransferMembers.checksum % 256);
            if (!port.WriteBinary(TransferMembers.txBuffer, (int)TransferMembers.txSize))
            {
                return false;
            }

            // Check for wait for reply
            if (!waitForReply)
            {
                return true;
            }

            TransferMembers.rxSize = 22;
            // 20,000,000 ticks of 100 ns each is 2 seconds, polled every 10 ms.
            DateTime timeOut = DateTime.Now.AddTicks(20000000);
            while (DateTime.Now < timeOut)
            {
                // Success means only that at least 22 bytes arrived. ReadBinary drains them and
                // their content is not examined.
                if (port.BytesUsedRQ >= TransferMembers.rxSize)
                {
                    // Read to length
                    port.ReadBinary();
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>
        /// ClearTxBuffer
        /// </summary>
        private void ClearTxBuffer()
        {
            // Zeroing all 256 bytes makes the unused packet bytes zero, and the checksum covers
            // them as zeros.
            Array.Clear(TransferMembers.txBuffer, 0, TransferMembers.txBuffer.Length);
        }

        /// <summary>
        /// ClearRxBuffer
        /// </summary>
        private void ClearRxBuffer()
        {
            Array.Clear(TransferMembers.rxBuffer, 0, TransferMembers.rxBuffer.Length);
            // Besides zeroing rxBuffer, reading from the port discards any pending input before
            // the next send.
            port.ReadBinary();
        }
        #endregion

        #region Miscellaneous commands
        /// <summary>
        /// ReadBatteryVoltage
        /// </summary>
        /// <returns></returns>
        public double ReadBatteryVoltage()
        {
            // double.MinValue means no usable reading; OnDoWork's ">= 0" test rejects it.
            string reply = null;
            bool ackReply = false;
            double val, voltage = double.MinValue;

            SendCommand(GDATA_COMMAND + '0' + COMMAND_CLOSE_BRACKET, true, out reply, out ackReply);
            // Parsed only when the reply was acknowledged and is not null.
            if (ackReply && (reply != null))
            {
                string[] bits = reply.Split(',');
                if (bits.Length >= 5)
                {
                    // Takes the fifth comma-separated field and strips a trailing 'v'. Example:
                    // "a,b,c,d,4.95v" gives 4.95. Fewer than five fields leaves the default.
                    string vString = bits[4].TrimEnd('v');
                    if (Conversion.ParseDoubleValueGB(vString, out val))
                    {
                        voltage = val;
                    }
                }
            }
            return voltage;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// SendBuffer
        /// </summary>
        private bool SendBuffer(byte[] buffer)
        {
            // No need to wait for response
            port.WriteBinary(buffer);

            // Hang around for a while until buffer is empty
            long timeout = DateTime.Now.Ticks + 50000000;
            // 50,000,000 ticks is 5 seconds. It waits for the transmit queue to empty, yielding
            // with Sleep(0), and returns true even if the time runs out.
            while (DateTime.Now.Ticks < timeout)
            {
                if (port.BytesUsedTQ <= 0)
                {
                    break;
                }
                Thread.Sleep(0);
            }

            // OK
            return true;
        }

        /// <summary>
        /// Extract string from buffer
        /// </summary>
        private string GetStringFromBuffer(ref byte[] buffer)
        {
            // Calculate the buffer size
            int length = CalcBufferBlockSize(buffer[2]);
            // Returns null when the buffer is shorter than the frame its size code describes.
            // Otherwise the payload is taken from bytes 3 through 3 + length, and trailing spaces
            // are trimmed.
            if (buffer.Length < length + 5)
            {
                return null;
            }

            // Copy into return array
            byte[] sdu = new byte[length];
            System.Array.Copy(buffer, 3, sdu, 0, length);

            string result = Conversion.ByteArrayToString(sdu);
            result = result.TrimEnd(' ');
            return result;
        }

        /// <summary>
        /// Send command
        /// </summary>
        public bool SendCommand(string command, bool waitForReply, out string reply, out bool ackReply)
        {
            // Assume failure
            bool result = false;

            // Initialise reply
            reply = null;
            // Both out values are set before any early exit, so callers always see null and false
            // on failure.
            ackReply = false;

            // Get command bytes
            byte[] commandBytes = BuildCommand(command);

            // Open port
            if (port.Open() == true)
            {
                // Send command
                if (SendBuffer(commandBytes) == true)
                {
                    // Assume all ok
                    result = true;

                    // Wait for response if asked
                    if (waitForReply == true)
                    {
                        byte[] replyBytes = ReadReply();
                        if (replyBytes != null && CheckBlock(ref replyBytes))
                        {
                            if (replyBytes[1] == ACK_RESPONSE_BYTE)
                            {
                                ackReply = true;
                                reply = GetStringFromBuffer(ref replyBytes);
                            }
                            else
                            {
                                ackReply = false;
                            }
                        }
                    }
                }

                // Close port
                port.Close();
            }

            // Exit stage left
            return result;
        }

        /// <summary>
        /// ReadReply
        /// </summary>
        private byte[] ReadReply()
        {
            try
            {
                // Gathers chunks for up to 0.5 s (5,000,000 ticks). Once 3 bytes are in, byte 2
                // fixes the expected length at block size + 5. It returns an exact-length copy
                // when that many bytes arrive, or null on a timeout or an exception.
                int bufferPointer = 0;
                byte[] buffer = new byte[MAX_PACKET_SIZE];
                int bufferSize = buffer.Length;
                bool bufferWhole = false;
                bool bufferSizeUnknown = true;
                Array.Clear(buffer, 0, buffer.Length);

                long timeout = DateTime.Now.Ticks + 5000000;
                while (DateTime.Now.Ticks < timeout)
                {
                    byte[] localBuffer = port.ReadBinary();
                    if (localBuffer != null)
                    {
                        // Copies only what fits in the 69-byte buffer; bytes beyond the expected
                        // frame length are dropped.
                        int localCopy = Math.Min(buffer.Length - bufferPointer, localBuffer.Length);
                        Array.Copy(localBuffer, 0, buffer, bufferPointer, localCopy);
                        bufferPointer += localCopy;
                        if (bufferPointer >= 3)
                        {
                            if (bufferSizeUnknown)
                            {
                                bufferSize = CalcBufferBlockSize(buffer[2]) + 5;
                                bufferSizeUnknown = false;
                            }
                        }
                        if (bufferPointer >= bufferSize)
                        {
                            bufferWhole = true;
                            break;
                        }
                    }

                    // Break on buffer full
                    if (bufferPointer >= buffer.Length)
                    {
                        break;
                    }
                    Thread.Sleep(0);
                }
                byte[] result = null;

                if (bufferWhole)
                {

                    // Copy into return array
                    result = new byte[bufferSize];
                    System.Array.Copy(buffer, 0, result, 0, result.Length);
                }
                return result;

            }
            catch (System.Exception)
            {
                return null;
            }
        }
        #endregion
        #endregion

        #region Image File Path
        private string imageFilePathText;
        private string imageFileVersion;
        private string ImageFilePathText
        {
            // One assignment keeps three things in step: the full path used by CheckFile and
            // SendCode, the version parsed from the file name for CompareVersion, and a shortened
            // display text that fits the box width.
            set
            {
                // Store copy
                imageFilePathText = value;

                // Update version
                imageFileVersion = ExtractVersionFromPath(value);

                // Make printable
                imageFilePath.Text = Conversion.CompactPath(value, imageFilePath.Font, imageFilePath.Width);
            }
            get
            {
                return imageFilePathText;
            }
        }

        /// <summary>
        /// Opens the dialog at the last used folder and file. A cancelled dialog leaves the path
        /// unchanged.
        /// </summary>
        private void browseImageFilePath_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.CheckFileExists = true;
            fileDialog.CheckPathExists = true;
            fileDialog.DefaultExt = "bin";
            fileDialog.Filter = SRGeneral.BinFilter;
            fileDialog.FilterIndex = 0;

            try
            {
                // The stored value may be the placeholder text rather than a path; any exception
                // here just leaves the dialog at its default location.
                fileDialog.InitialDirectory = Path.GetDirectoryName(ImageFilePathText);
                fileDialog.FileName = Path.GetFileName(ImageFilePathText);
            }
            catch
            {

            }

            DialogResult dialogResult = fileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                ImageFilePathText = fileDialog.FileName;
            }
        }
        #endregion

        #region Current firmware
        /// <summary>
        /// CurrentFirmware: Set/Get
        /// </summary>
        public string CurrentFirmware
        {
            // Written by the worker in OnDoWork and read by CompareVersion; the lock covers access
            // from both threads.
            get
            {
                string result;

                lock (locker)
                {
                    result = currentFirmware;
                }

                return result;
            }
            set
            {
                lock (locker)
                {
                    currentFirmware = value;
                }
            }
        }
        private string currentFirmware;
        #endregion

        #region Version
        /// <summary>
        /// Returns "XXX.XX-XX" for null, the placeholder or a short name. CompareVersion cannot
        /// parse "XXX", so it reports UNKNOWN. Example: "YT026V01.35.bin" has only 15 characters
        /// and also gets the default.
        /// </summary>
        private string ExtractVersionFromPath(string path)
        {
            // Default to unknown version
            string result = "XXX.XX-XX";

            // Cope with null path
            if (path == null)
            {
                return result;
            }

            // Dismiss default string
            if (path == SRGeneral.SelectImagePath)
            {
                return result;
            }

            // Extract filename from path
            try
            {
                path = Path.GetFileName(path);
            }
            catch
            {
                path = string.Empty;
            }

            // Check long enough
            if (path.Length < 17)
            {
                return result;
            }

            // Construct version
            result =
                path.Substring(2, 3) + "." +
                path.Substring(9, 2) + "-" +
                path.Substring(12, 2);

            // Characters 2-4, 9-10 and 12-13 of the file name form "AAA.BB-CC". A name such as
            // "YT109V01.08-45.bin" gives "109.08-45".
            return result;
        }

        /// <summary>
        /// Parses both versions as "BBB.PP" with an optional "-SS". A differing BBB gives
        /// DIFFERENT_TYPE; otherwise PP is compared, then SS. Example: current "109.08-45" and
        /// image "109.10-02" give NEWER because 10 &gt; 8. A missing "-SS" counts as 0, and any
        /// parse failure gives UNKNOWN.
        /// </summary>
        private EFirmwareCompareResult CompareVersion
        {
            get
            {
                if ((CurrentFirmware == null) | (ImageFileVersion == null))
                {
                    return EFirmwareCompareResult.UNKNOWN;
                }

                int currentBase = 0;
                int currentPage = 0;
                int currentSub = 0;
                int imageBase = 0;
                int imagePage = 0;
                int imageSub = 0;
                try
                {

                    // Eg: 109.08-45, 026.35
                    string cfv = CurrentFirmware;
                    // Needs at least 6 characters, "BBB.PP"; the sub-version is read only when
                    // there are 9 or more.
                    if (cfv.Length < (3 + 1 + 2))
                    {
                        return EFirmwareCompareResult.UNKNOWN;
                    }

                    currentBase = int.Parse(cfv.Substring(0, 3));
                    currentPage = int.Parse(cfv.Substring(4, 2));
                    if (cfv.Length >= (3 + 1 + 2 + 1 + 2))
                    {
                        currentSub = int.Parse(cfv.Substring(7, 2));
                    }

                    // Eg: YT109V01.08-45.bin, YT026V01.35.bin
                    cfv = ImageFileVersion;
                    if (cfv.Length < (3 + 1 + 2))
                    {
                        return EFirmwareCompareResult.UNKNOWN;
                    }

                    imageBase = int.Parse(cfv.Substring(0, 3));
                    imagePage = int.Parse(cfv.Substring(4, 2));
                    if (cfv.Length >= (3 + 1 + 2 + 1 + 2))
                    {
                        imageSub = int.Parse(cfv.Substring(7, 2));
                    }
                }
                catch (System.Exception)
                {
                    return EFirmwareCompareResult.UNKNOWN;
                }

                if (imageBase != currentBase)
                {
                    return EFirmwareCompareResult.DIFFERENT_TYPE;
                }

                if (imagePage < currentPage)
                {
                    return EFirmwareCompareResult.OLDER;
                }
                else if (imagePage > currentPage)
                {
                    return EFirmwareCompareResult.NEWER;
                }
                else
                {
                    // Major versions match
                    if (imageSub < currentSub)
                    {
                        return EFirmwareCompareResult.OLDER;
                    }
                    else if (imageSub > currentSub)
                    {
                        return EFirmwareCompareResult.NEWER;
                    }
                    else
                    {
                        return EFirmwareCompareResult.SAME;
                    }
                }
            }
        }

        private string ImageFileVersion
        {
            get
            {
                return imageFileVersion;
            }
        }
        #endregion

        #region Worker thread
        /// <summary>
        /// Communication thread
        /// </summary>
        public class CommunicationThread : System.ComponentModel.BackgroundWorker
        {
            #region ECommunicationProgress enum
            /// <summary>
            /// Class to model communications progress
            /// Used by both model class and view class
            /// </summary>
            protected enum ECommunicationProgress
            {
                LOOKING,
                ABORTED_BY_USER,
                FOUND_NO,
                FOUND_YES,
                FIRMWARE_YES,
                FIRMWARE_NO,
                BATTERY_YES,
                BATTERY_NO,
                BATTERY_LOW
            }
            #endregion

            #region EFileProgress enum
            protected enum EFileProgress
            {
                UNKNOWN,
                SAME,
                OLDER,
                NEWER,
                DIFFERENT_TYPE
            }
            #endregion

            #region EProgressId enum
            /// <summary>
            /// Each instance of reporting progress is indentfied by a unique index id
            /// </summary>
			protected enum EProgressId
            {
                /// <summary>
                /// ReportProgress passes this id in ProgressPercentage, so that value is a channel
                /// id rather than a percentage.
                /// </summary>
                COMMUNICATION_PROGRESS = 0,
                FILE_PROGRESS
            }
            #endregion

            #region ECommunicationMode enum
            public enum ECommunicationMode
            {
                /// <summary>
                /// IDLE is the enum's default value, so a new worker starts as IDLE until
                /// StartInstrumentCommunicationThread sets the mode.
                /// </summary>
                IDLE,
                UPGRADING
            }
            #endregion

            #region Variables
            private ECommunicationMode communicationMode;

            private MainForm form = null;

            private object locker = new object();
            #endregion

            /// <summary>
            /// Constructor
            /// </summary>
            public CommunicationThread()
                : base()
            {
                // Without these flags, BackgroundWorker throws on ReportProgress and on
                // CancelAsync.
                WorkerReportsProgress = true;
                WorkerSupportsCancellation = true;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public CommunicationThread(MainForm formIn)
                : this()
            {
                // Store
                form = formIn;
            }

            /// <summary>
            /// CommunicationMode: Gets/Sets communication mode.
            /// </summary>
            public ECommunicationMode CommunicationMode
            {
                get
                {
                    ECommunicationMode eMode;

                    lock (locker)
                    {
                        eMode = communicationMode;
                    }

                    return eMode;
                }
                set
                {
                    lock (locker)
                    {
                        communicationMode = value;
                    }
                }
            }

            /// <summary>
            /// DelayFor: Delays a number of ms.
            /// </summary>
            public bool DelayFor(int waitMS)
            {
                // Sleeps in 10 ms steps and returns false as soon as cancellation is requested.
                // Example: 25 ms runs three sleeps (25, 15, 5).
                for (; waitMS > 0; waitMS -= 10)
                {
                    if (CancellationPending)
                    {
                        return false;
                    }

                    System.Threading.Thread.Sleep(10);
                }

                return true;
            }

            /// <summary>
            /// OnDoWork
            /// </summary>
            protected override void OnDoWork(System.ComponentModel.DoWorkEventArgs e)
            {
                // Runs on the worker thread. It reads the firmware version, asks the user
                // according to CompareVersion, checks the battery against BATTERY_CUT_OFF and only
                // then calls UpgradeFirmware. Every message box goes through
                // ShowApplicationMessageBox, which blocks until the user answers.
                if (form == null)
                {
                    e.Cancel = true;
                    return;
                }

                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                bool engineering;

                // Work out required action
                switch (CommunicationMode)
                {
                    case ECommunicationMode.IDLE:
                        break;

                    case ECommunicationMode.UPGRADING:
                        engineering = CommandLine.ParameterExists(CommandLine.ENGINEERING_MODE);

                        // Try to read the tuff firmware
                        ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.LOOKING);
                        form.CurrentFirmware = form.ReadFirmware();
                        // Engineering mode lets the sequence continue without a version.
                        // CurrentFirmware then stays null, CompareVersion gives UNKNOWN, and the
                        // unknown-firmware question is asked.
                        if ((form.CurrentFirmware != null) | engineering)
                        {
                            ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.FIRMWARE_YES);

                            // Every listed case overwrites this, so Yes applies only to a value
                            // with no case.
                            DialogResult dResult = DialogResult.Yes;
                            EFirmwareCompareResult compareResult = form.CompareVersion;
                            switch (compareResult)
                            {
                                case EFirmwareCompareResult.UNKNOWN:
                                    dResult = form.ShowApplicationMessageBox(SRGeneral.UnknownFirmwareQuestion, Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    ReportProgress((int)EProgressId.FILE_PROGRESS, EFileProgress.UNKNOWN);
                                    break;

                                case EFirmwareCompareResult.SAME:
                                    dResult = form.ShowApplicationMessageBox(SRGeneral.SameFirmwareQuestion, Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    break;

                                case EFirmwareCompareResult.NEWER:
                                    dResult = form.ShowApplicationMessageBox(SRGeneral.NewerFirmwareQuestion, Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    break;

                                case EFirmwareCompareResult.OLDER:
                                    dResult = form.ShowApplicationMessageBox(SRGeneral.OlderFirmwareQuestion, Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    ReportProgress((int)EProgressId.FILE_PROGRESS, EFileProgress.OLDER);
                                    break;

                                case EFirmwareCompareResult.DIFFERENT_TYPE:
                                    dResult = form.ShowApplicationMessageBox(SRGeneral.DifferentFirmwareQuestion, Application.ProductName + " - " + SRGeneral.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    ReportProgress((int)EProgressId.FILE_PROGRESS, EFileProgress.DIFFERENT_TYPE);
                                    break;
                            }

                            if (dResult == DialogResult.Yes)
                            {
                                double batVoltage = form.ReadBatteryVoltage();
                                // A failed read returns double.MinValue and fails both tests.
                                // Example: 4.80 V passes the first test but is below 4.88, so
                                // BATTERY_LOW is reported. Engineering mode skips both tests.
                                if (batVoltage >= 0 | engineering)
                                {
                                    ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.BATTERY_YES);

                                    if (batVoltage >= BATTERY_CUT_OFF | engineering)
                                    {
                                        // UpgradeFirmware writes its own success or failure line,
                                        // so its return value is not needed here.
                                        form.UpgradeFirmware();
                                    }
                                    else
                                    {
                                        ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.BATTERY_LOW);
                                    }
                                }
                                else
                                {
                                    ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.BATTERY_NO);
                                }
                            }
                            else
                            {
                                ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.ABORTED_BY_USER);
                            }
                        }
                        else
                        {
                            ReportProgress((int)EProgressId.COMMUNICATION_PROGRESS, ECommunicationProgress.FIRMWARE_NO);
                        }
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// BackgroundWorker raises this through the synchronization context captured at
            /// RunWorkerAsync. The worker is started from a button click, so this runs on the UI
            /// thread.
            /// </summary>
            protected override void OnProgressChanged(System.ComponentModel.ProgressChangedEventArgs e)
            {
                // Display depending on progress
                if (form != null)
                {
                    EProgressId progressId = (EProgressId)e.ProgressPercentage;

                    // Depends on mode
                    switch (progressId)
                    {
                        case EProgressId.COMMUNICATION_PROGRESS:
                            switch ((ECommunicationProgress)e.UserState)
                            {
                                case ECommunicationProgress.LOOKING:
                                    form.UpdateStatusHistory(SRGeneral.LookingForTuff, EStatusHistoryNewLine.AFTER);
                                    break;

                                case ECommunicationProgress.ABORTED_BY_USER:
                                    form.UpdateStatusHistory(SRGeneral.AbortedByUser, EStatusHistoryNewLine.AFTER);
                                    break;

                                case ECommunicationProgress.FIRMWARE_NO:
                                    form.UpdateStatusHistory(SRGeneral.TuffNotFound, EStatusHistoryNewLine.AFTER);
                                    break;

                                case ECommunicationProgress.BATTERY_NO:
                                    // A failed battery read shows the same not-found text as a
                                    // failed firmware read.
                                    form.UpdateStatusHistory(SRGeneral.TuffNotFound, EStatusHistoryNewLine.AFTER);
                                    break;

                                case ECommunicationProgress.BATTERY_LOW:
                                    form.UpdateStatusHistory(SRGeneral.BatteryTooLow(BATTERY_CUT_OFF), EStatusHistoryNewLine.AFTER);
                                    break;

                                default:
                                    break;
                            }
                            break;

                        // File comparison results produce no status text.
                        case EProgressId.FILE_PROGRESS:
                            break;

                        default:
                            break;
                    }
                }

                // Leave to base
                base.OnProgressChanged(e);
            }

            /// <summary>
            /// The mode returns to IDLE on every completion, including errors and cancellation, so
            /// OnIdle re-enables the controls and hides the progress and cancel items.
            /// CommunicationThreadComplete runs only after a normal finish.
            /// </summary>
            protected override void OnRunWorkerCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                // Reset status if running and not in error or cancel state
                if ((e.Error == null) && !e.Cancelled)
                {
                    // Only if form still exists
                    if (form != null)
                    {
                        form.CommunicationThreadComplete();
                    }
                }

                // Revert back to idle ready for next thing
                CommunicationMode = ECommunicationMode.IDLE;

                // Leave to base
                base.OnRunWorkerCompleted(e);
            }
        }
        #endregion

        #region Transfer state
        /// <summary>
        /// Static state shared across the transfer. CheckFile writes the sizes, page count and
        /// start address, and UpgradeFirmware sets path and totalBlocksSent. SendCode and
        /// SendTxBuffer use the buffers and counters. Because the fields are static, every MainForm
        /// instance shares them.
        /// </summary>
        private class TransferMembers
        {
            public static uint txSize;
            public static uint rxSize;

            public static string path = null;
            public static uint bootFSize = 0;
            /// <summary>
            /// Holds a header checksum while CheckFile runs, then each packet checksum in
            /// SendTxBuffer.
            /// </summary>
            public static uint checksum = 0;
            public static uint startAddress = 0;
            public static uint pages = 0;
            public static uint baseFSize = 0;
            /// <summary>
            /// One size for each of PAGE0 to PAGE5, which caps the page count at six.
            /// </summary>
            public static uint[] pageFSize = new uint[6];

            public static uint codeArea = 0;
            public static uint page = 0;

            /// <summary>
            /// 256 bytes is more than the largest packet, 138 bytes, so unused tail bytes stay zero
            /// after ClearTxBuffer.
            /// </summary>
            public static byte[] txBuffer = new byte[256];
            public static byte[] rxBuffer = new byte[256];
            public static uint destinationOffset = 0;
            public static uint fSize = 0;
            /// <summary>
            /// ad is the offset within the current region, addr the address sent in the packet, and
            /// block counts blocks within the region. totalBlocksSent counts blocks across all
            /// regions and drives the progress bar.
            /// </summary>
            public static uint ad = 0;
            public static uint addr = 0;
            public static uint block = 0;
            public static uint totalBlocksSent = 0;
        }

        /// <summary>
        /// CRC table
        /// </summary>
        private static readonly short[] crcTable =
            {
                0, 4129, 8258, 12387, 16516, 20645, 24774, 28903, -32504, -28375, -24246, -20117, -15988, -11859, -7730, -3601,
                4657, 528, 12915, 8786, 21173, 17044, 29431, 25302, -27847, -31976, -19589, -23718, -11331, -15460, -3073, -7202,
                9314, 13379, 1056, 5121, 25830, 29895, 17572, 21637, -23190, -19125, -31448, -27383, -6674, -2609, -14932, -10867,
                13907, 9842, 5649, 1584, 30423, 26358, 22165, 18100, -18597, -22662, -26855, -30920, -2081, -6146, -10339, -14404,
                18628, 22757, 26758, 30887, 2112, 6241, 10242, 14371, -13876, -9747, -5746, -1617, -30392, -26263, -22262, -18133,
                23285, 19156, 31415, 27286, 6769, 2640, 14899, 10770, -9219, -13348, -1089, -5218, -25735, -29864, -17605, -21734,
                27814, 31879, 19684, 23749, 11298, 15363, 3168, 7233, -4690, -625, -12820, -8755, -21206, -17141, -29336, -25271,
                32407, 28342, 24277, 20212, 15891, 11826, 7761, 3696, -97, -4162, -8227, -12292, -16613, -20678, -24743, -28808,
                -28280, -32343, -20022, -24085, -12020, -16083, -3762, -7825, 4224, 161, 12482, 8419, 20484, 16421, 28742, 24679,
                -31815, -27752, -23557, -19494, -15555, -11492, -7297, -3234, 689, 4752, 8947, 13010, 16949, 21012, 25207, 29270,
                -18966, -23093, -27224, -31351, -2706, -6833, -10964, -15091, 13538, 9411, 5280, 1153, 29798, 25671, 21540, 17413,
                -22565, -18438, -30823, -26696, -6305, -2178, -14563, -10436, 9939, 14066, 1681, 5808, 26199, 30326, 17941, 22068,
                -9908, -13971, -1778, -5841, -26168, -30231, -18038, -22101, 22596, 18533, 30726, 26663, 6336, 2273, 14466, 10403,
                -13443, -9380, -5313, -1250, -29703, -25640, -21573, -17510, 19061, 23124, 27191, 31254, 2801, 6864, 10931, 14994,
                -722, -4849, -8852, -12979, -16982, -21109, -25112, -29239, 31782, 27655, 23652, 19525, 15522, 11395, 7392, 3265,
                -4321, -194, -12451, -8324, -20581, -16454, -28711, -24584, 28183, 32310, 20053, 24180, 11923, 16050, 3793, 7920
            };

        #endregion
    }
}
