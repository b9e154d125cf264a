/*
 * Holds fixed settings for an embedded Firebird client, an application path that SetAppPath
 * replaces at run time, a row-action enum with an integer lookup, and a helper that appends
 * timestamped lines to a log file under that path. AddToLog builds its folder from appPath, so
 * SetAppPath must run first when logs should go somewhere other than the current directory.
 */
using System;
using System.IO;

namespace RenleTec
{
    public class ConstDef
    {
        public const String User = "SYSDBA";
        public const String Password = "masterkey";
        public const String DBCharSet = "WIN1255";
        public static String DBClientDllPath = @"\FBEngine\fbembed.dll";
        public static String appPath = @".\";

        public static void SetAppPath(String AppPath)
        {
            ConstDef.appPath = AppPath;
        }

        public class RowState
        {
            public enum Types
            {
                None = 0,
                Browse = 1,
                Insert = 2,
                Update = 3,
                Delete = 4,
                DeleteMark = 5,
                Last = 6
            };

            /// <summary>
            /// Scans every enum value for one whose integer matches; an unmatched number such as 9
            /// falls back to None.
            /// </summary>
            public static Types GetType(int iType)
            {
                foreach (Types list in Enum.GetValues(typeof(Types)))
                {
                    if ((int)list == iType)
                        return list;
                }
                return RowState.Types.None;
            }
        };

        public static void AddToLog(String msg, String level)
        {
            // The file name carries today's date, so each day gets its own file under
            // appPath\logs; the writer appends and is closed after one line.
            StreamWriter logTxtFile = new StreamWriter(String.Format(@"{0}\logs\LogFile_{1}.txt", appPath, DateTime.Now.ToString(@"yyyy-MM-dd")), true); // Open the log file for writing
            logTxtFile.WriteLine(@"{0} {1} - {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), msg);
            logTxtFile.Close();
        }
    }
}
