using System;
using System.Globalization;
using Telrarex.UI;
using Xunit;

namespace Telrarex.Tests
{
    // The property grid edits angles in degrees and stores radians.
    public class DegreeConverterTests
    {
        [Fact]
        public void DegreesTypedBecomeRadiansAndShowBackAsWholeDegrees()
        {
            var converter = new DegreeConverter();
            var radians = (double)converter.ConvertFrom(null, CultureInfo.CurrentCulture, "90");
            Assert.Equal(Math.PI / 2, radians, 12);
            Assert.Equal("90", converter.ConvertTo(null, CultureInfo.CurrentCulture, radians + 1e-9, typeof(string)));
        }
    }
}
