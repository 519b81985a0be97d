namespace MelneNo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using MelneNo.Properties;

    public class MinimizeForm : Form
    {
        public bool dontAskAgain;

        public bool keepRunningInBackground;
        public bool pressedOneButton;
        private IContainer components;

        private Button btnNO;

        private Button btnYES;

        private CheckBox chkDontAskAgain;

        private TextBox txtQuestion;

        private PictureBox pctInfo;

        public MinimizeForm()
        {
            this.InitializeComponent();
        }

        private void btnYES_Click(object sender, EventArgs e)
        {
            this.keepRunningInBackground = true;
            this.pressedOneButton = true;
            this.Close();
        }

        private void chkDontAskAgain_CheckedChanged(object sender, EventArgs e)
        {
            this.dontAskAgain = this.chkDontAskAgain.Checked;
        }

        private void btnNO_Click(object sender, EventArgs e)
        {
            this.pressedOneButton = true;
            this.Close();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MinimizeForm));
            this.btnNO = new Button();
            this.btnYES = new Button();
            this.chkDontAskAgain = new CheckBox();
            this.txtQuestion = new TextBox();
            this.pctInfo = new PictureBox();
            ((ISupportInitialize) this.pctInfo).BeginInit();
            base.SuspendLayout();
            this.btnNO.BackColor = SystemColors.ControlDark;
            this.btnNO.FlatAppearance.BorderSize = 0;
            this.btnNO.FlatStyle = FlatStyle.Flat;
            this.btnNO.Font = new Font("Microsoft Sans Serif", 10f);
            this.btnNO.ForeColor = Color.White;
            this.btnNO.Location = new Point(22, 179);
            this.btnNO.Margin = new Padding(0);
            this.btnNO.Name = "btnNO";
            this.btnNO.Size = new Size(124, 42);
            this.btnNO.TabIndex = 0;
            this.btnNO.Text = "NO";
            this.btnNO.UseVisualStyleBackColor = false;
            this.btnNO.Click += new EventHandler(this.btnNO_Click);
            this.btnYES.BackColor = Color.FromArgb(32, 150, 0);
            this.btnYES.FlatAppearance.BorderSize = 0;
            this.btnYES.FlatStyle = FlatStyle.Flat;
            this.btnYES.Font = new Font("Microsoft Sans Serif", 10f);
            this.btnYES.ForeColor = Color.White;
            this.btnYES.Location = new Point(458, 179);
            this.btnYES.Margin = new Padding(0);
            this.btnYES.Name = "btnYES";
            this.btnYES.Size = new Size(124, 42);
            this.btnYES.TabIndex = 1;
            this.btnYES.Text = "YES";
            this.btnYES.UseVisualStyleBackColor = false;
            this.btnYES.Click += new EventHandler(this.btnYES_Click);
            this.chkDontAskAgain.AutoSize = true;
            this.chkDontAskAgain.Location = new Point(70, 100);
            this.chkDontAskAgain.Name = "chkDontAskAgain";
            this.chkDontAskAgain.Size = new Size(100, 17);
            this.chkDontAskAgain.TabIndex = 2;
            this.chkDontAskAgain.Text = "Don't ask again";
            this.chkDontAskAgain.UseVisualStyleBackColor = true;
            this.chkDontAskAgain.CheckedChanged += new EventHandler(this.chkDontAskAgain_CheckedChanged);
            this.txtQuestion.BackColor = SystemColors.Control;
            this.txtQuestion.BorderStyle = BorderStyle.None;
            this.txtQuestion.Font = new Font("Microsoft Sans Serif", 14f);
            this.txtQuestion.Location = new Point(73, 24);
            this.txtQuestion.Multiline = true;
            this.txtQuestion.Name = "txtQuestion";
            this.txtQuestion.ReadOnly = true;
            this.txtQuestion.Size = new Size(449, 49);
            this.txtQuestion.TabIndex = 3;
            this.txtQuestion.Text = "Keep MelneNo running in the background so it can continue checking for drivers updates?";
            this.pctInfo.Image = Resources.info;
            this.pctInfo.Location = new Point(23, 26);
            this.pctInfo.Margin = new Padding(0);
            this.pctInfo.Name = "pctInfo";
            this.pctInfo.Size = new Size(38, 38);
            this.pctInfo.TabIndex = 4;
            this.pctInfo.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            base.ClientSize = new Size(603, 240);
            base.Controls.Add(this.pctInfo);
            base.Controls.Add(this.txtQuestion);
            base.Controls.Add(this.chkDontAskAgain);
            base.Controls.Add(this.btnYES);
            base.Controls.Add(this.btnNO);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MinimizeForm";
            base.ShowInTaskbar = false;
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MelneNo - Minimize";
            ((ISupportInitialize) this.pctInfo).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
