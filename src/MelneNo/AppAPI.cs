/*
 * Builds XML request documents for a remote API, posts them over HTTP, and copies the replies into
 * driver rows, license state and update details. Each XML*Request method fills an empty
 * XmlDocument with a declaration, a request root, a method name, the shared nodes from
 * AddCommonXMLNodes and any method-specific part. The matching XML*Response method then sends that
 * document as UTF-8 in a POST to webAddress and parses the reply. Failures are not thrown to the
 * caller; they become fixed messages in ref string parameters. License replies also write
 * AppProperties, MainForm.premiumVersion and registry values. The install-status report is sent
 * without waiting for its reply.
 */
using System;
using System.Text;
using System.Net;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace MelneNo
{
    /// <summary>
    /// Has only static members, so every caller shares the same address and the same
    /// requestInstallCodes field.
    /// </summary>
    class AppAPI
    {
        /// <summary>
        /// Read once, when the type is initialised. When MELNENO_API_URL is unset, the built-in
        /// address is used. A set but empty variable is not null, so it is taken as given.
        /// </summary>
        static private string webAddress = Environment.GetEnvironmentVariable("MELNENO_API_URL") ?? "https://www.appservice.example/api/api.php";
        /// <summary>
        /// Builds the catalog request with one device entry per row of dtDrivers, with no
        /// filtering. The document must be empty, because a second declaration or root element
        /// would make AppendChild throw. Each row needs DeviceID and OldVersion columns; their
        /// values pass through ToString, so a DBNull becomes an empty element.
        /// </summary>
        public static void XMLCatalogRequest(XmlDocument xmlDocumentRequest, System.Data.DataTable dtDrivers)
        {
            // Passing empty encoding and standalone values writes a declaration carrying only
            // version 1.0.
            XmlDeclaration xmldecl = xmlDocumentRequest.CreateXmlDeclaration("1.0", String.Empty, String.Empty);
            xmlDocumentRequest.AppendChild(xmldecl);

            XmlElement eltRequest = xmlDocumentRequest.CreateElement("request");
            xmlDocumentRequest.AppendChild(eltRequest);

            XmlElement eltMethod = xmlDocumentRequest.CreateElement("method");
            eltMethod.InnerText = "catalog";
            eltRequest.AppendChild(eltMethod);

            // The shared nodes go straight after method, so every request begins with method,
            // apiver, os and app, in that order.
            AppAPI.AddCommonXMLNodes(xmlDocumentRequest, eltRequest);

            XmlElement eltDevices = xmlDocumentRequest.CreateElement("devices");
            eltRequest.AppendChild(eltDevices);

            // An empty table still produces an empty devices element.
            foreach(DataRow dr in dtDrivers.Rows) 
            {
                
                XmlElement eltDevice = xmlDocumentRequest.CreateElement("device");
                eltDevices.AppendChild(eltDevice);

                XmlElement eltDeviceID = xmlDocumentRequest.CreateElement("deviceid");
                eltDevice.AppendChild(eltDeviceID);
                eltDeviceID.InnerText = dr["DeviceID"].ToString();

                XmlElement eltVersion = xmlDocumentRequest.CreateElement("version");
                eltDevice.AppendChild(eltVersion);
                eltVersion.InnerText = dr["OldVersion"].ToString();

                // matchingdeviceid is filled from the same DeviceID column as deviceid.
                XmlElement eltMatching = xmlDocumentRequest.CreateElement("matchingdeviceid");
                eltDevice.AppendChild(eltMatching);
                eltMatching.InnerText = dr["DeviceID"].ToString();
            }
        }

        /// <summary>
        /// Builds the license request, placing licenseKey verbatim as the text of license/key. An
        /// empty key gives an empty key element. XMLLicenseResponse then takes the key from the
        /// reply instead.
        /// </summary>
        public static void XMLLicenseRequest(XmlDocument xmlDocumentRequest, string licenseKey)
        {
            XmlDeclaration xmldecl = xmlDocumentRequest.CreateXmlDeclaration("1.0", String.Empty, String.Empty);
            xmlDocumentRequest.AppendChild(xmldecl);

            XmlElement eltRequest = xmlDocumentRequest.CreateElement("request");
            xmlDocumentRequest.AppendChild(eltRequest);

            XmlElement eltMethod = xmlDocumentRequest.CreateElement("method");
            eltMethod.InnerText = "license";
            eltRequest.AppendChild(eltMethod);

            AppAPI.AddCommonXMLNodes(xmlDocumentRequest, eltRequest);

            XmlElement eltLicenseKey = xmlDocumentRequest.CreateElement("license");
            eltRequest.AppendChild(eltLicenseKey);

            XmlElement eltLKey = xmlDocumentRequest.CreateElement("key");
            eltLKey.InnerText = licenseKey;
            eltLicenseKey.AppendChild(eltLKey);
        }

        /// <summary>
        /// The update request carries only method and the shared nodes. It is meant to be posted by
        /// XMLCheckForUpdatesResponse.
        /// </summary>
        public static void XMLCheckForUpdatesRequest(XmlDocument xmlDocumentRequest)
        {
            XmlDeclaration xmldecl = xmlDocumentRequest.CreateXmlDeclaration("1.0", String.Empty, String.Empty);
            xmlDocumentRequest.AppendChild(xmldecl);

            XmlElement eltRequest = xmlDocumentRequest.CreateElement("request");
            xmlDocumentRequest.AppendChild(eltRequest);

            XmlElement eltMethod = xmlDocumentRequest.CreateElement("method");
            eltMethod.InnerText = "update";
            eltRequest.AppendChild(eltMethod);

            AppAPI.AddCommonXMLNodes(xmlDocumentRequest, eltRequest);
        }

        /// <summary>
        /// Builds the install-status report for rows that are both selected and marked
        /// UpdateAvailable. The devices element is added even when no row qualifies.
        /// </summary>
        public static void XMLInstallationStatusRequest(XmlDocument xmlDocumentRequest, System.Data.DataTable dtDrivers)
        {
            XmlDeclaration xmldecl = xmlDocumentRequest.CreateXmlDeclaration("1.0", String.Empty, String.Empty);
            xmlDocumentRequest.AppendChild(xmldecl);

            XmlElement eltRequest = xmlDocumentRequest.CreateElement("request");
            xmlDocumentRequest.AppendChild(eltRequest);

            XmlElement eltMethod = xmlDocumentRequest.CreateElement("method");
            eltMethod.InnerText = "drivers-install-status";
            eltRequest.AppendChild(eltMethod);

            AppAPI.AddCommonXMLNodes(xmlDocumentRequest, eltRequest);

            XmlElement eltDevices = xmlDocumentRequest.CreateElement("devices");
            eltRequest.AppendChild(eltDevices);

            foreach (DataRow dr in dtDrivers.Rows)
            {
                // Selected must hold a bool. A DBNull there makes the cast throw
                // InvalidCastException, which ends the loop and leaves the document half built.
                if((bool)dr["Selected"] && dr["DriverStatus"].ToString() == MainForm.DRIVER_STATUS.UpdateAvailable)
                {
                    XmlElement eltDevice = xmlDocumentRequest.CreateElement("device");
                    eltDevices.AppendChild(eltDevice);

                    XmlElement eltDeviceID = xmlDocumentRequest.CreateElement("deviceid");
                    eltDevice.AppendChild(eltDeviceID);
                    eltDeviceID.InnerText = dr["DeviceID"].ToString();

                    XmlElement eltOldVersion = xmlDocumentRequest.CreateElement("oldversion");
                    eltDevice.AppendChild(eltOldVersion);
                    eltOldVersion.InnerText = dr["OldVersion"].ToString();

                    XmlElement eltMatching = xmlDocumentRequest.CreateElement("matchingdeviceid");
                    eltDevice.AppendChild(eltMatching);
                    eltMatching.InnerText = dr["DeviceID"].ToString();

                    // NewVersion, InstallStatusCode and Errmsg must exist as columns, or the
                    // DataRow indexer throws. Null values become empty text.
                    XmlElement eltNewVersion = xmlDocumentRequest.CreateElement("newversion");
                    eltDevice.AppendChild(eltNewVersion);
                    eltNewVersion.InnerText = dr["NewVersion"].ToString();

                    XmlElement eltInstallStatusCode = xmlDocumentRequest.CreateElement("installstatuscode");
                    eltDevice.AppendChild(eltInstallStatusCode);
                    eltInstallStatusCode.InnerText = dr["InstallStatusCode"].ToString();

                    XmlElement eltErrMsg = xmlDocumentRequest.CreateElement("errmsg");
                    eltDevice.AppendChild(eltErrMsg);
                    eltErrMsg.InnerText = dr["Errmsg"].ToString();
                }
            }

        }

        /// <summary>
        /// Posts a catalog request already built by XMLCatalogRequest and writes the reply into
        /// matching rows of dtDrivers. On success strErrorMsg is left as passed in, so callers
        /// should start it empty. WebRequest.Create sits outside the try, so a malformed address
        /// throws to the caller.
        /// </summary>
        public static void XMLCatalogResponse(XmlDocument xmlDocumentRequest, ref string strErrorMsg, System.Data.DataTable dtDrivers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppAPI.webAddress);
            // Timeout is in milliseconds, giving 30 seconds here against 10 seconds for the
            // license and update calls.
            request.Timeout = 30000;
            request.Method = "POST";

            try
            {
                using (Stream dataStream = request.GetRequestStream())
                {

                    byte[] postBytes = Encoding.UTF8.GetBytes(xmlDocumentRequest.OuterXml);
                    dataStream.Write(postBytes, 0, postBytes.Length);
                    // The body is written and closed before GetResponse is called, because the
                    // request is only completed and sent when the response is asked for.
                    dataStream.Close();

                    using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                    {
                        // GetResponse throws WebException for error statuses, so this test only
                        // separates 200 from other success codes.
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                            {
                                XmlDocument responseDoc = new XmlDocument();
                                // With a null resolver, Load does not fetch external DTDs or
                                // entities referenced by the reply.
                                responseDoc.XmlResolver = null;
                                responseDoc.Load(sr);

                                // The path is absolute, so the reply's root element must be named
                                // response.
                                XmlNodeList nodesDevices = responseDoc.DocumentElement.SelectNodes("/response/devices/device");

                                foreach (XmlNode device in nodesDevices)
                                {
                                    // Rows.Find needs a primary key on dtDrivers, and it matches
                                    // that key against the first child's text. Devices with
                                    // unknown IDs are skipped. Without a primary key, Find throws
                                    // and the catch below reports it.
                                    DataRow dr = dtDrivers.Rows.Find(device.ChildNodes[0].InnerText);
                                    if (dr != null)
                                    {
                                        // Children are read by position, not by name: 0 is the id,
                                        // then new version, download URL, inf path, MainID and
                                        // release date. A device with fewer than six children gets
                                        // a null node and throws. Rows updated before that keep
                                        // their new values.
                                        dr["NewVersion"] = device.ChildNodes[1].InnerText;
                                        dr["DownloadUrl"] = device.ChildNodes[2].InnerText;
                                        dr["InfPath"] = device.ChildNodes[3].InnerText;
                                        dr["MainID"] = device.ChildNodes[4].InnerText;

                                        string dateString = device.ChildNodes[5].InnerText;
                                        DateTime dtReleaseDate;
                                        // Only an exact yyyy-MM-dd value is reformatted, to
                                        // MM/dd/yyyy with invariant digits and separators. Any
                                        // other shape is stored as received.
                                        if (DateTime.TryParseExact(dateString, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out dtReleaseDate))
                                        {
                                            dr["NewReleaseDate"] = dtReleaseDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                        else
                                        {
                                            dr["NewReleaseDate"] = dateString;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This exception is caught by the catch below, so the caller sees that
                            // catch's message, not this text.
                            throw (new Exception("The server could not respond at this time. Please try again later."));
                        }

                    }
                }
            }
            catch
            {
                // One catch covers every failure: connection, timeout, a non-200 status, bad XML,
                // missing nodes and lookup errors.
                strErrorMsg = "Server error. Please check your internet connection and try again later.";
            }       
        }

        /// <summary>
        /// Posts a license request built by XMLLicenseRequest. It updates the trial state from the
        /// trial and expires nodes, then stores the key and edition for each OK status. message is
        /// set only after the key is stored; error is cleared then, set to the status text
        /// otherwise, and set to a fixed text on failure.
        /// </summary>
        public static void XMLLicenseResponse(ref string message, ref string error, string licenseKey, XmlDocument xmlDocumentRequest, Form form)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppAPI.webAddress);
                request.Timeout = 10000;
                request.Method = "POST";

                using (Stream dataStream = request.GetRequestStream())
                {
                    Byte[] postBytes = Encoding.UTF8.GetBytes(xmlDocumentRequest.OuterXml);
                    dataStream.Write(postBytes, 0, postBytes.Length);
                    dataStream.Close();

                    using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                    {
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader webReader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                XmlDocument responseDoc = new XmlDocument();
                                responseDoc.XmlResolver = null;
                                responseDoc.Load(webReader);

                                try
                                {
                                    // A missing trial node yields a null item, so reading
                                    // InnerText throws. The empty catch then leaves IsTrial as it
                                    // was. Any text other than "1" sets IsTrial to false.
                                    if (responseDoc.DocumentElement.SelectNodes("/response/license/trial")[0].InnerText == "1")
                                    {
                                        AppProperties.IsTrial = true;

                                        TimeSpan span;

                                        try
                                        {                                            
                                            // Convert.ToDateTime parses with the current culture.
                                            // A missing or unparseable expires value falls back to
                                            // a span of minus one day.
                                            span = Convert.ToDateTime(responseDoc.DocumentElement.SelectNodes("/response/license/expires")[0].InnerText) - DateTime.Now;
                                        }
                                        catch
                                        {
                                            span = new TimeSpan(-1, 0, 0, 0);
                                        }

                                        // The trial edition is recorded whenever trial is "1",
                                        // before the days are worked out.
                                        AppProperties.SetAppRegString("Version", EncryptionHelper.Base64Encode("trial"), true);

                                        // span.Days truncates toward zero. For example, an expiry
                                        // 2 days 6 hours ahead gives Days 2 and so TrialDays 3,
                                        // and one 5 hours ahead gives 1. The minus-one-day
                                        // fallback gives 0.
                                        if (span.Days >= 0)
                                        {
                                            AppProperties.TrialDays = span.Days + 1;
                                        }
                                        else
                                        {
                                            AppProperties.TrialDays = 0;
                                        }

                                    }
                                    else
                                    {
                                        AppProperties.IsTrial = false;
                                    }
                                }
                                catch { }

                                // Each status node is handled in turn; with several non-OK nodes
                                // the last text wins. With no status node, message and error keep
                                // their incoming values.
                                foreach (XmlNode node in responseDoc.DocumentElement.SelectNodes("/response/license/status"))
                                {
                                    if (node.InnerText == "OK")
                                    {
                                        // Set before the try, so it stays true even when storing
                                        // the key fails below.
                                        MainForm.premiumVersion = true;

                                        try
                                        {

                                            string key;
                                            // An empty licenseKey means the key is read from the
                                            // reply. If that node is missing, the exception lands
                                            // in the catch below.
                                            if (licenseKey != "")
                                                key = licenseKey;
                                            else
                                                key = responseDoc.DocumentElement.SelectNodes("/response/license/key")[0].InnerText;

                                            // The key is combined with the install key from the
                                            // uninstall registry and then Base64-encoded, so
                                            // reading it back needs the same install key.
                                            string enKey = EncryptionHelper.EncryptDecrypt(key, AppProperties.GetUninstallRegString("InstallKey"));

                                            AppProperties.SetAppRegString("LicenseKey", EncryptionHelper.Base64Encode(enKey), true);

                                            // The pro edition is written only for non-trial
                                            // licenses; the trial branch above has already written
                                            // trial.
                                            if (!AppProperties.IsTrial)
                                                AppProperties.SetAppRegString("Version", EncryptionHelper.Base64Encode("pro"), true);

                                            AppProperties.ExpiresAt = responseDoc.DocumentElement.SelectNodes("/response/license/expires")[0].InnerText;

                                            message = "Your activation code was registered successfully.";
                                            error = "";

                                        }
                                        catch
                                        {
                                            // This catch covers every step of the block. A missing
                                            // key or expires node also reports this text, while
                                            // premiumVersion is already true.
                                            error = "Could not access Windows Registry."; 
                                        }
                                    }
                                    else
                                    {
                                        error = node.InnerText;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only success codes other than 200 reach here; error statuses throw
                            // and land in the outer catch.
                            error = "The server could not respond at this time. Please try again later.";
                        }
                    }
                }
            }
            catch
            {
                error = "Could not communicate with the server. Please try again later.";
            }

        }

        /// <summary>
        /// The latest install-status request. Its callback gets the request it ends as the async
        /// state, so a second call before the callback runs does not change which one it ends.
        /// </summary>
        static HttpWebRequest requestInstallCodes;

        /// <summary>
        /// Re-checks the license with the same reply handling as XMLLicenseResponse, but stores no
        /// key. On an OK status it clears error and records the edition and expiry.
        /// </summary>
        public static void XMLLicenseCheckResponse(ref string message, ref string error, XmlDocument xmlDocumentRequest)
        {
            try
            {

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppAPI.webAddress);
                request.Timeout = 10000;
                request.Method = "POST";
                
                using (Stream dataStream = request.GetRequestStream())
                {
                    Byte[] postBytes = Encoding.UTF8.GetBytes(xmlDocumentRequest.OuterXml);
                    dataStream.Write(postBytes, 0, postBytes.Length);
                    dataStream.Close();

                    using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                    {
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader webReader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                XmlDocument responseDoc = new XmlDocument();
                                responseDoc.XmlResolver = null;
                                responseDoc.Load(webReader);

                                try
                                {
                                    // A missing trial node throws into the empty catch below,
                                    // leaving IsTrial unchanged. TrialDays follows the same
                                    // truncating rule as the activation path.
                                    if (responseDoc.DocumentElement.SelectNodes("/response/license/trial")[0].InnerText == "1")
                                    {
                                        AppProperties.IsTrial = true;

                                        TimeSpan span;

                                        try
                                        {
                                            span = Convert.ToDateTime(responseDoc.DocumentElement.SelectNodes("/response/license/expires")[0].InnerText) - DateTime.Now;
                                        }
                                        catch
                                        {
                                            span = new TimeSpan(-1, 0, 0, 0);
                                        }

                                        AppProperties.SetAppRegString("Version", EncryptionHelper.Base64Encode("trial"), true);

                                        if (span.Days >= 0)
                                        {
                                            AppProperties.TrialDays = span.Days + 1;
                                        }
                                        else
                                        {
                                            AppProperties.TrialDays = 0;
                                        }

                                    }
                                    else
                                    {
                                        AppProperties.IsTrial = false;
                                    }
                                }
                                catch { }

                                foreach (XmlNode node in responseDoc.DocumentElement.SelectNodes("/response/license/status"))
                                {
                                    if (node.InnerText == "OK")
                                    {
                                        // Set before the expiry is read. If the expires node is
                                        // missing, the exception has no inner catch, so the outer
                                        // catch reports a communication error with premiumVersion
                                        // already true.
                                        MainForm.premiumVersion = true;

                                        if (!AppProperties.IsTrial)
                                            AppProperties.SetAppRegString("Version", EncryptionHelper.Base64Encode("pro"), true);

                                        AppProperties.ExpiresAt = responseDoc.DocumentElement.SelectNodes("/response/license/expires")[0].InnerText;
                                        
                                        error = "";                                        
                                    }
                                    else
                                    {
                                        error = node.InnerText;
                                    }
                                }
                            }
                        }
                        else
                        {
                            error = "The server could not respond at this time. Please try again later.";
                        }
                    }
                }
            }
            catch
            {
                error = "Could not communicate with the server. Please try again later.";
            }
        }

        /// <summary>
        /// Posts an update request built by XMLCheckForUpdatesRequest. version, responseUrl and
        /// askupdate are written only when their nodes are present, so callers get back their own
        /// starting values for any node the reply lacks.
        /// </summary>
        public static void XMLCheckForUpdatesResponse(
            ref string version, 
            ref string error, 
            ref string responseUrl, 
            ref bool askupdate,
            XmlDocument xmlDocumentRequest
        )
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppAPI.webAddress);
                request.Method = "POST";
                request.Timeout = 10000;

                using (Stream dataStream = request.GetRequestStream())
                {
                    Byte[] postBytes = Encoding.UTF8.GetBytes(xmlDocumentRequest.OuterXml);
                    dataStream.Write(postBytes, 0, postBytes.Length);
                    dataStream.Close();

                    using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                    {
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader webReader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                XmlDocument responseDoc = new XmlDocument();
                                responseDoc.XmlResolver = null;
                                responseDoc.Load(webReader);

                                // If a node appears more than once, the last one wins.
                                foreach (XmlNode node in responseDoc.DocumentElement.SelectNodes("/response/version"))
                                {
                                    version = node.InnerText;
                                }

                                foreach (XmlNode node in responseDoc.DocumentElement.SelectNodes("/response/url"))
                                {
                                    responseUrl = node.InnerText;
                                }

                                foreach (XmlNode node in responseDoc.DocumentElement.SelectNodes("/response/ask_update"))
                                {
                                    // Only the exact text "1" turns askupdate on; any other value
                                    // turns it off.
                                    askupdate = (node.InnerText == "1" ? true : false);
                                }
                            }
                        }
                        else
                        {
                            error = "The server could not respond at this time. Please try again later.";
                        }
                    }
                }
            }
            catch
            {
                error = "Could not communicate with the server. Please try again later.";
            }
        }

        /// <summary>
        /// Sends the install-status report and returns without waiting for the reply. errorMsg
        /// covers only failures while writing the body or starting the request; anything after that
        /// is swallowed in the callback. No Timeout is set, and that property does not apply to
        /// BeginGetResponse anyway. WebRequest.Create sits outside the try, so a malformed address
        /// throws to the caller.
        /// </summary>
        public static void XMLInstallationStatusResponse(XmlDocument xmlDocumentRequest, ref string errorMsg)
        {

            requestInstallCodes = (HttpWebRequest)WebRequest.Create(AppAPI.webAddress);
            requestInstallCodes.Method = "POST";

            try
            {
                using (Stream dataStream = requestInstallCodes.GetRequestStream())
                {
                    Byte[] postBytes = Encoding.UTF8.GetBytes(xmlDocumentRequest.OuterXml);
                    dataStream.Write(postBytes, 0, postBytes.Length);
                    dataStream.Close();
                }

                // The request itself is handed over as the async state, so the callback ends the
                // request that started it.
                requestInstallCodes.BeginGetResponse(new AsyncCallback(FinishWebRequestInstallCodes), requestInstallCodes);
            }
            catch
            {
                errorMsg = "Server error. Please check your internet connection and try again later.";

            }        
        }
        /// <summary>
        /// Runs on a thread-pool thread once the response arrives or fails. It touches no shared
        /// state and reports nothing to the caller.
        /// </summary>
        private static void FinishWebRequestInstallCodes(IAsyncResult result)
        { 
            try
            {
                // The response is ended and closed only so the request completes and frees its
                // connection. Its content and any errors are discarded.
                ((HttpWebRequest)result.AsyncState).EndGetResponse(result).Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends the fields shared by every request to the given element: apiver, an os element
        /// with architecture and version, and an app element with instdate, version, distid, isn
        /// and pv. Values are read at call time from MainForm and the uninstall registry, so a
        /// request reflects the state when it was built.
        /// </summary>
        public static void AddCommonXMLNodes(XmlDocument xmlDocumentRequest, XmlElement xmlElementRequest)
        {
            XmlElement eltApiVer = xmlDocumentRequest.CreateElement("apiver");
            eltApiVer.InnerText = MainForm.apiver;
            xmlElementRequest.AppendChild(eltApiVer);

            XmlElement eltOS = xmlDocumentRequest.CreateElement("os");
            xmlElementRequest.AppendChild(eltOS);

            XmlElement eltArch = xmlDocumentRequest.CreateElement("architecture");
            eltArch.InnerText = MainForm.GetSysArchitecture();
            eltOS.AppendChild(eltArch);

            XmlElement eltVersion = xmlDocumentRequest.CreateElement("version");
            eltVersion.InnerText = MainForm.GetOSVersion();
            eltOS.AppendChild(eltVersion);

            XmlElement eltApp = xmlDocumentRequest.CreateElement("app");
            xmlElementRequest.AppendChild(eltApp);

            XmlElement eltInstDate = xmlDocumentRequest.CreateElement("instdate");
            eltInstDate.InnerText = AppProperties.GetUninstallRegString("InstallDate");
            eltApp.AppendChild(eltInstDate);

            XmlElement eltAppVer = xmlDocumentRequest.CreateElement("version");
            eltAppVer.InnerText = MainForm.GetApplicationVersion();
            eltApp.AppendChild(eltAppVer);

            XmlElement eltDistID = xmlDocumentRequest.CreateElement("distid");
            eltDistID.InnerText = AppProperties.GetUninstallRegString("DistID");
            eltApp.AppendChild(eltDistID);

            XmlElement eltISN = xmlDocumentRequest.CreateElement("isn");
            // isn carries the same install key that XMLLicenseResponse uses to encrypt the stored
            // license key.
            eltISN.InnerText = AppProperties.GetUninstallRegString("InstallKey");
            eltApp.AppendChild(eltISN);

            XmlElement eltPV = xmlDocumentRequest.CreateElement("pv");
            // pv is "1" while premiumVersion is true. An OK license status sets it, so requests
            // built after activation report 1.
            eltPV.InnerText = (MainForm.premiumVersion ? "1" : "0");
            eltApp.AppendChild(eltPV);
        }
    }
}
