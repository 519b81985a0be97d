// Stand-in for MelneNo's server (api.php), for running and testing MelneNo where that server can't
// be had. It answers the XML requests that AppAPI posts (catalog, license, update,
// drivers-install-status) from its catalog.xml, serves the driver zips that the catalog names (made
// from the folders under drivers/) and the analytics pixel, and prints one line per request.
// Usage: MelneNoServer <port> <folder holding catalog.xml and drivers/>
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MelneNoServer
{
    public class StubServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly XElement catalog;
        private readonly string baseUrl;

        /// <summary>The app version that "update" offers; catalog.xml's "latest" at start.</summary>
        public string LatestVersion;

        public StubServer(int port, string folder)
        {
            this.folder = folder;
            this.catalog = XElement.Load(Path.Combine(folder, "catalog.xml"));
            this.LatestVersion = (string)catalog.Attribute("latest");
            this.baseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(baseUrl);
        }

        public static void Main(string[] args)
        {
            StubServer server = new StubServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("MelneNo server stand-in on " + server.baseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                byte[] body = new byte[0];
                if (path == "/__utm.gif")
                {
                    Console.WriteLine("pixel " + Uri.UnescapeDataString(context.Request.Url.Query));
                    response.ContentType = "image/gif";
                }
                else if (path.StartsWith("/drivers/") && path.EndsWith(".zip"))
                {
                    Console.WriteLine("download " + path);
                    string zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
                    ZipFile.CreateFromDirectory(Path.Combine(folder, "drivers", Path.GetFileNameWithoutExtension(path)), zip);
                    body = File.ReadAllBytes(zip);
                    File.Delete(zip);
                    response.ContentType = "application/zip";
                }
                else if (context.Request.HttpMethod == "POST")
                {
                    XElement request = XElement.Load(context.Request.InputStream);
                    string method = (string)request.Element("method");
                    Console.WriteLine("request " + method);
                    body = Encoding.UTF8.GetBytes(Answer(method, request).ToString());
                    response.ContentType = "text/xml";
                }
                else
                {
                    Console.WriteLine("not found " + path);
                    response.StatusCode = 404;
                }
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("error " + e.Message);
                response.StatusCode = 500;
            }
            response.Close();
        }

        private XElement Answer(string method, XElement request)
        {
            switch (method)
            {
                case "catalog":
                    XElement devices = new XElement("devices");
                    foreach (XElement device in request.Element("devices").Elements("device"))
                    {
                        string id = (string)device.Element("deviceid");
                        XElement driver = catalog.Elements("driver").FirstOrDefault(d => id.StartsWith((string)d.Attribute("id"), StringComparison.OrdinalIgnoreCase));
                        if (driver != null)
                        {
                            // AppAPI reads these by position: id, version, url, inf path, main id, date.
                            devices.Add(new XElement("device",
                                new XElement("deviceid", id),
                                new XElement("version", (string)driver.Attribute("version")),
                                new XElement("url", baseUrl + "drivers/" + (string)driver.Attribute("folder") + ".zip"),
                                new XElement("infpath", (string)driver.Attribute("inf")),
                                new XElement("mainid", (string)driver.Attribute("mainid")),
                                new XElement("date", (string)driver.Attribute("date"))));
                        }
                    }
                    return new XElement("response", devices);
                case "license":
                    // No key is valid here: the stand-in refuses every licence.
                    return new XElement("response", new XElement("license", new XElement("status", "Invalid license key.")));
                case "update":
                    bool newer = new Version(LatestVersion) > new Version((string)request.Element("app").Element("version"));
                    return new XElement("response",
                        new XElement("version", LatestVersion),
                        new XElement("url", baseUrl + "download/MelneNo-" + LatestVersion + ".exe"),
                        new XElement("ask_update", newer ? "1" : "0"));
                case "drivers-install-status":
                    foreach (XElement device in request.Element("devices").Elements("device"))
                    {
                        Console.WriteLine("install status " + string.Join(" ", device.Elements().Select(e => e.Name + "=" + e.Value)));
                    }
                    return new XElement("response");
                default:
                    return new XElement("response", new XElement("error", "Unknown method."));
            }
        }
    }
}
