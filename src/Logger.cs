using System;
using System.IO;
using UnityEngine;

namespace Shell
{
    public class Logger
    {
        /// <summary>
        /// Writes to the Unity console and also appends the message to the daily log file.
        /// </summary>
        public static void Log(string str)
        {
            Debug.Log(str);
            LogToFile(str);
        }

        public static void LogWarning(string str)
        {
            Debug.LogWarning(str);
            LogToFile(str);
        }

        public static void LogError(string str)
        {
            Debug.LogError(str);
            LogToFile(str);
        }

        /// <summary>
        /// Appends to cachePath/log/Year-Month-Day.txt, whose date parts are not zero-padded, and
        /// prefixes each line with HH-MM-SS.mmm. The directory is ensured on every call, and the
        /// file is opened and closed for each message.
        /// </summary>
        static void LogToFile(string str)
        {
            var time = System.DateTime.Now;
            var file_name = String.Format("/log/{0}-{1}-{2}.txt", time.Year, time.Month, time.Day);
            string strTime = string.Format("{0:D2}-{1:D2}-{2:D2}.{3:D3}  ", time.Hour, time.Minute, time.Second, time.Millisecond);
            string full = FileMgr.GetCachePath() + file_name;
            Directory.CreateDirectory(FileMgr.GetCachePath() + "/log");
            using (StreamWriter sw = File.AppendText(full))
            {
                sw.WriteLine(strTime + str);
            }
        }
    }
}
