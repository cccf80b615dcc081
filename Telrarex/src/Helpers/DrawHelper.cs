/*
 * Helpers for drawing AutoCAD entities through a draw context and for building Solid entities.
 * DrawAction and DrawDisposeAction turn a CommonDraw into a per-entity callback, so callers can
 * draw many entities without testing the context type each time. CreateSolid builds one filled 3-
 * or 4-sided Solid from points given in order around its edge.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Telrarex.Helpers
{
    class DrawHelper
    {
        /// <summary>
        /// Return dynamic draw method for entities.
        /// </summary>
        /// <example>Entity.DrawWorld... etc</example>
        /// <param name="cd"></param>
        /// <returns></returns>
        public static Action<Entity> DrawAction(CommonDraw cd)
        {
            // The runtime type of the context picks the draw call, and the returned closure keeps
            // the cast context for every entity it is applied to.
            if (cd is WorldDraw)
            {
                var wd = (WorldDraw)cd;
                return E => E.WorldDraw(wd);
            }
            else if (cd is ViewportDraw)
            {
                var vd = (ViewportDraw)cd;
                return E => E.ViewportDraw(vd);
            }
            // Any other CommonDraw type gets a no-op, so the result can always be invoked.
            return E => { };
        }

        /// <summary>
        /// Return dynamic draw method for entities.
        /// </summary>
        /// <example>Entity.DrawWorld... etc</example>
        /// <param name="cd"></param>
        /// <returns></returns>
        public static Action<Entity> DrawDisposeAction(CommonDraw cd)
        {
            // Every entity is disposed straight after it is drawn, so this suits temporary
            // entities made only for display and must not be given ones used later.
            if (cd is WorldDraw)
            {
                var wd = (WorldDraw)cd;
                return E =>
                {
                    E.WorldDraw(wd);
                    E.Dispose();
                };
            }
            else if (cd is ViewportDraw)
            {
                var vd = (ViewportDraw)cd;
                return E =>
                {
                    E.ViewportDraw(vd);
                    E.Dispose();
                };
            }
            // The fallback still disposes, so each entity passed in is released whatever the
            // context type.
            return E => E.Dispose();
        }

        /// <summary>
        /// Creates a solid entity with 3 or 4 given points 
        /// </summary>
        /// <param name="Points">3 or 4 points</param>
        /// <returns>Solid entity</returns>
        public static Solid CreateSolid(params Point3d[] Points)
        {
            // Fewer than 3 or more than 4 points throws InvalidInput before any entity is created.
            if (Points.Length < 3 || Points.Length > 4)
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            Vector3d normal;
            Solid solid;
            Vector3d v1 = Points[1] - Points[0];
            // The normal is (P1-P0)x(P2-P1). For (0,0),(1,0),(1,1) that is (1,0,0)x(0,1,0) =
            // (0,0,1), so counter-clockwise points give +Z.
            v1 = v1.CrossProduct(Points[2] - Points[1]);
            normal = v1.GetNormal();
            solid = new Solid();
            solid.Normal = normal;
            solid.SetPointAt(0, Points[0]);
            solid.SetPointAt(1, Points[1]);
            // A Solid stores its last two corners swapped against edge order. Square
            // (0,0),(1,0),(1,1),(0,1) is stored as (0,0),(1,0),(0,1),(1,1). With 3 points, corners
            // 2 and 3 are both P2, which gives a triangle.
            solid.SetPointAt(2, Points.Length > 3 ? Points[3] : Points[2]);
            solid.SetPointAt(3, Points[2]);
            return solid;
        }
    }
}
