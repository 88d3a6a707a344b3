using System;
using System.Data;
using System.IO;
using System.Text;

namespace NorreLix
{
	/// <summary>
	/// TMFILE JOIN: joins the files a wildcard names, in name order, into ResutDirectory/StartsWith.
	/// With HEADER only the first file's first line is kept; with REMOVE the parts are deleted after.
	/// Without options (TextFile false) the files are appended byte for byte.
	/// </summary>
	public class TMJoinFile
	{
		public bool TextFile=false;
		public bool FirstLineIsHeader=false;
		public bool RemoveComponents=false;
		public string StartsWith="";
		public string ResutDirectory="";
		string strExtension="";
		DataTable dtResultFiles=new DataTable();

		/// <summary>
		/// The parts: [0] path, [1] file name.
		/// </summary>
		public DataTable ResultFiles
		{
			get{return dtResultFiles;}
			set{dtResultFiles = value;}
		}

		/// <summary>
		/// The joined file: StartsWith in ResutDirectory, with the parts' extension if it has none.
		/// </summary>
		public string IntoFile
		{
			get
			{
				string Name = StartsWith.Trim();
				if (!Path.HasExtension(Name)) Name = Name + strExtension;
				return Path.Combine(ResutDirectory.Trim(), Name);
			}
		}

		/// <summary>
		/// Lists the files the wildcard (or single name) names; ResutDirectory defaults to their folder.
		/// </summary>
		public void LoadFromComponent(string From)
		{
			string Pattern = From.Trim();
			string Folder = Path.GetDirectoryName(Pattern);
			if (Folder == string.Empty) Folder = ".";
			strExtension = Path.GetExtension(Pattern);
			if (strExtension.Contains("*") || strExtension.Contains("?")) strExtension = "";
			ResutDirectory = Folder;
			dtResultFiles = new DataTable();
			dtResultFiles.Columns.Add("File", typeof(string));
			dtResultFiles.Columns.Add("Name", typeof(string));
			string[] Files = Directory.GetFiles(Folder, Path.GetFileName(Pattern));
			Array.Sort(Files, StringComparer.Ordinal);
			foreach (string Component in Files)
			{
				DataRow Row = dtResultFiles.NewRow();
				Row[0] = Component;
				Row[1] = Path.GetFileName(Component);
				dtResultFiles.Rows.Add(Row);
			}
		}

		public void Execute()
		{
			string Result = IntoFile;
			string TempFile = Result + ".tmjoin";
			bool First = true;
			using (FileStream fs = new FileStream(TempFile, FileMode.Create))
			{
				StreamWriter sw = TextFile ? new StreamWriter(fs, Encoding.Default) : null;
				foreach (DataRow Row in dtResultFiles.Rows)
				{
					if (!TextFile)
					{
						byte[] Bytes = File.ReadAllBytes(Row[0].ToString());
						fs.Write(Bytes, 0, Bytes.Length);
						continue;
					}
					using (StreamReader sr = new StreamReader(Row[0].ToString(), Encoding.Default))
					{
						string Line = sr.ReadLine();
						if (FirstLineIsHeader && !First && Line != null) Line = sr.ReadLine();
						while (Line != null)
						{
							sw.WriteLine(Line);
							Line = sr.ReadLine();
						}
					}
					First = false;
				}
				if (TextFile) sw.Flush();
			}
			if (RemoveComponents)
			{
				foreach (DataRow Row in dtResultFiles.Rows) File.Delete(Row[0].ToString());
			}
			if (File.Exists(Result)) File.Delete(Result);
			File.Move(TempFile, Result);
		}
	}
}
