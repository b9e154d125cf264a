/*
 * Searches a Firebird question-and-answer database from the command line. It picks the client
 * library, points the ZALRORIOUtils log folder at the program's own directory, and opens an
 * embedded connection. It then prints the highest entry ID and up to 100 matching rows. The
 * environment step must come before the connection string is built, because the builder reads
 * ConstDef.DBClientDllPath.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using GalneLor;
using RenleTec;

namespace QASearch
{
    /// <summary>
    /// Usage: QASearch.exe DATABASE [WORD1 [WORD2 [WORD3]]]. Prints the highest ID, then every
    /// entry that holds all the words. RENLETEC_FB_CLIENT, where set, replaces
    /// ConstDef.DBClientDllPath as the Firebird client library.
    /// </summary>
    class Program
    {
        static String Word(String[] args, int index)
        {
            // Missing arguments become empty words, which the search treats as no filter.
            return (index < args.Length) ? args[index] : @"";
        }

        static void Main(String[] args)
        {
            String clientLibrary = Environment.GetEnvironmentVariable(@"RENLETEC_FB_CLIENT");
            if (clientLibrary != null)
                ConstDef.DBClientDllPath = clientLibrary;
            ZALRORIOUtils.SetAppData(AppDomain.CurrentDomain.BaseDirectory);

            FbConnectionStringBuilder csb = new FbConnectionStringBuilder();
            csb.Database = args[0];
            csb.ServerType = FbServerType.Embedded;
            csb.ClientLibrary = ConstDef.DBClientDllPath;
            csb.UserID = ConstDef.User;
            csb.Password = ConstDef.Password;
            csb.Charset = ConstDef.DBCharSet;
            using (FbConnection dbConn = new FbConnection(csb.ToString()))
            {
                dbConn.Open();
                DBQATableService service = new DBQATableService(dbConn);
                Console.WriteLine(String.Format(@"Highest ID: {0}", service.GetQATableCount(null)));
                DataTable dataTable = new DataTable();
                // IDs 0 to 0 set no ID range and the empty catalog sets no catalog filter. With
                // false, every given word must match.
                DBQATableService.QAServiceResult result = service.FillDataTable(0, 0, Word(args, 1), Word(args, 2), Word(args, 3), @"", false, 100, dataTable, null);
                // A failed search is reported, but the rows in the table are still printed.
                if (result != DBQATableService.QAServiceResult.Success)
                    Console.WriteLine(result);
                foreach (DataRow row in dataTable.Rows)
                    Console.WriteLine(String.Format(@"{0}: {1} | {2} | {3}", row["ID"], row["QUESTION"], row["ANSWER"], row["CATALOG"]));
            }
        }
    }
}
