namespace CommonCollectionsProcessing
{
	/// <summary>
	/// Anchor of the namespace TMQLBatch imports; nothing is looked up through it.
	/// </summary>
	internal class NamespaceAnchor
	{
	}
}
