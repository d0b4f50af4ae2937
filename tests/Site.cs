/*
 * Holds the address and root folder of a separately started site, plus one shared HttpClient.
 * SiteTests uses them to call the site over HTTP and to compare its replies with files on disk.
 */
using System;
using System.IO;
using System.Net.Http;

namespace LogonLogoff.Tests
{
    /// <summary>
    /// 001_GetClientSetting/site.sh で起動したサイトへ HTTP で問い合わせる
    /// </summary>
    static class Site
    {
        static public readonly string Port = Environment.GetEnvironmentVariable("SITE_PORT") ?? "8080";
        /// <summary>
        /// The trailing slash lets relative paths such as "api/GetClientSetting" resolve below this
        /// address.
        /// </summary>
        static public readonly string BaseUrl = "http://127.0.0.1:" + Port + "/";

        /// <summary>
        /// サイトのルートフォルダ（tests/bin/Debug/net48 から見た 001_GetClientSetting/src）
        /// </summary>
        static public readonly string Root = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(typeof(Site).Assembly.Location), "..", "..", "..", "..", "001_GetClientSetting", "src"));

        static public readonly HttpClient Client = new HttpClient { BaseAddress = new Uri(BaseUrl) };

        static public string Get(string path)
        {
            // Blocks on the task; a non-success status throws from GetStringAsync and arrives
            // wrapped in an AggregateException.
            return Client.GetStringAsync(path).Result;
        }
    }
}
