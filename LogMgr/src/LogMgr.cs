/*
 * Appends timestamped, level-tagged lines to a text file, but only when a registry value under the
 * local machine hive turns logging on. The constructor reads that value once and creates the
 * target directory; the public WriteLog maps a LogLevel to a fixed-width tag and hands it to a
 * private overload that takes a named mutex, appends one line and releases it. Failures in reading
 * the registry, creating the directory or writing the file are swallowed.
 */
using System;
using System.Threading;
using System.IO;
using System.Globalization;
using Microsoft.Win32;

namespace LogMgr
{
    public enum LogLevel
    {
        ENUM_Info,
        ENUM_Warning,
        ENUM_Error,
        ENUM_Exception
    };

    /// <summary>
    /// 此Class是為了方便處理LOG，所以將Log加以包裝
    /// </summary>
    public class Log
    {
        Mutex Mutex_Log;

        private bool bLogEnabled = false;
        
        /// <summary>
        /// Because the mutex is named, it is shared system-wide, so every Log instance and every
        /// process using this name takes turns writing, even to different files.
        /// </summary>
        string MutexString = "SMBITApplication-8DB869EA-3068-4e1f-A494-DD8BB0B2E7CE";
        private string _file = String.Empty;

        /// <summary>
        /// 此Function是Constructor，在一開始new此Class時會執行到
        /// </summary>
        /// <param name="file">紀錄檔檔名</param>
        /// <param name="bConsole">是否顯示於Console</param>
        public Log	(string file, bool bConsole)
        {
            _file = file;
            string strLogKey;
            try
			{
            	RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\OEM\\Alririo Collection\\Log", false);
                strLogKey = key.GetValue("EnableLog").ToString();

                // Only the exact string "1" enables logging; a missing key or value throws inside
                // the try, which leaves bLogEnabled false.
                if (strLogKey.CompareTo("1") == 0)
                {
                    bLogEnabled = true;
					
                    //check and create directory
                    if (!Directory.Exists(Path.GetDirectoryName(file)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                    }
                }
                else
                    key.Close();
			}
			catch(Exception)
			{
			}            
        }
        /// <summary>
        /// 此Function是Destructor，在此class逾時回收時會執行到
        /// </summary>
        ~Log()
        {

        }
        public void WriteLog(LogLevel lvl, string szLog)
        {
            if (!bLogEnabled)
                return;
            
            string szLvl = string.Empty;

            // Each tag is 11 characters wide so messages line up, and any value not matched,
            // including ENUM_Info, gets the Info tag.
            switch (lvl)
            {
                case LogLevel.ENUM_Exception:
                    szLvl = "[Exception]";
                    break;
                case LogLevel.ENUM_Error:
                    szLvl = "[Error    ]";
                    break;
                case LogLevel.ENUM_Warning:
                    szLvl = "[Warning  ]";
                    break;
                default:
                    szLvl = "[Info     ]";
                    break;
            }

            WriteLog(szLvl, szLog);
        }
        /// <summary>
        /// 此Function是用來將Log加上等級與時間後寫入紀錄檔
        /// </summary>
        /// <param name="lvl">等級標籤</param>
        /// <param name="szLog">要寫入的訊息</param>
        private void WriteLog(string lvl, string szLog)
        {
            using (Mutex Mutex_Log = new Mutex(false,MutexString))
            {
                // Blocks with no timeout until the named mutex is free.
                Mutex_Log.WaitOne();

                // Create an instance of StreamWriter to write text to a file.
                try
                {
                    using (StreamWriter sw = File.AppendText(_file))
                    {
                        // Add some text to the file.
                        sw.WriteLine(string.Format("{0}[{1}] {2}", lvl, DateTime.Now.ToString("MM/dd/yyyy,HH:mm:ss.FFFFFFF", DateTimeFormatInfo.InvariantInfo), szLog));
                    }
                }
                catch
                {
                }

                // The release comes after the try/catch, so a failed write still frees the mutex
                // for the next writer.
                Mutex_Log.ReleaseMutex();
            }
        }
    }
}
