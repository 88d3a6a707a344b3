using System;
using System.Data;
using System.IO;
using System.Linq;
using NorreLix;
using Xunit;

namespace NorreLix.Tests
{
    // Each test runs as a caller runs a batch: CheckBatch, Execute, then the batch's results and the files written.
    public class StatementTests
    {
        // One code folder for every batch of the tests: the generated where#.dll and function#.dll are loaded by name, so a
        // second folder's where1.dll would be taken for the one already loaded.
        internal static readonly string Code = Path.Combine(Path.GetTempPath(), "stmt_code_" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;

        // A fresh folder with data.txt (delimited, names in the first line) and fix.txt (fixed width), each with its .tmc.
        static string DataFolder()
        {
            string d = Path.Combine(Path.GetTempPath(), "stmt_" + Path.GetRandomFileName());
            Directory.CreateDirectory(d);
            Delimited(d, "data", "Name,City,Amount\nAnn,Paris,10\nBob,Oslo,20\nCid,Paris,5\n");
            File.WriteAllText(d + "/fix.txt", "A0110\nB0220\n");
            File.WriteAllText(d + "/fix.tmc", "<?xml version=\"1.0\"?><Source name=\"fix\"><Connection>" + d + "/fix.txt</Connection><Type>FIX</Type><Fields>"
                + "<Field name=\"Code\"><Start>1</Start><Length>3</Length></Field><Field name=\"Qty\"><Start>4</Start><Length>2</Length></Field></Fields></Source>");
            return d;
        }

        static void Delimited(string d, string name, string text)
        {
            string fields = "";
            foreach (string f in new[] { "Name", "City", "Amount" })
                fields += "<Field name=\"" + f + "\"><Start>0</Start><End>0</End><Length>10</Length><Null>Yes</Null></Field>";
            File.WriteAllText(d + "/" + name + ".txt", text);
            File.WriteAllText(d + "/" + name + ".tmc", "<?xml version=\"1.0\"?><Source name=\"" + name + "\"><Connection>" + d + "/" + name + ".txt</Connection>"
                + "<Type>DELIMITED</Type><Delimiter>,</Delimiter><NamesInFirstLine>true</NamesInFirstLine><Fields>" + fields + "</Fields></Source>");
        }

        static TMQLBatch Run(bool lateBinding, params string[] script)
        {
            var b = new TMQLBatch(null, null, null) { LateBinding = lateBinding };
            b.DLLTempPath = Code;
            Assert.True(b.CheckBatch(script), Table(b.Errors));
            b.Execute();
            return b;
        }

        // Rows as "a,b;c,d"; a SELECT's result table ends with @@RowID and @@SeqID, which are left out.
        static string Table(DataTable t, int skip = 0)
        {
            return string.Join(";", t.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray.Take(t.Columns.Count - skip))));
        }

        static string Select(string statement)
        {
            TMQLBatch b = Run(false, statement);
            Assert.False(b.ExecutionFailed, Table(b.Errors));
            return Table(b.ExecutingObject.ResultTable, 2);
        }

        static string Names(string dir, string pattern)
        {
            return string.Join(" ", Directory.GetFiles(dir, pattern).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        static string Lines(string file)
        {
            return string.Join(";", File.ReadAllLines(file));
        }

        [Fact]
        public void SelectFormsAndAggregates()
        {
            string d = DataFolder();
            Assert.Equal("Ann,Paris;Cid,Paris", Select("SELECT Name, City FROM " + d + "/data.tmc WHERE City == \"Paris\""));
            Assert.Equal("A01,10;B02,20", Select("SELECT * FROM " + d + "/fix.txt"));
            Assert.Equal("BOB,k,3", Select("SELECT TOP(1) OFFSET(3) Name.ToUpper() AS Big, \"k\", @@RowID AS R FROM " + d + "/data.tmc"));
            Assert.Equal("3,35,5,20,5,20,35", Select("SELECT Count(*), SumN(Amount) AS S, MinI(Amount) AS A, MaxL(Amount) AS B, Min(Amount) AS C, Max(Amount) AS D, SumL(Amount) AS E FROM " + d + "/data.tmc"));
            Assert.Equal("0,0,", Select("SELECT Count(*), SumN(Amount) AS S, MinI(Amount) AS A FROM " + d + "/data.tmc WHERE City == \"Rome\""));
            TMQLBatch b = Run(false, "SELECT Name FROM " + d + "/data.tmc WHERE Amount == \"20\"");
            Assert.Equal("4,1,0,Bob", string.Join(",", b.Statistics.Rows[0].ItemArray.Skip(2).Take(3)) + "," + Table(b.ExecutingObject.ResultTable, 2));

            // A file without a .tmc takes its template from the association of its folder.
            File.Copy(d + "/data.txt", d + "/plain.csv");
            var repo = new TMPEntitiesFlex();
            repo.Add("T", "TMT", File.ReadAllText(d + "/data.tmc"));
            var dirs = new TMPEntitiesFlex();
            dirs.Add(d, ".csv", "", "", "T");
            var a = new TMQLBatch(repo, dirs, null) { DLLTempPath = Code };
            Assert.True(a.CheckBatch(new[] { "SELECT Name FROM " + d + "/plain.csv WHERE City == \"Oslo\"" }), Table(a.Errors));
            a.Execute();
            Assert.Equal("Bob", Table(a.ExecutingObject.ResultTable, 2));
        }

        [Fact]
        public void UpdateInsertDelete()
        {
            string d = DataFolder();
            Delimited(d, "all", "Name,City,Amount\n");
            Delimited(d, "oslo", "Name,City,Amount\n");
            // The data folder's name holds a dot; a file beside the folder, named like it, is left alone.
            string beside = Path.ChangeExtension(d, ".bak");
            File.WriteAllText(beside, "keep");
            // The WHERE clauses without a match on the header line ("City") check that the header is left alone.
            TMQLBatch b = Run(false,
                "UPDATE " + d + "/data.tmc SET Amount = \"7\" WHERE City != \"Oslo\"",
                "INSERT Name, City, Amount INTO " + d + "/data.tmc VALUES('Eve','Rome','50')",
                "INSERT * INTO " + d + "/all.tmc",
                "SELECT Name, City, Amount FROM " + d + "/data.tmc",
                "INSERT * INTO " + d + "/oslo.tmc",
                "SELECT Name, City, Amount FROM " + d + "/data.tmc WHERE City == \"Oslo\"",
                "DELETE FROM " + d + "/data.tmc WHERE City != \"Paris\"");
            Assert.False(b.ExecutionFailed, Table(b.Errors));
            Assert.Equal("Name,City,Amount;Ann,Paris,7;Cid,Paris,7", Lines(d + "/data.txt"));
            Assert.Equal("Name,City,Amount;Ann,Paris,7;Bob,Oslo,20;Cid,Paris,7;Eve,Rome,50", Lines(d + "/all.txt"));
            Assert.Equal("Name,City,Amount;Bob,Oslo,20", Lines(d + "/oslo.txt"));
            Assert.Equal("keep", File.ReadAllText(beside));
        }

        [Fact]
        public void DedupHsplitKeepVjoin()
        {
            string d = DataFolder();
            string rows = "Name,City,Amount\nAnn,Paris,10\nBob,Oslo,20\nCid,Paris,5\n";
            Delimited(d, "dd", rows);
            Delimited(d, "hs", rows);
            Delimited(d, "kp", rows);
            File.WriteAllText(d + "/lines.txt", "H1\na\nH2\nb\nc\n");
            TMQLBatch b = Run(false,
                "TMDEDUP City FROM " + d + "/dd.tmc",
                "TMHSPLIT City FROM " + d + "/hs.tmc",
                "TMKEEP Name, City AS Town(6) FROM " + d + "/kp.tmc WHERE Amount != \"20\"",
                "TMVJOIN FIRST, \"H\", STARTS, '|' FROM " + d + "/lines.txt",
                "INTO " + d + "/out.txt");
            Assert.False(b.ExecutionFailed, Table(b.Errors));
            Assert.Equal("Name,City,Amount;Ann,Paris,10;Bob,Oslo,20", Lines(d + "/dd.txt"));
            Assert.Equal("hs_Oslo.txt hs_Paris.txt", Names(d, "hs_*"));
            Assert.Equal("Name,City,Amount;Ann,Paris,10;Cid,Paris,5", Lines(d + "/hs_Paris.txt"));
            Assert.Equal("Name,Town;Ann,Paris;Cid,Paris", Lines(d + "/kp.txt"));
            Assert.Equal("H1|a;H2|b|c", Lines(d + "/out.txt"));

            // The split lists each file with its number of lines, the header included, by one field and by two.
            Assert.Equal(d + "/hs_Paris.txt,3;" + d + "/hs_Oslo.txt,2", Table(Run(false, "TMHSPLIT City FROM " + d + "/hs.tmc").ExecutingObject.TMHSplitResults));
            Delimited(d, "hm", "Name,City,Amount\nAnn,Paris,10\nBob,Oslo,20\nCid,Paris,10\n");
            Assert.Equal(d + "/hm_Paris_10.txt,3;" + d + "/hm_Oslo_20.txt,2", Table(Run(false, "TMHSPLIT City, Amount FROM " + d + "/hm.tmc").ExecutingObject.TMHSplitResults));
        }

        [Fact]
        public void TmfileActions()
        {
            string d = DataFolder();
            Directory.CreateDirectory(d + "/sub");
            Directory.CreateDirectory(d + "/parts");
            File.WriteAllText(d + "/big.txt", "H\n1\n2\n3\n");
            File.WriteAllText(d + "/flat.txt", "abcdefgh");
            File.WriteAllText(d + "/five.txt", "1\n2\n3\n4\n5\n");
            File.WriteAllText(d + "/notes", "n");
            string cwd = Environment.CurrentDirectory;
            TMQLBatch b;
            try
            {
                // COPY and MOVE name their files relative to the current folder.
                Environment.CurrentDirectory = d;
                b = Run(true,
                    "TMFILE CREATE FROM " + d + "/new.txt",
                    "TMFILE COPY,OVERWRITE FROM data.txt INTO sub",
                    "TMFILE MOVE FROM fix.txt INTO sub",
                    "TMFILE RENAME FROM " + d + "/sub/data.txt INTO " + d + "/sub/renamed.txt",
                    "TMFILE DELETE FROM " + d + "/new.txt",
                    "TMFILE DELETE FROM " + d + "/notes",
                    "TMFILE SPLIT, LINES(2), HEADER(ADD) FROM " + d + "/big.txt INTO " + d + "/parts",
                    "TMFILE SPLIT, FILES(4) FROM " + d + "/five.txt INTO " + d + "/parts",
                    "TMFILE JOIN, HEADER FROM " + d + "/parts/big*.txt INTO " + d + ",joined",
                    "TMFILE JOIN FROM " + d + "/parts/big*.txt INTO " + d + ",bytes",
                    "TMFILE INSERTLF, FIXED, 3, LAST(0) FROM " + d + "/flat.txt INTO " + d + "/flat3.txt");
            }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.False(b.ExecutionFailed, Table(b.Errors));
            Assert.False(File.Exists(d + "/new.txt"));
            Assert.Equal("big.txt bytes.txt data.tmc data.txt five.txt flat.txt flat3.txt joined.txt", Names(d, "*"));
            Assert.Equal("fix.tmc fix.txt renamed.tmc renamed.txt", Names(d + "/sub", "*"));
            Assert.Equal("Name,City,Amount;Ann,Paris,10;Bob,Oslo,20;Cid,Paris,5", Lines(d + "/sub/renamed.txt"));
            Assert.Contains("/sub/renamed.txt<", File.ReadAllText(d + "/sub/renamed.tmc"));
            Assert.Equal("H;1;2", Lines(d + "/parts/big_1.txt"));
            Assert.Equal("H;1;2;3", Lines(d + "/joined.txt"));
            Assert.Equal(File.ReadAllBytes(d + "/parts/big_1.txt").Concat(File.ReadAllBytes(d + "/parts/big_2.txt")), File.ReadAllBytes(d + "/bytes.txt"));
            Assert.Equal("five_1.txt five_2.txt five_3.txt five_4.txt", Names(d + "/parts", "five*"));
            Assert.Equal("4;5", Lines(d + "/parts/five_4.txt"));
            Assert.Equal("abc;def;gh", Lines(d + "/flat3.txt"));
        }

        [Fact]
        public void VariablesReportAndError()
        {
            string d = DataFolder();
            Delimited(d, "q", "Name,City,Amount\nO\"Neil,Cork,1\n");
            TMQLBatch b = Run(false,
                "STRING _s = \"Paris\"",
                "INT _n = 3",
                "LONG _l = 40",
                "DECIMAL _t = SumN(Amount) FROM " + d + "/data.tmc",
                "DATETIME _dt = \"2024-01-02\"",
                "CHAR _c = \"x\"",
                "BOOL _p = \"false\"",
                "STRING _f = \"C:\\new\\tmp\"",
                "STRING _q = Name FROM " + d + "/q.tmc",
                "INT _g = \"1,000\"",
                "CHAR _b = \"\\\"",
                "STRING _w = Name FROM " + d + "/data.tmc WHERE Amount == \"20\"",
                "_n = _n + 1",
                "_p = _n > 3",
                "DELETE FROM " + d + "/data.tmc WHERE City == _s && _p && _c == 'x' && Convert.ToInt64(Amount) < _l",
                "REPORT \"n=\" + _n.ToString() + \" t=\" + _t.ToString() + \" w=\" + _w + \" y=\" + _dt.Year.ToString()",
                "REPORT _f + \" \" + _q + \" \" + _g.ToString() + \" \" + _b.ToString()",
                "ERROR \"stop \" + _w WHERE _t > 30",
                "REPORT \"never\"");
            Assert.True(b.ExecutionFailed);
            Assert.True(Table(b.Errors) == "Error,Execute,18,18,CUSTOM ,stop Bob", Table(b.Errors));
            Assert.Equal("n=4 t=35 w=Bob y=2024;C:\\new\\tmp O\"Neil 1000 \\", Table(b.ReportLines));
            Assert.Equal("Name,City,Amount;Bob,Oslo,20", Lines(d + "/data.txt"));
        }
    }
}
