/*
 * Hides a grip unless the drawing's current annotation scale matches the grip's own scale, and
 * otherwise defers to the base square grip. The test leans toward showing the grip: a non-positive
 * scale, a missing database, or a missing scale context all count as visible.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Telrarex.GripPoints
{
    /// <summary>
    /// Grip c аннотированием. Видимость зависит от текущего масштаба аннотаций.
    /// </summary>
    internal class TelrarexAnnoGripData : TelrarexGripData
    {
        private double _annoScale;
        private bool _isDefaultScale;
        private List<double> _extraAnnoScales;

        public double AnnoScale
        {
            get { return _annoScale; }
            set { _annoScale = value; }
        }

        public bool IsDefaultScale
        {
            get { return _isDefaultScale; }
            set { _isDefaultScale = value; }
        }

        public List<double> ExtraAnnoScales
        {
            get { return _extraAnnoScales; }
            set { _extraAnnoScales = value; }
        }

        /// <summary>
        /// With AnnoScale 0.5, a current scale of 0.5 shows the grip and 1.0 hides it. A
        /// default-scale grip with ANNOALLVISIBLE at 1 stays visible at any current scale not
        /// listed in ExtraAnnoScales.
        /// </summary>
        private bool IsVisibleInCurrentScale(Database db)
        {
            if (AnnoScale <= 0 || db == null)
            {
                return true;
            }

            var annoScales = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
            if (annoScales == null)
            {
                return true;
            }

            AnnotationScale scale = annoScales.CurrentContext as AnnotationScale;
            if (scale == null)
            {
                return true;
            }

            if (IsDefaultScale && (short) Application.GetSystemVariable("ANNOALLVISIBLE") == 1)
            {
                // Contains compares scales exactly, while the final match allows a tolerance of
                // 1e-10.
                if (ExtraAnnoScales == null || !ExtraAnnoScales.Contains(scale.Scale))
                {
                    return true;
                }
            }

            const double tolerance = 1e-10;
            return System.Math.Abs(scale.Scale - AnnoScale) < tolerance;
        }

        public override bool ViewportDraw(ViewportDraw VD, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
        {
            // Falls back to the drawing context's database when the entity id yields none.
            Database db = entityId.Database ?? VD.Context.Database;
            if(!IsVisibleInCurrentScale(db))
            {
                // Returning true without drawing hides the grip at other annotation scales.
                return true;
            }
            return base.ViewportDraw(VD, entityId, type, imageGripPoint, gripSizeInPixels);
        }
    }
}
