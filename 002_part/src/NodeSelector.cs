/*
 * Base for selectors that take a root and a current sequence of ElementNodes and yield
 * descendants; the strict flag is left to each implementation. GetChildAt fetches an indexed child
 * from a NodeList or NodeSet. FindNextNode steps to the next node and stops at root instead of
 * climbing past it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal abstract class NodeSelector
{
	public abstract IEnumerable<ElementNode> SelectDescendants(ElementNode root, IEnumerable<ElementNode> current, bool strict);

	/// <summary>
	/// The index is checked only against Count, so a negative index reaches the indexer as it is.
	/// With throwOnMissing false, every miss returns null, including when the node is neither a
	/// NodeList nor a NodeSet.
	/// </summary>
	protected static ElementNode GetChildAt(ElementNode node, bool throwOnMissing, int index)
	{
		NodeList list;
		if ((list = node as NodeList) != null)
		{
			if (list.Count <= index)
			{
				if (throwOnMissing)
				{
					throw new SshException(Formatter.icl(ResourceStrings.Resolve(211433974), CultureInfo.InvariantCulture, index));
				}

				return null;
			}

			return list[index];
		}

		NodeSet set;
		if ((set = node as NodeSet) != null)
		{
			if (set.Count <= index)
			{
				if (throwOnMissing)
				{
					throw new SshException(Formatter.icl(ResourceStrings.Resolve(211433856), CultureInfo.InvariantCulture, index));
				}

				return null;
			}

			// The index is boxed, so NodeSet's object-keyed indexer is the one called.
			return set[(object)index];
		}

		if (throwOnMissing)
		{
			throw new SshException(Formatter.icl(ResourceStrings.Resolve(211433812), CultureInfo.InvariantCulture, index, node.GetType().Name));
		}

		return null;
	}

	protected static ElementNode FindNextNode(ElementNode root, ElementNode current, ElementNode node)
	{
		if (current != null && current.__nc5038d270a03a2dbe58488d6())
		{
			return current.__n9611c85bd10d7eb261f88f49();
		}

		// Climbs through fhz() for as long as node is the value that __nfef80ac37d6f514a59b26ec5()
		// returns on its fhz(). Reaching null or root ends the walk with a null result.
		while (node != null && node != root && node == node.fhz().__nfef80ac37d6f514a59b26ec5())
		{
			node = node.fhz();
		}

		if (node == null || node == root)
		{
			return null;
		}

		return node.fic();
	}
}
