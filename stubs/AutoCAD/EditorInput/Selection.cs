// Stand-in for the host's API (Autodesk.AutoCAD.EditorInput): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
        /// <summary>Objects are picked by handle, not on screen, so no subentity marker is known.</summary>
        public IntPtr GraphicsSystemMarkerPtr => IntPtr.Zero;
    }

    public abstract class SelectionSet : IEnumerable
    {
        public abstract int Count { get; }
        public abstract SelectedObject this[int index] { get; }
        public abstract ObjectId[] GetObjectIds();
        public abstract IEnumerator GetEnumerator();
        internal static SelectionSet FromObjectIds(ObjectId[] ids) => new ListSelectionSet(ids);
    }

    sealed class ListSelectionSet : SelectionSet
    {
        readonly List<SelectedObject> items;
        public ListSelectionSet(IEnumerable<ObjectId> ids) { items = ids.Select(id => new SelectedObject(id)).ToList(); }
        public override int Count => items.Count;
        public override SelectedObject this[int index] => items[index];
        public override ObjectId[] GetObjectIds() => items.Select(i => i.ObjectId).ToArray();
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);
    public delegate void SelectionRemovedEventHandler(object sender, SelectionRemovedEventArgs e);

    public sealed class SelectionAddedEventArgs : EventArgs
    {
        internal SelectionAddedEventArgs(SelectionSet selection, SelectionSet added) { Selection = selection; AddedObjects = added; }
        public SelectionSet Selection { get; }
        public SelectionSet AddedObjects { get; }
    }

    public sealed class SelectionRemovedEventArgs : EventArgs
    {
        internal SelectionRemovedEventArgs(SelectionSet selection, SelectionSet removed) { Selection = selection; RemovedObjects = removed; }
        public SelectionSet Selection { get; }
        public SelectionSet RemovedObjects { get; }
    }

    [Flags]
    public enum ObjectSnapMasks { End = 1, Middle = 2, Center = 4, Node = 8, Quadrant = 16, Intersection = 32, Insertion = 64, Perpendicular = 128, Tangent = 256, Near = 512 }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public sealed class InputPointContext
    {
        readonly FullSubentityPath[] keyPointEntities;
        internal InputPointContext(Geometry.Point3d raw, Geometry.Point3d snapped, ObjectSnapMasks mask, FullSubentityPath[] keyPointEntities, GraphicsInterface.ViewportDraw drawContext)
        { RawPoint = raw; ObjectSnappedPoint = snapped; ObjectSnapMask = mask; this.keyPointEntities = keyPointEntities; DrawContext = drawContext; }
        public Geometry.Point3d RawPoint { get; }
        public Geometry.Point3d ObjectSnappedPoint { get; }
        public ObjectSnapMasks ObjectSnapMask { get; }
        /// <summary>The entities whose object snap point the input point is (see Host.SnapAt).</summary>
        public FullSubentityPath[] GetKeyPointEntities() => (FullSubentityPath[])keyPointEntities.Clone();
        /// <summary>The stand-in's one view (see DrawRecorder.PixelsPerUnit).</summary>
        public GraphicsInterface.ViewportDraw DrawContext { get; }
    }

    public sealed class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
    }
}
