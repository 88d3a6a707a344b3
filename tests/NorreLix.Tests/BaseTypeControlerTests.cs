using System.IO;
using NorreLix;
using Xunit;

// Tests change the current folder and write beside it, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorreLix.Tests
{
    public class BaseTypeControlerTests
    {
        [Fact]
        public void SetThenRetrieveValues()
        {
            string file = Path.Combine(Path.GetTempPath(), "btc_" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><BaseTypes><Type name=\"Num\">48,49</Type></BaseTypes>");
            var c = new BaseTypeControler();
            Assert.Equal("48,49", c.RetrieveValue(file, "Num"));
            Assert.Equal("", c.SetValue(file, "Num", "50"));
            Assert.Equal("", c.SetValue(file, "Alpha", "65,66"));
            Assert.Equal("50", c.RetrieveValue(file, "Num"));
            Assert.Equal("65,66", c.RetrieveValue(file, "Alpha"));
            Assert.Equal("", c.RetrieveValue(file, "Unknown"));
            Assert.StartsWith("ERROR:", c.RetrieveValue(file + ".none", "Num"));

            // A comment and an entry without a name before the wanted one are passed over.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><BaseTypes><!-- lists --><Type>1</Type><Type name=\"Num\">48</Type></BaseTypes>");
            Assert.Equal("48", c.RetrieveValue(file, "Num"));
            Assert.Equal("", c.SetValue(file, "Num", "49"));
            Assert.Equal("49", c.RetrieveValue(file, "Num"));
        }
    }
}
