namespace MelneNo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class MainForm
    {
        private IContainer components;

        private Panel pnlMenu;

        private Button btnOverview;

        private Button btnDrivers;

        private Panel pnlOverview;

        private Label lblOperatingSystem;

        private Label lblBoardMaker;

        private Label lblProcessor;

        private Label lblRamSize;

        private Label lblGraphicsCard;

        private Label lblStorageSize;

        private Label lblLastScan;

        private Label lblOutdatedDrivers;

        private Button btnScan;

        private Label lblEdition;

        private TextBox txtLicenseKey;

        private Button btnActivate;

        private Button btnBuyPro;

        private Button btnCheckForUpdates;

        private CheckBox chkStartup;

        private Panel pnlDrivers;

        private DataGridView dgvDrivers;

        private Button btnUpdate;

        private NotifyIcon notifyIcon;

        private ContextMenuStrip ctxTray;

        private ToolStripMenuItem mnuOpen;

        private ToolStripMenuItem mnuExit;

        private Timer tmrDailyScan;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.pnlMenu = new Panel();
            this.btnOverview = new Button();
            this.btnDrivers = new Button();
            this.pnlOverview = new Panel();
            this.lblOperatingSystem = new Label();
            this.lblBoardMaker = new Label();
            this.lblProcessor = new Label();
            this.lblRamSize = new Label();
            this.lblGraphicsCard = new Label();
            this.lblStorageSize = new Label();
            this.lblLastScan = new Label();
            this.lblOutdatedDrivers = new Label();
            this.btnScan = new Button();
            this.lblEdition = new Label();
            this.txtLicenseKey = new TextBox();
            this.btnActivate = new Button();
            this.btnBuyPro = new Button();
            this.btnCheckForUpdates = new Button();
            this.chkStartup = new CheckBox();
            this.pnlDrivers = new Panel();
            this.dgvDrivers = new DataGridView();
            this.btnUpdate = new Button();
            this.notifyIcon = new NotifyIcon(this.components);
            this.ctxTray = new ContextMenuStrip(this.components);
            this.mnuOpen = new ToolStripMenuItem();
            this.mnuExit = new ToolStripMenuItem();
            this.tmrDailyScan = new Timer(this.components);
            this.pnlMenu.SuspendLayout();
            this.pnlOverview.SuspendLayout();
            this.pnlDrivers.SuspendLayout();
            ((ISupportInitialize) this.dgvDrivers).BeginInit();
            this.ctxTray.SuspendLayout();
            base.SuspendLayout();
            this.pnlMenu.BackColor = Color.FromArgb(0, 120, 215);
            this.pnlMenu.Controls.Add(this.btnOverview);
            this.pnlMenu.Controls.Add(this.btnDrivers);
            this.pnlMenu.Location = new Point(0, 0);
            this.pnlMenu.Name = "pnlMenu";
            this.pnlMenu.Size = new Size(760, 50);
            this.pnlMenu.TabIndex = 0;
            this.btnOverview.FlatAppearance.BorderSize = 0;
            this.btnOverview.FlatStyle = FlatStyle.Flat;
            this.btnOverview.ForeColor = Color.White;
            this.btnOverview.Location = new Point(0, 0);
            this.btnOverview.Name = "btnOverview";
            this.btnOverview.Size = new Size(140, 50);
            this.btnOverview.TabIndex = 0;
            this.btnOverview.Text = "Overview";
            this.btnOverview.Click += new EventHandler(this.btnOverview_Click);
            this.btnDrivers.FlatAppearance.BorderSize = 0;
            this.btnDrivers.FlatStyle = FlatStyle.Flat;
            this.btnDrivers.ForeColor = Color.White;
            this.btnDrivers.Location = new Point(140, 0);
            this.btnDrivers.Name = "btnDrivers";
            this.btnDrivers.Size = new Size(140, 50);
            this.btnDrivers.TabIndex = 1;
            this.btnDrivers.Text = "Drivers";
            this.btnDrivers.Click += new EventHandler(this.btnDrivers_Click);
            this.pnlOverview.Controls.Add(this.lblOperatingSystem);
            this.pnlOverview.Controls.Add(this.lblBoardMaker);
            this.pnlOverview.Controls.Add(this.lblProcessor);
            this.pnlOverview.Controls.Add(this.lblRamSize);
            this.pnlOverview.Controls.Add(this.lblGraphicsCard);
            this.pnlOverview.Controls.Add(this.lblStorageSize);
            this.pnlOverview.Controls.Add(this.lblLastScan);
            this.pnlOverview.Controls.Add(this.lblOutdatedDrivers);
            this.pnlOverview.Controls.Add(this.btnScan);
            this.pnlOverview.Controls.Add(this.lblEdition);
            this.pnlOverview.Controls.Add(this.txtLicenseKey);
            this.pnlOverview.Controls.Add(this.btnActivate);
            this.pnlOverview.Controls.Add(this.btnBuyPro);
            this.pnlOverview.Controls.Add(this.btnCheckForUpdates);
            this.pnlOverview.Controls.Add(this.chkStartup);
            this.pnlOverview.Location = new Point(0, 50);
            this.pnlOverview.Name = "pnlOverview";
            this.pnlOverview.Size = new Size(760, 430);
            this.pnlOverview.TabIndex = 1;
            this.lblOperatingSystem.AutoSize = true;
            this.lblOperatingSystem.Location = new Point(20, 20);
            this.lblOperatingSystem.Name = "lblOperatingSystem";
            this.lblOperatingSystem.TabIndex = 0;
            this.lblBoardMaker.AutoSize = true;
            this.lblBoardMaker.Location = new Point(20, 50);
            this.lblBoardMaker.Name = "lblBoardMaker";
            this.lblBoardMaker.TabIndex = 1;
            this.lblProcessor.AutoSize = true;
            this.lblProcessor.Location = new Point(20, 80);
            this.lblProcessor.Name = "lblProcessor";
            this.lblProcessor.TabIndex = 2;
            this.lblRamSize.AutoSize = true;
            this.lblRamSize.Location = new Point(20, 110);
            this.lblRamSize.Name = "lblRamSize";
            this.lblRamSize.TabIndex = 3;
            this.lblGraphicsCard.AutoSize = true;
            this.lblGraphicsCard.Location = new Point(20, 140);
            this.lblGraphicsCard.Name = "lblGraphicsCard";
            this.lblGraphicsCard.TabIndex = 4;
            this.lblStorageSize.AutoSize = true;
            this.lblStorageSize.Location = new Point(20, 170);
            this.lblStorageSize.Name = "lblStorageSize";
            this.lblStorageSize.TabIndex = 5;
            this.lblLastScan.AutoSize = true;
            this.lblLastScan.Location = new Point(20, 220);
            this.lblLastScan.Name = "lblLastScan";
            this.lblLastScan.TabIndex = 6;
            this.lblLastScan.Text = "Last scan: Never";
            this.lblOutdatedDrivers.AutoSize = true;
            this.lblOutdatedDrivers.Location = new Point(20, 250);
            this.lblOutdatedDrivers.Name = "lblOutdatedDrivers";
            this.lblOutdatedDrivers.TabIndex = 7;
            this.lblOutdatedDrivers.Text = "Outdated drivers: 0";
            this.btnScan.Location = new Point(20, 285);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new Size(160, 40);
            this.btnScan.TabIndex = 8;
            this.btnScan.Text = "Scan Now";
            this.btnScan.Click += new EventHandler(this.btnScan_Click);
            this.lblEdition.AutoSize = true;
            this.lblEdition.Location = new Point(420, 20);
            this.lblEdition.Name = "lblEdition";
            this.lblEdition.TabIndex = 9;
            this.lblEdition.Text = "Edition: Free";
            this.txtLicenseKey.Location = new Point(420, 50);
            this.txtLicenseKey.Name = "txtLicenseKey";
            this.txtLicenseKey.Size = new Size(210, 23);
            this.txtLicenseKey.TabIndex = 10;
            this.btnActivate.Location = new Point(640, 48);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new Size(100, 28);
            this.btnActivate.TabIndex = 11;
            this.btnActivate.Text = "Activate";
            this.btnActivate.Click += new EventHandler(this.btnActivate_Click);
            this.btnBuyPro.Location = new Point(420, 90);
            this.btnBuyPro.Name = "btnBuyPro";
            this.btnBuyPro.Size = new Size(160, 36);
            this.btnBuyPro.TabIndex = 12;
            this.btnBuyPro.Text = "Buy Pro";
            this.btnBuyPro.Click += new EventHandler(this.btnBuyPro_Click);
            this.btnCheckForUpdates.Location = new Point(420, 140);
            this.btnCheckForUpdates.Name = "btnCheckForUpdates";
            this.btnCheckForUpdates.Size = new Size(160, 36);
            this.btnCheckForUpdates.TabIndex = 13;
            this.btnCheckForUpdates.Text = "Check for updates";
            this.btnCheckForUpdates.Click += new EventHandler(this.btnCheckForUpdates_Click);
            this.chkStartup.AutoSize = true;
            this.chkStartup.Location = new Point(420, 195);
            this.chkStartup.Name = "chkStartup";
            this.chkStartup.TabIndex = 14;
            this.chkStartup.Text = "Run at start-up";
            this.chkStartup.CheckedChanged += new EventHandler(this.chkStartup_CheckedChanged);
            this.pnlDrivers.Controls.Add(this.dgvDrivers);
            this.pnlDrivers.Controls.Add(this.btnUpdate);
            this.pnlDrivers.Location = new Point(0, 50);
            this.pnlDrivers.Name = "pnlDrivers";
            this.pnlDrivers.Size = new Size(760, 430);
            this.pnlDrivers.TabIndex = 2;
            this.pnlDrivers.Visible = false;
            this.dgvDrivers.AllowUserToAddRows = false;
            this.dgvDrivers.AllowUserToDeleteRows = false;
            this.dgvDrivers.Location = new Point(10, 10);
            this.dgvDrivers.Name = "dgvDrivers";
            this.dgvDrivers.RowHeadersVisible = false;
            this.dgvDrivers.Size = new Size(740, 360);
            this.dgvDrivers.TabIndex = 0;
            this.btnUpdate.Location = new Point(590, 380);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(160, 40);
            this.btnUpdate.TabIndex = 1;
            this.btnUpdate.Text = "Update Selected";
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            this.notifyIcon.ContextMenuStrip = this.ctxTray;
            this.notifyIcon.Icon = (Icon) resources.GetObject("$this.Icon");
            this.notifyIcon.Text = "MelneNo";
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new EventHandler(this.mnuOpen_Click);
            this.ctxTray.Items.AddRange(new ToolStripItem[] { this.mnuOpen, this.mnuExit });
            this.ctxTray.Name = "ctxTray";
            this.mnuOpen.Name = "mnuOpen";
            this.mnuOpen.Text = "Open";
            this.mnuOpen.Click += new EventHandler(this.mnuOpen_Click);
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.Text = "Exit";
            this.mnuExit.Click += new EventHandler(this.mnuExit_Click);
            this.tmrDailyScan.Enabled = true;
            this.tmrDailyScan.Interval = 86400000;
            this.tmrDailyScan.Tick += new EventHandler(this.btnScan_Click);
            base.AutoScaleDimensions = new SizeF(7f, 15f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(760, 480);
            base.Controls.Add(this.pnlMenu);
            base.Controls.Add(this.pnlOverview);
            base.Controls.Add(this.pnlDrivers);
            this.Font = new Font("Microsoft Sans Serif", 10f);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "MainForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MelneNo";
            base.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.pnlMenu.ResumeLayout(false);
            this.pnlOverview.ResumeLayout(false);
            this.pnlOverview.PerformLayout();
            this.pnlDrivers.ResumeLayout(false);
            ((ISupportInitialize) this.dgvDrivers).EndInit();
            this.ctxTray.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
