/*
 * Wraps a multileader as a textual mark. The mark's position is read from the text location for
 * text content, or from the leader connection point otherwise. It keeps a mark size that is
 * multiplied by the shared overall scale. That position is the only point offered for endpoint
 * snapping.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace Telrarex.Entities
{
    public class TextualMark : MLeaderWrapper, ITextualMark
    {
        #region Private fields
        private double _markSize;
        #endregion

        #region Construction / Destruction
        // Entity construction
        public TextualMark(Entity acadEnt)
            : base(acadEnt)
        {
        }

        public TextualMark(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        {
        }
        #endregion
        #region Public properties
        /// <summary>
        /// Position Mark in OCS
        /// </summary>
        public Point3d MarkPosition
        {
            get
            {
                OnProperty();
                // Text content has a text location of its own. For other content, the connection
                // point is taken on the side facing negative X in the entity's plane.
                if (this.BaseEntity.ContentType == ContentType.MTextContent)
                    return this.BaseEntity.TextLocation;
                else
                    return this.BaseEntity.ConnectionPoint(new Vector3d(((Entity)this.BaseEntity).GetPlane(), Vector2d.XAxis.Negate()));
            }
            set 
            {
                OnProperty();
                // Always writes TextLocation, so for non-text content the value read back may
                // differ from the one set.
                this.BaseEntity.TextLocation = value;
            }
        }
        /// <summary>
        /// Mark size
        /// </summary>
        [XProperty(1040, 12.0)]
        public double MarkSize
        {
            get
            {
                OnProperty();
                return _markSize;
            }
            set
            {
                OnProperty();
                // Zero and negative sizes are refused.
                if (value <= 0.0)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(
                        ErrorStatus.NonPlanarEntity);
                }
                _markSize = value; 
            }
        }
        protected double ScaledMarkSize
        {
            get 
            {
                // For example, a size of 12.0 at scale 0.5 gives 6.0.
                return _markSize * _overallScale;
            }
        }
        #endregion
        #region Public methods
        public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            // Only endpoint snapping yields a point. Other modes add nothing, and the base
            // implementation is not called.
            if (snapMode == ObjectSnapModes.ModeEnd)
            {
                snapPoints.Add(MarkPosition);
            }
        }
        #endregion
    }
}
