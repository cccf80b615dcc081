/*
 * Attribute for fields, allowed several times on one field and not inherited, that holds a
 * predefined block name and a scale factor for an arrowhead.
 */
namespace Telrarex.Entities
{
    using System;

    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    internal sealed class ArrowHeadAttribute : Attribute
    {
        #region Fields

        private string _blockName;
        private double _scaleFactor = 1d;

        #endregion

        #region Constructors

        public ArrowHeadAttribute()
        {
        }

        #endregion

        #region Properties

        public string PredefinedBlockName
        {
            get { return _blockName; }
            set { _blockName = value; }
        }

        public double ScaleFactor
        {
            get { return _scaleFactor; }
            // Values not above Double.Epsilon, including zero and negatives, are ignored, so the
            // factor keeps its previous value, 1 at the start.
            set
            {
                if (value > Double.Epsilon)
                {
                    _scaleFactor = value;
                }
            }
        }

        #endregion
    }
}
