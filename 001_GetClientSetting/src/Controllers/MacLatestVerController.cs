/*
 * Tells Mac clients the newest version and where to download it. MacClientVersion.xml in the
 * Installer folder names the version and the installer file, and the download URL is built from
 * the current request's address. If the XML or the installer file is missing, or anything throws,
 * both fields come back empty.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

namespace GetClientSetting.Controllers
{
    /// <summary>
    /// Returned to the caller through the configured XML or JSON formatter. Both fields are empty
    /// strings when no installer is available.
    /// </summary>
    public class MacVerData
    {
        public string version;
        public string url;
    }

    public class MacLatestVerController : ApiController
    {
        [HttpGet]
        public MacVerData ReturnMacVer()
        {
            string latestVer = "";
            string installFile = "";
            string installUrl = "";

            MacVerData macData;

            try
            {
                string settingPath = Path.Combine(HttpContext.Current.Server.MapPath("~/Installer"), "MacClientVersion.xml");

                if (File.Exists(settingPath))
                {
                    XmlDocument verXml = new XmlDocument();
                    verXml.Load(settingPath);
                    // Expects a root CurrentVersion element with Version and Installer children. A
                    // missing node gives null, and the InnerText access then throws into the
                    // catch.
                    var root = verXml.SelectSingleNode("CurrentVersion");

                    latestVer = root.SelectSingleNode("Version").InnerText;
                    installFile = root.SelectSingleNode("Installer").InnerText;

                    string installPath = Path.Combine(HttpContext.Current.Server.MapPath("~/Installer"), installFile);

                    if (File.Exists(installPath))
                    {
                        // Keeps the scheme, host, port and path but drops the query and fragment,
                        // so a ?format= parameter does not end up in the base URI.
                        var reqUri = HttpContext.Current.Request.Url.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.UriEscaped);
                        // Strips the route segment, in any letter case, so the remaining path is the
                        // application base the installer path is resolved against.
                        reqUri = Regex.Replace(reqUri, "api/MacLatestVer", "", RegexOptions.IgnoreCase);


                        var uri = new System.Uri(new System.Uri(reqUri), Path.Combine("Installer",installFile));
                        installUrl = uri.AbsoluteUri;
                    }
                    else {
                        latestVer = "";
                        installUrl = "";
                    }
                }
            }
            catch {
                latestVer = "";
                installUrl = "";
            }

            macData = new MacVerData();
            macData.version = latestVer;
            macData.url = installUrl;

            return macData;
        }

    }
}
