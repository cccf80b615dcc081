/*
 * Holds four layout lengths for a nodal secant leader style on top of NodalCommonStyle, all in the
 * "Global" category, with a read-only predefined subclass that adds nothing.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления выноски узла.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("NodalSecantLeader")]
    internal class NodalSecantLeaderStyle : NodalCommonStyle, INodalSecantLeaderStyle
    {
        /// <summary>
        /// The defaults are 3, 10, 1 and 5. The setters below assign without any range check, so
        /// zero or negative values are kept.
        /// </summary>
        private double _lineOutdent = 3;
        private double _lineLength = 10;
        private double _lineThickness = 1;
        private double _textLocationIndent = 5;

        /// <summary>
        /// Every property here is tagged "Global" and none "Overridable", unlike those in
        /// NodeMarkStyle.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("LineOutdent")]
        public double LineOutdent
        {
            get { return this._lineOutdent; }
            set { this._lineOutdent = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("LineLength")]
        public double LineLength
        {
            get { return this._lineLength; }
            set { this._lineLength = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("LineThickness")]
        public double LineThickness
        {
            get { return this._lineThickness; }
            set { this._lineThickness = value; }
        }

        [SibCategory("Global")]
        [SibDisplayName("TextLocationIndent")]
        public double TextLocationIndent
        {
            get { return this._textLocationIndent; }
            set { this._textLocationIndent = value; }
        }
    }

    /// <summary>
    /// Holds the same data as NodalSecantLeaderStyle; only the PredefinedStyle identifier and
    /// ReadOnly(true) differ.
    /// </summary>
    [Serializable]
    [PredefinedStyle("9E27BE5C-16D4-44b6-9C5D-A81EE7F6503F")]
    [ReadOnly(true)]
    internal class PredefinedNodalSecantLeaderStyle : NodalSecantLeaderStyle
    {
    }
}
