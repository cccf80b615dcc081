using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Entities
{
    /// <summary>
    /// Reading of the per-scale data that an annotative multileader keeps for each of its
    /// annotation scales.
    /// </summary>
    internal static class AnnoUtils
    {
        /// <summary>
        /// The leader line counts and the scale of one per-scale context data object. The object
        /// files out the same fields as one scale slice of the multileader (see MLeaderSlice): its
        /// sides in the order their grips come, so the first side counts as the first leader.
        /// </summary>
        public static MleaderData ReadLeaderData(DBObject contextData)
        {
            DwgFields fields = new DwgFields();
            fields.LoadState(contextData);
            MLeaderSlice slice = new MLeaderSlice(fields, 0);
            MLeaderSide[] sides = slice.Sides;
            return new MleaderData
            {
                NumLeaderLines0 = sides.Length > 0 ? sides[0].LeaderLineCount : 0,
                NumLeaderLines1 = sides.Length > 1 ? sides[1].LeaderLineCount : 0,
                FirstLeaderIndex = 0,
                AnnotativeScale = slice.Scale
            };
        }
    }
}
