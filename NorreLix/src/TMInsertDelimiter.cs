using System;
using System.IO;
using System.Text;

namespace NorreLix
{
	/// <summary>
	/// TMFILE INSERTLF: copies SourceFileName to DestinationFileName with a line break inserted every
	/// Length characters (Type 0, FIXED) or after every Length-th Delimiter (Type 1, DELIMITED).
	/// For FIXED, the last ExcludeNoChars characters get no break.
	/// </summary>
	public class TMInsertDelimiter
	{
		public int Type=0;
		public int Length=0;
		public int ExcludeNoChars=0;
		public char Delimiter=',';
		public string SourceFileName="";
		public string DestinationFileName="";
		public Encoding ReadEncoding=null;

		public void Execute()
		{
			Encoding FileEncoding = ReadEncoding ?? Encoding.Default;
			string Text;
			using (StreamReader sr = new StreamReader(SourceFileName.Trim(), FileEncoding))
			{
				Text = sr.ReadToEnd();
			}
			StringBuilder Result = new StringBuilder(Text.Length + Text.Length / Length * Environment.NewLine.Length + 2);
			int Counted = 0;
			int End = Text.Length;
			if (Type == 0) End = Math.Max(0, Text.Length - ExcludeNoChars);
			for (int i = 0; i < End; i++)
			{
				Result.Append(Text[i]);
				if (Type == 0 || Text[i] == Delimiter) Counted++;
				if (Counted == Length)
				{
					Result.Append(Environment.NewLine);
					Counted = 0;
				}
			}
			Result.Append(Text, End, Text.Length - End);
			using (StreamWriter sw = new StreamWriter(DestinationFileName.Trim(), false, FileEncoding))
			{
				sw.Write(Result.ToString());
			}
		}
	}
}
