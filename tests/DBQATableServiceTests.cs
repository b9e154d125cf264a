/*
 * Tests DBQATableService against throwaway embedded Firebird databases built from QA.sql, and
 * tests its in-memory table, which needs no connection. Each database test builds its own database
 * from the shared Entries rows. It then checks searches, single-entry reads with their stored
 * error, and the highest-ID query. Find wraps FillDataTable so that each search reduces to a
 * comma-separated list of IDs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using GalneLor;
using RenleTec;
using Xunit;

namespace Tests
{
    public class DBQATableServiceTests
    {
        /// <summary>
        /// Makes a new embedded database from QA.sql in a temporary folder, which is also the log
        /// folder, and inserts the given rows: ID, QUESTION, ANSWER, CATALOG.
        /// </summary>
        static FbConnection NewDatabase(params object[][] rows)
        {
            // A new GUID-named folder gives every call its own database file and log, so tests
            // never share data.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            ZALRORIOUtils.SetAppData(dir);
            FbConnectionStringBuilder csb = new FbConnectionStringBuilder();
            csb.Database = Path.Combine(dir, @"qa.fdb");
            csb.ServerType = FbServerType.Embedded;
            // The client library file is named here directly rather than taken from
            // ConstDef.DBClientDllPath.
            csb.ClientLibrary = @"libfbclient.so.2";
            csb.UserID = ConstDef.User;
            csb.Password = ConstDef.Password;
            csb.Charset = ConstDef.DBCharSet;
            FbConnection.CreateDatabase(csb.ToString());
            FbConnection dbConn = new FbConnection(csb.ToString());
            dbConn.Open();
            // QA.sql is read from the working directory. Parsing splits it into statements, which
            // the batch runs to create the schema before any row is inserted.
            FbScript script = FbScript.LoadFromFile(@"QA.sql");
            script.Parse();
            FbBatchExecution batch = new FbBatchExecution(dbConn);
            batch.AppendSqlStatements(script);
            batch.Execute();
            foreach (object[] row in rows)
            {
                // Values go in as parameters, so the apostrophe and the Hebrew text in Entries are
                // stored as given.
                FbCommand insert = new FbCommand(@"INSERT INTO ""QA"" (""ID"", ""QUESTION"", ""ANSWER"", ""CATALOG"") VALUES (@ID, @QUESTION, @ANSWER, @CATALOG)", dbConn);
                insert.Parameters.Add(@"@ID", row[0]);
                insert.Parameters.Add(@"@QUESTION", row[1]);
                insert.Parameters.Add(@"@ANSWER", row[2]);
                insert.Parameters.Add(@"@CATALOG", row[3]);
                insert.ExecuteNonQuery();
            }
            // The connection stays open and belongs to the caller, which disposes it with using.
            return dbConn;
        }

        /// <summary>
        /// ID 4 is absent, so reading it fails, and the highest ID (5) differs from the row count
        /// (4).
        /// </summary>
        static readonly object[][] Entries =
        {
            new object[] { 1, @"What is a primary key?", @"A unique column.", @"db" },
            new object[] { 2, @"Whom do I ask?", @"Write to O'Brien.", @"help" },
            new object[] { 3, @"מה השעה?", @"שמונה בבוקר", @"זמן" },
            new object[] { 5, @"What is a key column?", @"The primary one.", @"db" },
        };

        static string Find(DBQATableService service, int fromID, int toID, string word1, string word2, string catalog, bool useOR, int maxResultCount)
        {
            DataTable dataTable = new DataTable();
            Assert.Equal(DBQATableService.QAServiceResult.Success,
                service.FillDataTable(fromID, toID, word1, word2, @"", catalog, useOR, maxResultCount, dataTable, null));
            // IDs are joined in the order the rows sit in the table.
            return String.Join(@",", dataTable.AsEnumerable().Select(row => row.Field<int>(@"ID")));
        }

        [Fact]
        public void FillDataTableSearchesQuestionAnswerAndCatalog()
        {
            using (FbConnection dbConn = NewDatabase(Entries))
            {
                DBQATableService service = new DBQATableService(dbConn);
                // "primary" is in entry 1's question and in entry 5's answer, so both match.
                Assert.Equal(@"5,1", Find(service, 0, 0, @"primary", @"", @"", true, 100));
                Assert.Equal(@"5,1", Find(service, 0, 0, @"primary", @"unique", @"", true, 100));
                // With useOR false both words must match, and only entry 1 holds both "primary"
                // and "unique".
                Assert.Equal(@"1", Find(service, 0, 0, @"primary", @"unique", @"", false, 100));
                Assert.Equal(@"5,1", Find(service, 0, 0, @"", @"", @"db", true, 100));
                // The ID range is inclusive at both ends and passes over the missing 4.
                Assert.Equal(@"2,3,5", Find(service, 2, 5, @"", @"", @"", true, 100));
                // A maximum of 2 keeps just two rows, 5 and 3.
                Assert.Equal(@"5,3", Find(service, 0, 0, @"", @"", @"", true, 2));
                Assert.Equal(@"2", Find(service, 0, 0, @"O'Brien", @"", @"", true, 100));
                // Hebrew text matches too: the word is found in the answer and the catalog filter
                // applies along with it.
                Assert.Equal(@"3", Find(service, 0, 0, @"בבוקר", @"", @"זמן", false, 100));

                DataTable dataTable = new DataTable();
                // Both searches fill the same table, so the second adds its row after the first
                // instead of replacing it.
                service.FillDataTable(0, 0, @"השעה", @"", @"", @"", true, 100, dataTable, null);
                service.FillDataTable(0, 0, @"O'Brien", @"", @"", @"", true, 100, dataTable, null);
                Assert.Equal(new[] { @"מה השעה?", @"Whom do I ask?" }, dataTable.AsEnumerable().Select(row => row.Field<string>(@"QUESTION")));
            }
        }

        [Fact]
        public void ReadQADataFillsTheEntryAndKeepsAnErrorUntilReset()
        {
            using (FbConnection dbConn = NewDatabase(Entries))
            {
                DBQATableService service = new DBQATableService(dbConn);
                DBQATableService.QAData_t qaData = new DBQATableService.QAData_t();
                Assert.Equal(DBQATableService.QAServiceResult.Success, service.ReadQAData(3, ref qaData, null, true));
                Assert.Equal(new object[] { 3, @"מה השעה?", @"שמונה בבוקר" }, new object[] { qaData.ID, qaData.QUESTION, qaData.ANSWER });
                Assert.Equal(3, service.GetQID());

                Assert.Equal(DBQATableService.QAServiceResult.ReadQADataError, service.ReadQAData(4, ref qaData, null, true));
                // Entry 1 exists, yet the error stored by the failed read is returned again, even
                // though the fields checked below show entry 1 was loaded.
                Assert.Equal(DBQATableService.QAServiceResult.ReadQADataError, service.ReadQAData(1, ref qaData, null, true));
                Assert.Equal(1, qaData.ID);
                // Clearing the stored error lets the same read succeed.
                service.SetLastError(DBQATableService.QAServiceResult.Success);
                Assert.Equal(DBQATableService.QAServiceResult.Success, service.ReadQAData(1, ref qaData, null, true));
            }
        }

        [Fact]
        public void GetQATableCountGivesTheHighestIDOrZero()
        {
            using (FbConnection dbConn = NewDatabase(Entries))
                Assert.Equal(5, new DBQATableService(dbConn).GetQATableCount(null));
            using (FbConnection dbConn = NewDatabase())
                Assert.Equal(0, new DBQATableService(dbConn).GetQATableCount(null));
        }

        [Fact]
        public void MemTableRowsAreReadByRowIDAndSetTogether()
        {
            // A null connection is enough here, since only the in-memory table is used.
            DBQATableService service = new DBQATableService(null);
            DataTable memTable = service.MemTable;
            Assert.Equal(new[] { @"RowID", @"Action", @"ID", @"QUESTION", @"ANSWER" }, memTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
            // RowID is passed as null and filled in by the table, which numbers the rows from 1.
            memTable.Rows.Add(null, (int)ConstDef.RowState.Types.Browse, 10, @"q10", @"a10");
            memTable.Rows.Add(null, (int)ConstDef.RowState.Types.Browse, 11, @"q11", @"a11");
            Assert.Equal(new[] { 1, 2 }, memTable.AsEnumerable().Select(row => row.Field<int>(@"RowID")));

            DBQATableService.QAData_t qaData = new DBQATableService.QAData_t();
            Assert.Equal(DBQATableService.QAServiceResult.Success, service.ReadQADataFromMemTable(2, ref qaData));
            Assert.Equal(new object[] { 11, @"q11", @"a11" }, new object[] { qaData.ID, qaData.QUESTION, qaData.ANSWER });
            // RowID 3 does not exist, so the result is NoDataAvail and qaData keeps the values of
            // row 2.
            Assert.Equal(DBQATableService.QAServiceResult.NoDataAvail, service.ReadQADataFromMemTable(3, ref qaData));
            Assert.Equal(11, qaData.ID);

            // After AcceptChanges, the deleted row stays in Rows with a Deleted state. The
            // remaining row is therefore still at index 1, and it receives the values set next.
            memTable.AcceptChanges();
            memTable.Rows[0].Delete();
            service.SetMemTableFieldValue(@"Action", (int)ConstDef.RowState.Types.Update);
            Assert.Equal((int)ConstDef.RowState.Types.Update, memTable.Rows[1].Field<int>(@"Action"));
            // The decimal 12 is stored in the integer ID column as 12.
            service.SetMemTableFieldValue(@"ID", 12m);
            service.SetMemTableFieldValue(@"QUESTION", @"q12");
            Assert.Equal(new object[] { 12, @"q12" }, new object[] { memTable.Rows[1].Field<int>(@"ID"), memTable.Rows[1].Field<string>(@"QUESTION") });

            service.ClearQAData(ref qaData);
            Assert.Equal(new object[] { ConstDef.RowState.Types.None, 0, @"", @"" }, new object[] { qaData.Action, qaData.ID, qaData.QUESTION, qaData.ANSWER });
        }
    }
}
