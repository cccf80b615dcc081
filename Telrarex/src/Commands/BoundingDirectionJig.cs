/*
 * Sets a bounding form's stripe direction and look direction from a dragged cursor point. The jig
 * drags the form's base entity. Sampler reads each cursor point and flips and saves the form's
 * StripeDirection when a probe from one segment's midpoint to the point crosses that segment.
 * Update then asks the form whether its look direction must be inverted for the same point. Both
 * methods save their changes through SaveXProp at once, so the form already holds the last chosen
 * state when the drag ends.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Telrarex.Helpers;

namespace Telrarex.Commands
{
    internal class BoundingDirectionJig : EntityJig
    {
        private BoundingForm _boundingForm;
        private Point3d _currentPoint = Point3d.Origin;
        private JigPromptPointOptions _promptOptions;

        public BoundingDirectionJig(BoundingForm boundingForm, JigPromptPointOptions promptOptions)
            : base(boundingForm.BaseEntity)
        {
            _boundingForm = boundingForm;
            // Seeding with the first vertex makes a cursor still resting on that vertex yield
            // NoChange.
            _currentPoint = _boundingForm.BaseEntity.GetPoint3dAt(0);
            _promptOptions = promptOptions;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult ppr = prompts.AcquirePoint(_promptOptions);
            bool isBadPointForSegment = false;
            if (ppr.Status == PromptStatus.OK)
            {
                if (_currentPoint.IsEqualTo(ppr.Value))
                    return SamplerStatus.NoChange;

                _currentPoint = ppr.Value;

                Curve2d segment;
                // Only the segment whose index GetSegment returns for argument 0 is tested; no
                // other segment affects the choice.
                int segIndex = PolylineHelper.GetSegment(_boundingForm.BaseEntity, 0, out segment);
                SegmentType segType = _boundingForm.BaseEntity.GetSegmentType(segIndex);
                if (segType == SegmentType.Arc)
                {
                    CircularArc3d arc = _boundingForm.BaseEntity.GetArcSegmentAt(segIndex);
                    // An arc is tested through its chord: d and the probe start are built from the
                    // chord, but the intersection is taken with the arc itself.
                    var lineSeg = new LineSegment3d(arc.StartPoint, arc.EndPoint);
                    Vector3d d;
                    d = -lineSeg.Direction.CrossProduct(_boundingForm.BaseEntity.Normal) * _boundingForm.StripeDirection;

                    Vector3d v = _currentPoint - (lineSeg.MidPoint - d);
                    Point3d[] ipts = arc.IntersectWith(new LineSegment3d(lineSeg.MidPoint - d, v));
                    if (ipts != null && ipts.Length > 0)
                        isBadPointForSegment = true;
                }
                else if (segType == SegmentType.Line)
                {
                    LineSegment3d lineSeg = _boundingForm.BaseEntity.GetLineSegmentAt(segIndex);

                    Vector3d d;
                    // d is the in-plane perpendicular of the segment scaled by StripeDirection,
                    // and the probe runs from the midpoint minus d to the cursor. Example: segment
                    // (0,0)-(10,0), normal Z, StripeDirection 1 gives d=(0,1,0) and start (5,-1);
                    // cursor (5,3) crosses at (5,0), so the direction flips to -1. With -1,
                    // d=(0,-1,0) and start (5,1), and cursor (5,4) no longer crosses.
                    d = -lineSeg.Direction.CrossProduct(_boundingForm.BaseEntity.Normal) * _boundingForm.StripeDirection;

                    Vector3d v = _currentPoint - (lineSeg.MidPoint - d);

                    Point3d[] ipts = lineSeg.IntersectWith(new LineSegment3d(lineSeg.MidPoint - d, v));
                    if (ipts != null && ipts.Length > 0)
                        isBadPointForSegment = true;
                }

                if (isBadPointForSegment)
                {
                    // Flipping and saving inside Sampler means the next sample is tested against
                    // the new direction, so the stripe side follows the cursor back and forth.
                    _boundingForm.StripeDirection = -_boundingForm.StripeDirection;
                    _boundingForm.SaveXProp();
                }

                // OK is returned whether or not a flip happened, because the point itself moved.
                return SamplerStatus.OK;
            }
            else
            {
                // Any status other than OK ends the drag as cancelled.
                return SamplerStatus.Cancel;
            }
        }

        protected override bool Update()
        {
            // Update reports true only when it inverted and saved the look direction.
            if (_boundingForm.NeedChangeLookDirectionForPoint(_currentPoint))
            {
                _boundingForm.InvertLookDirection();
                _boundingForm.SaveXProp();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
