/*
 * Stores the appearance parameters of a level mark: text heights, text offsets, leg and baseline
 * lengths, arrow size, number precision and whether a plus sign is shown, each with a default and
 * exposed as a property. Properties are tagged either "Overridable" or "Global" through
 * SibCategory. The setters differ: the two text heights, MinLegElevation, Prec and ArrowSize drop
 * out-of-range input and keep the old value, while the remaining setters store anything.
 * PredefinedLevelMarkStyle adds no members and carries only its PredefinedStyle identifier and
 * ReadOnly(true).
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
    /// <summary>
    ///   Параметры оформления отметки уровня.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("LevelMark")]
    internal class LevelMarkStyle : CommonStyle, ILevelMarkStyle
    {
        private double textHeight = 3.5;
        private double _textSmallHeight = 2.5;
        /// <summary>
        /// _prec is an int that starts at 3 and, through Prec, can only be set to 0 or more.
        /// </summary>
        private int _prec = 3;
        private bool _showPlusSign = false;
        /// <summary>
        /// The default text style name is a plain string; nothing here checks that a style with
        /// this name exists.
        /// </summary>
        private string _textStyleName = "GOST-2.304_Type-B";
        private double _textElevation = 0.9;
        private double _textIndent = 0.9;
        private double _continueLeg = 1.5;
        private double _minLegElevation = 6.0;
        private double _continueBaseLine = 1.5;
        private double _arrowWidth = 0.5;
        private double _arrowSize = 2.0;
        private string _decimalSeparator = ",";

        [SibCategory("Overridable")]
        [SibDisplayName("TextHeight")]
        public double TextHeight
        {
            get { return this.textHeight; }
            set
            {
                // The guard is strictly greater than double.Epsilon, so 0, negatives, NaN and the
                // smallest positive double are all rejected; for example, setting 0 leaves the
                // height at 3.5.
                if (value > double.Epsilon)
                {
                    this.textHeight = value;
                }
            }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("TextHeightSmall")]
        public double TextHeightSmall
        {
            get { return this._textSmallHeight; }
            set
            {
                // Uses the same guard as TextHeight, so setting -1 or 0 keeps 2.5. Nothing relates
                // it to TextHeight, so the small height may be set larger than the large one.
                if (value > double.Epsilon)
                {
                    this._textSmallHeight = value;
                }
            }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("S_LevelMarkPrec")]
        public int Prec
        {
            get { return this._prec; }
            set
            {
                // A negative precision is ignored and the previous value kept; 0 is allowed.
                if (value >= 0)
                {
                    this._prec = value;
                }
            }
        }

        /// <summary>
        ///   Имя стиля для текста.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("TextStyleName")]
        [TypeConverter(typeof(TextStyleNameConverter))]
        public string TextStyleName
        {
            get { return this._textStyleName; }
            // Accepts null or any name without validation; the attached TextStyleNameConverter
            // does not run when code calls this setter.
            set { this._textStyleName = value; }
        }

        /// <summary>
        ///   Вертикальный отступ текста вверх.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("VerticalTextOffset")]
        public double TextElevation
        {
            get { return this._textElevation; }
            // Unlike the text heights, the offsets and lengths from here on accept zero and
            // negative values, except MinLegElevation and ArrowSize.
            set { this._textElevation = value; }
        }

        /// <summary>
        ///   Горизонтальный отступ текста от уступа.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("HorizontalTextOffset")]
        public double TextIndent
        {
            get { return this._textIndent; }
            set { this._textIndent = value; }
        }

        /// <summary>
        ///   Длина перехода от конца знака к начальной точке отметки.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("ContinueLeg")]
        public double ContinueLeg
        {
            get { return this._continueLeg; }
            set { this._continueLeg = value; }
        }

        /// <summary>
        ///   Минимальная длина хвостовика знака.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("MinLegElevation")]
        public double MinLegElevation
        {
            get { return this._minLegElevation; }
            set
            {
                // Rejects values not above double.Epsilon, so the minimum leg length stays
                // positive and the 6.0 default is kept otherwise.
                if (value > double.Epsilon)
                {
                    this._minLegElevation = value;
                }
            }
        }

        /// <summary>
        ///   Длина перехода от отметки к тексту по горизонтали.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("ContinueBaseLine")]
        public double ContinueBaseLine
        {
            get { return this._continueBaseLine; }
            set { this._continueBaseLine = value; }
        }

        /// <summary>
        ///   Ширина стрелки отметки.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("ArrowWidth")]
        public double ArrowWidth
        {
            get { return this._arrowWidth; }
            set { this._arrowWidth = value; }
        }

        /// <summary>
        ///   Длина стрелки отметки.
        /// </summary>
        [SibCategory("Overridable")]
        [SibDisplayName("ArrowHeadSize")]
        public double ArrowSize
        {
            get { return this._arrowSize; }
            set
            {
                // Shares the "ArrowHeadSize" display key with DipKeyStyle.ArrowHeadSize and the
                // same rule: negative input is dropped and 0 is kept.
                if (value >= 0)
                {
                    this._arrowSize = value;
                }
            }
        }

        /// <summary>
        ///   Десятичный разделитель.
        /// </summary>
        [SibCategory("Global")]
        [SibDisplayName("DecimalSeparator")]
        public string DecimalSeparator
        {
            get { return this._decimalSeparator; }
            set { this._decimalSeparator = value; }
        }

        [SibCategory("Overridable")]
        [SibDisplayName("S_LevelMarkShowPlusSign")]
        [TypeConverter(typeof(YesNoConverter))]
        public bool ShowPlusSign
        {
            get { return this._showPlusSign; }
            set { this._showPlusSign = value; }
        }
    }

    /// <summary>
    /// ReadOnly(true) is read through TypeDescriptor and does not block direct calls to the
    /// inherited setters.
    /// </summary>
    [Serializable]
    [PredefinedStyle("F4C77DA3-994F-446b-AE81-46DEEE8D7B14")]
    [ReadOnly(true)]
    internal class PredefinedLevelMarkStyle : LevelMarkStyle
    {
    }
}
