using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Common;
using Telrarex.Properties;

namespace Telrarex.Entities
{
    /// <summary>
    /// End markers kept on a polyline: the polyline draws itself and gets a marker of StartType at
    /// its start and one of EndType at its end. A marker is laid in a frame at the end point whose
    /// X axis points out of the polyline and whose Y axis is to its left; A (A1 at the start, A2 at
    /// the end) is its size across the line and B its size along it, both times OverallScale.
    /// </summary>
    public class EndMarker : ExactWrapper<Polyline>, IEndMarker
    {
        #region Fields

        private EndMarkerType _startType = EndMarkerType.Simple;
        private EndMarkerType _endType = EndMarkerType.Simple;
        private double _a1 = 3;
        private double _b1 = 3.5;
        private double _a2 = 3;
        private double _b2 = 3.5;

        #endregion

        #region Constructors

        public EndMarker(Entity acadEnt) : base(acadEnt)
        {
        }

        public EndMarker(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return Resources.EndMarker; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, EndMarkerType.Simple)]
        public EndMarkerType StartType
        {
            get { OnProperty(); return _startType; }
            set { OnProperty(); _startType = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataInteger32, EndMarkerType.Simple)]
        public EndMarkerType EndType
        {
            get { OnProperty(); return _endType; }
            set { OnProperty(); _endType = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 3.0)]
        public double A1
        {
            get { OnProperty(); return _a1; }
            set { OnProperty(); _a1 = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 3.5)]
        public double B1
        {
            get { OnProperty(); return _b1; }
            set { OnProperty(); _b1 = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 3.0)]
        public double A2
        {
            get { OnProperty(); return _a2; }
            set { OnProperty(); _a2 = value; }
        }

        [XProperty((short)DxfCode.ExtendedDataReal, 3.5)]
        public double B2
        {
            get { OnProperty(); return _b2; }
            set { OnProperty(); _b2 = value; }
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.EndMarkerGuid);
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            base.WorldDraw(wd);

            Polyline pline = BaseEntity;
            double scale = OverallScale;
            // The start marker looks back along the first segment, the end marker on along the
            // last one.
            DrawMarker(wd, StartType, pline.StartPoint, -pline.GetFirstDerivative(pline.StartParam), A1 * scale, B1 * scale);
            DrawMarker(wd, EndType, pline.EndPoint, pline.GetFirstDerivative(pline.EndParam), A2 * scale, B2 * scale);
            return true;
        }

        #endregion

        #region Drawing

        private void DrawMarker(WorldDraw wd, EndMarkerType type, Point3d end, Vector3d outward, double a, double b)
        {
            Vector3d u = outward.GetNormal();
            Vector3d v = BaseEntity.Normal.CrossProduct(u);
            Func<double, double, Point3d> p = (x, y) => end + u * x + v * y;
            double h = a / 2;
            // Legs of 45 and 10 degrees.
            double k = b / Math.Sqrt(2);
            double t = b * Math.Tan(10 * Math.PI / 180);

            switch (type)
            {
                case EndMarkerType.Simple:
                    Shape(wd, false, false, p(0, -h), p(0, h));
                    break;
                case EndMarkerType.HookLeft:
                    Shape(wd, false, false, p(0, 0), p(0, a), p(-b, a));
                    break;
                case EndMarkerType.HookRight:
                    Shape(wd, false, false, p(0, 0), p(0, -a), p(-b, -a));
                    break;
                case EndMarkerType.FoldLeft:
                    Shape(wd, false, false, p(0, 0), p(k, k));
                    break;
                case EndMarkerType.FoldRight:
                    Shape(wd, false, false, p(0, 0), p(k, -k));
                    break;
                case EndMarkerType.Fold45Left:
                    Shape(wd, false, false, p(0, 0), p(h, h), p(h + b, h));
                    break;
                case EndMarkerType.Fold45Right:
                    Shape(wd, false, false, p(0, 0), p(h, -h), p(h + b, -h));
                    break;
                case EndMarkerType.FoldTo:
                    Shape(wd, false, false, p(0, 0), p(0, b));
                    break;
                case EndMarkerType.FoldOfType1:
                    Shape(wd, false, false, p(0, 0), p(b / 4, h), p(3 * b / 4, h), p(b, 0));
                    break;
                case EndMarkerType.FoldOfType2:
                    Shape(wd, false, false, p(0, 0), p(b / 2, h), p(b, 0));
                    break;
                case EndMarkerType.Plate:
                    Shape(wd, true, false, p(0, -h), p(b / 4, -h), p(b / 4, h), p(0, h));
                    break;
                case EndMarkerType.Hoop:
                    Circle(wd, p(h, 0), h, false);
                    break;
                case EndMarkerType.AnchorStrain:
                    Shape(wd, false, false, p(0, -h), p(0, h));
                    Shape(wd, false, false, p(b / 2, h), p(b, 0), p(b / 2, -h));
                    break;
                case EndMarkerType.AnchorSealed:
                    Shape(wd, false, false, p(0, -h), p(0, h));
                    Shape(wd, false, false, p(b / 2, -h), p(b / 2, h));
                    break;
                case EndMarkerType.Break:
                    Shape(wd, false, false, p(0, h), p(b / 2, 0), p(0, -h));
                    Shape(wd, false, false, p(b, h), p(b / 2, 0), p(b, -h));
                    break;
                case EndMarkerType.Circle:
                case EndMarkerType.CircleFilled:
                    Circle(wd, end, h, type == EndMarkerType.CircleFilled);
                    break;
                case EndMarkerType.Square:
                case EndMarkerType.SquareFilled:
                    Shape(wd, true, type == EndMarkerType.SquareFilled, p(-h, -h), p(h, -h), p(h, h), p(-h, h));
                    break;
                case EndMarkerType.TriangleIn:
                case EndMarkerType.TriangleInFilled:
                    Shape(wd, true, type == EndMarkerType.TriangleInFilled, p(0, 0), p(b, h), p(b, -h));
                    break;
                case EndMarkerType.TriangleOut:
                case EndMarkerType.TriangleOutFilled:
                    Shape(wd, true, type == EndMarkerType.TriangleOutFilled, p(0, h), p(b, 0), p(0, -h));
                    break;
                case EndMarkerType.Arrow45:
                    Shape(wd, false, false, p(-h, h), p(0, 0), p(-h, -h));
                    break;
                case EndMarkerType.Arrow10:
                    Shape(wd, false, false, p(-b, t), p(0, 0), p(-b, -t));
                    break;
                case EndMarkerType.ArrowSkewLeft:
                    Shape(wd, false, false, p(0, 0), p(-b, h));
                    break;
                case EndMarkerType.ArrowSkewRight:
                    Shape(wd, false, false, p(0, 0), p(-b, -h));
                    break;
                case EndMarkerType.ArrowFilledNotch:
                    Shape(wd, true, true, p(0, 0), p(-b, h), p(-2 * b / 3, 0), p(-b, -h));
                    break;
                case EndMarkerType.ArrowFilled:
                    Shape(wd, true, true, p(0, 0), p(-b, h), p(-b, -h));
                    break;
            }
        }

        private static void Shape(WorldDraw wd, bool closed, bool filled, params Point3d[] points)
        {
            Point3dCollection pts = new Point3dCollection(points);
            if (filled)
            {
                FillType fill = wd.SubEntityTraits.FillType;
                wd.SubEntityTraits.FillType = FillType.FillAlways;
                wd.Geometry.Polygon(pts);
                wd.SubEntityTraits.FillType = fill;
                return;
            }
            if (closed)
                pts.Add(points[0]);
            for (int i = 1; i < pts.Count; i++)
                wd.Geometry.WorldLine(pts[i - 1], pts[i]);
        }

        private void Circle(WorldDraw wd, Point3d center, double radius, bool filled)
        {
            FillType fill = wd.SubEntityTraits.FillType;
            if (filled)
                wd.SubEntityTraits.FillType = FillType.FillAlways;
            wd.Geometry.Circle(center, radius, BaseEntity.Normal);
            wd.SubEntityTraits.FillType = fill;
        }

        #endregion
    }
}
