using System;
using System.Collections.Generic;

namespace NorreLix
{
	/// <summary>
	/// In-memory processing named by a statement's leading [spec]: one component per comma separated
	/// item of the spec, each with its counters.
	/// </summary>
	public class TMInMemoryProcessing
	{
		public class InMemoryComponent
		{
			public string Name="";
			// Counters[0] counts the records processed.
			public int[] Counters=new int[10];
		}

		public List<InMemoryComponent> InMemoryComponents=new List<InMemoryComponent>();

		public void Initialize(string Spec)
		{
			InMemoryComponents = new List<InMemoryComponent>();
			foreach (string Item in Spec.Split(','))
			{
				if (Item.Trim() == string.Empty) continue;
				InMemoryComponent Component = new InMemoryComponent();
				Component.Name = Item.Trim();
				InMemoryComponents.Add(Component);
			}
		}

		/// <summary>
		/// Called once per INSERT ... SELECT record, after the destination fields are filled.
		/// </summary>
		public void ProcessExtended(TMQLParser Destination, TMQLParser Source)
		{
			foreach (InMemoryComponent Component in InMemoryComponents) Component.Counters[0]++;
		}
	}
}
