// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): not the real host.
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum GripStatus { GripsDone = 0, GripsToBeDeleted = 1, DimensionDataToBeDeleted = 2, GripStart = 3, GripEnd = 4, GripAbort = 5 }
    [Flags] public enum GetGripPointsFlags { GripPointsOnly = 1, CheckDimensionGrips = 2, DynamicDimensionRequired = 4, DynamicDimensionAsGrips = 8 }
    [Flags] public enum MoveGripPointsFlags { Polar = 1, Osnapped = 2, DynamicDimensionRequired = 4, DynamicDimensionAsGrips = 8 }
    public enum ObjectSnapModes
    {
        ModeEnd = 1, ModeMid = 2, ModeCenter = 3, ModeNode = 4, ModeQuad = 5, ModeIns = 6, ModePerp = 7, ModeTangent = 8,
        ModeNear = 9, ModeApparentIntersection = 10, ModeParallel = 11, ModeStart = 12, ModeIntersection = 13,
    }

    /// <summary>A grip of an entity. The native block (UnmanagedObject) keeps, at offset 24, a pointer to the
    /// alternate base point (three doubles) or zero, as the host's grip object does.</summary>
    public class GripData : RXObject
    {
        public enum ReturnValue { Success = 0, Failure = 1, NoRedrawGrip = 2, GripHotToWarm = 3, GetNewGripPoints = 4 }
        public enum DrawType { WarmGrip = 0, HoverGrip = 1, HotGrip = 2, DragImageGrip = 3 }
        [Flags] public enum Context { None = 0, SharedGrip = 1 }
        public enum Status { GripStart = 0, GripEnd = 1, GripAbort = 2, Stretch = 3, Move = 4, Rotate = 5, Scale = 6, Mirror = 7, DimFocusChanged = 8, PreGripStart = 9, GripDataToBeDeleted = 10 }

        private const int AltBaseOffset = 24;
        private IntPtr _altBlock;

        public GripData() { }

        public Point3d GripPoint { get; set; }
        public IntPtr AppData { get; set; }
        public bool RubberBandLineDisabled { get; set; }
        public bool SkipWhenShared { get; set; }
        public string ToolTip { get; set; }

        public Point3d? AlternateBasePoint
        {
            get
            {
                IntPtr p = Marshal.ReadIntPtr(UnmanagedObject, AltBaseOffset);
                if (p == IntPtr.Zero) return null;
                var d = new double[3];
                Marshal.Copy(p, d, 0, 3);
                return new Point3d(d[0], d[1], d[2]);
            }
            set
            {
                if (value.HasValue)
                {
                    if (_altBlock == IntPtr.Zero) _altBlock = Marshal.AllocHGlobal(3 * sizeof(double));
                    Marshal.Copy(new[] { value.Value.X, value.Value.Y, value.Value.Z }, 0, _altBlock, 3);
                    Marshal.WriteIntPtr(UnmanagedObject, AltBaseOffset, _altBlock);
                }
                else if (!IsDisposed) Marshal.WriteIntPtr(UnmanagedObject, AltBaseOffset, IntPtr.Zero);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_altBlock != IntPtr.Zero) { Marshal.FreeHGlobal(_altBlock); _altBlock = IntPtr.Zero; }
        }

        /// <summary>Draws the grip; false lets the host draw its standard square.</summary>
        public virtual bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels) => false;
        public virtual ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags) => ReturnValue.Success;
        public virtual void OnGripStatusChanged(ObjectId entityId, Status newStatus) { }
    }

    public sealed class GripDataCollection : Collection<GripData>, IDisposable
    {
        public GripDataCollection() { }
        public void Dispose() { }
    }
}
