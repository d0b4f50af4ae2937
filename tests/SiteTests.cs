/*
 * Runs against the live site and reads that site's own files under Site.Root to build the expected
 * answers. Tests that create License, installer or Data files remove them in finally, so the site
 * is back in its starting state for the next test.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace LogonLogoff.Tests
{
    public class SiteTests
    {
        [Fact]
        public void GetClientSettingAnswersTheSettingsAsXmlByDefaultAndAsJsonOnRequest()
        {
            var setting = XDocument.Load(Path.Combine(Site.Root, "Setting", "ClientSetting.xml")).Root;
            var delay = setting.Element("DelaySetting");

            // The reply may carry an XML namespace, so child elements are looked up with the
            // root's namespace.
            var xml = XDocument.Parse(Site.Get("api/GetClientSetting")).Root;
            XNamespace ns = xml.Name.Namespace;
            Assert.Equal("SetXmlData", xml.Name.LocalName);
            Assert.Equal(setting.Element("DailyThreshold").Value, xml.Element(ns + "DailyThreshold").Value);
            Assert.Equal(delay.Element("RetryCount").Value, xml.Element(ns + "DelaySetting").Element(ns + "RetryCount").Value);

            // The JSON is compared as exact text, so key order matters and every value, RetryCount
            // included, must be a quoted string.
            string json = string.Format("{{\"DailyThreshold\":\"{0}\",\"DelaySetting\":{{\"FirstDelay\":\"{1}\",\"RetryDelay\":\"{2}\",\"RetryCount\":\"{3}\"}}}}",
                setting.Element("DailyThreshold").Value, delay.Element("FirstDelay").Value, delay.Element("RetryDelay").Value, delay.Element("RetryCount").Value);
            Assert.Equal(json, Site.Get("api/GetClientSetting?format=json"));
        }

        [Fact]
        public void CheckLicenseIsFalseWithoutLicenseTxtAndForAnUnreadableKey()
        {
            string folder = Path.Combine(Site.Root, "License");
            // The test assumes the site starts with no License folder.
            Assert.False(Directory.Exists(folder));
            Assert.Equal("false", Site.Get("api/CheckLicense?format=json"));

            Directory.CreateDirectory(folder);
            try
            {
                // A key that cannot be read must also give false.
                File.WriteAllText(Path.Combine(folder, "license.txt"), "not-a-licence-key");
                Assert.Equal("false", Site.Get("api/CheckLicense?format=json"));
            }
            finally
            { Directory.Delete(folder, true); }
        }

        [Fact]
        public void MacLatestVerLinksTheInstallerOnlyWhenItsFileExists()
        {
            var current = XDocument.Load(Path.Combine(Site.Root, "Installer", "MacClientVersion.xml")).Root;
            string installer = Path.Combine(Site.Root, "Installer", current.Element("Installer").Value);
            // With no installer file on disk, version and url are both empty strings.
            Assert.Equal("{\"version\":\"\",\"url\":\"\"}", Site.Get("api/MacLatestVer?format=json"));

            File.WriteAllText(installer, "installer");
            try
            {
                // Once the file exists, the url is the base address plus Installer/ and the file
                // name from MacClientVersion.xml.
                Assert.Equal("{\"version\":\"" + current.Element("Version").Value + "\",\"url\":\"" + Site.BaseUrl + "Installer/"
                    + current.Element("Installer").Value + "\"}", Site.Get("api/MacLatestVer?format=json"));
            }
            finally
            { File.Delete(installer); }
        }

        [Fact]
        public void UploadCsvSavesAMultipartFileUnderTheCsvNoAndTheTimeAndRefusesAnyOtherBody()
        {
            string data = Path.Combine(Site.Root, "Data");
            byte[] csv = Encoding.GetEncoding("shift_jis").GetBytes("event,timestamp\r\nlogon,2026/12/01 09:00:00\r\n");
            try
            {
                Assert.Equal(HttpStatusCode.OK, Upload("PC01", csv));
                // Saved as csvNo, an underscore and a 14-digit time, with the bytes unchanged.
                string saved = Directory.GetFiles(data, "PC01_*.csv").Single();
                Assert.Matches(@"^PC01_\d{14}\.csv$", Path.GetFileName(saved));
                Assert.Equal(csv, File.ReadAllBytes(saved));

                Assert.Equal(HttpStatusCode.OK, Upload("", csv));
                string timed = Directory.GetFiles(data).Single(f => f != saved);
                // With an empty csvNo, the time is used on both sides of the underscore; the \1
                // backreference checks that both halves match.
                Assert.Matches(@"^(\d{14})_\1\.csv$", Path.GetFileName(timed));

                var plain = new StringContent("logon,2026/12/01 09:00:00");
                // A body that is not multipart gets 415 Unsupported Media Type.
                Assert.Equal(HttpStatusCode.UnsupportedMediaType, Site.Client.PostAsync("api/UploadCSV", plain).Result.StatusCode);
            }
            finally
            {
                // Empties the site's whole Data folder, not just the files this test made.
                foreach (string file in Directory.GetFiles(data))
                { File.Delete(file); }
            }
        }

        static private HttpStatusCode Upload(string csvNo, byte[] csv)
        {
            var content = new MultipartFormDataContent();
            content.Add(new StringContent(csvNo), "csvNo");
            // The site expects the file in the "file" part; "logon.csv" is only the client-side
            // name.
            content.Add(new ByteArrayContent(csv), "file", "logon.csv");
            return Site.Client.PostAsync("api/UploadCSV", content).Result.StatusCode;
        }
    }
}
