/*
 * Tests ZALRORIOUtils and ConstDef helpers without a database. It covers the filter builder that
 * appends range or LIKE clauses to an adapter's SELECT, JPEG image conversion, Hebrew date text,
 * the two log writers and row-state lookup. The filter tests call BuildFromToSqlStatemnt
 * repeatedly on one adapter and carry where and andOr by ref between calls. This shows when the
 * WHERE keyword and the connector get written.
 */
using System;
using System.Drawing;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using GalneLor;
using RenleTec;
using Xunit;

// The log tests and the database tests set the same static log folders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class UtilsTests
    {
        static FbDataAdapter Adapter()
        {
            // The command has no connection, because only its text and parameters are inspected.
            return new FbDataAdapter(new FbCommand(@"SELECT * FROM ""QA"""));
        }

        [Fact]
        public void TextFilterIsLikeForEqualBoundsAndVarCharRangeOtherwise()
        {
            FbDataAdapter da = Adapter();
            // where true means WHERE is still to be written, and andOr false means no connector
            // goes before the next clause.
            bool andOr = false, where = true;
            // After trimming, both bounds read O'Brien. The filter therefore becomes a LIKE with
            // the text inlined and its apostrophe doubled, and no parameter is added.
            Assert.True(ZALRORIOUtils.BuildFromToSqlStatemnt(@"QUESTION", @" O'Brien ", @"O'Brien", @"", ref andOr, ref where, ref da));
            Assert.EndsWith(@" WHERE   (""QUESTION"" LIKE '%O''Brien%')", da.SelectCommand.CommandText);
            Assert.Empty(da.SelectCommand.Parameters);

            da = Adapter();
            where = true;
            // Different bounds give an inclusive range with VarChar parameters named "from" and
            // "to" plus the field name.
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"CATALOG", @"a", @"m", @"", ref andOr, ref where, ref da);
            Assert.EndsWith(@"((""CATALOG"" >= @fromCATALOG) AND (""CATALOG"" <= @toCATALOG))", da.SelectCommand.CommandText);
            Assert.Equal(FbDbType.VarChar, da.SelectCommand.Parameters[@"@fromCATALOG"].FbDbType);
            Assert.Equal(@"a", da.SelectCommand.Parameters[@"@fromCATALOG"].Value);
            Assert.Equal(@"m", da.SelectCommand.Parameters[@"@toCATALOG"].Value);

            da = Adapter();
            // A blank start and an empty end add nothing and return false.
            Assert.False(ZALRORIOUtils.BuildFromToSqlStatemnt(@"CATALOG", @" ", @"", @"", ref andOr, ref where, ref da));
            Assert.Equal(@"SELECT * FROM ""QA""", da.SelectCommand.CommandText);
        }

        [Fact]
        public void NumberAndDateFiltersTakeAMissingEndAsTheStart()
        {
            FbDataAdapter da = Adapter();
            bool andOr = false, where = true;
            DateTime day = new DateTime(2026, 12, 18);
            Assert.False(ZALRORIOUtils.BuildFromToSqlStatemnt(@"ID", 0, 0, @"", ref andOr, ref where, ref da));
            Assert.Equal(@"SELECT * FROM ""QA""", da.SelectCommand.CommandText);
            // Number and date filters take a missing end as equal to the start: 5 and 0 give the
            // range 5 to 5.
            Assert.True(ZALRORIOUtils.BuildFromToSqlStatemnt(@"ID", 5, 0, @"", ref andOr, ref where, ref da));
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"PRICE", 2.5m, 0m, @"", ref andOr, ref where, ref da);
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"ASKED", day, DateTime.MinValue, @"", ref andOr, ref where, ref da);
            // A missing start is not filled from the end; it stays DateTime.MinValue.
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"ANSWERED", DateTime.MinValue, day, @"", ref andOr, ref where, ref da);
            FbParameterCollection p = da.SelectCommand.Parameters;
            Assert.Equal(new object[] { 5, 5, 2.5m, 2.5m, day, day, DateTime.MinValue, day },
                new object[] { p[@"@fromID"].Value, p[@"@toID"].Value, p[@"@fromPRICE"].Value, p[@"@toPRICE"].Value,
                    p[@"@fromASKED"].Value, p[@"@toASKED"].Value, p[@"@fromANSWERED"].Value, p[@"@toANSWERED"].Value });
            Assert.Equal(FbDbType.Date, p[@"@fromASKED"].FbDbType);
        }

        [Fact]
        public void WhereAndConnectorAreEachWrittenOnce()
        {
            FbDataAdapter da = Adapter();
            bool andOr = false, where = true;
            // andOr is false, so only WHERE is written before this first clause and the OR is
            // dropped.
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"ID", 1, 9, @"OR", ref andOr, ref where, ref da);
            andOr = true;
            // With andOr set, the connector is written once and andOr is cleared again. The next
            // clause gets no connector unless the caller sets andOr again.
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"PRICE", 1m, 2m, @" OR ", ref andOr, ref where, ref da);
            // A text filter with only a start gives a single >= comparison.
            ZALRORIOUtils.BuildFromToSqlStatemnt(@"CATALOG", @"a", @"", @"OR", ref andOr, ref where, ref da);
            Assert.Equal(@"SELECT * FROM ""QA"" WHERE   ((""ID"" >= @fromID) AND (""ID"" <= @toID)) OR   ((""PRICE"" >= @fromPRICE) AND (""PRICE"" <= @toPRICE))  (""CATALOG"" >= @fromCATALOG)",
                da.SelectCommand.CommandText);
            Assert.False(where);
            Assert.False(andOr);
        }

        [Fact]
        public void ImagesConvertToJpegBytesAndBack()
        {
            byte[] bytes = ZALRORIOUtils.ConvertImageToByte(new Bitmap(3, 2));
            // Every JPEG file starts with the start-of-image marker FF D8.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { bytes[0], bytes[1] });
            Assert.Equal(new Size(3, 2), ZALRORIOUtils.ConvertByteArrayToImage(bytes).Size);
            Assert.Null(ZALRORIOUtils.ConvertImageToByte(null));
            Assert.Null(ZALRORIOUtils.ConvertByteArrayToImage(null));
        }

        [Fact]
        public void HebrewDateReadsDayMonthAndYear()
        {
            DateTime day = new DateTime(2026, 12, 18);
            Assert.Equal(@"ח' טבת תשפ""ז", ZALRORIOUtils.getHebrewDate(day, false));
            // Passing true puts the weekday name before the date.
            Assert.Equal(@"יום שישי ח' טבת תשפ""ז", ZALRORIOUtils.getHebrewDate(day, true));
        }

        [Fact]
        public void LogsAppendOneLineAMessage()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Directory.CreateDirectory(Path.Combine(dir, @"logs"));
            ConstDef.SetAppPath(dir);
            // ConstDef.AddToLog writes one line per call to logs/LogFile_ plus the current date
            // under the app path, and each line ends with " - " and the message.
            ConstDef.AddToLog(@"first", @"I");
            ConstDef.AddToLog(@"second", @"I");
            string[] lines = File.ReadAllLines(Path.Combine(dir, @"logs", String.Format(@"LogFile_{0}.txt", DateTime.Now.ToString(@"yyyy-MM-dd"))));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(@" - second", lines[1]);

            // The trailing space does not change the folder, since the log is still found in dir
            // as OAdmin.Log.
            ZALRORIOUtils.SetAppData(dir + @" ");
            // CR and LF each become a space, which keeps the message on one line.
            ZALRORIOUtils.AddToLog("two\r\nlines", @"E");
            ZALRORIOUtils.AddToLog(@"next", @"E");
            lines = File.ReadAllLines(Path.Combine(dir, @"OAdmin.Log"));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(@" [E]: two  lines", lines[0]);

            // Logging to a folder that does not exist must not throw.
            ZALRORIOUtils.SetAppData(Path.Combine(dir, @"missing"));
            ZALRORIOUtils.AddToLog(@"lost", @"E");
        }

        [Fact]
        public void RowStateGetTypeMapsStoredIntsAndUnknownToNone()
        {
            Assert.Equal(ConstDef.RowState.Types.DeleteMark, ConstDef.RowState.GetType(5));
            // Values with no matching type, such as 7 and -1, map to None.
            Assert.Equal(ConstDef.RowState.Types.None, ConstDef.RowState.GetType(7));
            Assert.Equal(ConstDef.RowState.Types.None, ConstDef.RowState.GetType(-1));
        }
    }
}
