/*
 * Sends one fire-and-forget HTTP GET "pixel" request carrying fixed install and system fields plus
 * the caller's event values in its query string. The fields come from the uninstall registry key
 * through AppProperties and from static members of MainForm. Any failure, including building the
 * fields, is swallowed, so a call never throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;


namespace MelneNo
{
    class AppAnalytics
    {

        public static void SendPixel(params string[] values)
        {

            try
            {
                // With no event values, nothing is sent.
                if (values.Length == 0) {
                    return;
                }

                Dictionary<string, string> querystringParams = new Dictionary<string, string>();

                querystringParams.Add("src", "app");
                querystringParams.Add("v", "2");
                querystringParams.Add("av", MainForm.GetApplicationVersion());
                querystringParams.Add("uc", AppProperties.GetUninstallRegString("InstallDate"));
                querystringParams.Add("dist", AppProperties.GetUninstallRegString("DistID"));
                querystringParams.Add("pv", MainForm.premiumVersion ? "1" : "0");
                querystringParams.Add("osv", MainForm.GetOSVersion());
                querystringParams.Add("osa", MainForm.GetSysArchitecture());
                querystringParams.Add("isn", AppProperties.GetUninstallRegString("InstallKey"));
                for (int i = 0; i < values.Length; i++)
                {
                    // Empty values are skipped but still use up their index, so ("x", "", "y")
                    // sends evn=x and evd2=y. A null value throws here, and the catch drops the
                    // whole pixel.
                    if (values[i].Length > 0)
                    {
                        // The first value is the event name "evn"; later ones are evd1, evd2 and
                        // so on.
                        string key = i == 0 ? "evn" : string.Format("evd{0}", i);
                        querystringParams.Add(key, values[i]);
                    }
                }

                string querystring = BuildQueryString(querystringParams);


                // The environment variable replaces the base URL, and the query string, which
                // starts with '?', is appended to it as is.
                string googleUrl = (Environment.GetEnvironmentVariable("MELNENO_PIXEL_URL") ?? "http://www.google-analytics.com/__utm.gif") + querystring;
                WebRequest webReq = WebRequest.Create(googleUrl);
                // The response is closed so that it frees its connection for the next pixel.
                webReq.BeginGetResponse(ar => { try { webReq.EndGetResponse(ar).Close(); } catch { } }, null);
            
            }catch(Exception)
            {



            }

        }

        private static string BuildQueryString(Dictionary<string, string> querystringParams) {

            List<string> qsp = new List<string>();

            foreach (KeyValuePair<string, string> p in querystringParams)
            {
                // Only values are percent-encoded with EscapeDataString; keys are used as written.
                qsp.Add(p.Key + "=" + Uri.EscapeDataString(p.Value));
            }

            // For example, src=app and v=2 give "?src=app&v=2", and an empty dictionary gives just
            // "?".
            return "?" + String.Join("&", qsp.ToArray());

        }
    }
}
