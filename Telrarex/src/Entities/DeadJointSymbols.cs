namespace Telrarex.Entities
{
    /// <summary>
    /// The glyphs a dead joint symbol shows for its joint kind and subsidiary signs, the same ones
    /// DeadJoint writes into its leader text. A value without a glyph gives an empty string.
    /// </summary>
    internal static class DeadJointSymbols
    {
        public static string ToDisplayString(KindJointSymbol kind)
        {
            switch (kind)
            {
                case KindJointSymbol.Intermittent:
                    return "\uE952";
                case KindJointSymbol.Zigzag:
                    return "\uE953";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The cut and smooth-transition signs have a glyph for each side of the joint.
        /// </summary>
        public static string ToDisplayString(SubsidiarySign sign, bool internalSide)
        {
            switch (sign)
            {
                case SubsidiarySign.CutEnforcement:
                    return internalSide ? "\uE943" : "\uE940";
                case SubsidiarySign.NoClosedContour:
                    return "\uE942";
                case SubsidiarySign.SmoothTransition:
                    return internalSide ? "\uE944" : "\uE941";
                default:
                    return string.Empty;
            }
        }
    }
}
