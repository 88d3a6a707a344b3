using System;
using System.Collections;

namespace NorreLix
{
	/// <summary>
	/// Collection of the connection's fields; Add accepts repeats.
	/// </summary>
	public class TMFields : CollectionBase
	{
		public void Add(TMField Field)
		{
			List.Add(Field);
		}
	}
}
