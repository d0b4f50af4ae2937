/*
 * Runs Program.Main with no License folder under the run root. It checks that Main logs the expiry
 * message and leaves the input untouched with no output.
 */
using System.IO;
using Xunit;

namespace LogonLogoff.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainStopsAtTheLicenceCheckWithoutLicenseTxt()
        {
            Batch.Prepare();
            Batch.WriteSettings("Z");
            Batch.AddCsv("PC01_20261201090000.csv", "logon,2026/12/01 09:00:00,false,PC01,user1,kw");
            // The log lives under the shared Home and keeps earlier tests' lines, so only the text
            // added after this point is searched.
            int before = Batch.ReadLog().Length;

            // Main is called with no arguments.
            Batch.Invoke("Main");

            Assert.Contains("License txt expired!!!!!!", Batch.ReadLog().Substring(before));
            Assert.Empty(Directory.GetFiles(Batch.Output));
            // The CSV is still in Data, so nothing was merged or archived.
            Assert.Single(Directory.GetFiles(Batch.Data));
        }
    }
}
