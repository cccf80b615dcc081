// Stand-in for the host's API (Autodesk.AutoCAD.Colors): not the real host.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum TransparencyMethod { ByLayer = 0, ByBlock = 1, ByAlpha = 2, ErrorValue = 3 }

    /// <summary>Transparency of an entity: ByLayer (the default), ByBlock or an alpha value (255 opaque, 0 clear).</summary>
    public struct Transparency : IEquatable<Transparency>
    {

        public byte Alpha { get; }
        public TransparencyMethod TransparencyMethod { get; }
        public bool IsByAlpha => TransparencyMethod == TransparencyMethod.ByAlpha;

        public bool Equals(Transparency o) => TransparencyMethod == o.TransparencyMethod && (!IsByAlpha || Alpha == o.Alpha);
        public override bool Equals(object o) => o is Transparency t && Equals(t);
        public override int GetHashCode() => ((int)TransparencyMethod << 8) | (IsByAlpha ? Alpha : 0);
        public override string ToString() => IsByAlpha ? Alpha.ToString() : TransparencyMethod.ToString();
    }
}
