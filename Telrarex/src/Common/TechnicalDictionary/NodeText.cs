using System;

namespace Telrarex.Common.TechnicalDictionary
{
    /// <summary>
    /// Представляет текст, ассоциированный с узлом
    /// </summary>
    public class NodeText : IEquatable<NodeText>
    {
        public NodeText() { }

        /// <summary>
        /// Both texts start out equal; MTextContent can be set separately afterwards.
        /// </summary>
        public NodeText(string text) { DisplayText = text; MTextContent = text; }

        /// <summary>
        /// Текст узла документа
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// MTEXT представление текста
        /// </summary>
        public string MTextContent { get; set; }

        /// <summary>
        /// Получить представление текста.
        /// </summary>
        /// <returns>Текст узла.</returns>
        public override string ToString()
        {
            return DisplayText;
        }

        /// <summary>
        /// A null or non-NodeText argument fails the type test and returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is NodeText && Equals((NodeText)obj);
        }

        public bool Equals(NodeText t)
        {
            // If parameter is null return false.
            if ((object)t == null)
                return false;
            
            return DisplayText == t.DisplayText
                && MTextContent == t.MTextContent;
        }

        /// <summary>
        /// Equal objects get equal hashes, but different pairs can collide; for example ("ab", "c")
        /// and ("a", "bc") both hash "abc".
        /// </summary>
        public override int GetHashCode()
        {
            return (DisplayText + MTextContent).GetHashCode();
        }

        /// <summary>
        /// Repeats the field comparison in Equals, so both places must change together when a field
        /// is added.
        /// </summary>
        public static bool operator ==(NodeText a, NodeText b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.DisplayText == b.DisplayText
                && a.MTextContent == b.MTextContent;
        }

        public static bool operator !=(NodeText a, NodeText b)
        {
            return !(a == b);
        }

    }
}
