using System;

namespace Telrarex.Common
{
    /// <summary>
    /// Shared numeric constants.
    /// </summary>
    internal static class Globals
    {
        /// <summary>
        /// A right angle in radians.
        /// </summary>
        public const double RadOf90Deg = Math.PI / 2;

        /// <summary>
        /// A straight angle in radians.
        /// </summary>
        public const double RadOf180Deg = Math.PI;
    }
}
