/*
 * Holds the text style name and text height of a positional mark style, with a read-only
 * predefined subclass that adds nothing.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления знака положения.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("PositionalMark")]
    internal class PositionalMarkStyle : CommonStyle, IPositionalMarkStyle
    {
        private string _textStyleName = "GOST-2.304_Type-B";
        private double _textHeight = 3.5;

        [SibCategory("Overridable")]
        [SibDisplayName("TextStyleName")]
        [TypeConverter(typeof(TextStyleNameConverter))]
        public string TextStyleName
        {
            get { return this._textStyleName; }
            // Stores any string, null included, without checking it against known text styles.
            set { this._textStyleName = value; }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("TextHeight")]
        public double TextHeight
        {
            get { return this._textHeight; }
            set
            {
                // Heights not strictly above double.Epsilon are dropped, so setting 0 keeps 3.5.
                if (value > double.Epsilon)
                {
                    this._textHeight = value;
                }
            }
        }
    }

    /// <summary>
    /// Holds the same data as PositionalMarkStyle; ReadOnly(true) is read through TypeDescriptor
    /// and does not block setter calls in code.
    /// </summary>
    [Serializable]
    [PredefinedStyle("C32571ED-288E-427c-8B03-A6277EC61281")]
    [ReadOnly(true)]
    internal class PredefinedPositionalMarkStyle : PositionalMarkStyle
    {
    }
}
