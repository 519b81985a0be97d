/*
 * Gathers facts about the machine, checks its installed drivers against a remote catalog and
 * installs the updates the user picks. The constructor builds the driver table that the grid
 * shows, starts the pipe listener and queues StartUp, which checks the edition and then scans. The
 * Scan button and the daily timer (86,400,000 ms) run the same scan. A scan fills dtDrivers from
 * WMI, passes the table through AppAPI for catalog data, then marks rows outdated and selected.
 * Update installs the selected outdated rows, reports the results through AppAPI and recounts
 * outdatedDrivers. When the user closes the window, it can hide instead of quitting, by a stored
 * answer or one it asks for.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace MelneNo
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Starts false and is only read in this class: ShowEdition shows it, and btnUpdate_Click
        /// limits a false edition to one driver.
        /// </summary>
        public static bool premiumVersion = false;
        public static string apiver = "1";
        /// <summary>
        /// Program's PipeClient sends to the same name, so a second start reaches this instance's
        /// listener.
        /// </summary>
        public static string pipeName = "MelneNo";

        /// <summary>
        /// The DriverStatus cells hold these exact strings, and the outdated checks compare against
        /// them, so both sides must use the constants.
        /// </summary>
        public struct DRIVER_STATUS
        {
            public const string UpdateAvailable = "Update available";
            public const string UpToDate = "Up to date";
        }

        /// <summary>
        /// Reset to zero and recounted by each scan and each update, then shown in
        /// lblOutdatedDrivers. A scan also stores it in the registry.
        /// </summary>
        public int outdatedDrivers = 0;
        /// <summary>
        /// Set when a scan run while the window is hidden finds outdated drivers. While it is
        /// non-null no further notification opens, and this class never clears it.
        /// </summary>
        public NotifyForm frmNotify;
        /// <summary>
        /// Read by SetVisibleCore: while it is false, every attempt to show the form is turned into
        /// a hide.
        /// </summary>
        public bool bShowHideClickedOnce = false;
        /// <summary>
        /// Set by the tray Exit item so that FormClosing lets the close through without asking.
        /// </summary>
        private bool exitApp = false;
        /// <summary>
        /// One row per device. Scans and updates both rewrite its cells in place.
        /// </summary>
        private DataTable dtDrivers;
        private PipeServer pipeServer;

        public MainForm(bool minimized)
        {
            // A minimized start leaves the gate false, so the window stays in the tray until
            // ShowMainWindow opens it.
            this.bShowHideClickedOnce = !minimized;
            InitializeComponent();

            this.lblOperatingSystem.Text = "Operating System: " + AppProperties.GetWMIOperatingSystem();
            this.lblBoardMaker.Text = "Board Maker: " + AppProperties.GetWMIBoardMaker();
            this.lblProcessor.Text = "Processor: " + AppProperties.GetWMIProcessorMaker();
            this.lblRamSize.Text = "RAM: " + AppProperties.GetWMIRamSize();
            this.lblGraphicsCard.Text = "Graphics Card: " + AppProperties.GetWMIGraphicsCard();
            this.lblStorageSize.Text = "Storage: " + AppProperties.GetStorageSize();
            // Start-up counts as on whenever GetStartup returns any non-empty string.
            this.chkStartup.Checked = AppProperties.GetStartup() != "";

            this.dtDrivers = new DataTable("Drivers");
            // The false default means rows added by the WMI read begin unticked, and
            // IsSelectedOutdated can always cast the cell to bool.
            this.dtDrivers.Columns.Add("Selected", typeof(bool)).DefaultValue = false;
            foreach (string column in new string[] { "DeviceName", "Manufacturer", "OldVersion", "OldReleaseDate", "NewVersion", "NewReleaseDate", "DriverStatus", "DeviceID", "DownloadUrl", "InfPath", "MainID", "InstallStatusCode", "Errmsg" })
            {
                this.dtDrivers.Columns.Add(column);
            }
            // With DeviceID as the primary key, the table rejects a second row that has the same
            // DeviceID.
            this.dtDrivers.PrimaryKey = new DataColumn[] { this.dtDrivers.Columns["DeviceID"] };
            this.dgvDrivers.DataSource = this.dtDrivers;

            // The handle lets the pipe and the start-up work reach this thread while the window is hidden.
            CreateHandle();
            this.pipeServer = new PipeServer();
            this.pipeServer.PipeMessage += new DelegateMessage(this.PipeServer_PipeMessage);
            this.pipeServer.Listen(pipeName);
            // Queued rather than called, so the edition check and the first scan run on the form's
            // thread once the message loop is pumping.
            BeginInvoke(new MethodInvoker(this.StartUp));
        }

        public static string GetApplicationVersion()
        {
            return typeof(MainForm).Assembly.GetName().Version.ToString();
        }

        public static string GetOSVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public static string GetSysArchitecture()
        {
            // Reflects the operating system, not the bitness of this process.
            return Environment.Is64BitOperatingSystem ? "64" : "32";
        }

        protected override void SetVisibleCore(bool value)
        {
            // Application.Run's first show passes through here, so a minimized start stays hidden
            // until the gate is set.
            base.SetVisibleCore(this.bShowHideClickedOnce && value);
        }

        private void StartUp()
        {
            // A failing edition check is swallowed so that the first scan below still runs.
            try
            {
                string error = "";
                // The error text is not read. ShowEdition then shows whatever state this call left
                // behind.
                AppProperties.IsPremiumVersion(ref error);
                ShowEdition();
            }
            catch
            {
            }
            btnScan_Click(null, null);
        }

        private void ShowEdition()
        {
            // The free edition wins: IsTrial is consulted only when premiumVersion is true.
            if (!premiumVersion)
            {
                this.lblEdition.Text = "Edition: Free";
            }
            else if (AppProperties.IsTrial)
            {
                this.lblEdition.Text = "Edition: Trial, " + AppProperties.TrialDays + " days left";
            }
            else
            {
                this.lblEdition.Text = "Edition: Pro, expires " + AppProperties.ExpiresAt;
            }
        }

        private DialogResult ShowMessage(string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            using (new CenterWinDialog(this))
            {
                // Every message from this form goes through here, owned by the form and with the
                // same caption.
                return MessageBox.Show(this, text, "MelneNo", buttons);
            }
        }

        private void ShowMainWindow()
        {
            // The gate must be set before Visible, or SetVisibleCore would hide the window again.
            // Normal restores it from minimized.
            this.bShowHideClickedOnce = true;
            base.Visible = true;
            base.WindowState = FormWindowState.Normal;
            base.Activate();
        }

        private void PipeServer_PipeMessage(string message)
        {
            if (message == "show")
            {
                // BeginInvoke posts the window work onto the form's thread whatever thread
                // PipeServer raises this on. Any message other than "show" is ignored.
                BeginInvoke(new MethodInvoker(this.ShowMainWindow));
            }
        }

        public void btnOverview_Click(object sender, EventArgs e)
        {
            this.pnlDrivers.Visible = false;
            this.pnlOverview.Visible = true;
        }

        public void btnDrivers_Click(object sender, EventArgs e)
        {
            this.pnlOverview.Visible = false;
            this.pnlDrivers.Visible = true;
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing first drops the rows of devices that are gone. Every remaining status
                // is rebuilt below.
                this.dtDrivers.Clear();
                AppProperties.GetWMIDrivers(this.dtDrivers);
                string error = "";
                XmlDocument doc = new XmlDocument();
                // The request is built from the WMI rows, and the response is parsed back into the
                // same table, with any failure reported through error.
                AppAPI.XMLCatalogRequest(doc, this.dtDrivers);
                AppAPI.XMLCatalogResponse(doc, ref error, this.dtDrivers);
                // On an error, the count, the labels and the registry keep the values from the
                // previous scan.
                if (error != "")
                {
                    ShowMessage(error);
                    return;
                }

                this.outdatedDrivers = 0;
                foreach (DataRow dr in this.dtDrivers.Rows)
                {
                    string newVersion = dr["NewVersion"].ToString();
                    string oldVersion = dr["OldVersion"].ToString();
                    Version vNew, vOld;
                    // When both strings parse as Version they are compared numerically, so "10.2"
                    // beats "9.8". Otherwise any non-empty NewVersion that differs as text counts,
                    // such as "v2" against "1.0". An empty NewVersion is never newer.
                    bool newer = Version.TryParse(newVersion, out vNew) && Version.TryParse(oldVersion, out vOld) ? vNew > vOld : newVersion != "" && newVersion != oldVersion;
                    // A registry value equal to NewVersion, as btnUpdate_Click writes after a
                    // successful install, keeps the row up to date even if WMI still reports the
                    // old version.
                    bool outdated = newer && AppProperties.ReadInstalledDriverVersionFromRegistry(dr["DeviceID"].ToString()) != newVersion;
                    dr["DriverStatus"] = outdated ? DRIVER_STATUS.UpdateAvailable : DRIVER_STATUS.UpToDate;
                    // Outdated rows start ticked, so Update acts on them unless the user unticks
                    // them.
                    dr["Selected"] = outdated;
                    if (outdated)
                    {
                        this.outdatedDrivers++;
                    }
                }
                DateTime lastScanDate = DateTime.Now;
                // Stored in the sortable form, which NotifyForm reads back in any culture.
                AppProperties.SetAppRegString("last_scan_date", lastScanDate.ToString("s"));
                AppProperties.SetAppRegString("nbr_outdt_drvs", this.outdatedDrivers.ToString());
                // The label uses the current culture's date format, unlike the stored value.
                this.lblLastScan.Text = "Last scan: " + lastScanDate;
                this.lblOutdatedDrivers.Text = "Outdated drivers: " + this.outdatedDrivers;
                AppAnalytics.SendPixel("scan", this.outdatedDrivers.ToString());

                // Notifies only while running hidden, and at most once per process, since
                // frmNotify is never cleared.
                if (this.outdatedDrivers > 0 && !base.Visible && this.frmNotify == null)
                {
                    this.frmNotify = new NotifyForm(this, "outdated");
                    this.frmNotify.Show();
                }
            }
            catch
            {
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits a checkbox the user is still editing, so its Selected value is seen
                // below.
                this.dgvDrivers.EndEdit();
                if (!premiumVersion)
                {
                    // A value of "101" from this registry read blocks any further free update.
                    if (AppProperties.ReadInstalledOneNonPremiumDriverFromRegistry() == "101")
                    {
                        ShowMessage("The free version of MelneNo updates one driver. Click Buy Pro to update all your drivers.");
                        return;
                    }
                    // Only the first selected outdated row, in table order, stays ticked. With
                    // three ticked, the second and third are unticked before any install.
                    bool first = true;
                    foreach (DataRow dr in this.dtDrivers.Rows)
                    {
                        if (IsSelectedOutdated(dr))
                        {
                            dr["Selected"] = first;
                            first = false;
                        }
                    }
                }

                // Each install, download and pnputil included, finishes before the next one
                // starts.
                foreach (DataRow dr in this.dtDrivers.Rows)
                {
                    if (IsSelectedOutdated(dr))
                    {
                        InstallDriver(dr);
                    }
                }

                string error = "";
                XmlDocument doc = new XmlDocument();
                // Built from the table after InstallDriver has filled in InstallStatusCode and
                // Errmsg for every attempted row.
                AppAPI.XMLInstallationStatusRequest(doc, this.dtDrivers);
                AppAPI.XMLInstallationStatusResponse(doc, ref error);

                int installed = 0;
                string message = "";
                this.outdatedDrivers = 0;
                foreach (DataRow dr in this.dtDrivers.Rows)
                {
                    // The rows still selected and outdated here are exactly the ones attempted.
                    // Code "0" is success. Any other code, "-1" from an exception included, adds a
                    // line of the form "DeviceName: Errmsg".
                    if (IsSelectedOutdated(dr))
                    {
                        if (dr["InstallStatusCode"].ToString() == "0")
                        {
                            AppProperties.WriteInstalledDriverVersionToRegistry(dr["DeviceID"].ToString(), dr["NewVersion"].ToString());
                            dr["DriverStatus"] = DRIVER_STATUS.UpToDate;
                            dr["Selected"] = false;
                            installed++;
                        }
                        else
                        {
                            message += Environment.NewLine + dr["DeviceName"] + ": " + dr["Errmsg"];
                        }
                    }
                    // Counts every row still marked outdated, ticked or not, so failed rows and
                    // unticked rows both stay in the count.
                    if (dr["DriverStatus"].ToString() == DRIVER_STATUS.UpdateAvailable)
                    {
                        this.outdatedDrivers++;
                    }
                }
                // The free edition records its one use only after a success, so a failed attempt
                // can be tried again.
                if (!premiumVersion && installed > 0)
                {
                    AppProperties.WriteInstalledOneNonPremiumDriverToRegistry();
                }
                this.lblOutdatedDrivers.Text = "Outdated drivers: " + this.outdatedDrivers;
                AppAnalytics.SendPixel("update", installed.ToString());
                // An error from the status report replaces the summary, and the per-driver lines
                // are then not shown.
                ShowMessage(error != "" ? error : installed + " driver(s) updated." + message);
            }
            catch
            {
            }
        }

        private static bool IsSelectedOutdated(DataRow dr)
        {
            return (bool)dr["Selected"] && dr["DriverStatus"].ToString() == DRIVER_STATUS.UpdateAvailable;
        }

        /// <summary>
        /// Downloads the driver's zip into a folder of its own, unpacks it and installs its inf with
        /// pnputil, whose exit code and, on failure, output fill the row.
        /// </summary>
        private static void InstallDriver(DataRow dr)
        {
            try
            {
                // A new Guid folder for each install keeps drivers apart. The zip sits beside that
                // folder as "<guid>.zip", not inside the folder it is extracted into.
                string folder = Path.Combine(Path.GetTempPath(), "MelneNo", Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                string zip = folder + ".zip";
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(dr["DownloadUrl"].ToString(), zip);
                }
                ZipFile.ExtractToDirectory(zip, folder);

                // InfPath is taken as relative to the extracted folder, and the full path is
                // quoted so that spaces survive.
                ProcessStartInfo psi = new ProcessStartInfo("pnputil", "/add-driver \"" + Path.Combine(folder, dr["InfPath"].ToString()) + "\" /install");
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                using (Process process = Process.Start(psi))
                {
                    // Reading stdout to the end before WaitForExit stops pnputil from stalling on
                    // a full redirected output buffer.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    dr["InstallStatusCode"] = process.ExitCode.ToString();
                    dr["Errmsg"] = process.ExitCode == 0 ? "" : output.Trim();
                }
            }
            catch (Exception ex)
            {
                // "-1" marks a failure outside pnputil's exit code, such as a download, extract or
                // start error, with the exception text as the message.
                dr["InstallStatusCode"] = "-1";
                dr["Errmsg"] = ex.Message;
            }
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {
                string message = "";
                string error = "";
                string key = this.txtLicenseKey.Text.Trim();
                XmlDocument doc = new XmlDocument();
                AppAPI.XMLLicenseRequest(doc, key);
                // The form is handed to the parser, and ShowEdition runs only afterwards, so the
                // label reflects whatever state the response left.
                AppAPI.XMLLicenseResponse(ref message, ref error, key, doc, this);
                ShowEdition();
                ShowMessage(error != "" ? error : message);
            }
            catch
            {
            }
        }

        private void btnBuyPro_Click(object sender, EventArgs e)
        {
            try
            {
                // GetBuyProExtraData is appended to the query string as it is returned.
                Process.Start("https://www.appservice.example/buy.php?s=" + AppProperties.GetBuyProExtraData());
            }
            catch
            {
            }
        }

        private void btnCheckForUpdates_Click(object sender, EventArgs e)
        {
            try
            {
                string version = GetApplicationVersion();
                string error = "";
                string url = "";
                bool askupdate = false;
                XmlDocument doc = new XmlDocument();
                AppAPI.XMLCheckForUpdatesRequest(doc);
                // version starts as this app's own version and is passed by ref, so the version
                // named in the prompt is whatever the response leaves there.
                AppAPI.XMLCheckForUpdatesResponse(ref version, ref error, ref url, ref askupdate, doc);
                if (error != "")
                {
                    ShowMessage(error);
                }
                else if (!askupdate)
                {
                    ShowMessage("MelneNo is up to date.");
                }
                else if (ShowMessage("MelneNo " + version + " is available. Open the download page?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Process.Start(url);
                }
            }
            catch
            {
            }
        }

        private void chkStartup_CheckedChanged(object sender, EventArgs e)
        {
            // When the constructor finds a start-up entry, setting Checked to true fires this
            // handler and calls SetStartup(true) once more.
            try
            {
                AppProperties.SetStartup(this.chkStartup.Checked);
            }
            catch
            {
            }
        }

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            ShowMainWindow();
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            // The flag is set before Application.Exit raises FormClosing, so no prompt appears.
            this.exitApp = true;
            Application.Exit();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Only a user close, such as the title-bar button or Alt+F4, is intercepted. Exit,
                // shutdown and other reasons close normally.
                if (this.exitApp || e.CloseReason != CloseReason.UserClosing)
                {
                    return;
                }
                // A stored "1" hides the window and "0" closes it. An empty or missing value asks
                // through MinimizeForm.
                string answer = AppProperties.GetAppRegString("run_in_background");
                if (string.IsNullOrEmpty(answer))
                {
                    using (MinimizeForm frmMinimize = new MinimizeForm())
                    {
                        frmMinimize.ShowDialog(this);
                        // Leaving the dialog without pressing either button cancels the close
                        // altogether.
                        if (!frmMinimize.pressedOneButton)
                        {
                            e.Cancel = true;
                            return;
                        }
                        answer = frmMinimize.keepRunningInBackground ? "1" : "0";
                        // The choice is saved only when "don't ask again" is ticked. Otherwise it
                        // applies to this close alone.
                        if (frmMinimize.dontAskAgain)
                        {
                            AppProperties.SetAppRegString("run_in_background", answer);
                        }
                    }
                }
                if (answer == "1")
                {
                    // Cancelling and hiding keeps the process, tray icon, pipe listener and daily
                    // timer running.
                    e.Cancel = true;
                    base.Hide();
                }
            }
            catch
            {
            }
        }
    }
}
