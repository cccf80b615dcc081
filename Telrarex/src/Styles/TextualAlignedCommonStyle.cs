/*
 * Adds a text alignment, displayed through SibEnumConverter, to the text settings of TextualStyle.
 * The field has no initializer, so it starts at the enum's zero value, and the setter stores any
 * value.
 */
namespace Telrarex.Styles
{
    using Autodesk.AutoCAD.DatabaseServices;
    using Telrarex.UI;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    internal class TextualAlignedCommonStyle : TextualStyle
    {
        protected TextAlignmentType _textAlignment;

        [TypeConverter(typeof(SibEnumConverter)), SibDisplayName("TextAlignment"), SibCategory("Overridable")]
        public TextAlignmentType TextAlignment
        {
            get
            {
                return this._textAlignment;
            }
            set
            {
                this._textAlignment = value;
            }
        }
    }
}
