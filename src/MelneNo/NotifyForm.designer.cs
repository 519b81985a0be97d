namespace MelneNo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using MelneNo.Properties;

    public class NotifyForm : Form
    {
        private MainForm mainForm;
        private string notifType;
        private IContainer components;

        private Button btnUpdateAll;

        private PictureBox pctTitlebar;

        private PictureBox pctLogo;

        private PictureBox pctClose;

        private Label lblOutdatedDrivers;

        private PictureBox pctNotfAlert;

        private Label lblStatus;

        private Label lblAttention;

        private Label lblLastScan;

        private PictureBox pctGreenArrow;

        private LinkLabel lnkRecommendedAct;
        public NotifyForm(MainForm main, string type)
        {
            InitializeComponent();
            this.mainForm = main;
            this.notifType = type;
        }

        private void NotifyForm_Load(object sender, EventArgs e)
        {
            try
            {
                Screen primaryScreen = Screen.PrimaryScreen;
                int left = primaryScreen.WorkingArea.Right - base.Width - 2;
                int top = primaryScreen.WorkingArea.Bottom - base.ClientRectangle.Height - 5;
                base.Location = new Point(left, top);
                base.TopMost = true;

                this.pctLogo.Parent = this.pctTitlebar;
                this.pctClose.Parent = this.pctTitlebar;

                string last_scan_date = "Never";
                if (!string.IsNullOrEmpty(AppProperties.GetAppRegString("last_scan_date", true)))
                {
                    last_scan_date = " Last scan: " + Convert.ToDateTime(AppProperties.GetAppRegString("last_scan_date", true)).ToString("ddd , dd MMM HH:mm:ss");
                }
                this.lblLastScan.Text = last_scan_date;
                if (this.mainForm.outdatedDrivers > 1)
                {
                    this.lblOutdatedDrivers.Text = this.mainForm.outdatedDrivers + " Drivers Outdated";
                }
                else
                {
                    this.lblOutdatedDrivers.Text = " 1 Driver Outdated";
                }
            }
            catch
            {
            }
        }

        private void pctClose_Click(object sender, EventArgs e)
        {
            this.CloseForm();
        }

        private void CloseForm()
        {
            try
            {
                this.mainForm.frmNotify = null;
                base.Close();
            }
            catch
            {
            }
        }

        private void btnUpdateAll_Click(object sender, EventArgs e)
        {
            try
            {
                this.mainForm.bShowHideClickedOnce = true;
                this.mainForm.Visible = true;
                this.mainForm.btnDrivers_Click(null, null);
                if (this.mainForm.WindowState == FormWindowState.Minimized)
                {
                    this.mainForm.WindowState = FormWindowState.Normal;
                }
                this.CloseForm();
            }
            catch
            {
            }
        }

        private void lnkRecommendedAct_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                this.mainForm.bShowHideClickedOnce = true;
                this.mainForm.Visible = true;
                this.mainForm.btnOverview_Click(null, null);
                if (this.mainForm.WindowState == FormWindowState.Minimized)
                {
                    this.mainForm.WindowState = FormWindowState.Normal;
                }
                this.CloseForm();
            }
            catch
            {
            }
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NotifyForm));
            this.btnUpdateAll = new Button();
            this.lblOutdatedDrivers = new Label();
            this.lblStatus = new Label();
            this.lblAttention = new Label();
            this.lblLastScan = new Label();
            this.pctGreenArrow = new PictureBox();
            this.pctNotfAlert = new PictureBox();
            this.pctClose = new PictureBox();
            this.pctLogo = new PictureBox();
            this.pctTitlebar = new PictureBox();
            this.lnkRecommendedAct = new LinkLabel();
            ((ISupportInitialize) this.pctGreenArrow).BeginInit();
            ((ISupportInitialize) this.pctNotfAlert).BeginInit();
            ((ISupportInitialize) this.pctClose).BeginInit();
            ((ISupportInitialize) this.pctLogo).BeginInit();
            ((ISupportInitialize) this.pctTitlebar).BeginInit();
            base.SuspendLayout();
            this.btnUpdateAll.BackColor = Color.FromArgb(0, 120, 215);
            this.btnUpdateAll.FlatAppearance.BorderSize = 0;
            this.btnUpdateAll.FlatStyle = FlatStyle.Flat;
            this.btnUpdateAll.Font = new Font("Microsoft Sans Serif", 14f);
            this.btnUpdateAll.ForeColor = Color.White;
            this.btnUpdateAll.Location = new Point(57, 209);
            this.btnUpdateAll.Margin = new Padding(0);
            this.btnUpdateAll.Name = "btnUpdateAll";
            this.btnUpdateAll.Size = new Size(260, 60);
            this.btnUpdateAll.TabIndex = 1;
            this.btnUpdateAll.Text = "Update All Drivers";
            this.btnUpdateAll.UseVisualStyleBackColor = false;
            this.btnUpdateAll.Click += new EventHandler(this.btnUpdateAll_Click);
            this.lblOutdatedDrivers.BackColor = Color.White;
            this.lblOutdatedDrivers.Font = new Font("Microsoft Sans Serif", 13f, FontStyle.Bold);
            this.lblOutdatedDrivers.ForeColor = Color.FromArgb(255, 126, 0);
            this.lblOutdatedDrivers.Location = new Point(117, 128);
            this.lblOutdatedDrivers.Margin = new Padding(4, 0, 4, 0);
            this.lblOutdatedDrivers.Name = "lblOutdatedDrivers";
            this.lblOutdatedDrivers.Size = new Size(200, 20);
            this.lblOutdatedDrivers.TabIndex = 7;
            this.lblOutdatedDrivers.Text = "15 Drivers Outdated";
            this.lblOutdatedDrivers.TextAlign = ContentAlignment.MiddleLeft;
            this.lblStatus.AutoSize = true;
            this.lblStatus.BackColor = Color.White;
            this.lblStatus.Font = new Font("Microsoft Sans Serif", 13f);
            this.lblStatus.Location = new Point(59, 128);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(66, 22);
            this.lblStatus.TabIndex = 9;
            this.lblStatus.Text = "Status:";
            this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            this.lblAttention.AutoSize = true;
            this.lblAttention.BackColor = Color.White;
            this.lblAttention.Font = new Font("Microsoft Sans Serif", 15f);
            this.lblAttention.ForeColor = Color.Black;
            this.lblAttention.Location = new Point(57, 54);
            this.lblAttention.Name = "lblAttention";
            this.lblAttention.Size = new Size(149, 25);
            this.lblAttention.TabIndex = 10;
            this.lblAttention.Text = "Action required!";
            this.lblAttention.TextAlign = ContentAlignment.MiddleLeft;
            this.lblLastScan.AutoSize = true;
            this.lblLastScan.BackColor = Color.White;
            this.lblLastScan.ForeColor = Color.DimGray;
            this.lblLastScan.Location = new Point(55, 79);
            this.lblLastScan.Name = "lblLastScan";
            this.lblLastScan.Size = new Size(247, 20);
            this.lblLastScan.TabIndex = 11;
            this.lblLastScan.Text = "Last scan: Wed , Feb 26 04:16:05";
            this.lblLastScan.TextAlign = ContentAlignment.MiddleLeft;
            this.pctGreenArrow.BackColor = Color.White;
            this.pctGreenArrow.Image = Resources.notification_background;
            this.pctGreenArrow.Location = new Point(6, 33);
            this.pctGreenArrow.Name = "pctGreenArrow";
            this.pctGreenArrow.Size = new Size(366, 198);
            this.pctGreenArrow.TabIndex = 12;
            this.pctGreenArrow.TabStop = false;
            this.pctNotfAlert.BackColor = Color.White;
            this.pctNotfAlert.Image = Resources.warning;
            this.pctNotfAlert.Location = new Point(13, 58);
            this.pctNotfAlert.Name = "pctNotfAlert";
            this.pctNotfAlert.Size = new Size(38, 38);
            this.pctNotfAlert.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pctNotfAlert.TabIndex = 8;
            this.pctNotfAlert.TabStop = false;
            this.pctClose.BackColor = Color.Transparent;
            this.pctClose.Cursor = Cursors.Hand;
            this.pctClose.Image = Resources.close_notif;
            this.pctClose.Location = new Point(345, 12);
            this.pctClose.Margin = new Padding(3, 4, 3, 4);
            this.pctClose.Name = "pctClose";
            this.pctClose.Size = new Size(20, 20);
            this.pctClose.TabIndex = 6;
            this.pctClose.TabStop = false;
            this.pctClose.Click += new EventHandler(this.pctClose_Click);
            this.pctLogo.BackColor = Color.Transparent;
            this.pctLogo.Image = Resources.vdb_logo_notif;
            this.pctLogo.Location = new Point(4, 5);
            this.pctLogo.Margin = new Padding(3, 4, 3, 4);
            this.pctLogo.Name = "pctLogo";
            this.pctLogo.Size = new Size(213, 32);
            this.pctLogo.TabIndex = 5;
            this.pctLogo.TabStop = false;
            this.pctTitlebar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pctTitlebar.BackColor = Color.FromArgb(0, 120, 215);
            this.pctTitlebar.Location = new Point(0, 0);
            this.pctTitlebar.Margin = new Padding(3, 4, 3, 4);
            this.pctTitlebar.Name = "pctTitlebar";
            this.pctTitlebar.Size = new Size(373, 40);
            this.pctTitlebar.TabIndex = 3;
            this.pctTitlebar.TabStop = false;
            this.lnkRecommendedAct.AutoSize = true;
            this.lnkRecommendedAct.BackColor = Color.White;
            this.lnkRecommendedAct.ForeColor = Color.DimGray;
            this.lnkRecommendedAct.LinkArea = new LinkArea(20, 28);
            this.lnkRecommendedAct.LinkColor = Color.DodgerBlue;
            this.lnkRecommendedAct.Location = new Point(60, 100);
            this.lnkRecommendedAct.Name = "lnkRecommendedAct";
            this.lnkRecommendedAct.Size = new Size(252, 24);
            this.lnkRecommendedAct.TabIndex = 13;
            this.lnkRecommendedAct.TabStop = true;
            this.lnkRecommendedAct.Text = "Recommended Action: Scan Now";
            this.lnkRecommendedAct.TextAlign = ContentAlignment.MiddleLeft;
            this.lnkRecommendedAct.UseCompatibleTextRendering = true;
            this.lnkRecommendedAct.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkRecommendedAct_LinkClicked);
            base.AutoScaleDimensions = new SizeF(9f, 20f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(371, 298);
            base.ControlBox = false;
            base.Controls.Add(this.lblOutdatedDrivers);
            base.Controls.Add(this.lnkRecommendedAct);
            base.Controls.Add(this.lblLastScan);
            base.Controls.Add(this.lblAttention);
            base.Controls.Add(this.lblStatus);
            base.Controls.Add(this.pctNotfAlert);
            base.Controls.Add(this.pctClose);
            base.Controls.Add(this.pctLogo);
            base.Controls.Add(this.pctTitlebar);
            base.Controls.Add(this.btnUpdateAll);
            base.Controls.Add(this.pctGreenArrow);
            this.Font = new Font("Microsoft Sans Serif", 12f);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Margin = new Padding(4, 5, 4, 5);
            base.Name = "NotifyForm";
            base.Load += new EventHandler(this.NotifyForm_Load);
            ((ISupportInitialize) this.pctGreenArrow).EndInit();
            ((ISupportInitialize) this.pctNotfAlert).EndInit();
            ((ISupportInitialize) this.pctClose).EndInit();
            ((ISupportInitialize) this.pctLogo).EndInit();
            ((ISupportInitialize) this.pctTitlebar).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
