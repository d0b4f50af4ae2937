/*
 * Checks the files the batch leaves after a merge: the encrypted ledger and its copy in Count, the
 * archive of processed CSVs and how it is pruned, and the log with its .bak.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace LogonLogoff.Tests
{
    /// <summary>
    /// マージの後に書かれる台帳・アーカイブ・ログを確かめる
    /// </summary>
    public class RecordTests
    {
        [Fact]
        public void LedgerHoldsOneEncryptedLinePerKeyCopiedToCountAndKeepsKeysNotSeen()
        {
            Batch.Prepare();
            Batch.WriteSettings("B");
            Batch.AddCsv("PC01_20261201090000.csv", "logon,2026/12/01 09:00:00,false,PC01,user1,kw1",
                "logon,2026/12/01 09:30:00,false,PC02,user2,kw2", "logoff,2026/12/01 18:00:00,false,PC01,user1,kw1");
            // The first run sees user1 and user2.
            Batch.Invoke("Get");
            Batch.AddCsv("PC03_20261202090000.csv", "logon,2026/12/02 09:00:00,false,PC03,user3,kw3");

            // The second run sees only user3, yet the ledger must still hold the earlier keys.
            Batch.Invoke("Get");

            // Each ledger line is hex ciphertext that decrypts to "key,datetime".
            var lines = File.ReadAllLines(Batch.Ledger).Select(line => ((string)Batch.Call("Cryptography", "DecryptoStringWith3DES", line)).Split(',')).ToArray();
            // Sorted because the order of ledger lines is not checked.
            Assert.Equal(new[] { "user1", "user2", "user3" }, lines.Select(values => values[0]).OrderBy(key => key));
            // DateTime.Parse runs under the ja-JP culture that Prepare set and throws on a bad
            // stamp, which fails the test.
            Assert.All(lines, values => DateTime.Parse(values[1]));
            Assert.Equal(File.ReadAllBytes(Batch.Ledger), File.ReadAllBytes(Path.Combine(Batch.Root, "Count", "licensefile.txt")));
        }

        [Fact]
        public void ProcessedCsvsMoveToTheArchiveAndArchivedFilesOfCsvRemoveTimeDaysAreDeleted()
        {
            Batch.Prepare();
            Batch.WriteSettings("Z", keepdays: 7);
            Directory.CreateDirectory(Batch.Archive);
            // With CsvRemoveTime 7, the file dated 7 days before today is deleted and the 6-day
            // one is kept, so the boundary day counts as expired.
            foreach (int days in new[] { 7, 6 })
            {
                string file = Path.Combine(Batch.Archive, days + "days.csv");
                File.WriteAllText(file, string.Empty);
                File.SetLastWriteTime(file, DateTime.Today.AddDays(-days));
            }
            Batch.AddCsv("PC01_20261201090000.csv", "logon,2026/12/01 09:00:00,false,PC01,user1,kw1");

            Batch.Invoke("Get");

            Assert.Empty(Directory.GetFiles(Batch.Data));
            Assert.Equal(new[] { "6days.csv", "PC01_20261201090000.csv" }, Directory.GetFiles(Batch.Archive).Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public void LogGetsTheOutputTextAndBakKeepsThePreviousLog()
        {
            Batch.Prepare();
            Batch.WriteSettings("Z");
            string log = Path.Combine(Batch.Root, "Log", "LogonDataMerge.log");
            File.WriteAllText(log, "previous\r\n");
            Batch.AddCsv("PC01_20261201090000.csv", "logon,2026/12/01 09:00:00,false,PC01,user1,kw1");

            Batch.Invoke("Get");

            var sjis = Encoding.GetEncoding("shift_jis");
            Assert.Equal("previous\r\n", File.ReadAllText(log + ".bak"));
            // The old log moves to .bak. The new log is the old text, then the output CSV text
            // (read as Shift-JIS), then a newline.
            Assert.Equal("previous\r\n" + File.ReadAllText(Path.Combine(Batch.Output, "out.csv"), sjis) + Environment.NewLine, File.ReadAllText(log, sjis));
        }
    }
}
