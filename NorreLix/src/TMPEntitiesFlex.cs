using System;
using System.Collections;

namespace NorreLix
{
	/// <summary>
	/// A lookup store of entities: template repository, directory associations or global associations.
	/// Each entity is a row whose column 0 is the key and column 1 the kind, e.g.
	/// { name, "TMT", profile XML }, { folder, ".ext", "", "", template name } or { ".ext", "GLA", "", template name }.
	/// </summary>
	public class TMPEntitiesFlex : CollectionBase
	{
		public string[] LastFound = null;

		public void Add(params string[] Entity)
		{
			List.Add(Entity);
		}

		/// <summary>
		/// Finds the entity with this key and kind and keeps it in LastFound.
		/// </summary>
		public bool IsInDirectory(string Key, string Kind)
		{
			foreach (string[] Entity in List)
			{
				if (Entity[0] == Key && Entity[1] == Kind)
				{
					LastFound = Entity;
					return true;
				}
			}
			return false;
		}
	}
}
