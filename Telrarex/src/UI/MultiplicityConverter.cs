using System.ComponentModel;
using Telrarex.Entities;
using Telrarex.Styles;

namespace Telrarex.UI
{
    /// <summary>
    /// Offers a format style's multiplicity as a drop-down of the values its designation allows
    /// (the plain set of Format.GetValidMultiplicity, the same values the Multiplicity setter
    /// keeps). For example, an A1 style offers 1, 3 and 4.
    /// </summary>
    class MultiplicityConverter : Int32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // The list depends on the designation, so it is offered only for a single format style.
            return context != null && context.Instance is FormatStyle;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            FormatStyle style = (FormatStyle)context.Instance;
            return new StandardValuesCollection(Format.GetValidMultiplicity((int)style.Designation, false));
        }
    }
}
