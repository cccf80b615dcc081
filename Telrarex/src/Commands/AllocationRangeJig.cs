using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Telrarex.Helpers;

namespace Telrarex.Commands
{
    /// <summary>
    /// Two-step allocation range jig on a point of a curve. The range is a two-vertex polyline
    /// from the point one unit along the offset direction; step 0 drags the first boundary, step 1
    /// the second. A boundary is the distance of the cursor from the point along the direction.
    /// </summary>
    internal class AllocationRangeJig : DrawJig
    {
        private Point3d _basePoint;
        private Vector3d _direction;
        private int _step;
        private Polyline _pline;
        private AllocationRange _range;

        public AllocationRangeJig(Point3d basePoint, Vector3d direction, Plane plane, double scale)
        {
            _basePoint = basePoint;
            _direction = direction.GetNormal();

            _pline = new Polyline();
            _pline.SetDatabaseDefaults();
            _pline.Normal = plane.Normal;
            _pline.Elevation = (basePoint - Point3d.Origin).DotProduct(plane.Normal);
            _pline.AddVertexAt(0, PolylineHelper.Convert3dPoint(_pline, basePoint), 0, 0, 0);
            _pline.AddVertexAt(1, PolylineHelper.Convert3dPoint(_pline, basePoint + _direction), 0, 0, 0);

            _range = new AllocationRange(_pline);
            _range.SetToDefault();
            _range.OverallScale = scale;
            // The second bar stays hidden until the second boundary is dragged.
            _range.FirstBoundary = 0;
            _range.SecondBoundary = 0;
            _range.SaveXProp();
        }

        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions(_step == 0 ?
                Properties.Resources.EnterFirstBoundaryPoint : Properties.Resources.EnterSecondBoundaryPoint);
            jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates;
            jigOpts.BasePoint = _basePoint;
            jigOpts.UseBasePoint = true;
            PromptPointResult ppr = prompts.AcquirePoint(jigOpts);
            if (ppr.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;

            // Only the component along the direction counts; a sideways move changes nothing.
            double boundary = (ppr.Value - _basePoint).DotProduct(_direction);
            double current = _step == 0 ? _range.FirstBoundary : _range.SecondBoundary;
            if (boundary == current)
                return SamplerStatus.NoChange;
            if (_step == 0)
                _range.FirstBoundary = boundary;
            else
                _range.SecondBoundary = boundary;
            _range.SaveXProp();
            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            return _range.WorldDraw(draw);
        }

        /// <summary>
        /// The polyline of the range, not yet in the drawing.
        /// </summary>
        public Entity GetBaseEntity()
        {
            return _pline;
        }

        /// <summary>
        /// The range over the jig's polyline, with the boundaries, scale and style the jig stored.
        /// </summary>
        public AllocationRange GetAllocationRange(Entity baseEntity)
        {
            return new AllocationRange(baseEntity);
        }
    }
}
