using System;
using System.Windows.Forms;

namespace LogonDataMerge
{
    /// <summary>
    /// Process-wide settings, shared as static fields. Paths and names are fixed here, and the xml
    /// values are loaded in Program.Get.
    /// </summary>
    public class SettingVariable
    {
        /// <summary>
        /// An instance holds nothing, because every setting is a static field.
        /// </summary>
        public SettingVariable()
        {
         }
        //CSV出力項目設定
        static public string savefolder = string.Empty;
        static public string csvname = string.Empty;
        /// <summary>
        /// These values are defaults that apply until the settings are loaded.
        /// </summary>
        static public bool timestampflag = false;
        static public string keyname = string.Empty;

        //Daily実行時刻
        /// <summary>
        /// Day boundary read from ClientSetting.xml. "00:00:00" turns off every rollover
        /// adjustment.
        /// </summary>
        static public string dailytime = "00:00:00";

        //抽出パターン設定
        /// <summary>
        /// Selects the merge pattern: A, A2, B, C, D, Z or Z2.
        /// </summary>
        static public string mergepattern = "A";

        //CSV出力設定：リミット停止状態：合算対象
        static public bool includeforcedflag = true;

        /// <summary>
        /// Either ComputerName, UserName, AnyKeyword or empty. An empty value leaves its column out
        /// of the output.
        /// </summary>
        static public string Other1 = string.Empty;
        static public string Other2 = string.Empty;
        static public bool displaycolumnflag = false;
        static public bool doublequoteflag = false;
        static public readonly string outputxml = "OutputSetting.xml";
        static public readonly string clientxml = "ClientSetting.xml";
        static public readonly string logfilename = "LogonDataMerge.log";
        /// <summary>
        /// Matches the name K_Logger gives a rotated log, which is the log file name plus ".bak".
        /// </summary>
        static public readonly string logfilenamebak = "LogonDataMerge.log.bak";
        static public readonly string licensefilename = "licensefile.txt";
        /// <summary>
        /// These paths are relative to the executable's folder, so they follow the install
        /// location.
        /// </summary>
        static public readonly string setting = Application.StartupPath + "/Setting";
        static public readonly string csvdata = Application.StartupPath + "/Data";
        static public readonly string logs = Application.StartupPath + "/Log";
        /// <summary>
        /// writepath and log have no initial value and stay null until assigned.
        /// </summary>
        static public string writepath;
        static public string log;
        static public readonly string license = Application.StartupPath + "/License";
        /// <summary>
        /// Paths under the user profile folders are separate for each Windows user.
        /// </summary>
        static public readonly string mastercountfiles = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\NDS\\License.txt_idoh2oe2ndkldmoi2uhedlnd2nd2nli";
        static public readonly string usercountfiles = Application.StartupPath + "/Count";
        static public readonly string csvoutputfolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\NDS\\tmpcsv";
        //
        // ※※※　下記は修正不可です。ご注意ください。　※※※
        //
        static public readonly int TimeCardReaderID = 1;
        //Kiccsの暗号化非対応対応
        static public readonly int Dummy = 999;

        /// <summary>
        /// Retention in whole days for archived source CSVs.
        /// </summary>
        static public int csvsaveterm = 365;

    }
}
