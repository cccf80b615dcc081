namespace Telrarex.Entities
{
    /// <summary>
    /// DXF codes of stored properties, by the kind of value they hold.
    /// </summary>
    internal static class PropertyType
    {
        public const short StringData = 1000;
        public const short DoubleData = 1040;
        public const short Int16 = 1070;
    }

    /// <summary>
    /// DXF codes of the xdata items read by the converters of old versions.
    /// </summary>
    internal enum XPropType : short
    {
        ASCIIString = 1000,
        Buffer = 1004,
        Double = 1040,
        Int16 = 1070,
        Int32 = 1071
    }
}
