using System;
using System.Collections;

namespace NorreLix
{
	/// <summary>
	/// One field of a map: its name, the field it maps to, the connection field it links to and its default.
	/// </summary>
	public class TMapField
	{
		public string Name="";
		public string MapField="";
		public string LinkField="";
		public string Default="";
		public bool DefaultFlag=false;
		public bool LinkIsOutField=false;
	}

	/// <summary>
	/// Collection of map fields; Add accepts repeats.
	/// </summary>
	public class TMapFields : CollectionBase
	{
		public void Add(TMapField Field)
		{
			List.Add(Field);
		}
	}
}
