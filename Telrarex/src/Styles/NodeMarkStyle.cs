/*
 * Holds the text style name and two text heights for a node mark style, all tagged "Overridable",
 * with a read-only predefined subclass that adds no members.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления знака узла.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("NodeMark")]
    internal class NodeMarkStyle : CommonStyle, INodeMarkStyle
    {
        private string _textStyleName = "GOST-2.304_Type-B";
        private double _textHeight = 3.5;
        private double _textHeightSmall = 2.5;

        [SibCategory("Overridable")]
        [SibDisplayName("TextStyleName")]
        [TypeConverter(typeof(TextStyleNameConverter))]
        public string TextStyleName
        {
            get { return this._textStyleName; }
            // Any string, including null, is stored; TextStyleNameConverter does not run on a
            // direct setter call.
            set { this._textStyleName = value; }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("TextHeight")]
        public double TextHeight
        {
            get { return this._textHeight; }
            set
            {
                // Only values strictly above double.Epsilon are stored, so 0 or a negative height
                // leaves 3.5 in place.
                if (value > double.Epsilon)
                {
                    this._textHeight = value;
                }
            }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("TextHeightSmall")]
        public double TextHeightSmall
        {
            get { return this._textHeightSmall; }
            set
            {
                // Uses the same guard as TextHeight, with a default of 2.5. The two heights are
                // not compared, so the small one can be set larger.
                if (value > double.Epsilon)
                {
                    this._textHeightSmall = value;
                }
            }
        }
    }

    [Serializable]
    [PredefinedStyle("7D1FA3D8-4FD6-4dc5-8401-9F27DB61B13A")]
    [ReadOnly(true)]
    internal class PredefinedNodeMarkStyle : NodeMarkStyle
    {
    }
}
