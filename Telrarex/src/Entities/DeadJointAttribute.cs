/*
 * Attribute for fields, at most one per field and not inherited, that holds a predefined block
 * name and a scale factor for a dead joint.
 */
namespace Telrarex.Entities
{
    using System;

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class DeadJointAttribute : Attribute
    {
        #region Private Fields

        private string _blockName;
        private double _scaleFactor = 1d;

        #endregion

        #region Constructors

        public DeadJointAttribute()
        {
        }

        #endregion

        #region Public Properties

        public string PredefinedBlockName
        {
            get { return _blockName; }
            set { _blockName = value; }
        }

        public double ScaleFactor
        {
            get { return _scaleFactor; }
            // Zero, negatives and anything not above Double.Epsilon are dropped, so the factor
            // keeps its previous value, which starts at 1.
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
