/*
 * Static helpers for the app's registry data, its Windows startup entry, the stored license, and
 * system details read through WMI and DriveInfo. App values live under HKCU or HKLM
 * SOFTWARE\MelneNo, with driver versions in its InstalledDriverVersions subkey. Install values are
 * read from an uninstall key under HKCU. The license key is stored as Base64 of its text XORed
 * with the InstallKey uninstall value, and it is decoded that way both in IsPremiumVersion and in
 * GetBuyProExtraData. Most getters swallow errors and return "", null or a fixed "Unknown ..."
 * text.
 */
using System;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using System.Windows.Forms;

namespace MelneNo
{
    class AppProperties
    {
        /// <summary>
        /// Relative path, prefixed below with SOFTWARE\ or SOFTWARE\WOW6432Node\ under
        /// HKEY_CURRENT_USER.
        /// </summary>
        private const string keyUninstallPath = @"Microsoft\Windows\CurrentVersion\Uninstall\MelneNo";
        

        // UNINSTALL KEYS
        public static string GetUninstallRegString(string regValue)
        {
            
            // The WOW6432Node location is tried first and the plain one only if the first is
            // missing, so a value that exists only under the other key is not found.
            RegistryKey myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\WOW6432Node\" + keyUninstallPath);

            if (myKey == null)
            {
                myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + keyUninstallPath);
            }

            if (myKey != null)
            {
                try
                {
                    Object o = myKey.GetValue(regValue);
                    if (o != null)
                    {
                        // Returning inside try still runs finally, so the key is closed on every
                        // path.
                        return o.ToString();
                    }
                }
                catch { }
                finally { myKey.Close(); }
            }
            // "" means the key is missing, the value is missing or the read failed.
            return "";
        }
        
        public static void DeleteUninstallRegValue(string regValue)
        {
            // Only the plain path is opened, writable; DeleteValue is not guarded, so an absent
            // value raises an exception to the caller.
            RegistryKey myKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + keyUninstallPath, true);

            if (myKey != null)
            {
                myKey.DeleteValue(regValue);
            }      
             
        }


        /// <summary>
        /// Subkey name under SOFTWARE\MelneNo that holds the driver version values.
        /// </summary>
        static string INSTALLEDVERSIONS = "InstalledDriverVersions";
        /// <summary>
        /// Used as the value name for the single non-premium driver marker written and read below.
        /// </summary>
        static string DEFAULT = "";


        // APPLICATION KEYS
        public static string GetAppRegString(string regValue, bool currentUser = true)
        {
            try
            {
                RegistryKey k = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
                // A missing SOFTWARE\MelneNo makes OpenSubKey return null, and the resulting
                // exception is caught.
                Object o = k.OpenSubKey(@"SOFTWARE\MelneNo").GetValue(regValue);
                if (o != null)
                {
                    return o.ToString();
                }
            }
            catch { }
            // Returns null, not "", when absent; EncryptionHelper.Base64Decode and int.Parse
            // callers handle or catch that.
            return null;
        }

        public static void SetAppRegString(string valueName, string regValue, bool currentUser = true)
        {
            try
            {
                RegistryKey k = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
                // CreateSubKey opens or creates the key writable; a failure such as no write
                // access to LocalMachine is swallowed.
                k.CreateSubKey(@"SOFTWARE\MelneNo").SetValue(valueName, regValue);
            }
            catch
            { }
        }

        public static bool IsTrial = false;
        public static int TrialDays = 0;
        public static string Version = "";
        public static string ExpiresAt = "";

        public static void SetStartup(bool value)
        {
            // Nothing here catches errors: a missing Run key, or deleting an entry that doesn't
            // exist, throws to the caller.
            RegistryKey startup = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (value == true)
            {
                // The Run entry launches the quoted executable path at logon with the /minimized
                // argument.
                startup.SetValue("MelneNo", "\"" + Application.ExecutablePath + "\" /minimized");
            }
            else
            {
                startup.DeleteValue("MelneNo");
            }
        }

        public static string GetStartup()
        {
            try
            {
                // Opened writable although only read; any failure yields "".
                RegistryKey startup = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                Object o = startup.GetValue("MelneNo");

                if (o != null)
                {
                    return o.ToString();
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Checks the stored license and returns the version stored in the registry.
        /// </summary>
        /// <returns>The decoded version string, or "free" on error</returns>
        public static string IsPremiumVersion(ref string error)
        {
            string xmlPart = "";
            // Registry LicenseKey is Base64-decoded, then XORed with InstallKey; a missing or
            // undecodable key comes out as "".
            string resultLicenseKey = EncryptionHelper.EncryptDecrypt(EncryptionHelper.Base64Decode(GetAppRegString("LicenseKey")), GetUninstallRegString("InstallKey"));
            bool isNewLicense = false;
            // An empty decoded key selects the new-license response handler instead of the check
            // handler.
            if (resultLicenseKey == "")
            {
                isNewLicense = true;
            }
            XmlDocument doc = new XmlDocument();

            // The same request document goes to whichever handler is chosen, and error is passed
            // by reference so the handler's message reaches the caller; xmlPart is not used
            // afterwards.
            AppAPI.XMLLicenseRequest(doc, resultLicenseKey);
            if (isNewLicense)
            {
                AppAPI.XMLLicenseResponse(ref xmlPart, ref error, resultLicenseKey, doc, null);
            }
            else
            {
                AppAPI.XMLLicenseCheckResponse(ref xmlPart, ref error, doc);
            }
            try
            {
                // The result comes from the registry Version value, read after the handlers ran;
                // an absent or invalid value gives "" from Base64Decode.
                return EncryptionHelper.Base64Decode(GetAppRegString("Version"));
            }
            catch
            {
                return "free";
            }

        }

        public static void SetAppSubfolderRegString(string subFolder, string valueName, string regValue, bool currentUser = true)
        {
            try
            {
                RegistryKey k = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
                // Creates SOFTWARE\MelneNo and the subfolder if either is missing.
                k.CreateSubKey(@"SOFTWARE\MelneNo").CreateSubKey(subFolder).SetValue(valueName, regValue);
            }
            catch
            { }
        }

        public static string GetAppSubfolderRegString(string subFolder, string valueName, bool currentUser = true)
        {
            try
            {
                RegistryKey k = currentUser ? Registry.CurrentUser : Registry.LocalMachine;

                // Each level is checked for null, so a missing key or value gives "", unlike the
                // null from GetAppRegString.
                RegistryKey mKey = k.OpenSubKey(@"SOFTWARE\MelneNo");

                if (mKey != null)
                {
                    RegistryKey sKey = mKey.OpenSubKey(subFolder);

                    if (sKey != null)
                    {
                        Object o = sKey.GetValue(valueName);

                        if (o != null)
                        {
                            return o.ToString();
                        }
                    }
                }
            }
            catch
            { }

            return "";
        }

        public static void WriteInstalledDriverVersionToRegistry(string key, string driverversion)
        {
            SetAppSubfolderRegString(INSTALLEDVERSIONS, key, driverversion);
        }

        public static string ReadInstalledDriverVersionFromRegistry(string key)
        {
            return GetAppSubfolderRegString(INSTALLEDVERSIONS, key);
        }
        public static void WriteInstalledOneNonPremiumDriverToRegistry()
        {
            // Stores the fixed string "101" under the DEFAULT value name of the driver versions
            // subkey.
            SetAppSubfolderRegString(INSTALLEDVERSIONS, DEFAULT, "101");
        }

        public static string ReadInstalledOneNonPremiumDriverFromRegistry()
        {
            return GetAppSubfolderRegString(INSTALLEDVERSIONS, DEFAULT);
        }

        /// <summary>
        /// Property names of Win32_PnPSignedDriver objects read in GetWMIDrivers.
        /// </summary>
        private struct WMI_PROPERTIES
        {
            public const string Manufacturer = "Manufacturer";
            public const string Name = "Name";
            public const string DeviceID = "DeviceID";
            public const string DriverVersion = "DriverVersion";
        }

        /// <summary>
        /// Adds a row to dtDrivers for each signed driver that WMI lists.
        /// </summary>
        public static void GetWMIDrivers(System.Data.DataTable dtDrivers)
        {
            // dtDrivers must already have the columns DeviceID, DeviceName, Manufacturer,
            // OldVersion and OldReleaseDate; any failure stops the loop and keeps the rows added
            // so far.
            try
            {
                System.Management.ManagementScope mScope = new System.Management.ManagementScope("\\\\.\\ROOT\\cimv2");
                System.Management.ObjectQuery oQuery = new
                    System.Management.ObjectQuery("SELECT * FROM Win32_PnPSignedDriver");

                System.Management.ManagementObjectSearcher mSearcher =
                    new System.Management.ManagementObjectSearcher(mScope, oQuery);

                foreach (System.Management.ManagementObject mo in mSearcher.Get())
                {
                    System.Data.DataRow dr = dtDrivers.NewRow();
                    // Convert.ToString turns a null WMI property into "".
                    dr["DeviceID"] = Convert.ToString(mo[WMI_PROPERTIES.DeviceID]);
                    dr["DeviceName"] = Convert.ToString(mo[WMI_PROPERTIES.Name]);
                    dr["Manufacturer"] = Convert.ToString(mo[WMI_PROPERTIES.Manufacturer]);
                    dr["OldVersion"] = Convert.ToString(mo[WMI_PROPERTIES.DriverVersion]);
                    // DriverDate arrives in WMI datetime text form and is reformatted by
                    // FormatDriverDate.
                    dr["OldReleaseDate"] = FormatDriverDate(Convert.ToString(mo["DriverDate"]));
                    dtDrivers.Rows.Add(dr);
                }
            }
            catch
            {
            }
        }

        public static string GetWMIBoardMaker()
        {
            string result = "";

            try
            {
                System.Management.ManagementScope mScope = new System.Management.ManagementScope("\\\\.\\ROOT\\cimv2");
                System.Management.ObjectQuery oQuery = new
                    System.Management.ObjectQuery("SELECT * FROM Win32_BaseBoard");

                System.Management.ManagementObjectSearcher mSearcher =
                    new System.Management.ManagementObjectSearcher(mScope, oQuery);

                // Only the first instance is used; with none, FirstOrDefault gives null, the
                // indexer throws and the fallback text is returned, as in the similar methods
                // below.
                result = mSearcher.Get().OfType<System.Management.ManagementObject>().FirstOrDefault()["Manufacturer"].ToString();

            }
            catch
            {
                result = "Unknown Manufacturer";
            }
            return result;
        }

        public static string GetWMIOperatingSystem()
        {
            string result = "";

            try
            {
                System.Management.ManagementScope mScope = new System.Management.ManagementScope("\\\\.\\ROOT\\cimv2");
                System.Management.ObjectQuery oQuery = new
                    System.Management.ObjectQuery("SELECT * FROM Win32_OperatingSystem");

                System.Management.ManagementObjectSearcher mSearcher =
                    new System.Management.ManagementObjectSearcher(mScope, oQuery);

                result = mSearcher.Get().OfType<System.Management.ManagementObject>().FirstOrDefault()["Caption"].ToString();

            }
            catch
            {
                result = "Unknown Operating System";
            }
            return result;
        }

        public static string GetWMIGraphicsCard()
        {
            string result = "";

            try
            {
                System.Management.ManagementScope mScope = new System.Management.ManagementScope("\\\\.\\ROOT\\cimv2");
                System.Management.ObjectQuery oQuery = new
                    System.Management.ObjectQuery("SELECT * FROM Win32_DisplayConfiguration");

                System.Management.ManagementObjectSearcher mSearcher =
                    new System.Management.ManagementObjectSearcher(mScope, oQuery);

                // Takes the Description of the first display configuration instance.
                result = mSearcher.Get().OfType<System.Management.ManagementObject>().FirstOrDefault()["Description"].ToString();

            }
            catch
            {
                result = "Unknown Graphics Card";
            }
            return result;
        }

        public static string GetWMIProcessorMaker()
        {
            string result = "";

            try
            {
                System.Management.ManagementScope mScope = new System.Management.ManagementScope("\\\\.\\ROOT\\cimv2");
                System.Management.ObjectQuery oQuery = new
                    System.Management.ObjectQuery("SELECT * FROM Win32_Processor");

                System.Management.ManagementObjectSearcher mSearcher =
                    new System.Management.ManagementObjectSearcher(mScope, oQuery);

                result = mSearcher.Get().OfType<System.Management.ManagementObject>().FirstOrDefault()["Name"].ToString();
                // Cuts the name before "@" and also drops the character just before it: "Intel(R)
                // Core(TM) i7-8700 CPU @ 3.20GHz" becomes "Intel(R) Core(TM) i7-8700 CPU".
                int index = result.IndexOf("@");

                if (index > -1)
                {
                    // If "@" is the first character, Substring gets length -1 and throws, giving
                    // "Unknown Manufacturer".
                    result = result.Substring(0, index - 1);
                }

            }
            catch
            {
                result = "Unknown Manufacturer";
            }
            return result;

        }

        public static string GetWMIRamSize()
        {
            string result = "";

            try
            {
                System.Management.ManagementScope mScope = new System.Management.ManagementScope("\\\\.\\ROOT\\cimv2");
                System.Management.ObjectQuery oQuery = new
                    System.Management.ObjectQuery("SELECT * FROM Win32_OperatingSystem");

                System.Management.ManagementObjectSearcher mSearcher =
                    new System.Management.ManagementObjectSearcher(mScope, oQuery);

                // TotalVisibleMemorySize is in kilobytes.
                result = mSearcher.Get().OfType<System.Management.ManagementObject>().FirstOrDefault()["TotalVisibleMemorySize"].ToString();
                // Dividing kilobytes by 1048576 gives gigabytes, rounded to a whole number:
                // 16,697,000 KB / 1048576 ≈ 15.92, shown as "16 GB". Values above int.MaxValue KB
                // make int.Parse throw and give "Unknown Size".
                result = decimal.Round(((decimal)int.Parse(result) / 1048576), 0).ToString() + " GB";

            }
            catch
            {
                result = "Unknown Size";
            }
            return result;

        }

        public static string GetStorageSize()
        {

            string result = "0";

            try
            {
                foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
                {
                    if (drive.IsReady)
                    {
                        // Adds every ready drive, whatever its type. The long division by 1024
                        // three times truncates to whole gigabytes before rounding, e.g.
                        // 500,107,862,016 bytes gives 465. The running sum is kept as a string and
                        // reparsed on each pass.
                        result = ((decimal)int.Parse(result) + decimal.Round(drive.TotalSize / 1024 / 1024 / 1024, 0)).ToString();
                    }
                }
            }
            catch
            {
                return "Unknown Size";
            }
            // Any failure returns "Unknown Size" without the " GB" suffix.
            return result + " GB";
        }

        public static string GetBuyProExtraData()
        {
            int outdtNbr = 0;

            try
            {
                // A missing value makes GetAppRegString return null, int.Parse throws, and the
                // count stays 0.
                outdtNbr = int.Parse(AppProperties.GetAppRegString("nbr_outdt_drvs"));
            }
            catch
            {
                outdtNbr = 0;
            }

            string resultLicenseKey = EncryptionHelper.EncryptDecrypt(EncryptionHelper.Base64Decode(AppProperties.GetAppRegString("LicenseKey")), AppProperties.GetUninstallRegString("InstallKey"));

            // Fields are joined with "||": outdated count, OS caption, board maker, decoded
            // license key, e.g. "3||Microsoft Windows 10 Pro||Unknown Manufacturer||" when no
            // license key is stored.
            string datas = outdtNbr.ToString() + "||" + AppProperties.GetWMIOperatingSystem() + "||" + AppProperties.GetWMIBoardMaker() + "||" + resultLicenseKey;

            try
            {
                datas = EncryptionHelper.Base64Encode(datas);
            }
            catch
            {
                datas = "&s=";
            }

            return datas;
        }

        public static string FormatDriverDate(string wmiDriverDate)
        {
            string retVal = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(wmiDriverDate))
                {
                    System.DateTime dtDate;
                    // WMI datetime text such as "20190601000000.******+000" contains "*+" and
                    // begins with yyyyMMdd, so its first 8 characters become "06/01/2019". If such
                    // a text is shorter than 8 characters, Substring throws and "" is returned.
                    if (wmiDriverDate.Contains("*+"))
                    {
                        // WMI retrieved date starts with yyyyMMdd
                        var dt = wmiDriverDate.Substring(0, 8);
                        if (DateTime.TryParseExact(dt, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dtDate))
                        {
                            // The invariant culture keeps "/" as the separator regardless of the
                            // user's locale settings.
                            retVal = dtDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            retVal = wmiDriverDate;
                        }
                    }
                    else
                    {
                        // Otherwise the text is tried as "yyyy-MM-dd"; text matching neither form
                        // is returned unchanged, and null or empty input gives "".
                        if (DateTime.TryParseExact(wmiDriverDate, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out dtDate))
                        {
                            retVal = dtDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            retVal = wmiDriverDate;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // parsing error
            }
            return retVal;
        }
    }
}
