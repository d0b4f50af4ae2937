/*
 * Merges logon and logoff event CSV files from one input folder into a single output CSV, in a
 * layout chosen by settings, then archives the inputs and records which personal keys were seen.
 * Main first checks an encrypted expiry date, then Get loads OutputSetting.xml and
 * ClientSetting.xml into the static SettingVariable fields that the later methods read, and
 * dispatches on MergePattern. Each MergePattern method lists the input folder with checkFileInfo,
 * starts the text with an optional header from checkColumnLine and ColumnPattern, and builds rows.
 * A, A2 and Z emit one row per input line, while B, C, D and Z2 go through getCsvData and merge
 * each key's earliest logon and latest logoff per working day. Every pattern ends with the same
 * four steps: ledger update, output write, archive move and log append. An optional day boundary
 * (dailytime) assigns early-morning events to the previous working day, which the merged layouts
 * show as hours of 24 or more.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LogonDataMerge
{
    /// <summary>
    /// All shared state lives in the static SettingVariable fields that Get fills and the merge
    /// methods read, so Get must finish loading before any MergePattern method or helper here runs.
    /// Most failures are caught and written to K_Logger rather than thrown.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // K_Logger is opened first because every later step writes to it, including the
            // licence failure message below.
            K_Logger.Open("LogonLogoff");
            K_Logger.Write("!!=========start==========!!");

            // ReturnLicensed gives false when license.txt is absent, cannot be read or decoded, or
            // holds a date before today. The run then ends here, before any input is read or
            // moved, and the end marker is not logged.
            if (!ReturnLicensed())
            { K_Logger.Write("License txt expired!!!!!!"); return; }
           
            // Get does the whole job: it loads both setting files into SettingVariable and calls
            // the merge method named by MergePattern.
            Get();
            K_Logger.Write("!!=========End=============!!");
        }

        /// <summary>
        /// 設定ファイルチェック
        /// </summary>
        private static void Get()
        {
            // Reads OutputSetting.xml, then ClientSetting.xml, and dispatches on MergePattern. A
            // failure in the first file stops the run; a failure in the second does not.
            var xmlDocument = new XmlDocument();

            //設定ファイルの展開
            try
            {
                // The settings path is SettingVariable.setting joined to outputxml with a forward
                // slash, which the .NET file APIs on Windows accept as a separator.
                xmlDocument.Load(SettingVariable.setting + @"/" + SettingVariable.outputxml);

                // SelectNodes with the relative name "Setting" on the document matches only a root
                // element called Setting. A file whose root has another name runs no iterations,
                // raises no error and leaves every SettingVariable value as it was before Get.
                foreach (XmlNode nodeA in xmlDocument.SelectNodes("Setting"))
                {
                    //OutputSetting.xml
                    SettingVariable.savefolder = nodeA.SelectSingleNode("OutputPath").InnerText;
                    // SelectSingleNode returns null for an absent element, so reading InnerText
                    // throws. Fields assigned before the missing element keep their new values
                    // when the catch ends Get.
                    SettingVariable.csvname = nodeA.SelectSingleNode("OutputFilename").InnerText;
                    // Only the exact text "true" turns a flag on; "True", "1" or text with spaces
                    // around it give false. The same rule holds for IncludeForcedDate,
                    // DisplayColumn and DoubleQuote below.
                    if (nodeA.SelectSingleNode("TimeStamp").InnerText == "true")
                    { SettingVariable.timestampflag = true; }
                    else
                    { SettingVariable.timestampflag = false; }

                    if (nodeA.SelectSingleNode("IncludeForcedDate").InnerText == "true")
                    { SettingVariable.includeforcedflag = true; }
                    else
                    { SettingVariable.includeforcedflag = false; }

                    // CsvRemoveTime is the age in whole days at which DeleteCsvFiles purges
                    // archived files. Text that is not an integer makes int.Parse throw, and Get
                    // ends before any merge.
                    SettingVariable.csvsaveterm = int.Parse(nodeA.SelectSingleNode("CsvRemoveTime").InnerText);
                    // KeyColumn names the input column that identifies a person. ComputerName,
                    // UserName and AnyKeyword select input columns 3, 4 and 5 in KeyParam, and any
                    // other text makes KeyParam return an empty key.
                    SettingVariable.keyname = nodeA.SelectSingleNode("Format/KeyColumn").InnerText;
                    // MergePattern is matched case-sensitively against A, A2, B, C, D, Z and Z2 in
                    // the switch at the end of Get. checkFileInfo also reads it to choose its sort
                    // direction.
                    SettingVariable.mergepattern = nodeA.SelectSingleNode("Format/MergePattern").InnerText;

                    SettingVariable.Other1 = nodeA.SelectSingleNode("Format/OtherColumn/Other1").InnerText;
                    SettingVariable.Other2 = nodeA.SelectSingleNode("Format/OtherColumn/Other2").InnerText;
                    // An Other value outside the three column names is cleared. KeyParam then
                    // returns empty for it, and both the data rows and the ColumnPattern headers
                    // leave that extra column out.
                    if (SettingVariable.Other1 != "ComputerName" && SettingVariable.Other1 != "UserName" && SettingVariable.Other1 != "AnyKeyword")
                    { SettingVariable.Other1 = String.Empty; }
                    if (SettingVariable.Other2 != "ComputerName" && SettingVariable.Other2 != "UserName" && SettingVariable.Other2 != "AnyKeyword")
                    { SettingVariable.Other2 = String.Empty; }

                    if(nodeA.SelectSingleNode("Format/DisplayColumn").InnerText == "true")
                    { SettingVariable.displaycolumnflag = true; }
                    else
                    { SettingVariable.displaycolumnflag = false; }

                    if (nodeA.SelectSingleNode("Format/DoubleQuote").InnerText == "true")
                    { SettingVariable.doublequoteflag = true; }
                    else
                    { SettingVariable.doublequoteflag = false; }
                }
            }
            catch (Exception exp) { K_Logger.Write(exp.Message); return; }

            //ClientSetting.xmlの展開
            try
            {
                // A fresh document is used so that nothing from OutputSetting.xml carries over
                // into the ClientSetting.xml read.
                xmlDocument = new XmlDocument();
                // When this read fails, dailytime keeps the value SettingVariable held before Get.
                xmlDocument.Load(SettingVariable.setting + @"/" + SettingVariable.clientxml);
                // The lookup is positional: the text of the first child of the first child of the
                // document's first node is taken, whatever those nodes are named. A missing or
                // empty node leaves dailytime unchanged.
                if (xmlDocument.FirstChild.FirstChild.FirstChild != null)
                {
                    if (xmlDocument.FirstChild.FirstChild.FirstChild.InnerText != String.Empty)
                    {
                        // The merge methods treat the exact text "00:00:00" as having no boundary.
                        // Any other value is parsed with DateTime.Parse and used as the time of
                        // day at which a working day starts.
                        SettingVariable.dailytime = xmlDocument.FirstChild.FirstChild.FirstChild.InnerText;
                    }
                }
            }
            catch (Exception exp) { K_Logger.Write(exp.Message); }

            // Each case runs one complete merge, including output, archive, ledger and log steps.
            switch(SettingVariable.mergepattern)
            {
                case "A":
                    MergePatternA();
                    break;
                case "A2":
                    MergePatternA2();
                    break;
                case "B":
                    MergePatternB();
                    break;
                case "C":
                    MergePatternC();
                    break;
                case "D":
                    MergePatternD();
                    break;
                case "Z":
                    MergePatternZ();
                    break;
                case "Z2":
                    MergePatternZ2();
                    break;
                // An unrecognised MergePattern value falls through to here, and the program ends
                // without reading any input or changing any file.
                default:
                    break;
            }
        }

        /// <summary>
        /// パターンA（出力フォーマット１，ファイルとして出力）
        /// </summary>
        private static void MergePatternA()
        {
            // checkFileInfo lists the input folder sorted by name, and for this pattern only the
            // order is descending.
            var files = checkFileInfo();

            // A null list means the input folder is missing or empty. The method returns before
            // writing any output, ledger or log.
            if (files == null)
            { return; }

            var csvtext = new StringBuilder();
            // The header, when one is needed, goes into csvtext first. Data rows wait in csvlines
            // and are appended only after they are reversed, so the header stays at the top.
            checkColumnLine(csvtext, "A");
            
            // mergedCheck records the padded key of each accepted row for the licence ledger.
            // Repeated keys are removed later with Distinct.
            var mergedCheck = new List<string>();
            // csvlines holds finished rows so that their order can be reversed as a whole before
            // they reach csvtext.
            List<string> csvlines = new List<string>();
            
            foreach (System.IO.FileInfo file in files)
            {
                // A non-.csv entry is skipped and logged, but it stays in files, so DeleteCsvFiles
                // still moves it to the archive folder after a successful write.
                if (file.Extension != ".csv")
                { K_Logger.Write("Not CSV File filename : " + file.Name); continue; }
                
                try
                {
                    // Input is read as Shift-JIS. An exception anywhere in this file, such as a
                    // row with too few fields or an unreadable date, is caught at file level. The
                    // rest of that file is then dropped, while rows already added stay in
                    // csvlines.
                    using (StreamReader sr = new StreamReader(file.FullName, Encoding.GetEncoding("shift-jis")))
                    {
                        int rowCount = 0;
                        while (sr.EndOfStream == false)
                        {
                            // rowCount counts every physical line, empty ones included. The test
                            // below therefore skips only the file's first line, treated as its
                            // header, and a logged row number is the line number in the file.
                            rowCount++;
                            string line = sr.ReadLine();
                            if (line != string.Empty)
                            {
                                if (rowCount != 1)
                                {
                                    // Split breaks the line at every comma and does not handle
                                    // quoted fields. Input columns used: 0 event name, 1 date and
                                    // time, 2 forced flag, 3 to 5 the key and Other candidates
                                    // read through KeyParam.
                                    var values = line.Split(',');


                                    // Forced stamps (column 2 is "true") are dropped unless
                                    // IncludeForcedDate is on.
                                    if (!SettingVariable.includeforcedflag && values[2] == "true")
                                    {
                                        K_Logger.Write(file.Name + "ファイルの" + rowCount + "行目のデータは強制打刻なのでスキップしました。");
                                        continue;
                                    }

                                    // The key is forced to exactly 15 characters: "AB123" gets ten
                                    // trailing spaces, and a 20-character key keeps its first 15.
                                    // This padded form goes into both the output row and the
                                    // ledger.
                                    string keydata = KeyParam(values, SettingVariable.keyname);
                                    if(keydata.Length > 15)
                                    { keydata = keydata.Substring(0, 15); }
                                    else if(keydata.Length < 15)
                                    { keydata = keydata.PadRight(15); }
                                    // Other1 and Other2 are empty when Get cleared their settings,
                                    // and then they add no column to the row.
                                    string other1 = KeyParam(values, SettingVariable.Other1);
                                    string other2 = KeyParam(values, SettingVariable.Other2);
                                    string status = String.Empty;
                                    // Event names map to one-letter codes: logon A, logoff G,
                                    // sleepon C, sleepoff E. Any other name leaves status empty,
                                    // and the check below drops the row.
                                    switch (values[0])
                                    {
                                        case "logon":
                                            status = "A";
                                            break;
                                        case "logoff":
                                            status = "G";
                                            break;
                                        case "sleepon":
                                            status = "C";
                                            break;
                                        case "sleepoff":
                                            status = "E";
                                            break;
                                        default:
                                            break;

                                    }

                                    string utime = string.Empty;
                                    string uday = string.Empty;
                                    // An empty date column leaves uday and utime empty, which also
                                    // drops the row. A non-empty value that DateTime.Parse cannot
                                    // read throws and ends this file. The time keeps only minutes,
                                    // so 08:59:59 is written as 08:59.
                                    if (values[1] != string.Empty)
                                    {
                                        DateTime u = DateTime.Parse(values[1]);
                                        uday = u.ToString("yyyy/MM/dd");
                                        utime = u.ToString("HH:mm");
                                    }

                                    // A row holds the reader ID, the event code, the key, the
                                    // date, the time and the Dummy value from SettingVariable.
                                    // Other1 and Other2 follow only when they are non-empty, so
                                    // rows can have fewer columns than the header when an Other
                                    // value is blank in the input.
                                    if (keydata != String.Empty && status != String.Empty && uday != String.Empty && utime != String.Empty)
                                    {
                                        StringBuilder sb = new StringBuilder();

                                        // In quoted mode the Dummy field is opened but not closed.
                                        // Each Other value starts with the closing quote of the
                                        // field before it, and one final quote closes whichever
                                        // field came last.
                                        if (SettingVariable.doublequoteflag)
                                        {
                                            sb.Append("\"" + SettingVariable.TimeCardReaderID + "\",");
                                            sb.Append("\"" + status + "\",");
                                            sb.Append("\"" + keydata + "\",");
                                            sb.Append("\"" + uday + "\",");
                                            sb.Append("\"" + utime + "\",");
                                            sb.Append("\"" + SettingVariable.Dummy);

                                            if (other1 != string.Empty)
                                            { sb.Append("\",\"" + other1); }
                                            if (other2 != string.Empty)
                                            { sb.Append("\",\"" + other2); }
                                            sb.Append("\"");

                                            csvlines.Add(sb.ToString());
                                        }
                                        else
                                        {
                                            sb.Append(SettingVariable.TimeCardReaderID + ",");
                                            sb.Append(status + ",");
                                            sb.Append(keydata + ",");
                                            sb.Append(uday + ",");
                                            sb.Append(utime + ",");
                                            sb.Append(SettingVariable.Dummy);

                                            if (other1 != string.Empty)
                                            { sb.Append("," + other1); }
                                            if (other2 != string.Empty)
                                            { sb.Append("," + other2); }

                                            csvlines.Add(sb.ToString());
                                        }

                                        // Only rows that passed every check reach this point, so
                                        // the ledger counts only keys that produced output.
                                        mergedCheck.Add(keydata);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }                    
            }

            // Files arrive sorted by name in descending order, and rows within a file are in file
            // order. With files F1 < F2 holding rows a, b and c, d, csvlines is c, d, a, b, and
            // reversing gives b, a, d, c. Files end up in ascending order, with each file's rows
            // last to first.
            csvlines.Reverse();
            foreach (string s in csvlines)
            {
                csvtext.Append(s);
                csvtext.Append(Environment.NewLine);
            }

            // Distinct removes repeated keys, so the Dictionary.Add below never sees the same key
            // twice.
            var values2       = mergedCheck.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now           = DateTime.Now;
            // Every key gets the same run time, as DateTime.ToString text in the current culture.
            // WriteLicenceFile keeps the newest such value for each key.
            foreach(string value in values2)
            { licenceValues.Add(value, now.ToString()); }

            // The steps run in this order: ledger, output CSV, archive the sources, append the
            // log. CsvOutputFiles logs its own errors, and the sources are archived only when the
            // output file was written.
            WriteLicenceFile(licenceValues);
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            WriteLogFiles(csvtext);
        }

        /// <summary>
        /// パターンA2（出力フォーマット１，ファイルとして出力）
        /// </summary>
        private static void MergePatternA2()
        {
            // For A2, checkFileInfo sorts in ascending order, because only the exact value "A"
            // sorts descending.
            var files = checkFileInfo();

            if (files == null)
            { return; }

            var csvtext = new StringBuilder();
            // The A2 header uses the configured Other setting names, such as UserName, as the
            // titles of the extra columns.
            checkColumnLine(csvtext, "A2");

            var mergedCheck = new List<string>();
            List<string> csvlines = new List<string>();
            
            foreach (System.IO.FileInfo file in files)
            {
                if (file.Extension != ".csv")
                { K_Logger.Write("Not CSV File filename : " + file.Name); continue; }
                
                try
                {
                    using (StreamReader sr = new StreamReader(file.FullName, Encoding.GetEncoding("shift-jis")))
                    {
                        int rowCount = 0;
                        while (sr.EndOfStream == false)
                        {
                            rowCount++;
                            string line = sr.ReadLine();
                            if (line != string.Empty)
                            {
                                if (rowCount != 1)
                                {
                                    var values = line.Split(',');

                                    if (!SettingVariable.includeforcedflag && values[2] == "true")
                                    {
                                        K_Logger.Write(file.Name + "ファイルの" + rowCount + "行目のデータは強制打刻なのでスキップしました。");
                                        continue;
                                    }

                                    // Unlike pattern A, the key is used as read, with no padding
                                    // or truncation. The status is the raw event name, so sleepon
                                    // and sleepoff rows pass through under their own names.
                                    string keydata  = KeyParam(values, SettingVariable.keyname);
                                    string other1   = KeyParam(values, SettingVariable.Other1);
                                    string other2   = KeyParam(values, SettingVariable.Other2);
                                    string status   = values[0];

                                    string utime    = string.Empty;
                                    string uday     = string.Empty;
                                    if (values[1] != string.Empty)
                                    {
                                        DateTime u = DateTime.Parse(values[1]);
                                        uday = u.ToString("yyyy/MM/dd");
                                        // Seconds are kept here (HH:mm:ss), whereas pattern A
                                        // writes HH:mm.
                                        utime = u.ToString("HH:mm:ss");
                                    }

                                    if (keydata != String.Empty && status != String.Empty && uday != String.Empty && utime != String.Empty)
                                    {

                                        StringBuilder sb = new StringBuilder();

                                        // Rows hold key, event name, date and time, then the
                                        // non-empty Other values. There is no reader ID or Dummy
                                        // column as in pattern A.
                                        if (SettingVariable.doublequoteflag)
                                        {
                                            sb.Append("\"" + keydata + "\",");
                                            sb.Append("\"" + status + "\",");
                                            sb.Append("\"" + uday + "\",");
                                            sb.Append("\"" + utime);

                                            if (other1 != string.Empty)
                                            { sb.Append("\",\"" + other1); }
                                            if (other2 != string.Empty)
                                            { sb.Append("\",\"" + other2); }
                                            sb.Append("\"");

                                            csvlines.Add(sb.ToString());
                                        }
                                        else
                                        {
                                            sb.Append(keydata + ",");
                                            sb.Append(status + ",");
                                            sb.Append(uday + ",");
                                            sb.Append(utime);

                                            if (other1 != string.Empty)
                                            { sb.Append("," + other1); }
                                            if (other2 != string.Empty)
                                            { sb.Append("," + other2); }

                                            csvlines.Add(sb.ToString());
                                        }

                                        mergedCheck.Add(keydata);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }
            }

            // With files sorted in ascending order, reversing inverts the whole list. Files F1 <
            // F2 with rows a, b and c, d give a, b, c, d, which becomes d, c, b, a: the last file
            // comes first and each file reads bottom-up.
            csvlines.Reverse();
            foreach (string s in csvlines)
            {
                csvtext.Append(s);
                csvtext.Append(Environment.NewLine);
            }

            // These are the unpadded keys, so a key shorter than 15 characters gets a different
            // ledger entry here than under pattern A.
            var MergedValues = mergedCheck.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now           = DateTime.Now;
            foreach (string value in MergedValues)
            {licenceValues.Add(value, now.ToString()); }
            
            WriteLicenceFile(licenceValues);
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            // WriteLogFiles is called whatever CsvOutputFiles returned. The log therefore receives
            // the text even in a run whose output write failed, which leaves the inputs in place.
            WriteLogFiles(csvtext);
        }


        /// <summary>
        /// パターンB（出力フォーマット１，個人コードと日付でマージ）
        /// </summary>
        private static void MergePatternB()
        {
            // In the merged patterns, checkFileInfo returns the files sorted by name in ascending
            // order.
            var files = checkFileInfo();

            if (files == null)
            { return; }

            // fullnamepass is filled from the sorted list, and getCsvData opens each file through
            // its keys, which are full paths.
            var fullnamepass = new Dictionary<string, string>();
            getCsvFileStamp(files, ref fullnamepass);

            // logondata receives one normalised line for each accepted logon or logoff event.
            // logondaylist receives the working day of each dated row, including rows that are
            // rejected later.
            var logondata    = new List<string>();
            var logondaylist = new List<string>();
                        
            var csvtext      = new StringBuilder();
            checkColumnLine(csvtext, "B");

            // After this call each logondata entry is key,day,logon,logoff,other1,other2, with
            // exactly one of logon and logoff filled. Times are raw HH:mm:ss, and the day has
            // already been moved back for events before the boundary.
            getCsvData(ref logondaylist, ref fullnamepass, ref logondata);

            // Days are yyyy/MM/dd strings, so ordering them as strings is chronological. The loop
            // below handles one working day at a time.
            var logondaytime = logondaylist.Distinct().OrderBy(s => s);

            // mergedDict holds one row string per key for the working day in progress and is
            // cleared once that day is written. mergedList gathers every written key for the
            // ledger.
            var mergedList   = new List<string>();
            var mergedDict   = new Dictionary<string, string>();
            
            // Each day scans every line of logondata. A key's rows for that day are merged in list
            // order: the first creates the entry and later ones update it.
            foreach (string lot in logondaytime)
            {
                foreach (string line in logondata)
                {
                    var values1 = line.Split(',');
                    if (lot == values1[1])
                    {
                        if (mergedDict.ContainsKey(values1[0]))
                        {
                            // Stored B rows have eight fields: key, date, logon, logoff, time
                            // difference, serial, other1, other2. A stored time may carry 24 or
                            // more hours, such as 28:45:10 for 04:45:10 after a 05:30:00 boundary.
                            var values2 = mergedDict[values1[0]].Split(',');
                            // f is rebuilt from scratch on each update: key and date first, then
                            // the logon, logoff, time difference, serial and Other fields appended
                            // below.
                            string f    = values2[0] + ',' + values2[1];

                            if (values1[2] != string.Empty)
                            {
                                // mergedDict is cleared after each day, and entries are added only
                                // for the current day, so the stored date always equals
                                // values1[1]. The else branch therefore runs when no logon has
                                // been stored yet for this key.
                                if (values1[1] == values2[1] && values2[2] != string.Empty)
                                {
                                    string[] logon1 = values2[2].Split(':');
                                    string[] logon6 = values1[2].Split(':');
                                    // Both times become seconds since midnight so they can be
                                    // compared: 08:15:30 is 29730. The stored value may already be
                                    // in the extended form, where 28:45:10 is 103510, while the
                                    // new one is raw.
                                    int s1 = int.Parse(logon1[0]) * 60 * 60 + int.Parse(logon1[1]) * 60 + int.Parse(logon1[2]);
                                    int s2 = int.Parse(logon6[0]) * 60 * 60 + int.Parse(logon6[1]) * 60 + int.Parse(logon6[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[2]);
                                        if(time1 > time2)
                                        {
                                            // A new logon before the boundary belongs to the next
                                            // calendar morning, so 86400 is added. With a 05:30:00
                                            // boundary, 04:45:10 becomes 103510 and compares as
                                            // later than every time after the boundary on the same
                                            // working day.
                                            s2 += 86400;
                                        }
                                    }
                                                 
                                    // The earlier logon is kept. When the new row wins, its Other
                                    // values replace the stored ones, and its time is stored raw,
                                    // without the added 24 hours.
                                    if (s2 < s1)
                                    {
                                        values2[2] = values1[2];
                                        values2[6] = values1[4];
                                        values2[7] = values1[5];
                                    }
                                }
                                else
                                {
                                    // values1[1] always holds a day here, because getCsvData emits
                                    // only dated rows. This branch copies the new date, logon and
                                    // Other values into an entry that had no logon yet.
                                    if (values1[1] != string.Empty && values1[2] != string.Empty)
                                    {
                                        values2[1] = values1[1];
                                        values2[2] = values1[2];
                                        values2[6] = values1[4];
                                        values2[7] = values1[5];
                                    }
                                }

                            }

                            // logon holds the LogOnTime column as a DateTime. It stays MinValue
                            // when there is no logon, and that value is tested below.
                            var logon = DateTime.MinValue;
                            // Both arrays are split before the empty test. An empty time gives a
                            // single empty element, which is never indexed because the test below
                            // catches it first.
                            string[] logon5 = values2[2].Split(':');
                            string[] day2 = values2[1].Split('/');
                            if (values2[2] == string.Empty)
                            { f = f + ','; }
                            else
                            {
                                // A stored hour of 24 or more is reduced by 24, and the DateTime
                                // is placed on the next day: 28:45:10 on day D gives D+1 at
                                // 04:45:10.
                                if (int.Parse(logon5[0]) >= 24)
                                {
                                    int num = int.Parse(logon5[0]) - 24;
                                    logon5[0] = num.ToString();
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                    logon = logon.AddDays(1);
                                }
                                else
                                {
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                    // A time before the boundary that was merged in as the raw
                                    // clock time belongs to the next calendar day as well.
                                    if (SettingVariable.dailytime != "00:00:00" && logon.TimeOfDay < DateTime.Parse(SettingVariable.dailytime).TimeOfDay)
                                    { logon = logon.AddDays(1); }
                                }

                                // The output text goes back to the extended-hour form: with a
                                // 05:30:00 boundary, a logon at 04:45:10 is written as 28:45:10,
                                // while 09:00:00 is written unchanged. logon5[0] may already be
                                // reduced to an unpadded "4" here, which still parses and gives
                                // 28.
                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logon5[0] + ":" + logon5[1] + ":" + logon5[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logon5[0]);
                                        f = f + ',' + hour + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + logon5[0] + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + logon5[0] + ":" + logon5[1] + ":" + logon5[2];
                                }
                                
                            }
                            
                            // The logoff merge mirrors the logon merge but keeps the later time. A
                            // logon line has an empty logoff field, so this block runs only for
                            // logoff lines.
                            if (values1[3] != string.Empty)
                            {
                                if (values1[1] == values2[1] && values2[3] != string.Empty)
                                {                                    
                                    string[] logoff3 = values2[3].Split(':');
                                    string[] logoff4 = values1[3].Split(':');
                                    int s3 = int.Parse(logoff3[0]) * 60 * 60 + int.Parse(logoff3[1]) * 60 + int.Parse(logoff3[2]);
                                    int s4 = int.Parse(logoff4[0]) * 60 * 60 + int.Parse(logoff4[1]) * 60 + int.Parse(logoff4[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[3]);
                                        if (time1 > time2)
                                        {
                                            s4 += 86400;
                                        }
                                    }

                                    // The later logoff wins. With a 05:30:00 boundary, a stored
                                    // 23:10:00 (83400 s) is replaced by a new 01:20:00, which
                                    // counts as 91200 s after the 86400 is added.
                                    if (s4 > s3)
                                    {
                                        values2[3] = values1[3];
                                        values2[6] = values1[4];
                                        values2[7] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[3] != string.Empty)
                                    {
                                        values2[3] = values1[3];
                                        values2[6] = values1[4];
                                        values2[7] = values1[5];
                                    }
                                }
                            }

                            // logoff holds the LogOffTime column as a DateTime and stays MinValue
                            // when there is none. It is built the same way as the logon value
                            // above.
                            var logoff = DateTime.MinValue;
                            string[] day1 = values2[1].Split('/');
                            string[] logoff2 = values2[3].Split(':');
                            if (values2[3] == string.Empty)
                            { f = f + ','; }

                            else
                            {
                                if (int.Parse(logoff2[0]) >= 24)
                                {
                                    int num = int.Parse(logoff2[0]) - 24;
                                    logoff2[0] = num.ToString();
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                    logoff = logoff.AddDays(1);
                                }
                                else
                                {
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));                                    
                                    // A time before the boundary that was merged in as the raw
                                    // clock time belongs to the next calendar day as well.
                                    if (SettingVariable.dailytime != "00:00:00" && logoff.TimeOfDay < DateTime.Parse(SettingVariable.dailytime).TimeOfDay)
                                    { logoff = logoff.AddDays(1); }
                                }

                                // The logoff is rendered like the logon: the DateTime feeds the
                                // time difference below, and the text returns to the extended-hour
                                // form when the clock time is before the boundary.
                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logoff2[0]);
                                        f = f + ',' + hour + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                }
                                
                            }

                            // TimeDiff needs both times: logon D 09:00:00 and logoff D 18:30:15
                            // give 09:30:15. With the extended-hour handling, logon D 22:00:00 and
                            // a logoff stored as 26:30:00 become D 22:00:00 and D+1 02:30:00,
                            // which gives 04:30:00.
                            var timeDiff  = String.Empty;
                            var serial   = String.Empty;
                            if (DateTime.MinValue != logoff && DateTime.MinValue != logon)
                            { timeDiff = (logoff - logon).ToString(@"hh\:mm\:ss"); }
                            // The serial comes from the logoff alone, and SerialOutput uses only
                            // its time of day, measured from the boundary.
                            if(DateTime.MinValue != logoff)
                            { serial = SerialOutput(logoff); }

                            // values2[6] and values2[7] hold the Other values of the row that last
                            // won a logon or logoff comparison, or of the first row when none did.
                            f = f + ',' + timeDiff + "," + serial + "," + values2[6] + "," + values2[7];

                            // Remove then Add swaps the stored row for the rebuilt one. The next
                            // line for this key splits this new string.
                            mergedDict.Remove(values1[0]);
                            mergedDict.Add(values1[0], f);
                        }
                        else
                        {
                            // A key's first row of the day creates its entry. With a boundary set,
                            // a time before the boundary is stored with 24 added to its hour, so
                            // later comparisons and rendering know it belongs to the next calendar
                            // morning.
                            if (SettingVariable.dailytime != "00:00:00")
                            {
                                var ptime = DateTime.Parse(SettingVariable.dailytime);
                                if(values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    string[] p = values1[3].Split(':');
                                    var daily = DateTime.Parse(values1[3]);
                                    // Only a logoff-only entry gets its serial at creation. A
                                    // logon-only entry leaves the serial empty until a logoff
                                    // merges in and the row is rebuilt.
                                    var serial = SerialOutput(daily);
                                    
                                    if(ptime > daily)
                                    {
                                        var hour = int.Parse(p[0]) + 24;
                                        // With a 05:30:00 boundary, a logoff at 04:45:10 on
                                        // working day D is stored as
                                        // key,D,,28:45:10,,serial,other1,other2.
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + hour + ":" + p[1] + ":" + p[2] + "," + "," + serial + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + values1[3] + "," + "," + serial + "," + values1[4] + "," + values1[5]);
                                    }                                    
                                }
                                else if(values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    string[] p = values1[2].Split(':');
                                    var daily = DateTime.Parse(values1[2]);

                                    // A logon-only entry stores an empty logoff, time difference
                                    // and serial. These fields are filled only when a later logoff
                                    // line for the same key and day rebuilds the row.
                                    if(ptime > daily)
                                    {
                                        var hour = int.Parse(p[0]) + 24;
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + hour + ":" + p[1] + ":" + p[2] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }                                    
                                
                            }
                            else
                            {
                                // Without a boundary the raw times are stored, and no hour reaches
                                // 24.
                                if (values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    var timeDiff  = String.Empty;
                                    var serial   = String.Empty;
                                    var daily    = DateTime.Parse(values1[3]);
                                    serial = SerialOutput(daily);
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + values1[3] + "," + timeDiff + "," + serial + "," +values1[4] + "," + values1[5]);
                                }
                                else if (values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                        }
                    }
                }

                // Rows for the day are written in the dictionary's enumeration order, not sorted
                // by key. All of one day's rows come before the next day's.
                foreach (KeyValuePair<string, string> v in mergedDict)
                {
                    var p = v.Value.Split(',');

                    if (SettingVariable.doublequoteflag)
                    {
                        csvtext.Append("\"" + p[0] + "\",");
                        csvtext.Append("\"" + p[1] + "\",");
                        csvtext.Append("\"" + p[2] + "\",");
                        csvtext.Append("\"" + p[3] + "\",");
                        csvtext.Append("\"" + p[4] + "\",");
                        csvtext.Append("\"" + p[5]);

                        // An Other column appears only when its value is non-empty. ColumnPattern
                        // builds the header from the settings alone, so a row whose Other value is
                        // blank in the input has fewer columns than the header.
                        if (p[6] != string.Empty)
                        { csvtext.Append("\",\"" + p[6]); }
                        if (p[7] != string.Empty)
                        { csvtext.Append("\",\"" + p[7]); }
                        csvtext.Append("\"");
                    }
                    else
                    {
                        csvtext.Append(p[0] + ",");
                        csvtext.Append(p[1] + ",");
                        csvtext.Append(p[2] + ",");
                        csvtext.Append(p[3] + ",");
                        csvtext.Append(p[4] + ",");
                        csvtext.Append(p[5]);

                        if (p[6] != string.Empty)
                        { csvtext.Append("," + p[6]); }
                        if (p[7] != string.Empty)
                        { csvtext.Append("," + p[7]); }
                    }

                    csvtext.Append(Environment.NewLine);
                    mergedList.Add(p[0]);
                }
                // Clearing here means a key with events on three working days gives three output
                // rows, one per day.
                mergedDict.Clear();
            }

            // The ledger gets each key that produced a merged row once per run, however many days
            // that key covered.
            var values3 = mergedList.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now           = DateTime.Now;
            foreach (string value in values3)
            { licenceValues.Add(value, now.ToString()); }

            WriteLicenceFile(licenceValues);
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            WriteLogFiles(csvtext);
        }

        /// <summary>
        /// パターンC（出力フォーマット２，個人コードと日付でマージ）
        /// </summary>
        private static void MergePatternC()
        {
            // Setup matches MergePatternB: sorted inputs, the optional header for pattern C, then
            // getCsvData's normalised lines and the sorted list of days.
            var files = checkFileInfo();

            if (files == null)
            { return; }

            var fullnamepass = new Dictionary<string, string>();
            getCsvFileStamp(files, ref fullnamepass);

            var logondata = new List<string>();
            var logondaylist = new List<string>();
            
            var csvtext = new StringBuilder();
            checkColumnLine(csvtext, "C");

            getCsvData(ref logondaylist, ref fullnamepass, ref logondata);

            var logondaytime = logondaylist.Distinct().OrderBy(s => s);

            var mergedList = new List<string>();
            var mergedDict = new Dictionary<string, string>();
            
            foreach (string lot in logondaytime)
            {
                foreach (string line in logondata)
                {
                    var values1 = line.Split(',');
                    if (lot == values1[1])
                    {
                        if (mergedDict.ContainsKey(values1[0]))
                        {
                            // Stored C rows have seven fields: key, logon date, logon time, logoff
                            // date, logoff time, other1, other2. Unlike pattern B, the logon and
                            // the logoff each carry their own date.
                            var values2 = mergedDict[values1[0]].Split(',');
                            // f starts with the key alone, and each side appends its own date and
                            // time pair.
                            string f    = values2[0];

                            if (values1[2] != string.Empty)
                            {
                                // There is no test for an empty stored logon here. A logoff-only
                                // entry has an empty logon date, which never equals values1[1], so
                                // the else branch fills in the logon.
                                if (values1[1] == values2[1])
                                {
                                    string[] logon1 = values2[2].Split(':');
                                    string[] logon2 = values1[2].Split(':');
                                    int s1          = int.Parse(logon1[0]) * 60 * 60 + int.Parse(logon1[1]) * 60 + int.Parse(logon1[2]);
                                    int s2          = int.Parse(logon2[0]) * 60 * 60 + int.Parse(logon2[1]) * 60 + int.Parse(logon2[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[2]);
                                        if (time1 > time2)
                                        {
                                            s2 += 86400;
                                        }
                                    }

                                    // As in pattern B, the earlier logon wins, and the boundary
                                    // adds 86400 s to early times before the comparison.
                                    if (s2 < s1)
                                    {
                                        values2[2] = values1[2];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[2] != string.Empty)
                                    {
                                        values2[1] = values1[1];
                                        values2[2] = values1[2];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                            }

                            // logon starts at Today but is overwritten in every branch that reads
                            // it.
                            var logon = DateTime.Today;
                            // A missing logon becomes two empty columns, one for the date and one
                            // for the time.
                            if (values2[2] == string.Empty)
                            { f = f + ',' + ','; }
                            else
                            {
                                string[] logon5 = values2[2].Split(':');
                                string[] day2 = values2[1].Split('/');
                                if (int.Parse(logon5[0]) >= 24)
                                {
                                    int num = int.Parse(logon5[0]) - 24;
                                    logon5[0] = num.ToString();
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                    logon = logon.AddDays(1);
                                }
                                else
                                {
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                }

                                // With a boundary set, the stored date is written unchanged and
                                // early times get the extended-hour form. The output loop below
                                // turns that back into the next date and a normal hour.
                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logon5[0] + ":" + logon5[1] + ":" + logon5[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logon5[0]);
                                        f = f + ',' + day2[0] + "/" + day2[1] + "/" + day2[2] + ',' + hour + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + day2[0] + "/" + day2[1] + "/" + day2[2]  + ',' + logon5[0] + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                }
                                else
                                {
                                    // Without a boundary, the date comes from ToShortDateString,
                                    // which follows the current culture, and the time from
                                    // TimeOfDay, whose default text is hh:mm:ss. With a boundary
                                    // set, the stored yyyy/MM/dd text is copied instead.
                                    f = f + ',' + logon.ToShortDateString() + ',' + logon.TimeOfDay;
                                }
                            }

                            if (values1[3] != string.Empty)
                            {
                                // The new day is compared with the stored logoff date in field 3,
                                // because C keeps a separate date for each side.
                                if (values1[1] == values2[3])
                                {
                                    string[] logoff3 = values2[4].Split(':');
                                    string[] logoff4 = values1[3].Split(':');
                                    int s3 = int.Parse(logoff3[0]) * 60 * 60 + int.Parse(logoff3[1]) * 60 + int.Parse(logoff3[2]);
                                    int s4 = int.Parse(logoff4[0]) * 60 * 60 + int.Parse(logoff4[1]) * 60 + int.Parse(logoff4[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[3]);
                                        if (time1 > time2)
                                        {
                                            s4 += 86400;
                                        }
                                    }

                                    // The later logoff wins, and only its time and the Other
                                    // values change; the logoff date stays.
                                    if (s4 > s3)
                                    {
                                        values2[4] = values1[3];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[3] != string.Empty)
                                    {
                                        // The logoff date is taken from the row's working day when
                                        // the entry had no logoff date or a different one.
                                        values2[3] = values1[1];
                                        values2[4] = values1[3];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                            }

                            // The logoff is rendered like the logon: two empty columns when it is
                            // absent, otherwise the stored logoff date plus either the
                            // extended-hour time or the raw time.
                            if (values2[4] == string.Empty)
                            { f = f + ',' + ','; }
                            else
                            {
                                var logoff = DateTime.MinValue;
                                string[] day1 = values2[3].Split('/');
                                string[] logoff2 = values2[4].Split(':');
                                if (int.Parse(logoff2[0]) >= 24)
                                {
                                    int num = int.Parse(logoff2[0]) - 24;
                                    logoff2[0] = num.ToString();
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                    logoff = logoff.AddDays(1);
                                }
                                else
                                {
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                }

                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logoff2[0]);
                                        f = f + ',' + day1[0] + "/" + day1[1] + "/" + day1[2]  + ',' + hour + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + day1[0] + "/" + day1[1] + "/" + day1[2]  + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + day1[0] + "/" + day1[1] + "/" + day1[2]  + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                }
                            }

                            f = f + "," +  values2[5] + "," + values2[6];
                            mergedDict.Remove(values1[0]);
                            mergedDict.Add(values1[0], f);                        
                        }
                        else
                        {
                            // For a new entry, a logoff-only row leaves the logon date and time
                            // empty, and a logon-only row leaves the logoff date and time empty.
                            if(SettingVariable.dailytime != "00:00:00")
                            {
                                var itime = DateTime.Parse(SettingVariable.dailytime);
                                if (values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    string[] i = values1[3].Split(':');
                                    var daily = DateTime.Parse(values1[3]);

                                    if(itime > daily)
                                    {
                                        var hour = int.Parse(i[0]) + 24;
                                        // With a 05:30:00 boundary, a logoff at 04:45:10 on
                                        // working day D is stored as
                                        // key,,,D,28:45:10,other1,other2.
                                        mergedDict.Add(values1[0], values1[0] + "," + "," + "," + values1[1] + "," + hour + ":" + i[1] + ":" + i[2] + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + "," + "," + values1[1] + "," + values1[3] + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else if (values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    string[] i = values1[2].Split(':');
                                    var daily = DateTime.Parse(values1[2]);

                                    if (itime > daily)
                                    {
                                        var hour = int.Parse(i[0]) + 24;
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + hour + ":" + i[1] + ":" + i[2] + "," + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                            else
                            {
                                if(values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + "," + "," + values1[1] + "," + values1[3] + "," + values1[4] + "," + values1[5]);
                                }
                                else if(values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                        }
                    }
                }

                // The day's rows are written as key, logon date, logon time, logoff date, logoff
                // time, then any non-empty Other values.
                foreach (KeyValuePair<string, string> v in mergedDict)
                {
                    var p = v.Value.Split(',');

                    // With a boundary set, extended hours are turned back into calendar form:
                    // logoff D 28:45:10 becomes D+1 04:45:10, with the hour zero-padded. Without a
                    // boundary, no stored time reaches 24.
                    if(SettingVariable.dailytime != "00:00:00")
                    {
                        if (p[4] != string.Empty)
                        {
                            string[] stime = p[4].Split(':');
                            if (int.Parse(stime[0]) >= 24)
                            {
                                var date = DateTime.Parse(p[3]);
                                p[3] = date.AddDays(1).ToString("yyyy/MM/dd");
                                stime[0] = (int.Parse(stime[0]) - 24).ToString("00");
                                p[4] = stime[0] + ":" + stime[1] + ":" + stime[2];
                            }
                        }
                        // The logon side is converted the same way, so logon D 26:05:00 becomes
                        // D+1 02:05:00.
                        if (p[1] != string.Empty)
                        {
                            string[] ltime = p[2].Split(':');
                            if (int.Parse(ltime[0]) >= 24)
                            {
                                var date = DateTime.Parse(p[1]);
                                p[1] = date.AddDays(1).ToString("yyyy/MM/dd");
                                ltime[0] = (int.Parse(ltime[0]) - 24).ToString("00");
                                p[2] = ltime[0] + ":" + ltime[1] + ":" + ltime[2];
                            }
                        }
                    }
                    
                    // Quoted output follows the same pattern as the other layouts: the last fixed
                    // field is opened, and the closing quote comes after the Other values.
                    if (SettingVariable.doublequoteflag)
                    {
                        csvtext.Append("\"" + p[0] + "\",");
                        csvtext.Append("\"" + p[1] + "\",");
                        csvtext.Append("\"" + p[2] + "\",");
                        csvtext.Append("\"" + p[3] + "\",");
                        csvtext.Append("\"" + p[4]);

                        if (p[5] != string.Empty)
                        { csvtext.Append("\",\"" + p[5]); }
                        if (p[6] != string.Empty)
                        { csvtext.Append("\",\"" + p[6]); }
                        csvtext.Append("\"");
                    }
                    else
                    {
                        csvtext.Append(p[0] + ",");
                        csvtext.Append(p[1] + ",");
                        csvtext.Append(p[2] + ",");
                        csvtext.Append(p[3] + ",");
                        csvtext.Append(p[4]);

                        if (p[5] != string.Empty)
                        { csvtext.Append("," + p[5]); }
                        if (p[6] != string.Empty)
                        { csvtext.Append("," + p[6]); }
                    }

                    csvtext.Append(Environment.NewLine);
                    mergedList.Add(p[0]);
                }
                mergedDict.Clear();
            }

            var values3 = mergedList.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now           = DateTime.Now;
            foreach (string value in values3)
            { licenceValues.Add(value, now.ToString()); }

            WriteLicenceFile(licenceValues);
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            WriteLogFiles(csvtext);
        }

        /// <summary>
        /// パターンD（出力フォーマット３，個人コードと日付でマージ）
        /// </summary>
        private static void MergePatternD()
        {
            // Setup and merging follow MergePatternB; D differs only in its row fields and its
            // output.
            var files = checkFileInfo();

            if (files == null)
            { return; }

            var fullnamepass = new Dictionary<string, string>();
            getCsvFileStamp(files, ref fullnamepass);

            var logondata = new List<string>();
            var logondaylist = new List<string>();
            
            var csvtext = new StringBuilder();
            checkColumnLine(csvtext, "D");

            getCsvData(ref logondaylist, ref fullnamepass, ref logondata);

            var logondaytime = logondaylist.Distinct().OrderBy(s => s);

            var mergedList = new List<string>();
            var mergedDict = new Dictionary<string, string>();

            foreach (string lot in logondaytime)
            {
                foreach (string line in logondata)
                {
                    var values1 = line.Split(',');
                    if (lot == values1[1])
                    {
                        if (mergedDict.ContainsKey(values1[0]))
                        {
                            // Stored D rows have six fields: key, date, logon, logoff, other1,
                            // other2. The merge works as in pattern B, with the Other values at
                            // fields 4 and 5.
                            var values2 = mergedDict[values1[0]].Split(',');
                            string f    = values2[0] + ',' + values2[1];

                            if (values1[2] != string.Empty)
                            {
                                if (values1[1] == values2[1] && values2[2] != string.Empty)
                                {
                                    string[] logon1 = values2[2].Split(':');
                                    string[] logon6 = values1[2].Split(':');
                                    int s1 = int.Parse(logon1[0]) * 60 * 60 + int.Parse(logon1[1]) * 60 + int.Parse(logon1[2]);
                                    int s2 = int.Parse(logon6[0]) * 60 * 60 + int.Parse(logon6[1]) * 60 + int.Parse(logon6[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[2]);
                                        if (time1 > time2)
                                        {
                                            s2 += 86400;
                                        }
                                    }

                                    // The earlier logon wins, and the winning row's Other values
                                    // go to fields 4 and 5.
                                    if (s2 < s1)
                                    {
                                        values2[2] = values1[2];
                                        values2[4] = values1[4];
                                        values2[5] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[2] != string.Empty)
                                    {
                                        values2[1] = values1[1];
                                        values2[2] = values1[2];
                                        values2[4] = values1[4];
                                        values2[5] = values1[5];
                                    }
                                }
                            }

                            var logon = DateTime.MinValue;
                            string[] logon5 = values2[2].Split(':');
                            string[] day2 = values2[1].Split('/');
                            // Logon rendering matches pattern B and keeps hours of 24 or more in
                            // the stored text.
                            if (values2[2] == string.Empty)
                            { f = f + ','; }
                            else
                            {
                                if (int.Parse(logon5[0]) >= 24)
                                {
                                    int num = int.Parse(logon5[0]) - 24;
                                    logon5[0] = num.ToString();
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                    logon = logon.AddDays(1);
                                }
                                else
                                {
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                }

                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logon5[0] + ":" + logon5[1] + ":" + logon5[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logon5[0]);
                                        f = f + ',' + hour + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + logon5[0] + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + logon5[0] + ":" + logon5[1] + ":" + logon5[2];
                                }

                            }

                            if (values1[3] != string.Empty)
                            {
                                if (values1[1] == values2[1] && values2[3] != string.Empty)
                                {
                                    string[] logoff3 = values2[3].Split(':');
                                    string[] logoff4 = values1[3].Split(':');
                                    int s3 = int.Parse(logoff3[0]) * 60 * 60 + int.Parse(logoff3[1]) * 60 + int.Parse(logoff3[2]);
                                    int s4 = int.Parse(logoff4[0]) * 60 * 60 + int.Parse(logoff4[1]) * 60 + int.Parse(logoff4[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[3]);
                                        if (time1 > time2)
                                        {
                                            s4 += 86400;
                                        }
                                    }

                                    // The later logoff wins, with the same boundary adjustment as
                                    // the logon.
                                    if (s4 > s3)
                                    {
                                        values2[3] = values1[3];
                                        values2[4] = values1[4];
                                        values2[5] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[3] != string.Empty)
                                    {
                                        values2[3] = values1[3];
                                        values2[4] = values1[4];
                                        values2[5] = values1[5];
                                    }
                                }
                            }

                            var logoff = DateTime.MinValue;
                            string[] day1 = values2[1].Split('/');
                            string[] logoff2 = values2[3].Split(':');
                            if (values2[3] == string.Empty)
                            { f = f + ','; }

                            else
                            {
                                if (int.Parse(logoff2[0]) >= 24)
                                {
                                    int num = int.Parse(logoff2[0]) - 24;
                                    logoff2[0] = num.ToString();
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                    logoff = logoff.AddDays(1);
                                }
                                else
                                {
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                }

                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logoff2[0]);
                                        f = f + ',' + hour + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                }

                            }
                            // D has no time difference or serial column, so the row ends with the
                            // two Other values.
                            f = f + ',' + values2[4] + "," + values2[5];
                            mergedDict.Remove(values1[0]);
                            mergedDict.Add(values1[0], f);
                        }
                        else
                        {
                            if(SettingVariable.dailytime != "00:00:00")
                            {
                                var dtime = DateTime.Parse(SettingVariable.dailytime);
                                if (values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    string[] d = values1[3].Split(':');
                                    var daily = DateTime.Parse(values1[3]);

                                    if(dtime > daily)
                                    {
                                        var hour = int.Parse(d[0]) + 24;
                                        // With a 05:30:00 boundary, a logoff at 04:45:10 on
                                        // working day D becomes key,D,,28:45:10,other1,other2.
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + hour + ":" + d[1] + ":" + d[2] + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + values1[3] + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else if (values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    string[] d = values1[2].Split(':');
                                    var daily = DateTime.Parse(values1[2]);

                                    if (dtime > daily)
                                    {
                                        var hour = int.Parse(d[0]) + 24;
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + hour + ":" + d[1] + ":" + d[2] + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                            else
                            {
                                if (values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + values1[3] + "," + values1[4] + "," + values1[5]);
                                }
                                else if (values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + values1[4] + "," + values1[5]);
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                        }
                    }
                }

                // Each row is cut to minutes and written with the date first and the key second.
                foreach (KeyValuePair<string, string> v in mergedDict)
                {
                    var p = v.Value.Split(',');
                    // Seconds are cut: 28:45:10 becomes 28:45 and 09:00:00 becomes 09:00. Unlike
                    // C, hours of 24 or more are kept in the output.
                    if (!String.IsNullOrEmpty(p[2]))
                    {
                        var split = p[2].Split(':');
                        p[2] = split[0] + ":" + split[1];
                    }
                    if (!String.IsNullOrEmpty(p[3]))
                    {
                        var split = p[3].Split(':');
                        p[3] = split[0] + ":" + split[1];
                    }

                    // Quoted and unquoted layouts both write date, key, logon, logoff and then the
                    // non-empty Other values.
                    if (SettingVariable.doublequoteflag)
                    {
                        csvtext.Append("\"" + p[1] + "\",");
                        csvtext.Append("\"" + p[0] + "\",");
                        csvtext.Append("\"" + p[2] + "\",");
                        csvtext.Append("\"" + p[3]);

                        try
                        {
                            // The Other values sit in fields 4 and 5. An error while adding them
                            // is logged, and the row is still closed and written.
                            if (p.Length > 4)
                            {
                                if (!String.IsNullOrEmpty(p[4]))
                                {
                                    csvtext.Append("\",\"" + p[4]);
                                }

                                if (!String.IsNullOrEmpty(p[5]))
                                {
                                    csvtext.Append("\",\"" + p[5]);
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            K_Logger.Write(" Pattern D Other Input Error Double Quotation : " + e.Message);
                        }

                        csvtext.Append("\"");
                    }
                    else
                    {
                        csvtext.Append(p[1] + ",");
                        csvtext.Append(p[0] + ",");
                        csvtext.Append(p[2] + ",");
                        csvtext.Append(p[3]);

                        try
                        {
                            if (p.Length > 4)
                            {
                                if(!String.IsNullOrEmpty(p[4]))
                                { 
                                    csvtext.Append("," + p[4]);
                                }

                                if (!String.IsNullOrEmpty(p[5]))
                                {
                                    csvtext.Append("," + p[5]);
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            K_Logger.Write(" Pattern D Other Input Error : " + e.Message);
                        }
                    }

                    csvtext.Append(Environment.NewLine);
                    mergedList.Add(p[0]);
                }
                mergedDict.Clear();
            }

            var values3 = mergedList.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now           = DateTime.Now;
            foreach (string value in values3)
            { licenceValues.Add(value, now.ToString()); }

            WriteLicenceFile(licenceValues);
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            WriteLogFiles(csvtext);
        }

        /// <summary>
        /// パターンZ（出力フォーマット１，ファイルとして出力）
        /// </summary>
        private static void MergePatternZ()
        {
            // Z sorts the inputs in ascending order and keeps that order: files by name, rows in
            // file order.
            var files = checkFileInfo();

            if (files == null)
            { return; }

            var csvtext = new StringBuilder();
            checkColumnLine(csvtext, "Z");

            var mergedCheck = new List<string>();

            foreach (System.IO.FileInfo file in files)
            {
                if (file.Extension != ".csv")
                { K_Logger.Write("Not CSV File filename : " + file.Name); continue; }
                
                try
                {
                    using (StreamReader sr = new StreamReader(file.FullName, Encoding.GetEncoding("shift-jis")))
                    {
                        int rowCount = 0;
                        while (sr.EndOfStream == false)
                        {
                            rowCount++;
                            string line = sr.ReadLine();
                            if (line != string.Empty)
                            {
                                if (rowCount != 1)
                                {
                                    var values = line.Split(',');

                                    if (!SettingVariable.includeforcedflag && values[2] == "true")
                                    {
                                        K_Logger.Write(file.Name + "ファイルの" + rowCount + "行目のデータは強制打刻なのでスキップしました。");
                                        continue;
                                    }

                                    // The key is read only for the ledger. The row itself is
                                    // copied whole, and nothing here rejects a row with an empty
                                    // key or date.
                                    string keydata = KeyParam(values, SettingVariable.keyname);

                                    StringBuilder sbd = new StringBuilder();
                                    int column = 0;
                                    // Every field is copied in its original order, including
                                    // sleepon and sleepoff rows, which the merged patterns drop.
                                    // In quoted mode each field is wrapped, so a line with six
                                    // fields gives six quoted fields.
                                    foreach (string value in values)
                                    {
                                        if (SettingVariable.doublequoteflag)
                                        { sbd.Append("\"" + value + "\""); }
                                        else
                                        { sbd.Append(value); }

                                        // A comma goes between fields but not after the last one.
                                        if (++column < values.Length)
                                        { sbd.Append(","); }
                                    }

                                    csvtext.Append(sbd.ToString());
                                    csvtext.Append(Environment.NewLine);

                                    mergedCheck.Add(keydata);
                                }
                            }
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }
            }

            var values2 = mergedCheck.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now = DateTime.Now;
            foreach (string value in values2)
            { licenceValues.Add(value, now.ToString()); }

            WriteLicenceFile(licenceValues);
            // Z writes the rows in the order they were read; unlike A and A2 there is no reversal.
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            WriteLogFiles(csvtext);
        }

        /// <summary>
        /// パターンZ2（出力フォーマット２，個人コードと日付でマージ）
        /// </summary>
        private static void MergePatternZ2()
        {
            // Setup and merging are the same as in MergePatternC; only the output loop differs.
            var files = checkFileInfo();

            if (files == null)
            { return; }

            var fullnamepass = new Dictionary<string, string>();
            getCsvFileStamp(files, ref fullnamepass);

            var logondata = new List<string>();
            var logondaylist = new List<string>();

            var csvtext = new StringBuilder();
            checkColumnLine(csvtext, "Z2");

            getCsvData(ref logondaylist, ref fullnamepass, ref logondata);

            var logondaytime = logondaylist.Distinct().OrderBy(s => s);

            var mergedList = new List<string>();
            var mergedDict = new Dictionary<string, string>();

            foreach (string lot in logondaytime)
            {
                foreach (string line in logondata)
                {
                    var values1 = line.Split(',');
                    if (lot == values1[1])
                    {
                        if (mergedDict.ContainsKey(values1[0]))
                        {
                            // Stored rows have C's seven fields: key, logon date, logon time,
                            // logoff date, logoff time, other1, other2.
                            var values2 = mergedDict[values1[0]].Split(',');
                            string f    = values2[0];

                            if (values1[2] != string.Empty)
                            {
                                if (values1[1] == values2[1])
                                {
                                    string[] logon1 = values2[2].Split(':');
                                    string[] logon2 = values1[2].Split(':');
                                    int s1          = int.Parse(logon1[0]) * 60 * 60 + int.Parse(logon1[1]) * 60 + int.Parse(logon1[2]);
                                    int s2          = int.Parse(logon2[0]) * 60 * 60 + int.Parse(logon2[1]) * 60 + int.Parse(logon2[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[2]);
                                        if (time1 > time2)
                                        {
                                            s2 += 86400;
                                        }
                                    }

                                    if (s2 < s1)
                                    {
                                        values2[2] = values1[2];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[2] != string.Empty)
                                    {
                                        values2[1] = values1[1];
                                        values2[2] = values1[2];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                            }

                            var logon = DateTime.Today;
                            if (values2[2] == string.Empty)
                            { f = f + ',' + ','; }
                            else
                            {
                                string[] logon5 = values2[2].Split(':');
                                string[] day2 = values2[1].Split('/');
                                if (int.Parse(logon5[0]) >= 24)
                                {
                                    int num = int.Parse(logon5[0]) - 24;
                                    logon5[0] = num.ToString();
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                    logon = logon.AddDays(1);
                                }
                                else
                                {
                                    logon = new DateTime(int.Parse(day2[0]), int.Parse(day2[1]), int.Parse(day2[2]), int.Parse(logon5[0]), int.Parse(logon5[1]), int.Parse(logon5[2]));
                                }

                                
                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logon5[0] + ":" + logon5[1] + ":" + logon5[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logon5[0]);
                                        f = f + ',' + day2[0] + "/" + day2[1] + "/" + day2[2] + ',' + hour + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + day2[0] + "/" + day2[1] + "/" + day2[2] + ',' + logon5[0] + ":" + logon5[1] + ":" + logon5[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + logon.ToShortDateString() + ',' + logon.TimeOfDay;
                                }
                            }

                            if (values1[3] != string.Empty)
                            {
                                // As in pattern C, the logoff side is compared on its own stored
                                // date in field 3, and the later time wins.
                                if (values1[1] == values2[3])
                                {
                                    string[] logoff3 = values2[4].Split(':');
                                    string[] logoff4 = values1[3].Split(':');
                                    int s3 = int.Parse(logoff3[0]) * 60 * 60 + int.Parse(logoff3[1]) * 60 + int.Parse(logoff3[2]);
                                    int s4 = int.Parse(logoff4[0]) * 60 * 60 + int.Parse(logoff4[1]) * 60 + int.Parse(logoff4[2]);

                                    if (SettingVariable.dailytime != "00:00:00")
                                    {
                                        var time1 = DateTime.Parse(SettingVariable.dailytime);
                                        var time2 = DateTime.Parse(values1[3]);
                                        if (time1 > time2)
                                        {
                                            s4 += 86400;
                                        }
                                    }

                                    if (s4 > s3)
                                    {
                                        values2[4] = values1[3];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                                else
                                {
                                    if (values1[1] != string.Empty && values1[3] != string.Empty)
                                    {
                                        values2[3] = values1[1];
                                        values2[4] = values1[3];
                                        values2[5] = values1[4];
                                        values2[6] = values1[5];
                                    }
                                }
                            }

                            if (values2[4] == string.Empty)
                            { f = f + ',' + ','; }
                            else
                            {
                                var logoff = DateTime.MinValue;
                                string[] day1 = values2[3].Split('/');
                                string[] logoff2 = values2[4].Split(':');
                                if (int.Parse(logoff2[0]) >= 24)
                                {
                                    int num = int.Parse(logoff2[0]) - 24;
                                    logoff2[0] = num.ToString();
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                    logoff = logoff.AddDays(1);
                                }
                                else
                                {
                                    logoff = new DateTime(int.Parse(day1[0]), int.Parse(day1[1]), int.Parse(day1[2]), int.Parse(logoff2[0]), int.Parse(logoff2[1]), int.Parse(logoff2[2]));
                                }
                                
                                if (SettingVariable.dailytime != "00:00:00")
                                {
                                    var time1 = DateTime.Parse(SettingVariable.dailytime);
                                    var time2 = DateTime.Parse(logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2]);
                                    if (time1 > time2)
                                    {
                                        var hour = 24 + int.Parse(logoff2[0]);
                                        f = f + ',' + day1[0] + "/" + day1[1] + "/" + day1[2] + ',' + hour + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                    else
                                    {
                                        f = f + ',' + day1[0] + "/" + day1[1] + "/" + day1[2] + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                    }
                                }
                                else
                                {
                                    f = f + ',' + day1[0] + "/" + day1[1] + "/" + day1[2] + ',' + logoff2[0] + ":" + logoff2[1] + ":" + logoff2[2];
                                }
                            }

                            f = f + "," +  values2[5] + "," + values2[6];
                            mergedDict.Remove(values1[0]);
                            mergedDict.Add(values1[0], f);
                        }
                        else
                        {
                            if(SettingVariable.dailytime != "00:00:00")
                            {
                                var dtime = DateTime.Parse(SettingVariable.dailytime);

                                if (values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    string[] d = values1[3].Split(':');
                                    var daily = DateTime.Parse(values1[3]);

                                    if(dtime > daily)
                                    {
                                        var hour = int.Parse(d[0]) + 24;
                                        mergedDict.Add(values1[0], values1[0] + "," + "," + "," + values1[1] + "," + hour + ":" + d[1] + ":" + d[2] + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + "," + "," + values1[1] + "," + values1[3] + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else if (values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    string[] d = values1[2].Split(':');
                                    var daily = DateTime.Parse(values1[2]);

                                    if (dtime > daily)
                                    {
                                        var hour = int.Parse(d[0]) + 24;
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + hour + ":" + d[1] + ":" + d[2] + "," + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                    else
                                    {
                                        mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + "," + values1[4] + "," + values1[5]);
                                    }
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                            else
                            {
                                if (values1[2] == string.Empty && values1[3] != string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + "," + "," + values1[1] + "," + values1[3] + "," + values1[4] + "," + values1[5]);
                                }
                                else if (values1[2] != string.Empty && values1[3] == string.Empty)
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + values1[2] + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                                else
                                {
                                    mergedDict.Add(values1[0], values1[0] + "," + values1[1] + "," + "," + "," + "," + values1[4] + "," + values1[5]);
                                }
                            }
                        }
                    }
                }

                // Z2 writes one 25-column row per key and working day. Its first column is a work
                // date that can differ from both event dates.
                foreach (KeyValuePair<string, string> v in mergedDict)
                {
                    var p       = v.Value.Split(',');
                    // logday stays empty unless every present time has crossed midnight. It then
                    // holds the working day, one day before the converted date.
                    var logday  = string.Empty;

                    if (SettingVariable.dailytime != "00:00:00")
                    {
                        bool flag1 = false;
                        bool flag2 = false;
                        if (p[4] != string.Empty)
                        {
                            string[] stime = p[4].Split(':');
                            // A logoff hour of 24 or more moves the date forward one day, takes 24
                            // off the hour with zero-padding and drops the seconds here already.
                            // flag1 records that the logoff fell after midnight.
                            if (int.Parse(stime[0]) >= 24)
                            {
                                var date = DateTime.Parse(p[3]);
                                p[3] = date.AddDays(1).ToString("yyyy/MM/dd");
                                stime[0] = (int.Parse(stime[0]) - 24).ToString("00");
                                p[4] = stime[0] + ":" + stime[1];
                                flag1 = true;
                            }
                        }
                        if (p[2] != string.Empty)
                        {
                            string[] ltime = p[2].Split(':');
                            // flag2 records a logon that fell after midnight, which is converted
                            // the same way.
                            if (int.Parse(ltime[0]) >= 24)
                            {
                                var date = DateTime.Parse(p[1]);
                                p[1] = date.AddDays(1).ToString("yyyy/MM/dd");
                                ltime[0] = (int.Parse(ltime[0]) - 24).ToString("00");
                                p[2] = ltime[0] + ":" + ltime[1];
                                flag2 = true;
                            }
                        }

                        // The work day is the day before when every present time was shifted: both
                        // flags set, or one flag set with the other time absent. Logon D 26:00 and
                        // logoff D 28:00 become D+1 02:00 and D+1 04:00, so logday is D. When only
                        // the logoff crossed midnight, the logon date is already the work day and
                        // logday stays empty.
                        if((flag1 & flag2) || 
                            ((flag1 == true) && (p[2] == string.Empty)) || 
                                (flag2 == true) && (p[4] == string.Empty))
                        {
                            // TryParse reads the converted yyyy/MM/dd text. On failure logday
                            // stays empty, the row falls back to its logon or logoff date, and the
                            // key and times are logged.
                            var daycheck = DateTime.MinValue;
                            bool flag = false;
                            if(p[1] == String.Empty)
                            { flag = DateTime.TryParse(p[3], out daycheck); }
                            else
                            { flag = DateTime.TryParse(p[1], out daycheck); }

                            if (flag)
                            {
                                logday = daycheck.AddDays(-1).ToString("yyyy/MM/dd");
                            }
                            else
                            {
                                K_Logger.Write("日替わり変換に失敗したデータがあります。キー項目 : " + p[0] + " ログオン時刻 : "
                                    + p[1] + " " + p[2] + " ログオフ時刻 : " + p[3] + " " + p[4]);
                            }
                        }
                    }

                    // Seconds are dropped: 09:00:00 becomes 09:00. A value already cut to minutes
                    // above splits into two parts and comes out unchanged.
                    if (p[2] != string.Empty)
                    {
                        var split = p[2].Split(':');
                        p[2] = split[0] + ":" + split[1];
                    }
                    if (p[4] != string.Empty)
                    {
                        var split = p[4].Split(':');
                        p[4] = split[0] + ":" + split[1];
                    }

                    // The first column is the work date: logday when it is set, otherwise the
                    // logon date, otherwise the logoff date.
                    if (SettingVariable.doublequoteflag)
                    {
                        if (logday != string.Empty)
                        {
                            csvtext.Append("\"" + logday + "\",");
                            csvtext.Append("\"" + p[0] + "\",");
                            csvtext.Append("\"" + p[5] + "\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",");
                            csvtext.Append("\"" + p[1] + " " + p[2] + "\",");
                            csvtext.Append("\"" + p[3] + " " + p[4] + "\"");
                        }
                        else if(p[1] != string.Empty)
                        {
                            csvtext.Append("\"" + p[1] + "\",");
                            csvtext.Append("\"" + p[0] + "\",");
                            csvtext.Append("\"" + p[5] + "\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",");
                            csvtext.Append("\"" + p[1] + " " + p[2] + "\",");
                            csvtext.Append("\"" + p[3] + " " + p[4] + "\"");
                        }
                        else
                        {
                            csvtext.Append("\"" + p[3] + "\",");
                            csvtext.Append("\"" + p[0] + "\",");
                            csvtext.Append("\"" + p[5] + "\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",");
                            csvtext.Append("\"" + p[1] + " " + p[2] + "\",");
                            csvtext.Append("\"" + p[3] + " " + p[4] + "\"");
                        }

                        // Trailing empty columns pad the row out to the fixed header; the unquoted
                        // branch below gives the column layout.
                        csvtext.Append(",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\"");
                        // A side with neither date nor time renders as a single space in quotes.
                        // This replaces it with an empty quoted field, across the whole text built
                        // so far.
                        csvtext.Replace("\" \"", "\"\"");
                    }
                    else
                    {
                        // The unquoted layout is: work date, key, the first Other value, eight
                        // empty columns, the logon as "date time", the logoff as "date time", then
                        // twelve empty columns. That makes 25 columns, matching the fixed titles
                        // from ColumnPattern("Z2").
                        if (logday != string.Empty)
                        {
                            csvtext.Append(logday + ",");
                            csvtext.Append(p[0] + ",");
                            csvtext.Append(p[5] + ",,,,,,,,,");
                            csvtext.Append(p[1] + " " + p[2] + ",");
                            csvtext.Append(p[3] + " " + p[4]);
                        }
                        else if (p[1] != string.Empty)
                        {
                            csvtext.Append(p[1] + ",");
                            csvtext.Append(p[0] + ",");
                            csvtext.Append(p[5] + ",,,,,,,,,");
                            csvtext.Append(p[1] + " " + p[2] + ",");
                            csvtext.Append(p[3] + " " + p[4]);
                        }
                        else
                        {
                            csvtext.Append(p[3] + ",");
                            csvtext.Append(p[0] + ",");
                            csvtext.Append(p[5] + ",,,,,,,,,");
                            csvtext.Append(p[1] + " " + p[2] + ",");
                            csvtext.Append(p[3] + " " + p[4]);
                        }

                        csvtext.Append(",,,,,,,,,,,,");
                        // An absent logon or logoff leaves a lone space between commas. The
                        // replace turns it into an empty column and runs over the whole text built
                        // so far.
                        csvtext.Replace(", ,", ",,");
                    }

                    csvtext.Append(Environment.NewLine);
                    mergedList.Add(p[0]);
                }
                mergedDict.Clear();
            }

            var values3 = mergedList.Distinct();

            var licenceValues = new Dictionary<string, string>();
            var now           = DateTime.Now;
            foreach (string value in values3)
            { licenceValues.Add(value, now.ToString()); }

            WriteLicenceFile(licenceValues);
            if (CsvOutputFiles(csvtext))
            { DeleteCsvFiles(files); }
            WriteLogFiles(csvtext);
        }

        /// <summary>
        /// 個人コードの選択
        /// </summary>
        /// <param name="values">分割したCSVデータ</param>
        /// <param name="keyname">個人コードの種類</param>
        /// <returns>keyname（個人コードの種類）を含んだCSVのデータ</returns>
        private static string KeyParam(string[] values, string keyname)
        {
            string keystr = String.Empty;

            // Column positions are ComputerName 3, UserName 4 and AnyKeyword 5. Any other name,
            // including the empty string Get leaves for an unknown Other setting, gives empty. A
            // row with too few fields throws IndexOutOfRangeException, which the caller's
            // file-level catch handles.
            if (keyname == "ComputerName")
            { keystr = values[3]; }
            else if (keyname == "UserName")
            { keystr = values[4]; }
            else if (keyname == "AnyKeyword")
            { keystr = values[5]; }

            return keystr;
        }

        /// <summary>
        /// CSVを書き出す
        /// </summary>
        /// <param name="inputcsvtext">書き出すCSVの元データ</param>
        /// <returns>書き出せたときtrue</returns>
        private static bool CsvOutputFiles(StringBuilder inputcsvtext)
        {
            // Timestamp mode writes a new file for each run, named yyyyMMddHHmmss plus an
            // underscore plus the configured name. A run at 14:03:07 gives a prefix ending in
            // 140307. An existing file of that name would be overwritten because append is false.
            if (SettingVariable.timestampflag == true)
            {
                DateTime _outputtime = DateTime.Now;
                string _outputtimestamp = _outputtime.ToString("yyyyMMddHHmmss");
                try
                {
                    using (StreamWriter sw = new StreamWriter(SettingVariable.savefolder + @"/" + _outputtimestamp + "_" + SettingVariable.csvname, false, Encoding.GetEncoding("shift-jis")))
                    {
                        sw.Write(inputcsvtext);
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); return false; }
            }
            else
            {
                try
                {
                    // Without a timestamp, the text is appended to the fixed file name, so output
                    // builds up across runs. checkColumnLine adds the header only while that file
                    // does not exist.
                    using (StreamWriter sw = new StreamWriter(SettingVariable.savefolder + @"/" + SettingVariable.csvname, true, Encoding.GetEncoding("shift-jis")))
                    {
                        sw.Write(inputcsvtext);
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); return false; }
            }
            // The result is true even when csvtext is empty or holds only the header, and the
            // inputs are then archived anyway.
            return true;
        }

        /// <summary>
        /// CSVを書き出した後にCSVを移動
        /// </summary>
        /// <param name="files">ファイルパス</param>
        private static void DeleteCsvFiles(System.IO.FileInfo[] files)
        {
            // The processed inputs are moved into csvoutputfolder. When that folder already
            // exists, its old files are purged first.
            System.IO.DirectoryInfo DirInfo = new DirectoryInfo(SettingVariable.csvoutputfolder);

            //存在しなければ作成
            if (DirInfo.Exists == false)
            {
                // A newly created folder has nothing to purge, so the purge runs only for a folder
                // that already existed.
                System.IO.Directory.CreateDirectory(SettingVariable.csvoutputfolder);
            }
            else
            {
                //__________________保存期間を過ぎたデータの削除を行う_________________________


                System.IO.FileInfo[] ListFiles = DirInfo.GetFiles();

                var searchDay = DateTime.Today;

                if (ListFiles.Length > 0)
                {
                    foreach (System.IO.FileInfo file in ListFiles)
                    {
                        // Age is measured from each archived file's last write time.
                        var lastDay = System.IO.File.GetLastWriteTime(SettingVariable.csvoutputfolder + @"/" + file.Name);


                        // searchDay is today's midnight, and sa.Days counts whole days, truncated.
                        // With CsvRemoveTime 30, a file written 30 days and 9 hours before that
                        // midnight is deleted, and one written 29 days and 9 hours before is kept.
                        // A term of 0 deletes every archived file, since a write earlier today
                        // gives a negative span whose Days is 0.
                        var sa = searchDay - lastDay;

                        if (sa.Days >= SettingVariable.csvsaveterm)
                        { System.IO.File.Delete(SettingVariable.csvoutputfolder + @"/" + file.Name); }
                    }
                }
            }

            foreach (System.IO.FileInfo file in files)
            {
                  //バックアップへのファイル移動に失敗した場合はログに記録して次のファイルへ進む
                try
                {
                    // A same-named archived file is removed first, because File.Move throws when
                    // the destination exists.
                    if (System.IO.File.Exists(SettingVariable.csvoutputfolder + @"/" + file.Name))
                    {
                        System.IO.File.Delete(SettingVariable.csvoutputfolder + @"/" + file.Name);
                    }

                    // The source path is csvdata plus the name, the folder checkFileInfo listed.
                    // Every entry of files is moved, including the non-.csv files the merge
                    // skipped.
                    System.IO.File.Move(SettingVariable.csvdata + @"/" + file.Name, SettingVariable.csvoutputfolder + @"/" + file.Name);
                }
                catch(Exception exp)
                {
                    K_Logger.Write("バックアップフォルダへのファイル移動に失敗しました。ファイル名 : " + file.Name + " " + exp.Message);
                }
             }
        }

        /// <summary>
        /// csvのログファイルを保存する処理
        /// </summary>
        /// <param name="inputcsvtext">書き出すCSVの元データ</param>
        private static void WriteLogFiles(StringBuilder inputcsvtext)
        {
            // Before appending, the current log is copied over logfilenamebak, so the backup holds
            // the log as it was before this run.
            if (System.IO.File.Exists(SettingVariable.logs + @"/" + SettingVariable.logfilename))
            {
                System.IO.File.Copy(SettingVariable.logs + @"/" + SettingVariable.logfilename, (SettingVariable.logs + @"/" + SettingVariable.logfilenamebak), true);
            }
            try
            {
                using (StreamWriter sw = new StreamWriter(SettingVariable.logs + @"/" + SettingVariable.logfilename, true, Encoding.GetEncoding("shift-jis")))
                {
                    // WriteLine adds a newline after text that normally already ends with one, so
                    // separate runs end up divided by a blank line.
                    sw.WriteLine(inputcsvtext);
                }
            }
            catch (Exception exp) { K_Logger.Write(exp.Message); }
        }

        /// <summary>
        /// ライセンス用ファイルの作成
        /// </summary>
        /// <param name="licencedata">個人コード・打刻日</param>
        private static void WriteLicenceFile(Dictionary<string, string> licencedata)
        {
            // The ledger holds one 3DES-encrypted line per key, and each line decrypts to
            // key,time.
            if (System.IO.File.Exists(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename))
            {
                var targetData = new Dictionary<string, string>();
                try
                {
                    using (StreamReader sr = new StreamReader(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename, Encoding.GetEncoding("shift-jis")))
                    {
                        // Peek returns -1 at the end of the stream, so every line is read.
                        while (sr.Peek() >= 0)
                        {
                            var cypherValues = Cryptography.DecryptoStringWith3DES(sr.ReadLine());
                            var values = cypherValues.Split(',');
                            // A line that does not decrypt, has no comma or repeats a key throws
                            // here and stops the read at that line. The lines read before it are
                            // kept and merged.
                            targetData.Add(values[0], values[1]);
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }

                foreach (KeyValuePair<string, string> kvp in licencedata)
                {

                    // Keys from this run overwrite their older times, and keys not seen in this
                    // run keep their stored time.
                    if (targetData.ContainsKey(kvp.Key))
                    {
                        targetData.Remove(kvp.Key);
                    }
                    targetData.Add(kvp.Key, kvp.Value);
                }

                if (System.IO.File.Exists(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename + ".bak"))
                {
                    System.IO.File.Delete(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename + ".bak");
                }
                // The current ledger is renamed to .bak, after any older .bak is deleted, because
                // File.Move will not overwrite. The merged content then goes into a fresh file of
                // the original name, and the .bak is deleted at the end.
                System.IO.File.Move(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename, SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename + ".bak");


                try
                {
                    // Append mode opens a name that was just moved away, so this creates a new
                    // file.
                    using (StreamWriter sw = new StreamWriter(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename, true, Encoding.GetEncoding("shift-jis")))
                    {
                        foreach (KeyValuePair<string, string> kvp in targetData)
                        {
                            var plaintext = kvp.Key + "," + kvp.Value;
                            var cypherText = Cryptography.EncryptoStringWith3DES(plaintext);
                            sw.WriteLine(cypherText);
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }

                System.IO.File.Delete(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename + ".bak");
            }
            else
            {
                try
                {
                    // CreateDirectory does nothing when the folder already exists. It is needed on
                    // a first run, before the ledger file can be created.
                    System.IO.Directory.CreateDirectory(SettingVariable.mastercountfiles);
                    using (StreamWriter sw = new StreamWriter(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename, true, Encoding.GetEncoding("shift-jis")))
                    {
                        foreach (KeyValuePair<string, string> kvp in licencedata)
                        {
                            var plaintext = kvp.Key + "," + kvp.Value;
                            var cypherText = Cryptography.EncryptoStringWith3DES(plaintext);
                            sw.WriteLine(cypherText);
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }
            }


            try
            {
                var _userCounterDir = new System.IO.DirectoryInfo(SettingVariable.usercountfiles);
                if (_userCounterDir.Exists == false)
                { System.IO.Directory.CreateDirectory(SettingVariable.usercountfiles); }

                // The master ledger is then copied to usercountfiles, overwriting any copy there
                // and creating the folder when needed. A failure is only logged.
                System.IO.File.Copy(SettingVariable.mastercountfiles + @"/" + SettingVariable.licensefilename, SettingVariable.usercountfiles + @"/" + SettingVariable.licensefilename, true);

            }
            catch (Exception exp) { K_Logger.Write(exp.Message); }
        }



        /// <summary>
        /// csvに入力する列名の設定
        /// </summary>
        /// <param name="pattern">出力形式</param>
        /// <returns>csvの列名</returns>
        private static string ColumnPattern(string pattern)
        {
            // This returns the header line for a pattern. "A" has no branch of its own and falls
            // to the last else, as does any unrecognised name. In each branch the four Other tests
            // cover every case, so the closing else gives the same header as the both-empty case.
            string columntext = string.Empty;

            //変更時にkeynameの先頭にすること
            string keycolumn = SettingVariable.keyname;

            // B uses the configured key column title, then Date, LogOnTime, LogOffTime, TimeDiff,
            // SerialNumber, and the literal titles Other1 and Other2 for whichever settings are
            // non-empty.
            if (pattern == "B")
            {
                if (SettingVariable.doublequoteflag)
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Date\",\"LogOnTime\",\"LogOffTime\",\"TimeDiff\",\"SerialNumber\",\"Other1\",\"Other2\"";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Date\",\"LogOnTime\",\"LogOffTime\",\"TimeDiff\",\"SerialNumber\",\"Other1\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Date\",\"LogOnTime\",\"LogOffTime\",\"TimeDiff\",\"SerialNumber\",\"Other2\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Date\",\"LogOnTime\",\"LogOffTime\",\"TimeDiff\",\"SerialNumber\"";
                    }
                    else
                    {
                        columntext = "\"" + keycolumn + "\",\"Date\",\"LogOnTime\",\"LogOffTime\",\"TimeDiff\",\"SerialNumber\"";
                    }
                }
                else
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = keycolumn + ",Date,LogOnTime,LogOffTime,TimeDiff,SerialNumber,Other1,Other2";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = keycolumn + ",Date,LogOnTime,LogOffTime,TimeDiff,SerialNumber,Other1";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = keycolumn + ",Date,LogOnTime,LogOffTime,TimeDiff,SerialNumber,Other2";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = keycolumn + ",Date,LogOnTime,LogOffTime,TimeDiff,SerialNumber";
                    }
                    else
                    {
                        columntext = keycolumn + ",Date,LogOnTime,LogOffTime,TimeDiff,SerialNumber";
                    }
                }

            }
            else if (pattern == "C")
            {
                // C uses the configured key column title, then separate date and time titles for
                // the logon and the logoff, plus Other1 and Other2 as set.
                if (SettingVariable.doublequoteflag)
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"LogOnDate\",\"LogOnTime\",\"LogOffDate\",\"LogOffTime\",\"Other1\",\"Other2\"";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"LogOnDate\",\"LogOnTime\",\"LogOffDate\",\"LogOffTime\",\"Other1\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"LogOnDate\",\"LogOnTime\",\"LogOffDate\",\"LogOffTime\",\"Other2\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"LogOnDate\",\"LogOnTime\",\"LogOffDate\",\"LogOffTime\"";
                    }
                    else
                    {
                        columntext = "\"" + keycolumn + "\",\"LogOnDate\",\"LogOnTime\",\"LogOffDate\",\"LogOffTime\"";
                    }
                }
                else
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = keycolumn + ",LogOnDate,LogOnTime,LogOffDate,LogOffTime,Other1,Other2";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = keycolumn + ",LogOnDate,LogOnTime,LogOffDate,LogOffTime,Other1";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = keycolumn + ",LogOnDate,LogOnTime,LogOffDate,LogOffTime,Other2";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = keycolumn + ",LogOnDate,LogOnTime,LogOffDate,LogOffTime";
                    }
                    else
                    {
                        columntext = keycolumn + ",LogOnDate,LogOnTime,LogOffDate,LogOffTime";
                    }
                }
            }
            else if (pattern == "D")
            {
                // D uses fixed Japanese titles for processing date, personal code, login time and
                // logoff time, in the order MergePatternD writes them; the configured key column
                // name is not used.
                if (SettingVariable.doublequoteflag)
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + "処理年月日" + "\",\"" + "個人コード" + "\",\"ログイン時刻\",\"ログオフ時刻\",\"Other1\",\"Other2\"";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + "処理年月日" + "\",\"" + "個人コード" + "\",\"ログイン時刻\",\"ログオフ時刻\",\"Other1\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + "処理年月日" + "\",\"" + "個人コード" + "\",\"ログイン時刻\",\"ログオフ時刻\",\"Other2\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + "処理年月日" + "\",\"" + "個人コード" + "\",\"ログイン時刻\",\"ログオフ時刻\"";
                    }
                    else
                    {
                        columntext = "\"" + "処理年月日" + "\",\"" + "個人コード" + "\",\"ログイン時刻\",\"ログオフ時刻\"";
                    }
                }
                else
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "処理年月日,個人コード,ログイン時刻,ログオフ時刻,Other1,Other2";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "処理年月日,個人コード,ログイン時刻,ログオフ時刻,Other1";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "処理年月日,個人コード,ログイン時刻,ログオフ時刻,Other2";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "処理年月日,個人コード,ログイン時刻,ログオフ時刻";
                    }
                    else
                    {
                        columntext = "処理年月日,個人コード,ログイン時刻,ログオフ時刻";
                    }
                }
            }
            else if (pattern == "Z")
            {
                // Z's header names the six input columns in the order they are copied: event, date
                // and time, forced flag, and the three key candidates.
                if (SettingVariable.doublequoteflag)
                {
                    columntext = "\"LogOnOff\",\"Datetime\",\"Forced\",\"ComputerName\",\"UserName\",\"AnyKeyword\"";
                }
                else
                {
                    columntext = "LogOnOff,Datetime,Forced,ComputerName,UserName,AnyKeyword";
                }
            }
            else if(pattern == "A2")
            {
                // A2 titles its extra columns with the configured Other names, such as UserName,
                // rather than Other1 and Other2.
                if (SettingVariable.doublequoteflag)
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Status\",\"Date\",\"Time\",\"" + SettingVariable.Other1 + "\",\"" + SettingVariable.Other2 + "\"";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Status\",\"Date\",\"Time\",\"" + SettingVariable.Other1 + "\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Status\",\"Date\",\"Time\",\"" + SettingVariable.Other2 + "\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"" + keycolumn + "\",\"Status\",\"Date\",\"Time\"";
                    }
                    else
                    {
                        columntext = "\"" + keycolumn + "\",\"Status\",\"Date\",\"Time\"";
                    }
                }
                else
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = keycolumn + ",Status,Date,Time," + SettingVariable.Other1 + "," + SettingVariable.Other2;
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = keycolumn + ",Status,Date,Time," + SettingVariable.Other1;
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = keycolumn + ",Status,Date,Time," + SettingVariable.Other2;
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = keycolumn + ",Status,Date,Time";
                    }
                    else
                    {
                        columntext = keycolumn + ",Status,Date,Time";
                    }
                }
            }
            else if (pattern == "Z2")
            {
                // Z2 has 25 fixed Japanese titles, starting with work date, user ID and user name.
                // Titles for other 1 and other 2 follow for the non-empty Other settings.
                if (SettingVariable.doublequoteflag)
                {
                    // The 25 fixed columns must stay in step with the padding counts in
                    // MergePatternZ2.
                    columntext = "\"#作業年月日\",\"ユーザーID\",\"ユーザー名\",\"職制コード\",\"職制名\",\"勤務開始時間\",\"勤務終了時間\",\"申請勤務開始時間\",\"申請勤務終了時間\",\"打刻開始時間\",\"打刻終了時間\",\"最初のログオン時間\",\"最終のログオフ時間\",\"無操作時間トータル（分）\",\"警告表示回数（休日）\",\"警告表示回数（出勤打刻）\",\"警告表示回数（退勤打刻）\",\"警告表示回数（通常勤務）\",\"警告表示回数（PC超過申請）\",\"警告表示回数（ネットワーク未接続）\",\"お知らせ表示回数\",\"通信切断回数\",\"ポリシーコード\",\"管理権限コード\",\"更新日\"";
                    if(SettingVariable.Other1 != string.Empty)
                    {
                        columntext += ",\"その他1\"";
                    }
                    if(SettingVariable.Other2 != string.Empty)
                    {
                        columntext += ",\"その他2\"";
                    }
                }
                else
                {
                    columntext = "#作業年月日,ユーザーID,ユーザー名,職制コード,職制名,勤務開始時間,勤務終了時間,申請勤務開始時間,申請勤務終了時間,打刻開始時間,打刻終了時間,最初のログオン時間,最終のログオフ時間,無操作時間トータル（分）,警告表示回数（休日）,警告表示回数（出勤打刻）,警告表示回数（退勤打刻）,警告表示回数（通常勤務）,警告表示回数（PC超過申請）,警告表示回数（ネットワーク未接続）,お知らせ表示回数,通信切断回数,ポリシーコード,管理権限コード,更新日";
                    if (SettingVariable.Other1 != string.Empty)
                    {
                        columntext += ",その他1";
                    }
                    if (SettingVariable.Other2 != string.Empty)
                    {
                        columntext += ",その他2";
                    }
                }
            }
            else
            {
                // The pattern A header has Japanese titles for reader ID, function, ID, date, time
                // and unused, matching the six fixed values that MergePatternA writes, plus other
                // 1 and other 2 as set.
                if (SettingVariable.doublequoteflag)
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"タイムカードリーダID\",\"機能\",\"ID\",\"日付\",\"時刻\",\"未使用\",\"その他1\",\"その他2\"";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"タイムカードリーダID\",\"機能\",\"ID\",\"日付\",\"時刻\",\"未使用\",\"その他1\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "\"タイムカードリーダID\",\"機能\",\"ID\",\"日付\",\"時刻\",\"未使用\",\"その他2\"";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "\"タイムカードリーダID\",\"機能\",\"ID\",\"日付\",\"時刻\",\"未使用\"";
                    }
                    else
                    {
                        columntext = "\"タイムカードリーダID\",\"機能\",\"ID\",\"日付\",\"時刻\",\"未使用\"";
                    }
                }
                else
                {
                    if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "タイムカードリーダID,機能,ID,日付,時刻,未使用,その他1,その他2";
                    }
                    else if (SettingVariable.Other1 != string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "タイムカードリーダID,機能,ID,日付,時刻,未使用,その他1";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 != string.Empty)
                    {
                        columntext = "タイムカードリーダID,機能,ID,日付,時刻,未使用,その他2";
                    }
                    else if (SettingVariable.Other1 == string.Empty && SettingVariable.Other2 == string.Empty)
                    {
                        columntext = "タイムカードリーダID,機能,ID,日付,時刻,未使用";
                    }
                    else
                    {
                        columntext = "タイムカードリーダID,機能,ID,日付,時刻,未使用";
                    }
                }
            }

            return columntext;
        }

        /// <summary>
        /// ライセンスの確認
        /// </summary>
        private static bool ReturnLicensed()
        {
            // The default is false: a missing file, a read error or a failed check all leave it
            // false.
            bool licenseException = false;

            string licenseCypher = string.Empty;
            // The licence is the file license.txt inside the folder named by
            // SettingVariable.license.
            string licensePath = Path.Combine(SettingVariable.license, @"license.txt");
            try
            {
                if (File.Exists(licensePath))
                {
                    using (StreamReader sr = new StreamReader(licensePath, Encoding.GetEncoding("shift_jis")))
                    { licenseCypher = sr.ReadToEnd(); }

                    // The whole file text goes to checkLicense, and checkLicense strips the
                    // hyphens and the outer whitespace, such as a trailing newline.
                    licenseException = checkLicense(licenseCypher);

                }
            }
            catch (Exception exp) { K_Logger.Write(exp.Message); }


            return licenseException;
        }

        /// <summary>
        /// ライセンスの復元
        /// </summary>
        /// <param name="license">ライセンス文字列</param>
        private static bool checkLicense(string license)
        {
            bool returnException = false;
            try
            {
                // Hyphens are removed and outer whitespace is trimmed before decryption, so
                // dash-grouped text with a trailing newline is accepted.
                var deecord = Cryptography.DecryptoStringWith3DES(license.Replace("-", string.Empty).Trim());
                // The decrypted text is turned into a number by Cryptography.Base62ToInt64, and
                // its decimal digits are read as year, month and day.
                string YearEndNum = Cryptography.Base62ToInt64(deecord).ToString();
                // Digits one to four give the year, five and six the month, seven and eight the
                // day. A number with fewer than eight digits throws in Substring and the catch
                // returns false, and digits after the eighth are ignored.
                string ts = string.Format("{0}/{1}/{2}", YearEndNum.Substring(0, 4), YearEndNum.Substring(4, 2), YearEndNum.Substring(6, 2));

                DateTime DecodeDt = DateTime.Today;
                if (DateTime.TryParse(ts, out DecodeDt))
                {
                    var nowDt = DateTime.Today;
                    // DecodeDt and Today are both midnight values, so the licence is still valid
                    // on its expiry day itself. A TryParse failure also leaves the result false.
                    if (DecodeDt >= nowDt)
                    { returnException = true; }
                }
            }
            catch (Exception exp) { K_Logger.Write(exp.Message); }

            return returnException;
        }

        /// <summary>
        /// CSVを探す
        /// </summary>
        private static System.IO.FileInfo[] checkFileInfo()
        {
            // Null is returned, with a log line, when the input folder is missing or holds no
            // files. Every merge method then returns before producing output.
            DirectoryInfo DirInfo = new DirectoryInfo(SettingVariable.csvdata);
            if (DirInfo.Exists == false)
            { K_Logger.Write("Not Found Directory"); return null; }

            // GetFiles lists every file in the folder, not only .csv ones, and does not descend
            // into subfolders.
            System.IO.FileInfo[] Files = DirInfo.GetFiles();
            if (Files.Length == 0)
            { K_Logger.Write("Not Found UploadCSV"); return null; }

            
            // Only pattern A sorts in descending order. MergePatternA reverses its rows at the end
            // to balance this.
            if( SettingVariable.mergepattern == "A")
            {
                Array.Sort(Files, delegate(FileInfo a, FileInfo b) { return -a.Name.CompareTo(b.Name); });
            }
            else
            {
                Array.Sort(Files, delegate(FileInfo a, FileInfo b) { return a.Name.CompareTo(b.Name); });
            }
            return Files;
        }

        /// <summary>
        /// CSVに見出しを書く
        /// </summary>
        private static void checkColumnLine(StringBuilder inputcsvtext, string mtype)
        {
            // A header is written when DisplayColumn is on and either the fixed-name output file
            // does not exist yet or timestamp mode is on. In append mode an existing file already
            // has its header from an earlier run. The check uses the fixed name even in timestamp
            // mode, where the header is added either way.
            if (SettingVariable.displaycolumnflag)
            {
                if (System.IO.File.Exists(SettingVariable.savefolder + @"/" + SettingVariable.csvname) == false)
                {
                    string columntext = ColumnPattern(mtype);
                    inputcsvtext.Append(columntext + Environment.NewLine);
                }
                else
                {
                    if (SettingVariable.timestampflag)
                    {
                        string columntext = ColumnPattern(mtype);
                        inputcsvtext.Append(columntext + Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// CSVの中身を取得
        /// </summary>
        private static void getCsvData(ref List<string> logondaylist, ref Dictionary<string, string> fullnamepass, ref List<string> logondata)
        {
            string _itemdata = string.Empty;
            // dailytime must be parseable time text even when no boundary is used, because it is
            // parsed here, before the per-file try.
            var daytime = DateTime.Parse(SettingVariable.dailytime);

            foreach (KeyValuePair<string, string> kvp in fullnamepass)
            {
                if (Path.GetExtension(kvp.Key) != ".csv")
                { K_Logger.Write("Not CSV File filename : " + kvp.Key); continue; }

                try
                {
                    using (StreamReader sr = new StreamReader(kvp.Key, Encoding.GetEncoding("shift-jis")))
                    {
                        int rowCount = 0;
                        while (sr.EndOfStream == false)
                        {
                            rowCount++;
                            string line = sr.ReadLine();
                            if (line != string.Empty)
                            {
                                if (rowCount != 1)
                                {
                                    var values = line.Split(',');

                                    // Sleep events are dropped in every merged pattern, before the
                                    // forced-flag check.
                                    if (values[0] == "sleepon" || values[0] == "sleepoff")
                                    { continue; }

                                    else if(!SettingVariable.includeforcedflag && values[2] == "true")
                                    {
                                        string filename = Path.GetFileName(kvp.Key);
                                        K_Logger.Write(filename + "ファイルの" + rowCount + "行目のデータは強制打刻なのでスキップしました。");
                                        continue;
                                    }

                                    var keydata = KeyParam(values, SettingVariable.keyname);
                                    var other1 = KeyParam(values, SettingVariable.Other1);
                                    var other2 = KeyParam(values, SettingVariable.Other2);
                                    string logon_Day = String.Empty;
                                    string logon_Time = String.Empty;
                                    if (values[1] != string.Empty)
                                    {
                                        var d = DateTime.Parse(values[1]);
                                        // With a day boundary set, a record is counted as part of
                                        // the previous working day when its time of day is no
                                        // later than boundary minus 1 s. With a 05:30:00 boundary,
                                        // 04:45:10 goes to the previous day and keeps its clock
                                        // time.
                                        if (SettingVariable.dailytime != "00:00:00")
                                        {
                                            var timestamp = new DateTime(d.Year, d.Month, d.Day, daytime.Hour, daytime.Minute, daytime.Second);
                                            var seccheck = timestamp.AddSeconds(-1);

                                            if (timestamp.Hour >= 0 && seccheck.TimeOfDay >= d.TimeOfDay)
                                            {
                                                d = d.AddDays(-1);
                                            }
                                        }
                                        logon_Day = d.ToString("yyyy/MM/dd");
                                        logon_Time = d.ToString("HH:mm:ss");
                                        // The working day is recorded for the day loop even when
                                        // the row is rejected below, so a day can end up with no
                                        // rows.
                                        logondaylist.Add(logon_Day);
                                     }

                                    // A row with no key or no date is logged with its file name
                                    // and line number and is not added.
                                    if (keydata != String.Empty && logon_Day != String.Empty && logon_Time != String.Empty)
                                    {
                                        switch (values[0])
                                        {
                                            case "logon":
                                                // A logon line becomes key,day,time,,other1,other2
                                                // and a logoff line key,day,,time,other1,other2.
                                                // That is why field 2 is the logon and field 3 the
                                                // logoff in the merge loops.
                                                _itemdata = keydata + ',' + logon_Day + ',' + logon_Time + ',' + "," + other1 + "," + other2;
                                                break;

                                            case "logoff":
                                                _itemdata = keydata + ',' + logon_Day + "," + "," + logon_Time + "," + other1 + "," + other2;
                                                break;
                                            default:
                                                break;
                                        }

                                        logondata.Add(_itemdata);
                                    }
                                    else
                                    {
                                        string filename = Path.GetFileName(kvp.Key);
                                        K_Logger.Write("ファイル名:" + filename + "内の" + rowCount + "行目のデータの取り込みができませんでした。");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exp) { K_Logger.Write(exp.Message); }
            }
        }

        /// <summary>
        /// CSVのフルパスと、ファイル名から末尾18文字を除いた部分の対応を作成
        /// </summary>
        private static void getCsvFileStamp(System.IO.FileInfo[] files, ref Dictionary<string, string> fullnamepass)
        {
            // Maps each full path to its file name with the last 18 characters removed. A name of
            // 18 characters or fewer maps to an empty string.
            foreach (System.IO.FileInfo file in files)
            {
                int Length = Math.Max(file.Name.Length - 18, 0);
                string ts = file.Name.Substring(0, Length);

                // Add would throw on a repeated full path, but one folder listing gives each path
                // only once.
                fullnamepass.Add(file.FullName, ts);
            }

        }

        /// <summary>
        /// シリアル値の作成
        /// </summary>
        /// <param name="logoff">日時</param>
        private static string SerialOutput(DateTime logoff)
        {
            // ToOADate counts days as a double, so its fractional part is the time of day: 18:00
            // gives 0.75. Only the time part of the argument matters.
            var dayTime = logoff.ToOADate() % 1.0d;
            // With a boundary set, the fraction is measured from the boundary instead of midnight
            // and wraps below zero. A 05:30:00 boundary is 0.2291666, so 18:00 gives 0.5208333 and
            // 04:45:00 gives 1 - 0.03125 = 0.96875.
            if (SettingVariable.dailytime != "00:00:00")
            {
                var time1 = DateTime.Parse(SettingVariable.dailytime);
                var time2 = time1.ToOADate() % 1.0d;
                if (dayTime - time2 < 0)
                {
                    dayTime = 1 - (time2 - dayTime);
                }
                else
                {
                    dayTime = dayTime - time2;
                }
            }
            // The value is truncated, not rounded, to three decimals: 0.5208333 becomes 0.52 and
            // 0.96875 becomes 0.968. ToString then uses the current culture's decimal separator
            // and writes no trailing zeros.
            dayTime = Math.Truncate(dayTime * 1000.0d) / 1000.0d;

            return dayTime.ToString();
        }

        
    }
}
