using System;
using Autodesk.AutoCAD.Runtime;

using Telrarex.Styles;

namespace Telrarex.Styles
{
    /// <summary>
    /// Атрибут предопределенного стиля
    /// </summary>
    [Serializable()]
    public sealed class PredefinedStyleAttribute : System.Attribute
    {
        private Guid _id;
        public Guid Id { get { return _id; } }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор стиля</param>
        public PredefinedStyleAttribute(Guid id)
        {
            // The Id comes from the attribute, which is how a predefined style gets a fixed Id.
            _id = id;
        }

        public PredefinedStyleAttribute(string guid)
        {
            // new Guid throws FormatException if the string is not a valid GUID, and that
            // exception surfaces when the attribute is read.
            _id = new Guid(guid);
        }
    }

    /// <summary>
    /// Атрибут вложенного объекта
    /// </summary>
    public sealed class ReferencedStyleAttribute : System.Attribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ReferencedStyleAttribute()
        {
        }
    }
}
