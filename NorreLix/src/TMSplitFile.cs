/*
 * Splits a file in three steps that share state and must run in order: CountLines stores the
 * file's line count in lngLines, LoadResultsTable turns that count and Count into the plan in
 * ResultFiles, and Execute reads the source once, top to bottom, writing each planned part in
 * turn. If LoadResultsTable runs before CountLines, lngLines is still 0 and the plan has no parts.
 * The plan can be edited between the last two steps: a part whose status is "D" is read past but
 * not written, so later parts still start at the right line.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace NorreLix
{
	/// <summary>
	/// TMFILE SPLIT: splits a text file into FILES(n) parts or parts of LINES(n) lines. With HEADER(ADD)
	/// the first line is written at the top of every part, with HEADER(SKIP) it is left out.
	/// Parts are named ResutDirectory/FileName_i plus FileExtension.
	/// </summary>
	public class TMSplitFile
	{
		public bool CountIsNoFiles=false;
		public long Count=0;
		public bool FirstLineIsHeaderCopyIt=false;
		public bool FirstLineIsHeaderSkipIt=false;
		public Encoding ReadEncoding=null;
		public Encoding WriteEncoding=null;
		public string FullFileName="";
		public string FileExtension="";
		public string FileName="";
		public string ResutDirectory="";
		/// <summary>
		/// The total line count, header included; CountLines sets it and LoadResultsTable reads it.
		/// </summary>
		long lngLines=0;
		DataTable dtResultFiles=new DataTable();

		/// <summary>
		/// The plan: [0] part path, [1] number of lines (header not counted), [2] status ("D": not written).
		/// </summary>
		public DataTable ResultFiles
		{
			get{return dtResultFiles;}
			set{dtResultFiles = value;}
		}

		public long CountLines()
		{
			lngLines = 0;
			using (StreamReader sr = new StreamReader(FullFileName.Trim(), ReadEncoding ?? Encoding.Default))
			{
				while (sr.ReadLine() != null) lngLines++;
			}
			return lngLines;
		}

		public void LoadResultsTable()
		{
			// A zero Count would divide by zero in the part and line counts below.
			if (Count <= 0) throw new ApplicationException("Number of FILES / LINES must be positive.");
			dtResultFiles = new DataTable();
			dtResultFiles.Columns.Add("File", typeof(string));
			dtResultFiles.Columns.Add("Lines", typeof(long));
			dtResultFiles.Columns.Add("Status", typeof(string));
			long DataLines = lngLines;
			// The header line is no data line; an empty file stays at 0 and gets no parts.
			if ((FirstLineIsHeaderCopyIt || FirstLineIsHeaderSkipIt) && DataLines > 0) DataLines--;
			long PerFile = Count;
			long Parts = 0;
			// LINES(n): parts by rounding up, e.g. 10 data lines with Count 3 give (10 + 2) / 3 =
			// 4 parts.
			if (DataLines > 0) Parts = (DataLines + PerFile - 1) / PerFile;
			// FILES(n): Count is the number of parts, capped at the data lines so that no part is
			// empty.
			if (CountIsNoFiles) Parts = Math.Min(Count, DataLines);
			// Pads the part number to the width of the largest one, e.g. 12 parts give _01 … _12,
			// so names sort in order.
			int Digits = Parts.ToString().Length;
			for (long i = 1; i <= Parts; i++)
			{
				DataRow Row = dtResultFiles.NewRow();
				Row[0] = Path.Combine(ResutDirectory.Trim(), FileName.Trim() + "_" + i.ToString().PadLeft(Digits, '0') + FileExtension);
				// FILES: integer shares, e.g. 10 lines in 3 parts give 3, 6 - 3 = 3 and 10 - 6 =
				// 4; LINES: Count each, the last gets the rest, e.g. 3, 3, 3 and 1.
				Row[1] = CountIsNoFiles ? i * DataLines / Parts - (i - 1) * DataLines / Parts : Math.Min(PerFile, DataLines - (i - 1) * PerFile);
				Row[2] = "";
				dtResultFiles.Rows.Add(Row);
			}
		}

		public void Execute()
		{
			using (StreamReader sr = new StreamReader(FullFileName.Trim(), ReadEncoding ?? Encoding.Default))
			{
				string Header = null;
				// Taken off before the loop, so the parts count only data lines; with SKIP it is
				// read and dropped.
				if (FirstLineIsHeaderCopyIt || FirstLineIsHeaderSkipIt) Header = sr.ReadLine();
				Encoding OutEncoding = WriteEncoding ?? ReadEncoding ?? Encoding.Default;
				foreach (DataRow Row in dtResultFiles.Rows)
				{
					long Lines = Convert.ToInt64(Row[1]);
					if (Row[2].ToString() == "D")
					{
						// A "D" part still uses up its lines, so the next part starts where the
						// plan puts it.
						for (long j = 0; j < Lines; j++) sr.ReadLine();
						continue;
					}
					using (StreamWriter sw = new StreamWriter(Row[0].ToString(), false, OutEncoding))
					{
						if (FirstLineIsHeaderCopyIt && Header != null) sw.WriteLine(Header);
						for (long j = 0; j < Lines; j++) sw.WriteLine(sr.ReadLine());
					}
				}
			}
		}
	}
}
