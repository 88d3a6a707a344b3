using System;
using System.Collections;
using System.Collections.Generic;
using QuaraTia;
using Xunit;

namespace QuaraTia.Tests
{
    public class HelperTests
    {
        [Fact]
        public void CommandLineArgumentsReadsEachToken()
        {
            var a = new CommandLineArguments(new[] { "SERVER:host:1433", "DB:main,other", "DGUID:{g}", "DKEY:42", "authentication:windows", "IGNORED", "DB:" });
            Assert.Equal("host:1433", a.Server);
            Assert.Equal(new[] { "main", "other" }, a.DBs);
            Assert.Equal("{g}", a.DocGUID);
            Assert.Equal("42", a.DocKey);
            Assert.Equal(0, a.Authentication);
            a.Parse(new[] { "AUTHENTICATION:SQL" });
            Assert.Equal(1, a.Authentication);
        }

        [Fact]
        public void ComboInfoTextAndCryptRoundTrip()
        {
            var c = new ComboInfo("Desc", "Ext", 1, 2, 3);
            Assert.Equal("Desc - Ext", c.ToString());
            c.ReturnStringType = 4;
            Assert.Equal("Ext - Desc", c.ToString());
            c.ReturnStringType = 2;
            Assert.Equal("Ext", c.ToString());
            string crypted = c.TALLETRACrypt("Héllo world", "k3y");
            Assert.NotEqual("Héllo world", crypted);
            Assert.Equal("Héllo world", c.TALLETRADecrypt(crypted, "k3y"));
        }

        public class Sample : BaseObject
        {
            public string Name;
            public ArrayList Items = new ArrayList();
            public List<string> Names = new List<string>();
            public Dictionary<string, string> Map = new Dictionary<string, string>();
        }

        [Fact]
        public void CloneCopiesFieldsAndListSeparately()
        {
            var s = new Sample { Name = "a" };
            s.Items.Add("x");
            s.Names.Add("n");
            s.Map["k"] = "v";
            var copy = (Sample)s.Clone();
            Assert.Equal("a", copy.Name);
            Assert.Equal(new object[] { "x" }, copy.Items.ToArray());
            Assert.Equal(new[] { "n" }, copy.Names);
            Assert.Equal("v", copy.Map["k"]);
            copy.Items.Add("y");
            copy.Names.Add("m");
            copy.Map["j"] = "w";
            Assert.Single(s.Items);
            Assert.Single(s.Names);
            Assert.Single(s.Map);
        }
    }
}
