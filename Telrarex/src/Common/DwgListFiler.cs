/*
 * Gives managed code an opaque 40-byte value laid out like a native C++ class.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Telrarex.Common
{
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    [NativeCppClass]
    internal struct DwgListFiler
    {
        /// <summary>
        /// Only the first 8 bytes are named; the Size setting supplies the remaining 32.
        /// </summary>
        private long data;
    }
}
