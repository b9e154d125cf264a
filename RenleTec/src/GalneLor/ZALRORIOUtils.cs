/*
 * Static helpers for a Firebird-backed program. They append entries to a log file, build filter
 * conditions onto an adapter's select command, convert images to and from byte arrays, and format
 * Hebrew-calendar dates. SetAppData must run before AddToLog so the log lands in the chosen
 * folder. Each BuildFromToSqlStatemnt overload shares two ref flags with its caller, so successive
 * calls on one adapter write a single WHERE and the caller-chosen connectors.
 */
using System;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace GalneLor
{
    public class ZALRORIOUtils
    {        
        /// <summary>
        /// Folder for the log file, set by SetAppData and read by AddToLog; null until SetAppData
        /// runs.
        /// </summary>
        private static string _AppPath;

        /// <summary>
        /// Trims the folder so stray whitespace does not end up in the log path; a null argument
        /// throws.
        /// </summary>
        public static void SetAppData(string appData)
        {
            _AppPath = appData.Trim();
        }

        /// <summary>
        /// Appends one timestamped line per call to OAdmin.Log, joined to the folder with a
        /// backslash. Carriage returns and line feeds become spaces, so a multi-line message still
        /// takes one line, e.g. "31/12/2020 14:05:09.123 [ERR]: a b".
        /// </summary>
        public static void AddToLog(string msg, string level)
        {
            // Any failure, such as an unset or unwritable folder, is swallowed, so logging never
            // interrupts the caller.
            try
            {

                string fullMsg = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " [" + level + "]: " + msg;
                fullMsg = fullMsg.Replace('\r', ' ');
                fullMsg = fullMsg.Replace('\n', ' ');

                System.IO.StreamWriter stream = new System.IO.StreamWriter(ZALRORIOUtils._AppPath + @"\OAdmin.Log", true);
                stream.WriteLine(fullMsg);
                stream.Close();
                stream.Dispose();
            }
            catch { }

        }

        /// <summary>
        /// True when the text has a non-whitespace character; a null argument throws rather than
        /// returning false.
        /// </summary>
        public static bool DataExist(string str)
        {
            return (str.Trim().Length > 0);
        }

        public static bool BuildFromToSqlStatemnt(string fieldName, string fromValue, string toValue, string andOrSqlStatement, 
            ref bool needToAddAndOrSqlStatement, ref bool needToAddWhereSqlStatement,  ref FbDataAdapter dataAdapter)
        {
            bool fromExist = false;
            bool toExist = false;
            bool equals = false;

            // Bounds are trimmed first, so "  " counts as absent and " abc" equals "abc ".
            fromValue = fromValue.Trim();
            toValue = toValue.Trim();

            if (DataExist(fromValue))
            {
                fromExist = true;
            }
            if (DataExist(toValue))
            {
                toExist = true;
            }
            // When both bounds are blank, nothing is written and neither ref flag changes.
            if (fromExist || toExist)
            {
                // Equality is checked only here, so both bounds must be present and the same after
                // trimming.
                if (fromValue == toValue)
                {
                    equals = true;
                }
                // WHERE is written once; clearing the shared flag makes later calls on the same
                // command skip it.
                if (needToAddWhereSqlStatement)
                {
                    dataAdapter.SelectCommand.CommandText += " WHERE ";
                    needToAddWhereSqlStatement = false;
                }
                // The connector (for example AND or OR) is written after WHERE and then cleared,
                // so the caller must set the flag again before the next condition.
                if (needToAddAndOrSqlStatement && DataExist(andOrSqlStatement))
                {
                    dataAdapter.SelectCommand.CommandText += string.Format(" {0} ",andOrSqlStatement.Trim());
                    needToAddAndOrSqlStatement = false;
                }
                // Example: from "O'Neil" and to "O'Neil" gives ("Name" LIKE '%O''Neil%'), with
                // single quotes doubled for the literal.
                if (equals)
                {
                    dataAdapter.SelectCommand.CommandText += string.Format("  (\"{0}\" LIKE '%{1}%')",
                        fieldName, fromValue.Replace("'", "''"));
                }
                else
                {
                    // For field Price, from "10" and to "" gives ("Price" >= @fromPrice) with only
                    // that parameter added. Comparison is on VarChar, so it follows string order,
                    // not numeric order.
                    if (fromExist && toExist)
                    {
                        dataAdapter.SelectCommand.CommandText += string.Format("  ((\"{0}\" >= @from{0}) AND (\"{0}\" <= @to{0}))",fieldName);
                    }
                    else
                        if (fromExist)
                        {
                            dataAdapter.SelectCommand.CommandText += string.Format("  (\"{0}\" >= @from{0})",fieldName);
                        }
                        else
                            if (toExist)
                            {
                                dataAdapter.SelectCommand.CommandText += string.Format("  (\"{0}\" <= @to{0})",fieldName);
                            }
                    // A parameter is added only for a bound that is present, matching the
                    // placeholders written above.
                    if (fromExist)
                    {
                        dataAdapter.SelectCommand.Parameters.Add("@from" + fieldName, FbDbType.VarChar);
                        dataAdapter.SelectCommand.Parameters["@from" + fieldName].Value = fromValue;
                    }
                    if (toExist)
                    {
                        dataAdapter.SelectCommand.Parameters.Add("@to" + fieldName, FbDbType.VarChar);
                        dataAdapter.SelectCommand.Parameters["@to" + fieldName].Value = toValue;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// DateTime.MinValue means an unset bound. A missing upper bound copies the lower one, so
        /// from 5 March with no upper bound selects just that date.
        /// </summary>
        public static bool BuildFromToSqlStatemnt(string fieldName, System.DateTime fromValue, System.DateTime toValue, string andOrSqlStatement,
            ref bool needToAddAndOrSqlStatement, ref bool needToAddWhereSqlStatement, ref FbDataAdapter dataAdapter)
        {
          
            // If only the upper bound is set, the lower stays MinValue, giving everything up to
            // that date.
            if ((fromValue != System.DateTime.MinValue) || (toValue != System.DateTime.MinValue))
            {
                if (toValue == System.DateTime.MinValue)
                    toValue = fromValue;
                if (needToAddWhereSqlStatement)
                {
                    dataAdapter.SelectCommand.CommandText += " WHERE ";
                    needToAddWhereSqlStatement = false;
                }
                if (needToAddAndOrSqlStatement && DataExist(andOrSqlStatement))
                {
                    dataAdapter.SelectCommand.CommandText += " " + andOrSqlStatement.Trim() + " ";
                    needToAddAndOrSqlStatement = false;
                }
                dataAdapter.SelectCommand.CommandText += string.Format("  ((\"{0}\" >= @from{0}) AND (\"{0}\" <= @to{0}))", fieldName);
                // Both parameters are always added because the range text always names both.
                dataAdapter.SelectCommand.Parameters.Add("@from" + fieldName, FbDbType.Date);
                dataAdapter.SelectCommand.Parameters.Add("@to" + fieldName, FbDbType.Date);
                dataAdapter.SelectCommand.Parameters["@from" + fieldName].Value = fromValue;
                dataAdapter.SelectCommand.Parameters["@to" + fieldName].Value = toValue;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Zero means an unset bound, so a real zero cannot be asked for alone. From 5 and to 0
        /// becomes 5..5; from 0 and to 10 becomes 0..10.
        /// </summary>
        public static bool BuildFromToSqlStatemnt(string fieldName, int fromValue, int toValue, string andOrSqlStatement,
           ref bool needToAddAndOrSqlStatement, ref bool needToAddWhereSqlStatement, ref FbDataAdapter dataAdapter)
        {

            if ((fromValue != 0) || (toValue != 0))
            {
                if (toValue == 0)
                    toValue = fromValue;
                if (needToAddWhereSqlStatement)
                {
                    dataAdapter.SelectCommand.CommandText += " WHERE ";
                    needToAddWhereSqlStatement = false;
                }
                if (needToAddAndOrSqlStatement && DataExist(andOrSqlStatement))
                {
                    dataAdapter.SelectCommand.CommandText += " " + andOrSqlStatement.Trim() + " ";
                    needToAddAndOrSqlStatement = false;
                }
                dataAdapter.SelectCommand.CommandText += string.Format("  ((\"{0}\" >= @from{0}) AND (\"{0}\" <= @to{0}))", fieldName);
                dataAdapter.SelectCommand.Parameters.Add("@from" + fieldName, FbDbType.Integer);
                dataAdapter.SelectCommand.Parameters.Add("@to" + fieldName, FbDbType.Integer);
                dataAdapter.SelectCommand.Parameters["@from" + fieldName].Value = fromValue;
                dataAdapter.SelectCommand.Parameters["@to" + fieldName].Value = toValue;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same rules as the integer overload, with Decimal parameters; from 2.5 and to 0 selects
        /// exactly 2.5.
        /// </summary>
        public static bool BuildFromToSqlStatemnt(string fieldName, decimal fromValue, decimal toValue, string andOrSqlStatement,
          ref bool needToAddAndOrSqlStatement, ref bool needToAddWhereSqlStatement, ref FbDataAdapter dataAdapter)
        {

            if ((fromValue != 0) || (toValue != 0))
            {
                if (toValue == 0)
                    toValue = fromValue;
                if (needToAddWhereSqlStatement)
                {
                    dataAdapter.SelectCommand.CommandText += " WHERE ";
                    needToAddWhereSqlStatement = false;
                }
                if (needToAddAndOrSqlStatement && DataExist(andOrSqlStatement))
                {
                    dataAdapter.SelectCommand.CommandText += " " + andOrSqlStatement.Trim() + " ";
                    needToAddAndOrSqlStatement = false;
                }
                dataAdapter.SelectCommand.CommandText += string.Format("  ((\"{0}\" >= @from{0}) AND (\"{0}\" <= @to{0}))", fieldName);
                dataAdapter.SelectCommand.Parameters.Add("@from" + fieldName, FbDbType.Decimal);
                dataAdapter.SelectCommand.Parameters.Add("@to" + fieldName, FbDbType.Decimal);
                dataAdapter.SelectCommand.Parameters["@from" + fieldName].Value = fromValue;
                dataAdapter.SelectCommand.Parameters["@to" + fieldName].Value = toValue;
                return true;
            }
            else
            {
                return false;
            }
        }
 
        /// <summary>
        /// Returns null for a null image or one with an empty size. Otherwise it returns the image
        /// re-encoded as JPEG, whatever its source format.
        /// </summary>
        public static byte[] ConvertImageToByte(System.Drawing.Image img)
        {
            byte[] photoArray = null;
            if ((img != null) && (img.Size != System.Drawing.Size.Empty))
            {
                photoArray = new byte[0];
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    img.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    // MemoryStream.ToArray still returns the buffer after Close, so the bytes are
                    // read after closing.
                    stream.Close();
                    photoArray = stream.ToArray();
                }
            }
            return photoArray;
        }


        /// <summary>
        /// The stream is left open because Image.FromStream needs it for the life of the returned
        /// image. Null input returns null; bytes that are not an image make FromStream throw.
        /// </summary>
        public static System.Drawing.Image ConvertByteArrayToImage(byte[] byteArrayIn)
        {
            if (byteArrayIn == null)
                return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArrayIn);
            return System.Drawing.Image.FromStream(ms);
        }

        /// <summary>
        /// Formats the date in he-IL culture with the Hebrew calendar. The result is an optional
        /// weekday name, then the day, then the culture's year-month pattern, each separated by a
        /// space.
        /// </summary>
        internal static string getHebrewDate(DateTime date, bool addDayOfWeek)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Globalization.CultureInfo newCul = System.Globalization.CultureInfo.CreateSpecificCulture("he-IL");
            // The calendar is set on a specific culture created here, since the shared read-only
            // culture instances cannot be changed.
            newCul.DateTimeFormat.Calendar = new System.Globalization.HebrewCalendar();
            if (addDayOfWeek)
            {
                sb.Append(date.ToString("dddd", newCul) + " ");
            }
            sb.Append(date.ToString("dd", newCul) + " ");
            sb.Append(date.ToString("y", newCul) ?? "");
            return sb.ToString();
        }

    }
}
