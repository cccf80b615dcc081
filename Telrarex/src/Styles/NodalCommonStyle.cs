namespace Telrarex.Styles
{
    using Telrarex.UI;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    internal class NodalCommonStyle : TextualAlignedSecondaryCommonStyle
    {
        /// <summary>
        /// Default gap is 1; any value, including negative, is accepted.
        /// </summary>
        protected double _horizontalTextGap = 1;

        [SibCategory("Global"), SibDisplayName("HorizontalTextGap")]
        public double HorizontalTextGap
        {
            get
            {
                return this._horizontalTextGap;
            }
            set
            {
                this._horizontalTextGap = value;
            }
        }
    }
}
