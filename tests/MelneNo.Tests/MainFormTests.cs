/*
 * Drives MainForm end to end against the base class's fixture data. The WMI file feeds the
 * overview labels, and the driver catalog and the pnputil stub feed scans and installs. The stub
 * server handles the licence, update checks and reported events. Each test starts a fresh form,
 * clicks buttons or calls handlers, then checks labels, grid rows, registry values and the
 * captured server output.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace MelneNo.Tests
{
    public class MainFormTests : MelneNoTest
    {
        [Fact]
        public void OverviewShowsThePcFromWmiAndDriversButtonSwitchesPanels()
        {
            MainForm form = Start();

            Assert.Equal("Operating System: Microsoft Windows 11 Home", Find<Label>(form, "lblOperatingSystem").Text);
            // wmi.xml has no Win32_BaseBoard element, so that query finds no instance and the
            // fallback text appears.
            Assert.Equal("Board Maker: Unknown Manufacturer", Find<Label>(form, "lblBoardMaker").Text);
            Assert.Equal("Processor: AMD Ryzen 5 3600", Find<Label>(form, "lblProcessor").Text);
            // TotalVisibleMemorySize 8388608 divided by 1024 twice gives the 8 expected here.
            Assert.Equal("RAM: 8 GB", Find<Label>(form, "lblRamSize").Text);
            Assert.Equal("Graphics Card: Radeon RX 580", Find<Label>(form, "lblGraphicsCard").Text);
            // Only the unit is checked, since the test data does not fix the size itself.
            Assert.EndsWith(" GB", Find<Label>(form, "lblStorageSize").Text);

            Find<Button>(form, "btnDrivers").PerformClick();
            Assert.True(Find<Panel>(form, "pnlDrivers").Visible);
            Assert.False(Find<Panel>(form, "pnlOverview").Visible);
        }

        [Fact]
        public void ScanMarksNewerDriversOutdatedUnlessThatVersionIsInstalled()
        {
            MainForm form = Start();
            Assert.Equal(2, form.outdatedDrivers);
            Assert.Equal(MainForm.DRIVER_STATUS.UpdateAvailable, Row(form, DeviceA)["DriverStatus"]);
            Assert.Equal(true, Row(form, DeviceB)["Selected"]);
            // The WMI date 20200201000000.******+000 comes back as month/day/year.
            Assert.Equal("02/01/2020", Row(form, DeviceB)["OldReleaseDate"]);
            Assert.Equal(MainForm.DRIVER_STATUS.UpToDate, Row(form, @"PCI\VEN_3333\1")["DriverStatus"]);
            Assert.Equal(MainForm.DRIVER_STATUS.UpToDate, Row(form, @"USB\VID_4444\1")["DriverStatus"]);
            Assert.Equal("2", AppProperties.GetAppRegString("nbr_outdt_drvs"));
            Convert.ToDateTime(AppProperties.GetAppRegString("last_scan_date"));
            Assert.Equal("Outdated drivers: 2", Find<Label>(form, "lblOutdatedDrivers").Text);
            // The decoded extra data starts with the outdated count and then the OS caption,
            // joined by ||.
            Assert.StartsWith("2||Microsoft Windows 11 Home||", EncryptionHelper.Base64Decode(AppProperties.GetBuyProExtraData()));
            // The event may reach the server after the scan returns, so the output is polled
            // first; WaitFor returns on timeout without failing, leaving the Assert to fail.
            WaitFor(() => ServerOutput.ToString().Contains("evn=scan&evd1=2"));
            Assert.Contains("evn=scan&evd1=2", ServerOutput.ToString());

            AppProperties.WriteInstalledDriverVersionToRegistry(DeviceA, "2.0.0.0");
            Find<Button>(form, "btnScan").PerformClick();
            Assert.Equal(1, form.outdatedDrivers);
            Assert.Equal(MainForm.DRIVER_STATUS.UpToDate, Row(form, DeviceA)["DriverStatus"]);
        }

        [Fact]
        public void FreeCopyUpdatesOneDriverReportsItAndThenRefuses()
        {
            MainForm form = Start();
            form.btnDrivers_Click(null, null);

            // Both outdated rows start selected, yet the free copy installs only one: the log
            // shows DeviceA with code 0 and no entry for DeviceB.
            Assert.Equal("1 driver(s) updated.", ClickForMessage(form, "btnUpdate"));
            Assert.Equal(MainForm.DRIVER_STATUS.UpToDate, Row(form, DeviceA)["DriverStatus"]);
            Assert.Equal(MainForm.DRIVER_STATUS.UpdateAvailable, Row(form, DeviceB)["DriverStatus"]);
            Assert.Equal(1, form.outdatedDrivers);
            Assert.Equal("2.0.0.0", AppProperties.ReadInstalledDriverVersionFromRegistry(DeviceA));
            WaitFor(() => ServerOutput.ToString().Contains("evn=update&evd1=1"));
            Assert.Contains("install status deviceid=" + DeviceA + " oldversion=1.0.0.0 matchingdeviceid=" + DeviceA + " newversion=2.0.0.0 installstatuscode=0 errmsg=", ServerOutput.ToString());
            Assert.DoesNotContain("deviceid=" + DeviceB, ServerOutput.ToString());
            Assert.Contains("evn=update&evd1=1", ServerOutput.ToString());

            // A second update in the free copy is refused with the Buy Pro message, and DeviceB
            // stays outdated.
            Assert.Contains("Buy Pro", ClickForMessage(form, "btnUpdate"));
            Assert.Equal(MainForm.DRIVER_STATUS.UpdateAvailable, Row(form, DeviceB)["DriverStatus"]);

            form.btnOverview_Click(null, null);
            Find<Button>(form, "btnScan").PerformClick();
            Assert.Equal(1, form.outdatedDrivers);
            Assert.Equal(MainForm.DRIVER_STATUS.UpToDate, Row(form, DeviceA)["DriverStatus"]);
        }

        [Fact]
        public void FailedInstallLeavesTheDriverOutdatedWithPnputilsMessage()
        {
            MainForm form = Start();
            form.btnDrivers_Click(null, null);
            // Deselecting DeviceA leaves only DeviceB, whose catalog folder holds readme.txt but
            // no broken.inf.
            Row(form, DeviceA)["Selected"] = false;

            Assert.Contains("Display B: Adding driver package:  broken.inf", ClickForMessage(form, "btnUpdate"));
            DataRow row = Row(form, DeviceB);
            Assert.Equal(MainForm.DRIVER_STATUS.UpdateAvailable, row["DriverStatus"]);
            Assert.Equal("2", row["InstallStatusCode"]);
            Assert.Contains("The system cannot find the file specified.", row["Errmsg"].ToString());
            Assert.Equal(2, form.outdatedDrivers);
            // An empty value shows that the failed install did not use up the free copy's one
            // update.
            Assert.Equal("", AppProperties.ReadInstalledOneNonPremiumDriverFromRegistry());
        }

        [Fact]
        public void RefusedKeyShowsTheServersErrorAndStaysFree()
        {
            MainForm form = Start();
            Find<TextBox>(form, "txtLicenseKey").Text = "ABCD-EFGH-1234";

            // The stub server refuses this key; the message box shows its error text and no key is
            // stored.
            Assert.Equal("Invalid license key.", ClickForMessage(form, "btnActivate"));
            Assert.False(MainForm.premiumVersion);
            Assert.Null(AppProperties.GetAppRegString("LicenseKey"));
            Assert.Equal("Edition: Free", Find<Label>(form, "lblEdition").Text);
        }

        [Fact]
        public void UpdateCheckOffersOnlyANewerVersion()
        {
            MainForm form = Start();

            // A version above the app's own is offered; setting the server to the app's own
            // version gives the up-to-date answer.
            Server.LatestVersion = "9.0.0";
            Assert.Equal("MelneNo 9.0.0 is available. Open the download page?", ClickForMessage(form, "btnCheckForUpdates"));
            Server.LatestVersion = MainForm.GetApplicationVersion();
            Assert.Equal("MelneNo is up to date.", ClickForMessage(form, "btnCheckForUpdates"));
        }

        [Fact]
        public void StartupCheckBoxWritesAndRemovesTheRunValue()
        {
            MainForm form = Start();
            CheckBox startup = Find<CheckBox>(form, "chkStartup");

            startup.Checked = true;
            // The Run value ends with the closing quote of the program path followed by the
            // /minimized flag.
            Assert.EndsWith("\" /minimized", AppProperties.GetStartup());
            startup.Checked = false;
            Assert.Equal("", AppProperties.GetStartup());
        }
    }
}
