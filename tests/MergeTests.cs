/*
 * Checks what Program.Get writes to Output/out.csv for each merge pattern and each output setting.
 * Get runs past the licence check that Main stops at. Each test prepares a fresh run, writes the
 * two setting files, drops Shift-JIS CSVs into Data and compares the resulting lines.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LogonLogoff.Tests
{
    /// <summary>
    /// Program.Get（ライセンスチェックの後ろ）から各マージパターンと出力の設定を確かめる
    /// </summary>
    public class MergeTests
    {
        /// <summary>
        /// Two users with one logon and one logoff each on one day; user2's logoff at 18:30:05 is
        /// the only forced one (third column true).
        /// </summary>
        static private readonly string[] Rows =
        {
            "logon,2026/12/01 09:00:00,false,PC01,user1,kw1",
            "logon,2026/12/01 09:30:00,false,PC02,user2,kw2",
            "logoff,2026/12/01 18:00:00,false,PC01,user1,kw1",
            "logoff,2026/12/01 18:30:05,true,PC02,user2,PC02",
        };

        static private void Merge(string pattern, bool forced = true, bool quote = false, bool timestamp = false)
        {
            Batch.Prepare();
            Batch.WriteSettings(pattern, quote: quote, timestamp: timestamp, forced: forced);
            Batch.AddCsv("PC01_20261201090000.csv", Rows);
            Batch.Invoke("Get");
        }

        /// <summary>
        /// A and A2 list the rows newest first. A cuts times to HH:mm and pads the ID to 15
        /// characters. B, C and D give one row per user and day. Z copies the input under its own
        /// header. Z2 fills the wide layout's first-logon and last-logoff columns.
        /// </summary>
        [Theory]
        [InlineData("A", new[] { "タイムカードリーダID,機能,ID,日付,時刻,未使用,その他1",
            "1,G,user2          ,2026/12/01,18:30,999,PC02", "1,G,user1          ,2026/12/01,18:00,999,PC01",
            "1,A,user2          ,2026/12/01,09:30,999,PC02", "1,A,user1          ,2026/12/01,09:00,999,PC01" })]
        [InlineData("A2", new[] { "UserName,Status,Date,Time,ComputerName",
            "user2,logoff,2026/12/01,18:30:05,PC02", "user1,logoff,2026/12/01,18:00:00,PC01",
            "user2,logon,2026/12/01,09:30:00,PC02", "user1,logon,2026/12/01,09:00:00,PC01" })]
        [InlineData("B", new[] { "UserName,Date,LogOnTime,LogOffTime,TimeDiff,SerialNumber,Other1",
            "user1,2026/12/01,09:00:00,18:00:00,09:00:00,0.75,PC01", "user2,2026/12/01,09:30:00,18:30:05,09:00:05,0.77,PC02" })]
        [InlineData("C", new[] { "UserName,LogOnDate,LogOnTime,LogOffDate,LogOffTime,Other1",
            "user1,2026/12/01,09:00:00,2026/12/01,18:00:00,PC01", "user2,2026/12/01,09:30:00,2026/12/01,18:30:05,PC02" })]
        [InlineData("D", new[] { "処理年月日,個人コード,ログイン時刻,ログオフ時刻,Other1",
            "2026/12/01,user1,09:00,18:00,PC01", "2026/12/01,user2,09:30,18:30,PC02" })]
        [InlineData("Z", new[] { "LogOnOff,Datetime,Forced,ComputerName,UserName,AnyKeyword",
            "logon,2026/12/01 09:00:00,false,PC01,user1,kw1", "logon,2026/12/01 09:30:00,false,PC02,user2,kw2",
            "logoff,2026/12/01 18:00:00,false,PC01,user1,kw1", "logoff,2026/12/01 18:30:05,true,PC02,user2,PC02" })]
        [InlineData("Z2", new[] { "#作業年月日,ユーザーID,ユーザー名,職制コード,職制名,勤務開始時間,勤務終了時間,申請勤務開始時間,申請勤務終了時間,打刻開始時間,打刻終了時間,最初のログオン時間,最終のログオフ時間,無操作時間トータル（分）,警告表示回数（休日）,警告表示回数（出勤打刻）,警告表示回数（退勤打刻）,警告表示回数（通常勤務）,警告表示回数（PC超過申請）,警告表示回数（ネットワーク未接続）,お知らせ表示回数,通信切断回数,ポリシーコード,管理権限コード,更新日,その他1",
            "2026/12/01,user1,PC01,,,,,,,,,2026/12/01 09:00,2026/12/01 18:00,,,,,,,,,,,,",
            "2026/12/01,user2,PC02,,,,,,,,,2026/12/01 09:30,2026/12/01 18:30,,,,,,,,,,,," })]
        public void EachPatternWritesItsLayout(string pattern, string[] expected)
        {
            Merge(pattern);

            // The arrays are compared element by element, so header text and row order both count.
            Assert.Equal(expected, Batch.OutputLines());
        }

        [Fact]
        public void AFileNameShorterThanEighteenCharactersIsMergedToo()
        {
            Batch.Prepare();
            Batch.WriteSettings("B");
            // The name has no timestamp part, yet it is still merged: one header plus two B rows
            // makes 3 lines.
            Batch.AddCsv("PC01.csv", Rows);

            Batch.Invoke("Get");

            Assert.Equal(3, Batch.OutputLines().Length);
        }

        [Theory]
        [InlineData("Z", 3)]
        [InlineData("C", 2)]
        public void IncludeForcedDateFalseDropsTheForcedStamps(string pattern, int lines)
        {
            // Without forced stamps, Z loses user2's logoff row (header plus 3). C still has both
            // users (header plus 2), but user2's row no longer shows 18:30.
            Merge(pattern, forced: false);

            var output = Batch.OutputLines();
            Assert.Equal(lines + 1, output.Length);
            Assert.DoesNotContain(output, line => line.Contains("18:30"));
        }

        /// <summary>
        /// A logoff before the DailyThreshold counts toward the previous day. 02:00 on 12/02 with
        /// threshold 05:00 becomes 26:00:00, and 26:00 − 09:00 gives 17:00:00. With 04:45 and 05:30
        /// the logoff becomes 28:45:00 and the difference 19:45:00.
        /// </summary>
        [Theory]
        [InlineData("05:00:00", "02:00:00", false, "user1,2026/12/01,09:00:00,26:00:00,17:00:00,0.875,PC01")]
        [InlineData("05:00:00", "02:00:00", true, "user1,2026/12/01,09:00:00,26:00:00,17:00:00,0.875,PC01")]
        [InlineData("05:30:00", "04:45:00", false, "user1,2026/12/01,09:00:00,28:45:00,19:45:00,0.968,PC01")]
        public void DayBoundaryCountsANightLogoffInTheWorkingDayInEitherRowOrder(string threshold, string logoff, bool logoffFirst, string expected)
        {
            var rows = new[] { "logon,2026/12/01 09:00:00,false,PC01,user1,kw1", "logoff,2026/12/02 " + logoff + ",false,PC01,user1,kw1" };
            Batch.Prepare();
            Batch.WriteSettings("B", threshold: threshold);
            Batch.AddCsv("PC01_20261202020000.csv", logoffFirst ? rows.Reverse().ToArray() : rows);

            Batch.Invoke("Get");

            // Skip(1) drops the header so only the single merged row is compared.
            Assert.Equal(new[] { expected }, Batch.OutputLines().Skip(1));
        }

        [Fact]
        public void DoubleQuoteQuotesEveryField()
        {
            Merge("B", quote: true);

            Assert.Equal("\"user1\",\"2026/12/01\",\"09:00:00\",\"18:00:00\",\"09:00:00\",\"0.75\",\"PC01\"", Batch.OutputLines()[1]);
            // Every field, header included, must be wrapped in quotes, and no quote may appear
            // inside a field.
            Assert.All(Batch.OutputLines(), line => Assert.Matches("^\"[^\"]*\"(,\"[^\"]*\")*$", line));
        }

        [Fact]
        public void HeaderIsWrittenForANewFileAndNotWhenAppending()
        {
            Merge("Z");
            Batch.AddCsv("PC01_20261202090000.csv", "logon,2026/12/02 09:00:00,false,PC01,user1,kw1");

            // The first CSV has left Data by now, so this run merges only the new row.
            Batch.Invoke("Get");

            var output = Batch.OutputLines();
            // The first run wrote a header plus 4 rows (5 lines); the second appends 1 row without
            // a header, giving 6.
            Assert.Equal(6, output.Length);
            Assert.Single(output, line => line.StartsWith("LogOnOff,"));
            Assert.Equal("logon,2026/12/02 09:00:00,false,PC01,user1,kw1", output.Last());
        }

        [Fact]
        public void TimeStampNamesTheFileByTheRunTime()
        {
            Merge("Z", timestamp: true);

            // Single also proves that no plain out.csv was written beside the timestamped file.
            string name = Path.GetFileName(Directory.GetFiles(Batch.Output).Single());
            Assert.Matches(@"^\d{14}_out\.csv$", name);
            Assert.Equal(5, Batch.OutputLines(name).Length);
        }

        [Fact]
        public void UnknownPatternWritesNothingAndLeavesTheCsvs()
        {
            Merge("X");

            // An unknown pattern leaves no output, leaves the input in Data and writes no ledger.
            Assert.Empty(Directory.GetFiles(Batch.Output));
            Assert.Single(Directory.GetFiles(Batch.Data));
            Assert.False(File.Exists(Batch.Ledger));
        }
    }
}
