using System.Windows.Forms;


namespace LogonDataMerge
{
    /// <summary>
    /// Process-wide settings, shared as static fields. Paths and names are set outside this file,
    /// and the xml values are loaded in Program.Get.
    /// </summary>
    class SettingVariable
    {
        #region 静的インターフェクト
        public static string writepath;
        public static string csvdata;
        public static string setting;
        public static string log;
        public static string license;
        public static string logs;
        public static string mastercountfiles;
        public static string usercountfiles;

        public static string outputxml;
        public static string clientxml;

        public static string csvoutputfolder;
        public static string savefolder;

        public static string logfilename;
        public static string logfilenamebak;

        public static string licensefilename;
        
        /// <summary>
        /// Day boundary read from client.xml. "00:00:00" turns off every rollover adjustment.
        /// </summary>
        public static string dailytime;
        public static string csvname;
        public static string TimeCardReaderID;
        public static string Dummy;

        /// <summary>
        /// Retention in whole days for archived source CSVs.
        /// </summary>
        public static int csvsaveterm;
        public static bool timestampflag;
        public static bool includeforcedflag;
        public static bool displaycolumnflag;
        public static bool doublequoteflag;

        public static string keyname;
        /// <summary>
        /// Selects the merge pattern: A, A2, B, C, D, Z or Z2.
        /// </summary>
        public static string mergepattarn;
        
        /// <summary>
        /// Either ComputerName, UserName, AnyKeyword or empty. An empty value leaves its column out
        /// of the output.
        /// </summary>
        public static string Other1;
        public static string Other2;


        #endregion
    }


}
