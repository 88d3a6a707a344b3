/*
 * Tests how scripts and single queries are parsed. TMQLBatch.CheckBatch splits a script into
 * statements numbered by script line and reports parse errors as rows of its Errors table.
 * TMQLParser.ParseQuery parses one statement and resolves its FROM into a TMConnection with a file
 * and a field list. Profile is shared with BatchTests, and DataFolder gives a data file with a
 * header line and two rows plus an empty destination, each with its .tmc beside it. Parsers are
 * reused across queries to show that nothing of an earlier query remains.
 */
using System;
using System.IO;
using NorreLix;
using Xunit;

namespace NorreLix.Tests
{
    public class ParserTests
    {
        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tmql_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A delimited profile of Name, City, Amount for dataFile.
        internal static string Profile(string dataFile, bool namesInFirstLine = true)
        {
            // Every field gets the same Start, End and Length values, and the names flag is
            // written in lower case.
            string fields = "";
            foreach (string f in new[] { "Name", "City", "Amount" })
                fields += "<Field name=\"" + f + "\"><Start>0</Start><End>0</End><Length>10</Length><Null>Yes</Null></Field>";
            return "<?xml version=\"1.0\"?><Source name=\"data\"><Connection>" + dataFile + "</Connection><Type>DELIMITED</Type>"
                + "<Delimiter>,</Delimiter><NamesInFirstLine>" + namesInFirstLine.ToString().ToLower() + "</NamesInFirstLine><Fields>" + fields + "</Fields></Source>";
        }

        // A folder with data.txt, its data.tmc beside it, and dest.tmc for dest.txt.
        static string DataFolder()
        {
            string d = NewFolder();
            // The data file has a header line and two rows; dest.txt holds only the header.
            File.WriteAllText(Path.Combine(d, "data.txt"), "Name,City,Amount\nAnn,Paris,10\nBob,Oslo,20\n");
            File.WriteAllText(Path.Combine(d, "data.tmc"), Profile(Path.Combine(d, "data.txt")));
            File.WriteAllText(Path.Combine(d, "dest.txt"), "Name,City,Amount\n");
            File.WriteAllText(Path.Combine(d, "dest.tmc"), Profile(Path.Combine(d, "dest.txt")));
            return d;
        }

        [Fact]
        public void CheckBatchParsesScript()
        {
            string d = DataFolder();
            string[] script = {
                "SELECT Name, City FROM " + d + "/data.tmc WHERE City == \"Paris\"",
                "UPDATE " + d + "/data.tmc SET Amount = \"7\" WHERE City == \"Paris\"",
                "INSERT Name, City, Amount INTO " + d + "/data.tmc VALUES('Eve','Rome','50')",
                "INSERT * INTO " + d + "/dest.tmc",
                "SELECT Name, City, Amount FROM " + d + "/data.tmc WHERE City == \"Rome\"",
                "// comment",
                "DELETE FROM " + d + "/data.tmc WHERE City == \"Oslo\"",
                "",
                "TMFILE COPY,OVERWRITE FROM " + d + "/data.txt",
                "INTO " + d + "/copy.txt" };
            var b = new TMQLBatch(null, null, null);
            b.DLLTempPath = StatementTests.Code;
            Assert.True(b.CheckBatch(script), Errors(b));
            Assert.True(b.IsParseOK);
            string[] commands = { "SELECT", "UPDATE", "INSERT", "INSERT", "DELETE", "TMFILE" };
            // Statement spans use 1-based script lines; the comment and the blank line start no
            // statement.
            int[] starts = { 1, 2, 3, 4, 7, 9 }, ends = { 1, 2, 3, 5, 7, 10 };
            Assert.Equal(6, b.StatementList.Count);
            for (int i = 0; i < 6; i++)
            {
                TMQLBatchLine l = b.StatementList[i];
                Assert.Equal(starts[i], l.Start);
                Assert.Equal(ends[i], l.End);
                Assert.True(l.ParsedStatament.IsOK, l.CommandLine);
                Assert.Equal(commands[i], l.ParsedStatament.CommandParsed.Command);
            }
            // The INSERT * that took the next line's SELECT is marked extended.
            Assert.True(b.StatementList[3].ParsedStatament.CommandParsed.IsExtended);
            Assert.Equal(d + "/data.tmc", b.StatementList[4].ParsedStatament.CommandParsed.From);
            // The INTO was read from the continuation line.
            Assert.Equal(d + "/copy.txt", b.StatementList[5].ParsedStatament.CommandParsed.Into);

            // A variable defers parsing to Execute: the statements are only listed.
            var v = new TMQLBatch(null, null, null);
            v.DLLTempPath = StatementTests.Code;
            Assert.True(v.CheckBatch(new[] { "INT _n = 3", "REPORT \"n=\" + _n.ToString()" }));
            Assert.Equal(2, v.StatementList.Count);
            // CommandLine may keep surrounding whitespace, so it is trimmed before comparing.
            Assert.Equal("INT _n = 3", v.StatementList[0].CommandLine.Trim());
        }

        [Fact]
        public void CheckBatchReportsErrorsByLineAndCode()
        {
            string d = DataFolder();
            var b = new TMQLBatch(null, null, null);
            b.DLLTempPath = StatementTests.Code;
            Assert.False(b.CheckBatch(new[] {
                "SELECT Name FROM " + d + "/none.tmc",
                "DELETE " + d + "/data.tmc WHERE City == \"Oslo\"" }));
            Assert.False(b.IsParseOK);
            string errors = Errors(b);
            // Row fields are severity, stage, first and last line, code and message. Both lines
            // are reported, so checking goes on after the first error.
            Assert.Contains("Error|Parser|1|1|TM0001|FileSection procedure failed.", errors);
            Assert.Contains("Error|Parser|2|2|TM0003|FROM is missing", errors);

            var u = new TMQLBatch(null, null, null);
            u.DLLTempPath = StatementTests.Code;
            Assert.False(u.CheckBatch(new[] { "SELECT Name FROM " + d + "/data.tmc", "", "FETCH Name FROM " + d + "/data.tmc" }));
            Assert.StartsWith("Error|Parser|3|3|TM00001|Batch Parse - Invalid Command.FETCH", Errors(u));

            // A statement's first line starting with INTO is no INT statement.
            var t = new TMQLBatch(null, null, null);
            t.DLLTempPath = StatementTests.Code;
            // The blank line ends the TMFILE statement, so its INTO stands as a statement of its
            // own.
            Assert.False(t.CheckBatch(new[] { "TMFILE COPY FROM " + d + "/data.txt", "", "INTO " + d + "/copy.txt" }));
            Assert.StartsWith("Error|Parser|3|3|TM00001|Batch Parse - Invalid Command.INTO", Errors(t));
        }

        [Fact]
        public void OneParserParsesQueriesInTurn()
        {
            string d = DataFolder();
            // One parser serves all the queries, so each check also shows that nothing of the
            // query before remains.
            var p = new TMQLParser();
            Assert.True(p.ParseQuery("SELECT Name FROM " + d + "/data.txt WHERE City == \"Paris\""), p.Errors);
            Assert.True(p.ParseQuery("SELECT City FROM " + d + "/data.txt"), p.Errors);
            // The WHERE of the previous query has been cleared.
            Assert.Equal("", p.CommandParsed.Where);
            // Only the one selected field is in Output.
            Assert.Single(p.Output);
            Assert.True(p.ParseQuery("TMFILE COPY FROM " + d + "/data.txt INTO " + d + "/copy.txt"), p.Errors);
            Assert.True(p.ParseQuery("SELECT Name FROM " + d + "/dest.txt"), p.Errors);
            // The connection is replaced by the later query's file.
            Assert.Equal(d + "/dest.txt", p.Connection.ConnectionString);
            // A leading in-memory section in square brackets.
            Assert.True(p.ParseQuery("[K1] INSERT Name, City, Amount INTO " + d + "/dest.tmc SELECT Name, City FROM " + d + "/data.tmc"), p.Errors);
            // The leading bracketed section sets InMemoryExists, and the SELECT after the INTO
            // target's field list is held in Value.
            Assert.True(p.CommandParsed.InMemoryExists && p.CommandParsed.IsExtended);
            Assert.Equal("SELECT Name, City FROM " + d + "/data.tmc", p.CommandParsed.Value.Trim());
        }

        [Fact]
        public void ParseQueryResolvesFromNames()
        {
            string d = DataFolder();
            File.WriteAllText(Path.Combine(d, "plain.txt"), "a|b\n");
            // A repository holding one template, Pipe2, with pipe-delimited fields A and B and an
            // empty connection.
            var repo = new TMPEntitiesFlex();
            repo.Add("Pipe2", "TMT", "<?xml version=\"1.0\"?><Source name=\"\"><Connection></Connection><Type>DELIMITED</Type><Delimiter>|</Delimiter><Fields>"
                + "<Field name=\"A\"><Start>0</Start><End>0</End><Length>5</Length></Field><Field name=\"B\"><Start>0</Start><End>0</End><Length>5</Length></Field></Fields></Source>");
            // Each case gives a query, the file its connection should point at, and the fields it
            // should get. data.txt resolves by the data.tmc beside it, and plain.txt by a built-in
            // template, the repository's Pipe2 or a fixed-width template with a quoted list. A
            // file without an extension resolves by its name plus ".tmc".
            string[,] cases = {
                { "SELECT Name FROM " + d + "/data.txt WHERE City == \"Paris\"", d + "/data.txt", "Name,City,Amount" },
                { "SELECT FIELD1 FROM " + d + "/plain.txt(_Template_2_PIPE)", d + "/plain.txt", "FIELD0,FIELD1" },
                { "SELECT B FROM " + d + "/plain.txt(Pipe2) WHERE B == \"b\"", d + "/plain.txt", "A,B" },
                { "SELECT FIELD2 FROM " + d + "/plain.txt(_Template_3_FIX'3,6,4')", d + "/plain.txt", "FIELD0,FIELD1,FIELD2" },
                { "SELECT Name FROM " + d + "/noext", d + "/noext", "Name,City,Amount" } };
            File.Copy(Path.Combine(d, "data.txt"), Path.Combine(d, "noext"));
            File.WriteAllText(Path.Combine(d, "noext.tmc"), Profile(Path.Combine(d, "noext")));
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                // A fresh parser per case.
                var p = new TMQLParser(repo, null, null);
                Assert.True(p.ParseQuery(cases[i, 0]), p.Errors);
                Assert.Equal(cases[i, 1], p.Connection.ConnectionString);
                Assert.Equal(cases[i, 2], string.Join(",", Array.ConvertAll(p.Connection.FieldArray, f => f.Name)));
            }
            var n = new TMQLParser(repo, null, null);
            // A template name absent from the repository fails with TM0001 and names the template
            // in the message.
            Assert.False(n.ParseQuery("SELECT A FROM " + d + "/plain.txt(Nope)"));
            TMStructuredError e = n.CommandParsed.ErrorsStructures[0];
            Assert.Equal("TM0001", e.ErrorCode);
            Assert.Contains("Template Nope not in repository", e.ErrorMessage);

            // Associations that do not name the file's folder or extension.
            var dirs = new TMPEntitiesFlex();
            // One association is for another folder and a global one is for .csv. Neither matches
            // plain.txt, which has no .tmc beside it and no template in parentheses, so no profile
            // is found.
            dirs.Add(d + "/other", ".txt", "", "", "Pipe2");
            var globals = new TMPEntitiesFlex();
            globals.Add(".csv", "GLA", "", "Pipe2");
            var a = new TMQLParser(repo, dirs, globals);
            Assert.False(a.ParseQuery("DELETE FROM " + d + "/plain.txt"));
            Assert.Equal("TM0001", a.CommandParsed.ErrorsStructures[0].ErrorCode);

            // A vertical join source with a code page suffix.
            var v = new TMQLParser();
            // The code page in parentheses is not part of the file name and sets the connection's
            // encoding; the source is read as a single field named Line.
            Assert.True(v.ParseQuery("TMVJOIN FIRST, \"a\" FROM " + d + "/plain.txt(CP1252) INTO " + d + "/joined.txt"), v.Errors);
            Assert.Equal(d + "/plain.txt", v.CommandParsed.From);
            Assert.Equal(1252, v.Connection.TMCFileEncoding.CodePage);
            Assert.Equal("Line", v.Connection.FieldArray[0].Name);
        }

        /// <summary>
        /// The same format as BatchTests.Rows: one line per error row, with fields joined by "|".
        /// </summary>
        static string Errors(TMQLBatch b)
        {
            string s = "";
            foreach (System.Data.DataRow r in b.Errors.Rows) s += string.Join("|", r.ItemArray) + "\n";
            return s;
        }
    }
}
