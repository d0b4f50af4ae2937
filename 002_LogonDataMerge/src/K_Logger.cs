/*
 * Appends timestamped lines to one log file per process under the roaming application-data folder,
 * in NDS\Log, through static methods that share one instance created on demand. Open must be
 * called first: it creates the instance, opens the file for appending and writes a start banner,
 * and until it succeeds every write call is silently dropped. Write, WriteOperation and
 * PerfEndWrite all go through innerWrite, which moves the file to a .bak copy once it is larger
 * than 1 MiB, adds the time and the caller's method name, and then flushes. PerfStartWrite and
 * PerfEndWrite share a single static start time and label, so one measurement cannot be nested
 * inside another.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Permissions;

namespace LogonDataMerge
{
    /// <summary>
    /// <para>ログクラス</para>
    /// <para>ログ記入用static関数</para>
    /// <para>この関数を呼び出すためには、一度openを呼び出す必要があります</para>
    /// </summary>
    public class K_Logger
    {
        /// <summary>
        /// This is the shared instance. It is null before Open or after Open fails, and innerWrite
        /// writes nothing while it is null.
        /// </summary>
        private static K_Logger Log = null;

        /// <summary>
        /// ログ出力ストリーム
        /// </summary>
        private StreamWriter m_Stream;

        /// <summary>
        /// ログ出力フォルダ
        /// </summary>
        private String m_Path;

        /// <summary>
        /// フルパス
        /// </summary>
        private String m_FilePath;

        // 計測ログ
        private static DateTime perfLogTime = DateTime.Now;
        /// <summary>
        /// This is the label from the last PerfStartWrite, which PerfEndWrite writes together with
        /// the elapsed time.
        /// </summary>
        private static String perfLog = String.Empty;

        #region Constructor / Dispose

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public K_Logger()
        {
            m_Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            m_Path += @"\NDS\Log";

            // 必要であればログ格納フォルダ作成
            if (!Directory.Exists(this.m_Path))
            {
                // CreateDirectory also creates any missing parent folders, such as NDS.
                Directory.CreateDirectory(this.m_Path);
            }
        }
        #endregion

        /// <summary>
        /// 書き込みストリームを開く
        /// パスファイルは今の所オープン時に作る
        /// 本関数呼び出し後に、LOG関数を呼び出すとログを記録します
        /// </summary>
        /// <param name="name">ファイル名に付加する名前</param>
        /// <return></return>
        public static void Open(String name)
        {
            // Once the instance exists, later calls are ignored, so the file name from the first
            // successful Open stays in use.
            if (Log == null)
            {
                Log = new K_Logger();
                // For example, the name "Merge" gives ...\NDS\Log\Merge.log.
                Log.m_FilePath = String.Format(@"{0}\{1}.log", Log.m_Path, name);

                try
                {
                    // ファイルオープン
                    Log.m_Stream = new StreamWriter(Log.m_FilePath, true, Encoding.UTF8);
                    // The "r" format writes the time in RFC 1123 form, which marks where each run
                    // starts in the appended file.
                    Log.m_Stream.WriteLine("########## START LOG : {0} ##########", DateTime.Now.ToString("r"));
                }
                catch (IOException ex)
                {
                    // Clearing the instance turns logging off instead of stopping the program.
                    // Only IOException is caught here.
                    Log = null;
                    MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// 文字列のフォーマット指定に対応したログを書き込み
        /// 現在呼び出し元関数名を書く
        /// </summary>
        /// <param name="format">フォーマット付文字列</param>
        /// <param name="args">引数</param>
        /// <return></return>
        public static void Write(String format, params object[] args)
        {
            // String.Format throws if the placeholders do not match the arguments.
            innerWrite(String.Format(format, args));
        }

        /// <summary>
        /// 通常ログを書き込み
        /// 現在呼び出し元関数名を書く
        /// </summary>
        /// <param name="log">ログ</param>
        /// <return></return>
        public static void Write(String log)
        {
            innerWrite(log);
        }

        /// <summary>
        /// 操作ログを書き込み
        /// 現在呼び出し元関数名を書く
        /// </summary>
        /// <param name="log">ログ</param>
        /// <return></return>
        public static void WriteOperation(String log)
        {
            // This removes namespace prefixes from type names inside the text, so
            // "System.Windows.Forms.Button" becomes "Button".
            log = log.Replace("System.Windows.Forms.", String.Empty);
            log = log.Replace("PcmsCommonUI.", String.Empty);

            innerWrite(String.Format("[Operation] {0}", log));
        }

        /// <summary>
        /// 性能測定開始用ログを書き込み
        /// 現在呼び出し元関数名を書く
        /// </summary>
        /// <param name="log">ログ</param>
        /// <return></return>
        public static void PerfStartWrite(String log)
        {
            // Each call overwrites the previous start time and label.
            perfLogTime = DateTime.Now;
            perfLog = log;
        }

        /// <summary>
        /// 性能測定終了用ログを書き込み
        /// 現在呼び出し元関数名を書く
        /// </summary>
        /// <return></return>
        public static void PerfEndWrite()
        {
            TimeSpan perfLogSpan = DateTime.Now - perfLogTime;
            // The time is measured from the last PerfStartWrite, or from class load if
            // PerfStartWrite was never called.
            innerWrite(String.Format("[Perf] {0} msec \t: {1}", perfLogSpan.TotalMilliseconds.ToString(), perfLog));
        }

        /// <summary>
        /// 内部ログ書き込み関数
        /// 呼び出し元関数名を付加し、指定されたパスに書く
        /// 1M以上のログファイルを作成する場合は、バックアップ(前回ログと差し替え)する
        /// </summary>
        /// <param name="log">ログ</param>
        /// <return></return>
        private static void innerWrite(String log)
        {
            // ログ出力ハンドルがnullなら記録しない
            if (Log != null)
            {
                // 他の場所からのアクセスがあった場合は順番にやらせる
                lock (Log)
                {
                    // ファイルサイズが1M以上の場合はバックアップさせる
                    if (Log.m_Stream.BaseStream.Length > 1 * 1024 * 1024)
                    {
                        // ファイルクローズ
                        Log.m_Stream.Close();
                        // The writer must be closed before the file can be renamed.
                        Log.m_Stream = null;

                        // バックアップファイル名作成
                        String bakFilePath = Log.m_FilePath + ".bak";

                        if (File.Exists(bakFilePath))
                        {
                            // File.Move fails if the target already exists, so the old backup is
                            // deleted first and only one backup is kept.
                            File.Delete(bakFilePath);
                        }

                        File.Move(Log.m_FilePath, bakFilePath);

                        // ログファイルを開く
                        Log.m_Stream = new StreamWriter(Log.m_FilePath, true, Encoding.UTF8);
                        // A short banner marks the point where the log was rotated.
                        Log.m_Stream.WriteLine("Start...{0}", DateTime.Now.ToString("r"));
                    }

                    // メソッド名取得
                    MethodBase method = new StackFrame(2).GetMethod();
                    // The frame read above is two levels up: frame 0 is innerWrite, frame 1 is the
                    // public write method and frame 2 is that method's caller.
                    StringBuilder logText = new StringBuilder();

                    // 現在時刻を付加
                    logText.AppendFormat("[{0}] ", DateTime.Now.ToString("G"));

                    // 呼び出し元のメソッド名を付加する
                    if (method != null)
                    {
                        String callFuncName = String.Empty;

                        // コンストラクタが呼び出した先の場合、DeclaringTypeがNULLなので。
                        if (method.DeclaringType == null)
                        {
                            // When the method has no declaring type, only its name is written
                            // after "::".
                            callFuncName = String.Format("[::{0}] ", method.Name);
                        }
                        else
                        {
                            callFuncName = String.Format("[{0}::{1}] ", method.DeclaringType.Name, method.Name);
                        }

                        // 伏せ字文字列を制限
                        if (callFuncName.Length < 50)
                        {
                            callFuncName = callFuncName.PadRight(50);
                        }
                        else
                        {
                            // The caller column is always 50 characters wide: shorter names are
                            // padded with spaces, and longer ones are cut to 47 characters and end
                            // with "~] ".
                            callFuncName = callFuncName.Remove(47) + "~] ";
                        }

                        logText.Append(callFuncName);
                    }

                    // ログテキストを付加
                    logText.Append(log);

                    // Everything is written and flushed inside the lock, so lines from different
                    // threads do not mix and each line is on disk before the lock is released.
                    Log.m_Stream.WriteLine(logText.ToString());

                    // ファイル反映
                    Log.m_Stream.Flush();
                }
            }
        }
    }
}
