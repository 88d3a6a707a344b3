/*
 * Tests TMConnection, which reads and writes records of fixed-width or delimited text files as
 * described by a .tmc XML profile, along with TMap, TMLicensing and the TMTView summary. A
 * connection is described either in code through the Fix helper, or by profile XML from the
 * Profile helper loaded with LoadXMLProfile or the path constructor. Open(true) reads and
 * Open(false) writes. ReadNextLineParsed or WriteLineParsed then moves one record, and values are
 * fetched or set by field name. Each test works in a folder of its own.
 */
using System;
using System.IO;
using NorreLix;
using Xunit;

namespace NorreLix.Tests
{
    public class ConnectionTests
    {
        static string NewDir()
        {
            // The "N" format gives 32 hex digits with no hyphens, which makes a unique folder
            // name.
            string dir = Path.Combine(Path.GetTempPath(), "conn_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Only lengths are given, and RecalculateFieldsStartEnd derives the positions. The profile
        /// test shows fields laid end to end from 1, so lengths 3 and 2 give starts 1 and 4. Count
        /// has to be set to the array length by hand.
        /// </summary>
        static TMConnection Fix(string file, params TMField[] fields)
        {
            var c = new TMConnection { Type = "FIX", ConnectionString = file, FieldArray = fields, Count = fields.Length };
            c.RecalculateFieldsStartEnd();
            return c;
        }

        /// <summary>
        /// settings is raw XML placed between Type and Fields, so a test can add elements such as
        /// Delimiter or SkipInvalidLine.
        /// </summary>
        static string Profile(string file, string type, string settings, string fields)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Source><Connection>" + file + "</Connection><Type>" + type
                + "</Type>" + settings + "<Fields>" + fields + "</Fields></Source>";
        }

        [Fact]
        public void ProfileSaveLoadSerializeDelete()
        {
            string dir = NewDir(), tmc = dir + "/in.tmc";
            var c = Fix(dir + "/in.csv", new TMField { Name = "A", Length = 3 }, new TMField { Name = "B", Length = 2 });
            // The type and delimiter are changed after Fix, while the computed positions stay and
            // are saved with them.
            c.Type = "DELIMITED";
            c.Delimiter = ";";
            c.Quote = "Double";
            c.SaveProfile(tmc);

            var l = new TMConnection(tmc);
            Assert.Equal("DELIMITED", l.Type);
            Assert.Equal(";", l.Delimiter);
            Assert.Equal("Double", l.Quote);
            // Field takes a 1-based index; the start saved for the second field survives the round
            // trip through the file.
            Assert.Equal(4, l.Field(2).Start);
            Assert.Equal(2, l.Field(2).Length);

            // A second round trip, through the profile string and without a file, keeps the field
            // count, names and connection string.
            l.LoadXMLProfile(l.SerializeProfile());
            Assert.Equal(2, l.Count);
            Assert.Equal("B", l.Field(2).Name);
            Assert.Equal(dir + "/in.csv", l.ConnectionString);

            l.DeleteProfile(tmc);
            Assert.False(File.Exists(tmc));

            File.WriteAllText(dir + "/in.csv", "A;B\n1;2\n");
            var d = new TMConnection { Type = "DELIMITED", Delimiter = ";", ConnectionString = dir + "/in.csv" };
            // With true the field names come from the file's first line, here A and B.
            d.LoadFieldsFromDelimitedLine(true);
            Assert.Equal(2, d.Count);
            Assert.Equal("B", d.Field(2).Name);
        }

        [Fact]
        public void ReadFixedWidthSkippingInvalidLine()
        {
            string dir = NewDir(), file = dir + "/in.txt";
            // The middle line has 3 characters where the two fields need 5.
            File.WriteAllText(file, "abc12\nbad\nxyz34\n");
            File.WriteAllText(dir + "/in.tmc", Profile(file, "FIX", "<SkipInvalidLine>True</SkipInvalidLine>",
                "<Field name=\"A\"><Start>1</Start><Length>3</Length></Field><Field name=\"B\"><Start>4</Start><Length>2</Length></Field>"));
            var c = new TMConnection(dir + "/in.tmc");
            c.Open(true);
            c.ReadNextLineParsed();
            Assert.Equal("abc", c.RetriveFieldValueByName("A"));
            Assert.Equal("12", c.RetriveFieldValueByName("B"));
            c.ReadNextLineParsed();
            // The short line is still returned as a record, flagged by ParsedLengthError; the next
            // good line clears the flag.
            Assert.True(c.ParsedLengthError);
            c.ReadNextLineParsed();
            Assert.False(c.ParsedLengthError);
            Assert.Equal("xyz", c.RetriveFieldValueByName("A"));
            c.ReadNextLineParsed();
            // EOF is set by the read that finds no more lines.
            Assert.True(c.EOF);
        }

        [Fact]
        public void ReadDelimitedWithQuotesAndNames()
        {
            string dir = NewDir(), file = dir + "/in.csv";
            // The record after the header has a quoted comma and a quoted line break, so it spans
            // two lines of the file.
            File.WriteAllText(file, "A,B,C\n\"x,1\",plain,\"two\nlines\"\n");
            var c = new TMConnection();
            c.LoadXMLProfile(Profile(file, "DELIMITED", "<Delimiter>,</Delimiter><Quote>\"</Quote><NamesInFirstLine>True</NamesInFirstLine>",
                "<Field name=\"A\"/><Field name=\"B\"/><Field name=\"C\"/>"));
            c.Open(true);
            c.ReadNextLineParsed();
            // Even with NamesInFirstLine set, the header comes back as the first record, so field
            // C holds "C".
            Assert.Equal("C", c.RetriveFieldValueByName("C"));
            c.ReadNextLineParsed();
            Assert.Equal("x,1", c.RetriveFieldValueByName("A"));
            Assert.Equal("plain", c.RetriveFieldValueByName("B"));
            // The line break inside quotes becomes a space in the value, while InputLine keeps the
            // raw record with its two lines joined by Environment.NewLine.
            Assert.Equal("two lines", c.RetriveFieldValueByName("C"));
            Assert.Equal("\"x,1\",plain,\"two" + Environment.NewLine + "lines\"", c.InputLine);
            c.ReadNextLineParsed();
            Assert.True(c.EOF);
        }

        [Fact]
        public void KeepFieldsFilteredByBaseType()
        {
            string dir = NewDir(), file = dir + "/in.txt", cwd = Environment.CurrentDirectory;
            // Each Type holds a comma list defining a base type that a field's Keep element can
            // name; the asserts below show what each one keeps.
            File.WriteAllText(dir + "/BaseTypes.xml", "<?xml version=\"1.0\"?><BaseTypes><Type name=\"Num\">48,49,50,51,52,53,54,55,56,57</Type>"
                + "<Type name=\"AB\">65,66</Type></BaseTypes>");
            // Three 4-character fields: "1a2b", "3c4d" and "AB5x".
            File.WriteAllText(file, "1a2b3c4dAB5x\n");
            string keep = "<Field name=\"{0}\"><Start>{1}</Start><Length>4</Length><Keep>{2}</Keep></Field>";
            var c = new TMConnection();
            try
            {
                // The base types file sits in the test folder, and the test expects it to be found
                // there while the profile loads. The finally puts the old folder back so later
                // tests are unaffected.
                Environment.CurrentDirectory = dir;
                c.LoadXMLProfile(Profile(file, "FIX", "", string.Format(keep, "A", 1, "Num") + string.Format(keep, "B", 5, "Num")
                    + string.Format(keep, "C", 9, "AB")));
            }
            finally { Environment.CurrentDirectory = cwd; }
            c.Open(true);
            c.ReadNextLineParsed();
            c.Close();
            // Values are read after Close, so parsed values stay available. Num keeps "12" of
            // "1a2b" and AB keeps "AB" of "AB5x".
            Assert.Equal("12", c.RetriveFieldValueByName("A"));
            Assert.Equal("34", c.RetriveFieldValueByName("B"));
            Assert.Equal("AB", c.RetriveFieldValueByName("C"));
        }

        [Fact]
        public void WriteFixedAndDelimitedThenReadBack()
        {
            string dir = NewDir();
            var c = Fix(dir + "/out.txt", new TMField { Name = "A", Length = 3 }, new TMField { Name = "B", Length = 2 });
            c.Open(false);
            // "ab" is one character short of field A and "123" one longer than field B, which
            // gives a space-padded "ab " and a cut "12".
            c.SetFieldValueByName("A", "ab");
            c.SetFieldValueByName("B", "123");
            c.WriteLineParsed();
            c.Close();
            Assert.Equal(new[] { "ab 12" }, File.ReadAllLines(dir + "/out.txt"));
            c.Open(true);
            c.ReadNextLineParsed();
            Assert.Equal("12", c.RetriveFieldValueByName("B"));
            c.Close();

            // The type name is given in mixed case here.
            c.Type = "Delimited";
            c.Delimiter = ",";
            c.ColumnNamesInFirstLine = true;
            // The test expects the path passed to Open to stay in use, since the Open(true) below
            // reads out.csv back.
            c.Open(false, dir + "/out.csv");
            c.SetFieldValueByName("A", "x,y");
            c.SetFieldValueByName("B", ",z");
            c.WriteLineParsed();
            c.Close();
            // The header is written first because ColumnNamesInFirstLine is set, and values
            // holding the delimiter are wrapped in double quotes.
            Assert.Equal(new[] { "A,B", "\"x,y\",\",z\"" }, File.ReadAllLines(dir + "/out.csv"));
            c.Open(true);
            c.ReadNextLineParsed();
            // The first read returns the header line and the second returns the written record.
            c.ReadNextLineParsed();
            Assert.Equal("x,y", c.RetriveFieldValueByName("A"));
            Assert.Equal(",z", c.RetriveFieldValueByName("B"));
        }

        [Fact]
        public void EncryptDecryptAndReadEncryptedFile()
        {
            string dir = NewDir(), file = dir + "/data.csv";
            File.WriteAllText(file, "A,B\n1,2\n");
            var c = new TMConnection();
            c.LoadXMLProfile(Profile(file, "DELIMITED", "<Delimiter>,</Delimiter><NamesInFirstLine>True</NamesInFirstLine>",
                "<Field name=\"A\"/><Field name=\"B\"/>"));
            // The same crypto settings on the connection serve every Encrypt and Decrypt below.
            c.TMCCryptoPassPhrase = "secret";
            c.TMCCryptoSaltValue = "salt";
            c.TMCCryptoHashAlgorithm = "SHA1";
            c.TMCCryptoPasswordIterations = 2;
            c.TMCCryptoInitVector = "0123456789abcdef";
            c.TMCCryptoKeySize = 256;

            // Without an argument, Encrypt works on the connection's own file in place.
            c.Encrypt();
            Assert.DoesNotContain("1,2", File.ReadAllText(file));
            c.Decrypt();
            Assert.Equal(new[] { "A,B", "1,2" }, File.ReadAllLines(file));

            c.Encrypt(file);
            // With TMCCryptoEnable set, Open reads the encrypted file and the records arrive as
            // plain text.
            c.TMCCryptoEnable = true;
            c.Open(true);
            c.ReadNextLineParsed();
            c.ReadNextLineParsed();
            Assert.Equal("2", c.RetriveFieldValueByName("B"));
            c.Close();

            var copy = new TMConnection();
            // Clone carries the crypto settings over too, since the copy reads the same encrypted
            // file.
            c.Clone(copy);
            copy.Open(true);
            copy.ReadNextLineParsed();
            copy.ReadNextLineParsed();
            Assert.Equal("2", copy.RetriveFieldValueByName("B"));
            copy.Close();

            // In a folder with a dot, beside an older data.bak: the temporary file is the folder's data.bak, written afresh.
            string dotted = dir + ".d";
            // dir + ".bak" is the name this path would give if cut at its first dot; its content
            // is checked to stay unchanged.
            Directory.CreateDirectory(dotted);
            File.WriteAllText(dir + ".bak", "other");
            File.WriteAllText(dotted + "/data.bak", "old\n");
            File.WriteAllText(dotted + "/data.csv", "A,B\n1,2\n");
            c.Encrypt(dotted + "/data.csv");
            c.Decrypt(dotted + "/data.csv");
            Assert.Equal(new[] { "A,B", "1,2" }, File.ReadAllLines(dotted + "/data.csv"));
            Assert.Equal("other", File.ReadAllText(dir + ".bak"));
        }

        [Fact]
        public void MapSaveLoadDelete()
        {
            string path = NewDir() + "/m.map";
            var m = new TMap { MapName = "M1", DLLName = "fn.dll" };
            m.MapINFields = new[] { new TMapField { Name = "I1", MapField = "MI", LinkField = "LI", Default = "d", DefaultFlag = true } };
            m.MapOUTFields = new[] { new TMapField { Name = "O1", MapField = "MO", LinkField = "LO", LinkIsOutField = true } };
            m.SaveMap(path);

            var l = new TMap();
            // Loading twice into one map does not pile up fields: both counts stay 1.
            l.LoadMap(path);
            l.LoadMap(path);
            Assert.Equal("M1", l.MapName);
            Assert.Equal("fn.dll", l.DLLName);
            Assert.Equal(1, l.INCount);
            Assert.Equal(1, l.OUTCount);
            // INField and OUTField take a 1-based index, and Default, LinkField and the link flag
            // survive the save.
            Assert.Equal("d", l.INField(1).Default);
            Assert.Equal("LO", l.OUTField(1).LinkField);
            Assert.True(l.OUTField(1).LinkIsOutField);
            l.DeleteMap(path);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void LicenceCheckRefusesWithoutLicence()
        {
            // The fresh folder holds no key file, so the check throws an ApplicationException.
            var e = Assert.Throws<ApplicationException>(() => new TMLicensing().TextMasterCheck(NewDir() + "/key001.txt"));
            Assert.StartsWith("License Check Failed", e.Message);
        }

        [Fact]
        public void TemplateViewShowsProfile()
        {
            var c = new TMConnection();
            c.LoadXMLProfile(Profile("/t/in.csv", "DELIMITED", "<Delimiter>,</Delimiter><Quote>\"</Quote>",
                "<Field name=\"A\"/><Field name=\"B\"/>"));
            // The view shows the delimiter by display name and the quote as "Double", and joins
            // the field names with commas. It gives a LineLength of 2 for these two fields, which
            // have no lengths.
            TMTView v = c.TemplateView;
            Assert.Equal("DELIMITED", v.Type);
            Assert.Equal("Comma (,)", v.Delimiter);
            Assert.Equal("Double", v.Quote);
            Assert.Equal("A,B", v.FieldNames);
            Assert.Equal(2, v.Count);
            Assert.Equal(2, v.LineLength);
        }
    }
}
