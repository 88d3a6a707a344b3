using System;
using System.IO;
using Mono.Data.Sqlite;
using NorreLix;
using Xunit;

namespace NorreLix.Tests
{
    public class SqlConnectionTests
    {
        static string Profile(string dir, string table)
        {
            string file = Path.Combine(dir, table + ".tmc");
            // Both runs read one database file in the folder SQLSTUB_DIR names, local.TM.db, named
            // after Server and Database.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Source><Type>MSSQL</Type><Server>local</Server>"
                + "<Database>TM</Database><TableName>" + table + "</TableName><TempPath>" + dir + "</TempPath><Fields>"
                + "<Field name=\"Id\"><Length>3</Length></Field><Field name=\"Name\"><Length>10</Length></Field></Fields></Source>");
            return file;
        }

        [Fact]
        public void WriteTableThenReadItBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sql_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // This is set before any connection opens, so every profile below uses this folder.
            Environment.SetEnvironmentVariable("SQLSTUB_DIR", dir);

            var write = new TMConnection(Profile(dir, "People"));
            write.Open(false);
            foreach (string[] record in new[] { new[] { "1", "Ann" }, new[] { "22", "Bob Smith" } })
            {
                write.Field(1).Text = record[0];
                write.Field(2).Text = record[1];
                write.WriteLineParsed();
            }
            write.Close();

            var read = new TMConnection(Profile(dir, "People"));
            read.Open(true);
            var got = "";
            // EOF is set only after a read past the last row, so the loop reads before it tests.
            for (read.ReadNextLineParsed(); !read.EOF; read.ReadNextLineParsed())
                got += read.Field(1).Text + "|" + read.Field(2).Text + ";";
            Assert.Equal("1|Ann;22|Bob Smith;", got);

            using (var db = new SqliteConnection("Data Source=" + Path.Combine(dir, "local.TM.db")))
            {
                db.Open();
                // This table is made straight through Sqlite, with a null Name.
                new SqliteCommand("create table Scores (Id int, Name varchar(10)); insert into Scores values (7, null)", db).ExecuteNonQuery();
            }
            var scores = new TMConnection(Profile(dir, "Scores"));
            scores.Open(true);
            scores.ReadNextLineParsed();
            // A null column reads as empty text.
            Assert.Equal("7|", scores.Field(1).Text + "|" + scores.Field(2).Text);
            scores.Close();

            var missing = new TMConnection(Profile(dir, "Nobody"));
            // A missing table throws ApplicationException with the database message in its text.
            var err = Assert.Throws<ApplicationException>(() => missing.Open(true));
            Assert.Contains("no such table: Nobody", err.Message);
        }
    }
}
