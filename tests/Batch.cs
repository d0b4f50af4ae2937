/*
 * Sets up and drives the merge batch in a throwaway folder tree for each test. The static
 * constructor runs on first use of Batch and points the XDG config and data homes under a
 * per-process Home. Prepare makes a new run folder and repoints the SettingVariable fields at it,
 * so it must come before WriteSettings, AddCsv and every path property. Tests then run batch
 * methods through Invoke or Call and read the results with OutputLines and ReadLog.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using LogonDataMerge;
using Xunit;

// SettingVariable と K_Logger はプロセスで一つなので、テストは順に走らせる
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogonLogoff.Tests
{
    /// <summary>
    /// バッチをテストごとの一時フォルダで動かすための準備
    /// </summary>
    static class Batch
    {
        /// <summary>
        /// 一時 HOME。ApplicationData と LocalApplicationData はこの下になる
        /// </summary>
        static public readonly string Home = Path.Combine(Path.GetTempPath(), "LogonLogoffTests." + Process.GetCurrentProcess().Id);

        /// <summary>
        /// テストごとの作業フォルダ（サイトのルートフォルダの代わり）
        /// </summary>
        static public string Root;
        /// <summary>
        /// Each path is rebuilt from Root on every read, so it follows the latest Prepare; before
        /// the first Prepare, Root is null and Path.Combine throws.
        /// </summary>
        static public string Output { get { return Path.Combine(Root, "Output"); } }
        static public string Data { get { return Path.Combine(Root, "Data"); } }
        /// <summary>
        /// Prepare does not create tmpcsv or the NDS folder; a test that seeds the archive has to
        /// create it.
        /// </summary>
        static public string Archive { get { return Path.Combine(Root, "tmpcsv"); } }
        static public string Ledger { get { return Path.Combine(Root, "NDS", "licensefile.txt"); } }

        /// <summary>
        /// Counts up across the whole process and is never reset, so the first Prepare gives run1,
        /// the next run2, and no run reuses a folder.
        /// </summary>
        static private int count = 0;

        static Batch()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, ".local", "share"));
            // Deletes Home and everything under it, so run folders and the log stay on disk until
            // the test process ends.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Home, true);
        }

        /// <summary>
        /// 新しい作業フォルダを作り、SettingVariable のパスをそこへ向ける
        /// </summary>
        static public void Prepare()
        {
            // Set on each Prepare because the culture belongs to the thread; ja-JP makes dates
            // format as 2026/12/01, as the expected strings assume.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
            Root = Path.Combine(Home, "run" + (++count));
            // CreateDirectory also creates the missing Home and Root above each folder.
            foreach (string folder in new[] { "Setting", "Data", "Log", "Output" })
            { Directory.CreateDirectory(Path.Combine(Root, folder)); }

            Set("setting", Path.Combine(Root, "Setting"));
            Set("csvdata", Data);
            Set("logs", Path.Combine(Root, "Log"));
            // License and Count are not created here.
            Set("license", Path.Combine(Root, "License"));
            Set("usercountfiles", Path.Combine(Root, "Count"));
            // Points the ledger folder at the NDS folder that holds Ledger.
            Set("mastercountfiles", Path.GetDirectoryName(Ledger));
            Set("csvoutputfolder", Archive);
        }

        static private void Set(string name, object value)
        {
            // GetField(name) finds only public fields, and SetValue(null, …) needs them to be
            // static; a renamed field makes GetField return null and this line throw.
            typeof(SettingVariable).GetField(name).SetValue(null, value);
        }

        /// <summary>
        /// OutputSetting.xml と ClientSetting.xml を書く（キーは UserName、Other1 は ComputerName）
        /// </summary>
        static public void WriteSettings(string pattern, bool header = true, bool quote = false, bool timestamp = false,
            bool forced = true, string threshold = "00:00:00", int keepdays = 365)
        {
            // Values are pasted in as raw text without XML escaping. WriteSettings("B") gives
            // MergePattern B, DisplayColumn true, DoubleQuote false, IncludeForcedDate true and
            // CsvRemoveTime 365.
            File.WriteAllText(Path.Combine(Root, "Setting", "OutputSetting.xml"),
                "<Setting><OutputPath>" + Output + "</OutputPath><OutputFilename>out.csv</OutputFilename>"
                + "<TimeStamp>" + Flag(timestamp) + "</TimeStamp><IncludeForcedDate>" + Flag(forced) + "</IncludeForcedDate>"
                + "<CsvRemoveTime>" + keepdays + "</CsvRemoveTime><Format><KeyColumn>UserName</KeyColumn>"
                + "<MergePattern>" + pattern + "</MergePattern><OtherColumn><Other1>ComputerName</Other1><Other2></Other2></OtherColumn>"
                + "<DisplayColumn>" + Flag(header) + "</DisplayColumn><DoubleQuote>" + Flag(quote) + "</DoubleQuote></Format></Setting>");
            File.WriteAllText(Path.Combine(Root, "Setting", "ClientSetting.xml"),
                "<SetXmlData><DailyThreshold>" + threshold + "</DailyThreshold></SetXmlData>");
        }

        static private string Flag(bool value)
        {
            // Writes lowercase, unlike bool.ToString, which gives "True".
            return value ? "true" : "false";
        }

        /// <summary>
        /// Data フォルダへ見出し付きの Shift-JIS の CSV を置く（列: event,timestamp,forced,computer,user,keyword）
        /// </summary>
        static public void AddCsv(string name, params string[] rows)
        {
            // The header and every row end in CRLF; with no rows the file is the header followed
            // by one empty line.
            File.WriteAllText(Path.Combine(Data, name), "event,timestamp,forced,computer,user,keyword\r\n" + string.Join("\r\n", rows) + "\r\n",
                Encoding.GetEncoding("shift_jis"));
        }

        /// <summary>
        /// Output フォルダの CSV を Shift-JIS で読む
        /// </summary>
        static public string[] OutputLines(string name = "out.csv")
        {
            // Throws FileNotFoundException when the file is missing, so tests that expect no
            // output check the folder instead.
            return File.ReadAllLines(Path.Combine(Output, name), Encoding.GetEncoding("shift_jis"));
        }

        /// <summary>
        /// Program の private な静的メソッドを呼ぶ
        /// </summary>
        static public void Invoke(string method)
        {
            Call("Program", method);
        }

        /// <summary>
        /// バッチの internal なクラスの静的メソッドを呼ぶ
        /// </summary>
        static public object Call(string type, string method, params object[] args)
        {
            // Looks the method up by name only. An unknown type gives null and a
            // NullReferenceException. An exception in the method arrives wrapped in
            // TargetInvocationException. Arguments must match the declared types exactly, so
            // Int64ToBase62 needs 125L, not 125.
            return typeof(SettingVariable).Assembly.GetType("LogonDataMerge." + type)
                .GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// K_Logger のログ（ApplicationData/NDS/Log/LogonLogoff.log）の全文
        /// </summary>
        static public string ReadLog()
        {
            string path = Path.Combine(Home, ".config", "NDS", "Log", "LogonLogoff.log");
            // Returns empty when no log exists yet, so callers can take its Length as a starting
            // point.
            if (!File.Exists(path))
            { return string.Empty; }
            // FileShare.ReadWrite allows the read while the logger may still hold the file open
            // for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            { return reader.ReadToEnd(); }
        }
    }
}
