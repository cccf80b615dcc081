/*
 * Joins the node names of a path into one backslash-separated string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telrarex.Common.TechnicalDictionary
{
    /// <summary>
    /// Путь к узлу
    /// </summary>
    public static class NodePath
    {
        public static string ToString(this LinkedList<Node> path)
        {

            // Every name gets a trailing backslash: [A, B] gives "A\B\".
            return path.Aggregate(string.Empty, (current, node) => current + (node.Name + @"\"));
        }
    }
}
