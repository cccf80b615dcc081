// Stand-in for the host's API (Autodesk.AutoCAD.GraphicsInterface): not the real host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum FillType { FillAlways = 1, FillNever = 2 }
    public enum RegenType { InvalidRegenType = 0, StandardDisplay = 2, HideOrShadeCommand = 3, ShadedDisplay = 4, ForExplode = 5, SaveWorldDrawForProxy = 6 }
    public enum ArcType { ArcSimple = 0, ArcSector = 1, ArcChord = 2 }

    /// <summary>Stand-in only: one primitive drawn through a Geometry, in world coordinates, with the traits
    /// in force when it was drawn.</summary>
    public sealed class DrawnPrimitive
    {
        public string Kind { get; internal set; }
        public Point3d[] Points { get; internal set; } = new Point3d[0];
        public string Text { get; internal set; }
        public double Size { get; internal set; }
        public Vector3d Normal { get; internal set; }
        public short ColorIndex { get; internal set; }
        public EntityColor Color { get; internal set; }
        public FillType FillType { get; internal set; }
        public ObjectId Layer { get; internal set; }
        public ObjectId LineType { get; internal set; }
        public long SelectionMarker { get; internal set; }

        internal static string F(double d) => Math.Round(d, 6).ToString("0.######", CultureInfo.InvariantCulture);
        internal static string F(Point3d p) => F(p.X) + "," + F(p.Y) + "," + F(p.Z);

        public override string ToString()
        {
            var sb = new StringBuilder(Kind);
            foreach (var p in Points) sb.Append(' ').Append(F(p));
            if (Kind == "circle" || Kind == "arc") sb.Append(" r=").Append(F(Size));
            if (Kind == "text") sb.Append(" h=").Append(F(Size)).Append(" \"").Append(Text).Append('"');
            var c = Color;
            sb.Append(" color=").Append(c.IsByColor ? c.Red + "," + c.Green + "," + c.Blue : c.IsByLayer ? "bylayer" : c.IsByBlock ? "byblock" : ColorIndex.ToString(CultureInfo.InvariantCulture));
            if (FillType == FillType.FillAlways) sb.Append(" filled");
            return sb.ToString();
        }
    }

    /// <summary>Stand-in only: makes recording WorldDraw/ViewportDraw objects and draws drawables into them
    /// (the host's REGEN, jigs and grips use it). Nothing is rendered.</summary>
    public static class DrawRecorder
    {
        /// <summary>Viewport scale of the stand-in's single view, used by Viewport.GetNumPixelsInUnitSquare.</summary>
        public static double PixelsPerUnit { get; set; } = 10.0;

        public static WorldDraw NewWorldDraw(Database db = null, bool isDragging = false) => new DrawState(db, isDragging).World;
        public static ViewportDraw NewViewportDraw(Database db = null, bool isDragging = false) => new DrawState(db, isDragging).Viewport;

        /// <summary>Draws like the host: SetAttributes, WorldDraw, and ViewportDraw when WorldDraw returns false.</summary>
        public static List<DrawnPrimitive> Draw(Drawable drawable, Database db = null, bool isDragging = false)
        {
            var st = new DrawState(db ?? (drawable as DBObject)?.Database, isDragging);
            st.DrawNested(drawable);
            return st.Primitives;
        }
    }

    internal sealed class DrawState
    {
        public readonly List<DrawnPrimitive> Primitives = new List<DrawnPrimitive>();
        public readonly Stack<Matrix3d> Transforms = new Stack<Matrix3d>();
        public readonly DrawableTraits Traits = new DrawableTraits();
        public readonly WorldDraw World;
        public readonly ViewportDraw Viewport;
        public readonly Context Context;
        public readonly bool Dragging;
        public Matrix3d Current = Matrix3d.Identity;

        public DrawState(Database db, bool dragging)
        {
            Dragging = dragging;
            Context = new Context(db);
            World = new WorldDraw(this);
            Viewport = new ViewportDraw(this);
        }

        public void Add(string kind, IEnumerable<Point3d> pts, string text = null, double size = 0, Vector3d? normal = null)
        {
            var m = Current;
            double scale = size;
            if (size != 0)
            {
                var n = normal ?? Vector3d.ZAxis;
                scale = size * n.GetPerpendicularVector().TransformBy(m).Length;
            }
            Primitives.Add(new DrawnPrimitive
            {
                Kind = kind, Points = pts.Select(p => p.TransformBy(m)).ToArray(), Text = text, Size = scale,
                Normal = (normal ?? Vector3d.ZAxis).TransformBy(m), ColorIndex = Traits.Color, Color = Traits.TrueColor, FillType = Traits.FillType,
                Layer = Traits.Layer, LineType = Traits.LineType, SelectionMarker = Traits.SelectionMarker.ToInt64()
            });
        }

        public bool DrawNested(Drawable d)
        {
            if (d == null) return false;
            var saved = Traits.Save();
            try
            {
                d.SetAttributes(Traits);
                if (!d.WorldDraw(World)) d.ViewportDraw(Viewport);
            }
            finally { Traits.Restore(saved); }
            return true;
        }
    }

    public abstract class CommonDraw : RXObject
    {
        internal readonly DrawState State;
        internal CommonDraw(DrawState st) { State = st; }

        public abstract Geometry RawGeometry { get; }
        public SubEntityTraits SubEntityTraits => State.Traits;
        public Context Context => State.Context;
        public bool IsDragging => State.Dragging;
        public RegenType RegenType => RegenType.StandardDisplay;
        /// <summary>Stand-in only: everything drawn so far into this recording.</summary>
        public List<DrawnPrimitive> Primitives => State.Primitives;
    }

    public class WorldDraw : CommonDraw
    {
        private readonly WorldGeometry _geometry;
        internal WorldDraw(DrawState st) : base(st) { _geometry = new WorldGeometry(st); }
        public WorldGeometry Geometry => _geometry;
        public override Geometry RawGeometry => _geometry;
    }

    public class ViewportDraw : CommonDraw
    {
        private readonly ViewportGeometry _geometry;
        private readonly Viewport _viewport = new Viewport();
        internal ViewportDraw(DrawState st) : base(st) { _geometry = new ViewportGeometry(st); }
        public ViewportGeometry Geometry => _geometry;
        public override Geometry RawGeometry => _geometry;
        public Viewport Viewport => _viewport;
    }

    public class Context : RXObject
    {
        private readonly Database _db;
        internal Context(Database db) { _db = db; }
        public Database Database => _db;
        public bool IsPlotGeneration => false;
    }

    /// <summary>The stand-in's one plan view: looking down -Z, DrawRecorder.PixelsPerUnit pixels per unit.</summary>
    public class Viewport : RXObject
    {
        internal Viewport() { }
        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(DrawRecorder.PixelsPerUnit, DrawRecorder.PixelsPerUnit);
    }

    public abstract class Geometry : RXObject
    {
        internal readonly DrawState State;
        internal Geometry(DrawState st) { State = st; }

        public bool PushModelTransform(Matrix3d matrix)
        {
            State.Transforms.Push(State.Current);
            State.Current = State.Current * matrix;
            return true;
        }

        public bool PopModelTransform()
        {
            if (State.Transforms.Count == 0) return false;
            State.Current = State.Transforms.Pop();
            return true;
        }

        public bool Circle(Point3d center, double radius, Vector3d normal)
        {
            State.Add("circle", new[] { center }, null, radius, normal);
            return false;
        }

        public bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType)
        {
            var s = center + startVector.GetNormal() * radius;
            var e = center + startVector.GetNormal().RotateBy(sweepAngle, normal) * radius;
            State.Add("arc", new[] { center, s, e }, null, radius, normal);
            return false;
        }

        public bool CircularArc(Point3d startPoint, Point3d pointOnArc, Point3d endPoint, ArcType arcType)
        {
            var arc = new CircularArc3d(startPoint, pointOnArc, endPoint);
            State.Add("arc", new[] { arc.Center, startPoint, endPoint }, null, arc.Radius, arc.Normal);
            return false;
        }

        public bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker)
        {
            State.Add("polyline", points.Cast<Point3d>(), null, 0, normal);
            return false;
        }

        public bool Polygon(Point3dCollection points)
        {
            State.Add("polygon", points.Cast<Point3d>());
            return false;
        }

        public bool WorldLine(Point3d startPoint, Point3d endPoint)
        {
            State.Add("polyline", new[] { startPoint, endPoint });
            return false;
        }

        public bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message)
        {
            State.Add("text", new[] { position, position + direction.GetNormal() }, message, height, normal);
            return false;
        }

        public bool Draw(Drawable value) => State.DrawNested(value);
    }

    public class WorldGeometry : Geometry
    {
        internal WorldGeometry(DrawState st) : base(st) { }
    }

    public class ViewportGeometry : Geometry
    {
        internal ViewportGeometry(DrawState st) : base(st) { }
    }

    public class Fill : RXObject
    {
    }

    public class SubEntityTraits : RXObject
    {
        internal SubEntityTraits() { }
        private short _color = 7;
        private EntityColor _trueColor = new EntityColor(ColorMethod.ByAci, 7);

        public short Color { get => _color; set { _color = value; _trueColor = new EntityColor(value == 256 ? ColorMethod.ByLayer : value == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, value); } }
        public EntityColor TrueColor { get => _trueColor; set { _trueColor = value; _color = value.ColorIndex; } }
        public ObjectId Layer { get; set; }
        public ObjectId LineType { get; set; }
        public double LineTypeScale { get; set; } = 1.0;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public double Thickness { get; set; }
        public FillType FillType { get; set; } = FillType.FillNever;
        public Fill Fill { get; set; }
        public Transparency Transparency { get; set; }
        public IntPtr SelectionMarker { get; set; }
        public void SetSelectionMarker(IntPtr marker) { SelectionMarker = marker; }
        public void SetSelectionMarker(long marker) { SelectionMarker = new IntPtr(marker); }

        internal object[] Save() => new object[] { _color, _trueColor, Layer, LineType, LineTypeScale, LineWeight, Thickness, FillType, Fill, Transparency, SelectionMarker };
        internal void Restore(object[] s)
        {
            _color = (short)s[0]; _trueColor = (EntityColor)s[1]; Layer = (ObjectId)s[2]; LineType = (ObjectId)s[3]; LineTypeScale = (double)s[4];
            LineWeight = (LineWeight)s[5]; Thickness = (double)s[6]; FillType = (FillType)s[7]; Fill = (Fill)s[8]; Transparency = (Transparency)s[9]; SelectionMarker = (IntPtr)s[10];
        }
    }

    public class DrawableTraits : SubEntityTraits
    {
        internal DrawableTraits() { }
        /// <summary>Takes the entity's own display properties, as the host does before drawing it.</summary>
        public void SetupForEntity(Entity entity)
        {
            TrueColor = entity.EntityColor;
            Layer = entity.LayerId;
            LineType = entity.LinetypeId;
            LineTypeScale = entity.LinetypeScale;
            LineWeight = entity.LineWeight;
            Transparency = entity.Transparency;
        }
    }
}
