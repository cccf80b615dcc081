// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): not the real host.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }

        public double EqualVector { get; }
        public double EqualPoint { get; }
        /// <summary>The host's default tolerance: 1e-12 for vectors, 1e-10 for points.</summary>
        public static Tolerance Global { get; } = new Tolerance(1e-12, 1e-10);
        public override string ToString() => "(" + EqualVector + "," + EqualPoint + ")";
    }
}
