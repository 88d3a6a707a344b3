using System;
using System.Data;
using System.IO;
using System.Linq;
using NorreLix;

namespace NorreLix.Example
{
    // The host's part: read a TMQL script, run it as a batch and print what the batch reports.
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: NorreLix.Example.exe <script>");
                return 2;
            }
            var batch = new TMQLBatch(null, null, null);
            // Late binding: each statement is parsed just before it runs, so it may use files that
            // earlier statements of the script create.
            batch.LateBinding = true;
            // The engine compiles WHERE clauses and expressions into DLLs in this folder.
            batch.DLLTempPath = Path.Combine(Path.GetTempPath(), "TMQLCode") + Path.DirectorySeparatorChar;
            if (!batch.CheckBatch(File.ReadAllLines(args[0])))
            {
                Print("Parse errors", batch.Errors);
                return 1;
            }
            batch.Execute();
            if (batch.ExecutionFailed) Print("Run errors", batch.Errors);
            Print("Statistics", batch.Statistics);
            Print("Report", batch.ReportLines);
            if (batch.ExecutingObject != null) Print("Result of the last statement", batch.ExecutingObject.ResultTable);
            return batch.ExecutionFailed ? 1 : 0;
        }

        static void Print(string title, DataTable table)
        {
            Console.WriteLine("== " + title);
            Console.WriteLine(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
                Console.WriteLine(string.Join(" | ", row.ItemArray));
        }
    }
}
