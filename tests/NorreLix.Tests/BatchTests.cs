/*
 * Exercises TMQLBatch the way a caller drives it. CheckBatch parses a script whose statements are
 * separated by blank lines, Execute runs them, and the outcome is read from the Errors,
 * Statistics, ReportLines and Activity tables and from the files the statements change. Each test
 * builds its own temp folder holding a headerless delimited data file and its .tmc profile, made
 * by ParserTests.Profile, so runs share no data. The helpers keep the call order the batch needs:
 * setup flags before CheckBatch, a successful CheckBatch before Execute, and in a transactional
 * run LoadDataSources, LoadBackup and Backup before Execute, with Restore only after a failure.
 */
using System;
using System.IO;
using NorreLix;
using Xunit;

namespace NorreLix.Tests
{
    public class BatchTests
    {
        // A fresh folder with data.txt and its data.tmc beside it.
        static string DataFolder()
        {
            // A random file name keeps each test's folder apart, so earlier runs leave nothing
            // that later asserts could pick up.
            string d = Path.Combine(Path.GetTempPath(), "tmqlb_" + Path.GetRandomFileName());
            Directory.CreateDirectory(d);
            // Two rows and no header line, which is why the profile passes false for
            // namesInFirstLine; every full scan therefore reads exactly 2 lines.
            File.WriteAllText(Path.Combine(d, "data.txt"), "Ann,Paris,10\nBob,Oslo,20\n");
            File.WriteAllText(Path.Combine(d, "data.tmc"), ParserTests.Profile(d + "/data.txt", false));
            return d;
        }

        /// <summary>
        /// The setup hook runs before CheckBatch, so flags such as Transactional or LateBinding
        /// already hold while the script is parsed. Passing execute false leaves the batch parsed
        /// but not run, for helpers that must back up first. A failed parse stops the test with the
        /// error rows as its message.
        /// </summary>
        static TMQLBatch Run(string d, string[] script, Action<TMQLBatch> setup = null, bool execute = true)
        {
            var b = new TMQLBatch(null, null, null);
            // Compiled statement code goes under StatementTests.Code; the kept-DLL test below
            // looks for its files there.
            b.DLLTempPath = StatementTests.Code;
            if (setup != null) setup(b);
            Assert.True(b.CheckBatch(script), Rows(b.Errors));
            if (execute) b.Execute();
            return b;
        }

        /// <summary>
        /// Flattens a table to one line per row with cells joined by "|". This gives readable
        /// assert messages and also exact strings to compare, such as an error row.
        /// </summary>
        static string Rows(System.Data.DataTable t)
        {
            string s = "";
            foreach (System.Data.DataRow r in t.Rows) s += string.Join("|", r.ItemArray) + "\n";
            return s;
        }

        [Fact]
        public void RunReportsStatisticsAndNamesTheFailedStatement()
        {
            string d = DataFolder();
            // Three statements, each ended by a blank line: a SELECT, an UPDATE without WHERE and
            // a REPORT.
            TMQLBatch b = Run(d, new[] {
                "SELECT Name, City FROM " + d + "/data.tmc",
                "",
                "UPDATE " + d + "/data.tmc SET Amount = \"7\"",
                "",
                "REPORT \"done\"" });
            Assert.False(b.ExecutionFailed, Rows(b.Errors));
            Assert.Equal(0, b.Errors.Rows.Count);
            // There is one Statistics row per executed statement, the REPORT included. Both data
            // rows are scanned and processed by the SELECT and again by the UPDATE.
            Assert.Equal(3, b.Statistics.Rows.Count);
            Assert.Equal("2|2", b.Statistics.Rows[0]["Scanned"] + "|" + b.Statistics.Rows[0]["Processed"]);
            Assert.Equal("2|2", b.Statistics.Rows[1]["Scanned"] + "|" + b.Statistics.Rows[1]["Processed"]);
            // The Query column keeps the statement text as written, so a statistics row can be
            // matched to its place in the script.
            Assert.Equal("UPDATE " + d + "/data.tmc SET Amount = \"7\"", b.Statistics.Rows[1]["Query"]);
            Assert.Equal("done", b.ReportLines.Rows[0][0]);
            // Without a WHERE the UPDATE rewrites Amount on every row of the data file.
            Assert.Contains("Ann,Paris,7", File.ReadAllText(d + "/data.txt"));
            // The last Activity row closes the run, with its status in the third column.
            Assert.Equal("Execute Query End|OK", b.Activity.Rows[b.Activity.Rows.Count - 1][0] + "|" + b.Activity.Rows[b.Activity.Rows.Count - 1][2]);

            TMQLBatch f = Run(d, new[] {
                "SELECT Name FROM " + d + "/data.tmc",
                "",
                "ERROR \"stop\"",
                "",
                "REPORT \"never\"" });
            Assert.True(f.ExecutionFailed);
            // The fields are severity, stage, first and last script line, code and message. The
            // code "CUSTOM " carries a trailing space, which the exact comparison keeps.
            Assert.Equal("Error|Execute|3|3|CUSTOM |stop\n", Rows(f.Errors));
            // Execution stops at the ERROR. It and the SELECT get Statistics rows, while the
            // REPORT after it gets none and writes no report line.
            Assert.Equal(2, f.Statistics.Rows.Count);
            Assert.Equal(0, f.ReportLines.Rows.Count);
        }

        // The caller's transaction: list the files, back them up, run, restore when the run failed.
        // With variables the batch backs up each statement itself as it runs.
        static TMQLBatch RunTransaction(string d, string[] script)
        {
            // Execute is held back so the helper can list and back up the data sources first; the
            // backup folder lies inside the test folder.
            TMQLBatch b = Run(d, script, t => { t.Transactional = true; t.BackupPath = d + "/backup/"; }, false);
            b.LoadDataSources();
            b.LoadBackup();
            b.Backup();
            b.Execute();
            // Restore is called only when ExecutionFailed is set, so a successful run keeps its
            // file changes.
            if (b.ExecutionFailed) b.Restore();
            return b;
        }

        [Fact]
        public void TransactionalRunIsRestoredWhenItFails()
        {
            string d = DataFolder();
            // A byte snapshot, so the check after a restore is exact rather than textual.
            byte[] before = File.ReadAllBytes(d + "/data.txt");
            // The profile names new.txt, which does not exist yet; the INSERT in the script
            // creates it, and a restore must remove it again.
            File.WriteAllText(d + "/new.tmc", ParserTests.Profile(d + "/new.txt", false));
            // The same failing script runs twice, first with an empty first line and then with a
            // variable declaration, so both backup paths are held to the same expectations. The
            // second pass starts from the files the first pass restored.
            foreach (string first in new[] { "", "INT _n = 3" })
            {
                TMQLBatch f = RunTransaction(d, new[] {
                    first,
                    "UPDATE " + d + "/data.tmc SET Amount = \"7\"",
                    "",
                    "INSERT Name, City, Amount INTO " + d + "/new.tmc VALUES('Eve','Rome','50')",
                    "",
                    "ERROR \"stop\"" });
                Assert.True(f.ExecutionFailed);
                Assert.Equal("CUSTOM ", f.Errors.Rows[0]["Code"]);
                // After the restore the data file matches the snapshot byte for byte and the file
                // the INSERT created is gone. Its profile, which existed before the run, stays.
                Assert.Equal(before, File.ReadAllBytes(d + "/data.txt"));
                Assert.False(File.Exists(d + "/new.txt"));
                Assert.True(File.Exists(d + "/new.tmc"));
            }

            // A transactional run that succeeds is not restored, so the UPDATE's change remains.
            TMQLBatch ok = RunTransaction(d, new[] { "UPDATE " + d + "/data.tmc SET Amount = \"7\"" });
            Assert.False(ok.ExecutionFailed, Rows(ok.Errors));
            Assert.Contains("Ann,Paris,7", File.ReadAllText(d + "/data.txt"));

            // A TMFILE COPY of a file without an extension is listed with its .tmc.
            File.Copy(d + "/data.txt", d + "/plain");
            File.WriteAllText(d + "/plain.tmc", ParserTests.Profile(d + "/plain", false));
            // Built with execute false: only the listing of data sources is checked, and nothing
            // is copied.
            TMQLBatch c = Run(d, new[] { "TMFILE COPY FROM " + d + "/plain INTO " + d + "/plain2" }, t => t.Transactional = true, false);
            c.LoadDataSources();
            c.LoadBackup();
            // The source file becomes the backup entry's Destination and its profile the entry's
            // Connection. The profile name is the full file name plus ".tmc", since there is no
            // extension to replace.
            Assert.Equal(d + "/plain|" + d + "/plain.tmc", c.BackupStructure[0].Destination + "|" + c.BackupStructure[0].Connection);
        }

        [Fact]
        public void LateBindingReadsAFileAnEarlierStatementCreates()
        {
            string d = DataFolder();
            // The SELECT reads copy.txt through the built-in three-field comma template, but
            // copy.txt only comes into being when the TMFILE COPY statement runs.
            string[] script = {
                "TMFILE COPY FROM " + d + "/data.txt INTO " + d + "/copy.txt",
                "",
                "SELECT FIELD0, FIELD1 FROM " + d + "/copy.txt(_Template_3_COMMA)" };
            // Parsed up front, the SELECT fails because copy.txt does not exist yet.
            Assert.False(new TMQLBatch(null, null, null).CheckBatch(script));
            // With LateBinding each statement is parsed when it is reached, which is after the
            // copy has been made.
            TMQLBatch b = Run(d, script, t => t.LateBinding = true);
            Assert.False(b.ExecutionFailed, Rows(b.Errors));
            System.Data.DataTable r = b.ExecutingObject.ResultTable;
            // The data file has no header, so both rows come through and the second is the Oslo
            // row.
            Assert.Equal(2, r.Rows.Count);
            Assert.Equal("Bob|Oslo", r.Rows[1]["FIELD0"] + "|" + r.Rows[1]["FIELD1"]);
        }

        // One run of the script file with kept DLLs, as a workspace runs it.
        static TMQLBatch RunKept(string d, string scriptFile, bool lateBinding = false, string prefix = "WS")
        {
            // DLLNameStartsWith sets the prefix of the kept DLL names, LastModified carries the
            // script's write time, and WSActiveDLLs records which DLLs belong to this script file.
            // A failed CheckBatch is not asserted here; callers read ExecutionFailed and Errors
            // instead.
            var b = new TMQLBatch(null, null, null) { LateBinding = lateBinding };
            b.DLLTempPath = StatementTests.Code;
            b.DLLNameStartsWith = prefix;
            b.LastModified = File.GetLastWriteTime(scriptFile);
            b.WSActiveDLLs = new BatchDLLs { BatchFile = scriptFile };
            if (b.CheckBatch(File.ReadAllLines(scriptFile))) b.Execute();
            return b;
        }

        [Fact]
        public void KeptDLLsAreReusedUntilTheScriptChanges()
        {
            string d = DataFolder();
            // The WHERE DLL's expected name starts with the prefix passed to RunKept.
            string script = d + "/job.tmql", dll = StatementTests.Code + "WS1WhereCore.dll";
            File.WriteAllText(script, "SELECT Name, Name.ToUpper() AS Big FROM " + d + "/data.tmc WHERE City == \"Oslo\"\n");
            // Dating the script a minute back makes the DLLs built now newer than it.
            File.SetLastWriteTime(script, DateTime.Now.AddMinutes(-1));
            TMQLBatch first = RunKept(d, script);
            Assert.False(first.ExecutionFailed, Rows(first.Errors));
            // The first run builds and registers one DLL for the WHERE clause and one for the
            // ToUpper expression.
            Assert.True(first.WSActiveDLLs.Exists(dll));
            Assert.True(first.WSActiveDLLs.Exists(StatementTests.Code + "WS1FnCore.dll"));
            // Its write time is kept to prove that the next run does not rebuild it.
            DateTime built = File.GetLastWriteTimeUtc(dll);

            TMQLBatch second = RunKept(d, script);
            Assert.False(second.ExecutionFailed, Rows(second.Errors));
            // The write time is unchanged, so the second run reused the DLL instead of compiling
            // it again.
            Assert.Equal(built, File.GetLastWriteTimeUtc(dll));
            // Only the Oslo row passes the WHERE, and Big holds its name in capitals.
            Assert.Equal("BOB", second.ExecutingObject.ResultTable.Rows[0]["Big"]);
            Assert.Equal(1, second.ExecutingObject.ResultTable.Rows.Count);

            // Now the script is newer than its kept DLLs, and the batch fails with that message
            // rather than running them.
            File.SetLastWriteTime(script, DateTime.Now.AddMinutes(1));
            TMQLBatch changed = RunKept(d, script);
            Assert.True(changed.ExecutionFailed);
            Assert.Contains("was created before last batch modification", Rows(changed.Errors));

            // With late binding each statement is parsed as it runs: an INSERT ... SELECT's SELECT keeps its DLLs too, and the next
            // statement, on a file with other fields, runs with its own WHERE, not the SELECT's.
            File.WriteAllText(d + "/copy.tmc", ParserTests.Profile(d + "/copy.txt", false));
            // Two fields per line, against the data file's three, so a WHERE built for the data
            // file's fields could not serve this statement.
            File.WriteAllText(d + "/two.txt", "a,1\nb,2\n");
            // There are no blank lines here. The INSERT * takes the SELECT on the next line as its
            // source, and the third line is a statement of its own.
            File.WriteAllText(script, "INSERT * INTO " + d + "/copy.tmc\nSELECT Name, City, Amount FROM " + d + "/data.tmc WHERE City == \"Oslo\"\n"
                + "SELECT FIELD0 FROM " + d + "/two.txt(_Template_2_COMMA) WHERE FIELD1 == \"2\"\n");
            // The LB prefix keeps these DLLs apart from the WS ones built above.
            TMQLBatch late = RunKept(d, script, true, "LB");
            Assert.False(late.ExecutionFailed, Rows(late.Errors));
            // Only the Oslo row is inserted; the Trim drops a leading byte order mark and line
            // ends before comparing.
            Assert.Equal("Bob,Oslo,20", File.ReadAllText(d + "/copy.txt").Trim('\uFEFF', '\n'));
            // The third statement picked the row whose second field is "2", so it used its own
            // WHERE.
            Assert.Equal("b", late.ExecutingObject.ResultTable.Rows[0]["FIELD0"]);
            // Run again, the INSERT's SELECT finds its WHERE DLL already built.
            TMQLBatch again = RunKept(d, script, true, "LB");
            Assert.False(again.ExecutionFailed, Rows(again.Errors));
            // The repeated INSERT appends a second copy of the row rather than replacing the file.
            Assert.Equal("Bob,Oslo,20\nBob,Oslo,20", File.ReadAllText(d + "/copy.txt").Trim('\uFEFF', '\n'));
        }
    }
}
