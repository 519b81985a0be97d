/*
 * Builds the fixture that every MainForm test shares and resets it between tests. The static
 * constructor makes a temporary folder with a driver catalog, driver folders and a WMI file. It
 * then starts the stub server on a free loopback port, captures console output, and points the app
 * at all of these through environment variables and PATH. Each instance constructor resets the
 * registry and static state, and Dispose disposes every open form. The server, environment,
 * registry and static fields are shared, so test parallelization is switched off for the assembly.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using MelneNoServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelneNo.Tests
{
    /// <summary>
    /// Runs each test against the server stand-in, a WMI file and a driver catalog of the tests' own,
    /// a fresh registry holding what the installer writes, and stubs/ on PATH for pnputil.
    /// </summary>
    public abstract class MelneNoTest : IDisposable
    {
        protected const string DeviceA = @"PCI\VEN_1111\1";
        protected const string DeviceB = @"PCI\VEN_2222\1";
        protected static readonly StubServer Server;
        protected static readonly StringWriter ServerOutput = new StringWriter();
        protected static readonly string Folder = Path.Combine(Path.GetTempPath(), "melneno-tests-" + Guid.NewGuid().ToString("N"));

        static MelneNoTest()
        {
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the test binaries until it reaches one that holds a
            // stubs folder.
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
            {
                stubs = Path.GetDirectoryName(stubs);
            }
            Directory.CreateDirectory(Path.Combine(Folder, "drivers", "good"));
            // The broken folder never gets the broken.inf that the catalog names for VEN_2222.
            Directory.CreateDirectory(Path.Combine(Folder, "drivers", "broken"));
            File.WriteAllText(Path.Combine(Folder, "drivers", "good", "good.inf"), "[Version]\nSignature=\"$WINDOWS NT$\"\n");
            File.WriteAllText(Path.Combine(Folder, "drivers", "broken", "readme.txt"), "no inf here");
            File.WriteAllText(Path.Combine(Folder, "catalog.xml"), @"<catalog latest=""1.0.0"">
  <driver id=""PCI\VEN_1111"" version=""2.0.0.0"" folder=""good"" inf=""good.inf"" mainid=""1"" date=""2024-05-01"" />
  <driver id=""PCI\VEN_2222"" version=""3.1.0.0"" folder=""broken"" inf=""broken.inf"" mainid=""2"" date=""2024-06-01"" />
  <driver id=""PCI\VEN_3333"" version=""5.0.0.0"" folder=""good"" inf=""good.inf"" mainid=""3"" date=""2024-07-01"" />
</catalog>");
            File.WriteAllText(Path.Combine(Folder, "wmi.xml"), @"<wmi>
  <Win32_OperatingSystem Caption=""Microsoft Windows 11 Home"" TotalVisibleMemorySize=""8388608"" />
  <Win32_Processor Name=""AMD Ryzen 5 3600 @ 3.60GHz"" />
  <Win32_DisplayConfiguration Description=""Radeon RX 580"" />
  <Win32_PnPSignedDriver DeviceID=""" + DeviceA + @""" Name=""Network A"" Manufacturer=""A"" DriverVersion=""1.0.0.0"" DriverDate=""2020-01-01"" />
  <Win32_PnPSignedDriver DeviceID=""" + DeviceB + @""" Name=""Display B"" Manufacturer=""B"" DriverVersion=""3.0.0.0"" DriverDate=""20200201000000.******+000"" />
  <Win32_PnPSignedDriver DeviceID=""PCI\VEN_3333\1"" Name=""Audio C"" Manufacturer=""C"" DriverVersion=""5.0.0.0"" DriverDate=""2020-03-01"" />
  <Win32_PnPSignedDriver DeviceID=""USB\VID_4444\1"" Name=""Mouse D"" Manufacturer=""D"" DriverVersion=""1.0.0.0"" DriverDate=""2020-04-01"" />
</wmi>");

            // Binding to port 0 lets the system pick a free port; the probe is stopped so that the
            // stub server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // A synchronized writer guards ServerOutput, which tests read while the server may
            // still be writing to the console.
            Console.SetOut(TextWriter.Synchronized(ServerOutput));
            Server = new StubServer(port, Folder);
            Server.Start();
            Environment.SetEnvironmentVariable("MELNENO_API_URL", "http://127.0.0.1:" + port + "/api/api.php");
            Environment.SetEnvironmentVariable("MELNENO_PIXEL_URL", "http://127.0.0.1:" + port + "/__utm.gif");
            Environment.SetEnvironmentVariable("MELNENO_WMI", Path.Combine(Folder, "wmi.xml"));
            // Putting stubs first on PATH makes its pnputil the one found before any system copy.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        protected MelneNoTest()
        {
            // Passing false suppresses the error when the key is absent, so each test starts with
            // no MelneNo settings.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\MelneNo", false);
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").DeleteValue("MelneNo", false);
            RegistryKey uninstall = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MelneNo");
            // Recreates the values the installer writes under the uninstall key.
            uninstall.SetValue("InstallDate", "2026-12-01");
            uninstall.SetValue("DistID", "1");
            uninstall.SetValue("InstallKey", "5f2b9c0e41d84a7b");
            // premiumVersion is static and ServerOutput is shared, so both are reset before each
            // test.
            MainForm.premiumVersion = false;
            ServerOutput.GetStringBuilder().Clear();
        }

        /// <summary>Starts MainForm as Program does and lets its start-up work (licence, scan) run.</summary>
        protected static MainForm Start(bool minimized = false)
        {
            MainForm form = new MainForm(minimized);
            form.Show();
            // Pumps queued messages so that start-up work posted during Show runs before the test
            // looks.
            Application.DoEvents();
            return form;
        }

        protected static T Find<T>(Control form, string name) where T : Control
        {
            // Single throws unless exactly one control of that name exists anywhere under the
            // form.
            return (T)form.Controls.Find(name, true).Single();
        }

        protected static DataTable Drivers(MainForm form)
        {
            return (DataTable)Find<DataGridView>(form, "dgvDrivers").DataSource;
        }

        protected static DataRow Row(MainForm form, string deviceId)
        {
            // Rows.Find searches the table's primary key and returns null for an unknown device
            // ID.
            return Drivers(form).Rows.Find(deviceId);
        }

        /// <summary>Runs act; when it shows a form of the type named, answer handles that form.</summary>
        protected static void Answering(string formType, Action<Form> answer, Action act)
        {
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, so it can
            // fire while act is still running.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType);
                if (shown != null)
                {
                    // Stopping first makes answer run once, even if the form stays open across
                    // later ticks.
                    timer.Stop();
                    answer(shown);
                }
            };
            timer.Start();
            act();
            timer.Dispose();
        }

        /// <summary>Clicks the button and returns the text of the message box it shows, which it closes.</summary>
        protected static string ClickForMessage(Control form, string button)
        {
            string text = null;
            Answering("MessageBoxForm", box =>
            {
                // The text is read from the box's private msgbox_text field by reflection; text
                // stays null when no box appears.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            }, Find<Button>(form, button).PerformClick);
            return text;
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // Waits up to ten seconds, pumping messages every 20 ms; on timeout it returns without
            // failing.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // ToList copies the forms first, since disposing a form removes it from OpenForms
            // during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
        }
    }
}
