/*
 * Lazily yields, for each input node, the nodes reached by repeatedly calling FindNextNode from
 * it, filtered by target name. Named elements are matched by comparing hfz() with the target name.
 * Other nodes, and the starting node itself, pass only when no target name is set.
 */
using System.Collections.Generic;

internal sealed class AncestorsByName : NodeSelector
{
    private string targetName;

    public AncestorsByName()
    {
    }

    public string GetTargetName()
    {
        return targetName;
    }

    public void SetTargetName(string value)
    {
        targetName = value;
    }

    public override IEnumerable<ElementNode> SelectDescendants(ElementNode context, IEnumerable<ElementNode> nodes, bool flag)
    {
        foreach (ElementNode node in nodes)
        {
            // A null target name disables filtering, so the starting node is yielded before its
            // walk.
            if (GetTargetName() == null)
            {
                yield return node;
            }

            ElementNode current = node;
            while (true)
            {
                // The walk is anchored at the starting node and advances from the current one. A
                // null result ends this node's walk.
                current = FindNextNode(node, current as ContainerNode, current);
                if (current == null)
                {
                    break;
                }

                NamedElement named = current as NamedElement;
                if (named != null)
                {
                    // A match yields hga() rather than the named element that was found.
                    if (named.hfz() == GetTargetName())
                    {
                        yield return named.hga();
                    }
                }
                else if (GetTargetName() == null)
                {
                    yield return current;
                }
            }
        }
    }
}
