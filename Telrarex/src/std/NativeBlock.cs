/*
 * Declares an opaque 24-byte value type with a native C++ class layout.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct NativeBlock
    {
        /// <summary>
        /// The Size setting pads this 8-byte field to 24 bytes.
        /// </summary>
        private long data;
    }
}
