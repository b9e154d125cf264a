/*
 * Reads and searches rows of the Firebird QA table and shapes an in-memory DataTable keyed by an
 * auto-incrementing RowID. Each public operation starts its result from LastError, overwrites it
 * only on failure or missing data, stores it back and returns it, so an earlier error is still
 * reported after later successful calls until SetLastError resets it. Read paths copy a DataRow
 * into a QAData_t through FillQAData, which also keeps that copy so GetQID returns the last ID
 * read. Queries are built by appending text to a data adapter's command, with the WHERE and
 * connector flags passed by ref from one builder helper to the next.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using GalneLor;

namespace RenleTec
{
    public class DBQATableService
    {
        /// <summary>
        /// Plain copy of one QA row; FillQAData never sets Action, which only ClearQAData resets.
        /// </summary>
        public struct QAData_t
        {
            public ConstDef.RowState.Types  Action;
            public int ID;
            public string QUESTION;
            public string ANSWER;
        };

        /// <summary>
        /// The last row copied by FillQAData; GetQID reads its ID.
        /// </summary>
        private QAData_t QAData;
        private QAServiceResult LastError;
        private FbConnection _dbConn;
        private DataTable memTable;
        private List<int> deletedRows;

        public enum QAServiceResult
        {
            Success,
            ErrorUpdatingQs,
            ActionError,
            PrimaryKeyValueError,
            ReadQADataError,
            DataRowReadError,
            NoDataAvail,
            GetQIDByImportSourceRowIDError
        };

        /// <summary>
        /// The connection is stored, not opened here; the memory table gets its RowID layout at
        /// once.
        /// </summary>
        public DBQATableService(FbConnection dbConn)
        {
            LastError = QAServiceResult.Success;
            _dbConn = dbConn;
            memTable = new DataTable();
            deletedRows = new List<int>();
            BuildQAMemTableStruct(memTable, true);
        }

        ~DBQATableService()
        {
            memTable.Dispose();
        }

        public DataTable MemTable { get{ return memTable; } }

        #region Get/Set
        public QAServiceResult GetLastError()
        {
            return LastError;
        }

        public void SetLastError(QAServiceResult lastError)
        {
            LastError = lastError;
        }

        /// <summary>
        /// Resets the caller's struct only, not this.QAData, so GetQID still returns the last ID
        /// read.
        /// </summary>
        public void ClearQAData(ref QAData_t QAData)
        {
            QAData.Action = ConstDef.RowState.Types.None;
            QAData.ID = 0;
            QAData.QUESTION = "";
            QAData.ANSWER = "";
        }

        public int GetQID()
        {
            return QAData.ID;
        }
        #endregion

        /// <summary>
        /// Copies ID, QUESTION and ANSWER into the caller's struct and then copies that struct into
        /// this.QAData. A NULL ID makes Field&lt;int&gt; throw.
        /// </summary>
        public void FillQAData(ref QAData_t QAData, DataRow dataRow)
        {
            QAData.ID                   = dataRow.Field<int>("ID");
            QAData.QUESTION             = dataRow.Field<String>("QUESTION");
            QAData.ANSWER               = dataRow.Field<String>("ANSWER");
            this.QAData = QAData;
        }

        /// <summary>
        /// Looks up by the memory table's RowID, not the database ID: 3 builds the filter "RowID =
        /// 3". No match sets NoDataAvail; a match keeps LastError as it was.
        /// </summary>
        public QAServiceResult ReadQADataFromMemTable(int MemTableRowID, ref QAData_t QAData)
        {
            QAServiceResult _QAServiceResult = LastError;
            DataRow[] dataRow = memTable.Select("RowID = " + MemTableRowID);
            if (dataRow.Length > 0)
            {
                FillQAData(ref QAData, dataRow[0]);
            }
            else
                _QAServiceResult = QAServiceResult.NoDataAvail;

            LastError = _QAServiceResult;
            return LastError;
        }

        /// <summary>
        /// Fetches one row by database ID within dbTran. An ID with no row makes Rows[0] throw;
        /// that is caught, logged and reported as ReadQADataError, and QAData is left untouched.
        /// </summary>
        public QAServiceResult ReadQAData(int ID, ref QAData_t QAData, FbTransaction dbTran, bool AlwaysReadData)
        {
            QAServiceResult _QAServiceResult = LastError;
            DataTable dataTable = new DataTable();
            FbDataAdapter da = new FbDataAdapter(@"", _dbConn);
            da.SelectCommand.Transaction = dbTran;

            try
            {
                da.SelectCommand.CommandText = @"";
                da.SelectCommand.CommandText += @"SELECT";
                da.SelectCommand.CommandText += @" ""ID"",";
                da.SelectCommand.CommandText += @" ""QUESTION"",";
                da.SelectCommand.CommandText += @" ""ANSWER""";
                da.SelectCommand.CommandText += @" FROM";
                da.SelectCommand.CommandText += @"  ""QA""";
                da.SelectCommand.CommandText += @" WHERE";
                // The finished text is SELECT "ID", "QUESTION", "ANSWER" FROM  "QA" WHERE"ID" =
                // @ID, with the ID bound as a parameter rather than inlined.
                da.SelectCommand.CommandText += @""""+"ID"+@""" = @ID";

                da.SelectCommand.Parameters.Add(@"@ID", FbDbType.Integer).Value = ID;
                da.Fill(dataTable);

                FillQAData(ref QAData, dataTable.Rows[0]);
            }
            catch (Exception ex)
            {
                ZALRORIOUtils.AddToLog(ex.Message, @"E");
                _QAServiceResult = QAServiceResult.ReadQADataError;
            }
            finally
            {
            }
            // Placed after the catch so the adapter is disposed both on success and after a logged
            // failure.
            da.Dispose();
            LastError = _QAServiceResult;
            return LastError;
        }

        public void SetMemTableFieldValue(string fieldName, int fieldValue)
        {
            foreach (DataRow dataRow in memTable.Rows)
            {
                // Deleted rows are skipped because reading or writing fields of a Deleted DataRow
                // throws.
                if (dataRow.RowState != DataRowState.Deleted)
                    dataRow.SetField<int>(fieldName, fieldValue);
            }
        }

        public void SetMemTableFieldValue(string fieldName, decimal fieldValue)
        {
            foreach (DataRow dataRow in memTable.Rows)
            {
                if (dataRow.RowState != DataRowState.Deleted)
                    dataRow.SetField<decimal>(fieldName, fieldValue);
            }
        }

        public void SetMemTableFieldValue(string fieldName, string fieldValue)
        {
            foreach (DataRow dataRow in memTable.Rows)
            {
                if (dataRow.RowState != DataRowState.Deleted)
                    dataRow.SetField<string>(fieldName, fieldValue);
            }
        }

        /// <summary>
        /// Adds a LIKE test on CATALOG only when DataExist accepts the value. The first clause any
        /// helper adds writes WHERE and clears needToAddWhereSqlStatement; every later clause is
        /// prefixed with OR or AND, and each helper sets needToAddAndOrSqlStatement once it has
        /// added one.
        /// </summary>
        static void BuildLikeSqlStatemntOnCatalogField(string Catalog,
            ref bool needToAddWhereSqlStatement, ref bool needToAddAndOrSqlStatement, bool useOR,
            FbDataAdapter da)
        {
            if (ZALRORIOUtils.DataExist(Catalog))
            {
                if (needToAddWhereSqlStatement)
                {
                    da.SelectCommand.CommandText += @" WHERE ";
                    needToAddWhereSqlStatement = false;
                }
                if (needToAddAndOrSqlStatement)
                {
                    if (useOR)
                        da.SelectCommand.CommandText += @" OR ";
                    else
                        da.SelectCommand.CommandText += @" AND ";
                }
                da.SelectCommand.CommandText += @" (";
                // Single quotes are doubled so the value stays inside the literal: it's becomes
                // '%it''s%'.
                da.SelectCommand.CommandText += String.Format(@"  (""{0}"" LIKE '%{1}%')", @"CATALOG", Catalog.Replace(@"'",@"''"));
                da.SelectCommand.CommandText += @") ";
                needToAddAndOrSqlStatement = true;
            }
        }

        /// <summary>
        /// Tests one word against QUESTION or ANSWER, wrapped in parentheses so the outer AND or OR
        /// applies to the pair as a whole.
        /// </summary>
        static void BuildLikeSqlStatemntOnQAFields(string Question,
            ref bool needToAddWhereSqlStatement, ref bool needToAddAndOrSqlStatement, bool useOR,
            FbDataAdapter da)
        {
            if (ZALRORIOUtils.DataExist(Question))
            {
                if (needToAddWhereSqlStatement)
                {
                    da.SelectCommand.CommandText += @" WHERE ";
                    needToAddWhereSqlStatement = false;
                }
                if (needToAddAndOrSqlStatement)
                {
                    if (useOR)
                        da.SelectCommand.CommandText += @" OR ";
                    else
                        da.SelectCommand.CommandText += @" AND ";
                }
                da.SelectCommand.CommandText += @" (";
                da.SelectCommand.CommandText += String.Format(@"  (""{0}"" LIKE '%{1}%')", @"QUESTION", Question.Replace(@"'",@"''"));
                da.SelectCommand.CommandText += @"  OR ";
                da.SelectCommand.CommandText += String.Format(@"  (""{0}"" LIKE '%{1}%')", @"ANSWER", Question.Replace(@"'",@"''"));
                da.SelectCommand.CommandText += @") ";
                needToAddAndOrSqlStatement = true;
            }
        }

        /// <summary>
        /// Each of the three words and the catalog adds a clause only when ZALRORIOUtils.DataExist
        /// accepts it. All clauses share the one useOR connector.
        /// </summary>
        public QAServiceResult FillDataTable(int fromID, int toID, string QUESTION1, string QUESTION2, string QUESTION3, string Catalog,
                        bool useOR, int maxResultCount, DataTable dataTable, FbTransaction dbTran)
        {
            // Example, if the range helper adds nothing and useOR is false: words a and b give
            // WHERE ((QUESTION LIKE '%a%') OR (ANSWER LIKE '%a%')) AND ((QUESTION LIKE '%b%') OR
            // (ANSWER LIKE '%b%')) ORDER BY "ID" DESC.
            QAServiceResult _QAServiceResult = LastError;
            bool needToAddWhereSqlStatement = true;
            bool needToAddAndOrSqlStatement = false;
            FbDataAdapter da = new FbDataAdapter(@"", _dbConn);
            da.SelectCommand.Transaction = dbTran;

            try
            {
                da.SelectCommand.CommandText = @"";
                // FIRST n caps the result at maxResultCount rows, applied after ORDER BY.
                da.SelectCommand.CommandText += String.Format(@"SELECT FIRST {0}",maxResultCount);
                da.SelectCommand.CommandText += @" ""ID"",";
                da.SelectCommand.CommandText += @" ""QUESTION"",";
                da.SelectCommand.CommandText += @" ""ANSWER"",";
                da.SelectCommand.CommandText += @" ""CATALOG""";
                da.SelectCommand.CommandText += @" FROM";
                da.SelectCommand.CommandText += @"  ""QA""";
                // The range helper's return value replaces needToAddAndOrSqlStatement, which it
                // also receives by ref, so the word clauses know whether a connector is needed.
                needToAddAndOrSqlStatement = ZALRORIOUtils.BuildFromToSqlStatemnt(@"ID", fromID, toID, @"", ref needToAddAndOrSqlStatement, ref needToAddWhereSqlStatement, ref da);
                BuildLikeSqlStatemntOnQAFields(QUESTION1, ref needToAddWhereSqlStatement, ref needToAddAndOrSqlStatement, useOR, da);
                BuildLikeSqlStatemntOnQAFields(QUESTION2, ref needToAddWhereSqlStatement, ref needToAddAndOrSqlStatement, useOR, da);
                BuildLikeSqlStatemntOnQAFields(QUESTION3, ref needToAddWhereSqlStatement, ref needToAddAndOrSqlStatement, useOR, da);
                BuildLikeSqlStatemntOnCatalogField(Catalog, ref needToAddWhereSqlStatement, ref needToAddAndOrSqlStatement, useOR, da);
                // With any positive bound, rows come in ascending ID order from the range;
                // otherwise the highest IDs come first, so FIRST keeps the newest rows.
                if (fromID > 0 || toID > 0)
                    da.SelectCommand.CommandText += @" ORDER BY ""ID"" ASC";
                else
                    da.SelectCommand.CommandText += @" ORDER BY ""ID"" DESC";

                // Fill adds rows to the caller's table, which is not cleared here.
                da.Fill(dataTable);
            }
            catch (Exception ex)
            {
                ZALRORIOUtils.AddToLog(ex.Message, @"E");
                _QAServiceResult = QAServiceResult.ReadQADataError;
            }
            finally
            {
            }
            da.Dispose();
            LastError = _QAServiceResult;
            return LastError;
        }

        public int GetQATableCount(FbTransaction dbTran)
        {
            int count = 0;
            QAServiceResult _QAServiceResult = LastError;
            // Returns the highest ID, not a row count: IDs 1, 2 and 5 give 5. On an empty table
            // MAX yields NULL and 0 is returned; a failure is logged, sets ReadQADataError and
            // also returns 0.
            FbCommand dbComm = new FbCommand(String.Format(@"SELECT MAX(""ID"") FROM ""QA"""), _dbConn, dbTran);
           
            try
            {
                object maxID = dbComm.ExecuteScalar();
                if (maxID != DBNull.Value)
                    count = (int)maxID;
            }
            catch (Exception ex)
            {
                ZALRORIOUtils.AddToLog(ex.Message, @"E");
                _QAServiceResult = QAServiceResult.ReadQADataError;
            }
            finally
            {
            }
            dbComm.Dispose();
            LastError = _QAServiceResult;
            // Callers learn of a failure only through GetLastError, because the returned number is
            // 0 either way.
            return count;
        }

        /// <summary>
        /// Empties the given table's rows and columns and defines RowID, Action, ID, QUESTION and
        /// ANSWER. With idAutoInc, new rows get RowID 1, 2, 3 and so on, the values
        /// ReadQADataFromMemTable selects on. LastError is returned unchanged.
        /// </summary>
        public QAServiceResult BuildQAMemTableStruct(DataTable dataTable, bool idAutoInc)
        {
            QAServiceResult _QAServiceResult = LastError;
            dataTable.Clear();
            dataTable.Columns.Clear();

            dataTable.Columns.Add("RowID", typeof(Int32));
            if (idAutoInc)
            {
                dataTable.Columns[0].AutoIncrement = true;
                dataTable.Columns[0].AutoIncrementSeed = 1;
                dataTable.Columns[0].AutoIncrementStep = 1;
            }
            dataTable.Columns.Add("Action", typeof(Int32));
            dataTable.Columns.Add("ID", typeof(Int32));
            dataTable.Columns.Add("QUESTION", typeof(string));
            dataTable.Columns.Add("ANSWER", typeof(string));

            LastError = _QAServiceResult;
            return LastError;
        }
    }
}
