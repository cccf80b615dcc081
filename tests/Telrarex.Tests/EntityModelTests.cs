using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Xunit;

namespace Telrarex.Tests
{
    // The add-in keeps its entities' properties in xdata: a fresh wrapper reads back what SaveXProp wrote.
    public class EntityModelTests
    {
        static T Reopen<T>(Entity entity) where T : EntityWrapper
        {
            AddIn.Add(entity);
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var wrapper = EntityWrapper.GetWrapper((Entity)tr.GetObject(entity.ObjectId, OpenMode.ForRead));
                tr.Commit();
                return Assert.IsType<T>(wrapper);
            }
        }

        [Fact]
        public void MultileaderAndPolylineEntitiesSurviveSaveAndReadBack()
        {
            AddIn.Run("");
            var mark = new NodeMark(new MLeader());
            mark.TextHeightSmall = 1.75;
            mark.SaveXProp();
            Assert.Equal(1.75, Reopen<NodeMark>(mark.BaseEntity).TextHeightSmall);

            var pline = new Polyline();
            pline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pline.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
            var marker = new EndMarker(pline) { StartType = EndMarkerType.HookLeft, A1 = 4.5 };
            marker.SaveXProp();
            var back = Reopen<EndMarker>(pline);
            Assert.Equal(EndMarkerType.HookLeft, back.StartType);
            Assert.Equal(4.5, back.A1);
            Assert.Equal(EndMarkerType.Simple, back.EndType);
        }
    }
}
