using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Common;
using Telrarex.Entities;
using Xunit;

namespace Telrarex.Tests
{
    // The handlers the add-in hands the host (overrules, database events, context menus, proxies), reached
    // through the host's own commands on entities made by the add-in's commands, beside a plain host entity.
    public class HandlerTests
    {
        const string MarkScript = "sibNodeMark\n10,10\n\n";
        const string WeldScript = "sibWeldJoint\nok\n30,10\n30,30\n50,40\n^C\n^C\n";

        static ObjectId AddPlain(Entity ent)
        {
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(AddIn.Db), OpenMode.ForWrite);
                var id = ms.AppendEntity(ent);
                tr.AddNewlyCreatedDBObject(ent, true);
                tr.Commit();
                return id;
            }
        }

        static T Wrapper<T>() where T : EntityWrapper
            => AddIn.ModelSpace<Entity>().Select(EntityWrapper.GetWrapper).OfType<T>().Single();

        [Fact]
        public void RegenDrawsTheAddInsEntitiesThemselvesAndPlainOnesAsTheyAre()
        {
            AddIn.Run(MarkScript + WeldScript);
            AddPlain(new Circle(new Point3d(0, 0, 0), Vector3d.ZAxis, 2));
            var output = AddIn.Continue("REGEN\n");
            Assert.Contains("circle 10,10,0 r=6 color=bylayer", output);
            Assert.Matches("h=3.5 \"\\d+\"", output);
            Assert.True(int.Parse(Regex.Match(output, @"POLYLINE \w+: (\d+) primitive").Groups[1].Value) > 1);
            Assert.Matches(@"CIRCLE \w+: 1 primitive\(s\)\s+circle 0,0,0 r=2 ", output);
        }

        [Fact]
        public void GripsMoveTheMarkAndTheWeldJointsSideGripFlipsItsStripes()
        {
            AddIn.Run(MarkScript + "GRIPMOVE\nlast\n0\n15,12\n");
            Assert.Equal(new Point3d(15, 12, 0), Wrapper<NodeMark>().MarkPosition);

            var output = AddIn.Run(WeldScript + "GRIPS\nlast\nGRIPMOVE\nlast\n6\nGRIPS\nlast\n");
            // The vertex grips are the host's own; the side grip draws its two arrows.
            Assert.Contains("grip 0: 30,10,0\n", output);
            Assert.Contains("grip 6: 39.105573,36.788854,0  drawn: polygon/7, polygon/7, polygon/7, polygon/7", output);
            Assert.Contains("grip 6: 40.894427,33.211146,0", output);

            AddPlain(new Line(Point3d.Origin, new Point3d(10, 0, 0)));
            AddIn.Continue("GRIPMOVE\nlast\n0\n0,5\n");
            Assert.Equal(new Point3d(0, 5, 0), AddIn.ModelSpace<Line>().Single().StartPoint);
        }

        [Fact]
        public void MovingTheDirectionGripOfAHoleTurnsItAndLeavesItsCentre()
        {
            AddIn.Run("sibHoleFilling\n10,10\n\nGRIPMOVE\nlast\n1\n10,30\n");
            var hole = Wrapper<HoleFilling>();
            Assert.Equal(new Point3d(10, 10, 0), hole.Position);
            Assert.Equal(new Point3d(0, 1, 0), hole.Direction);
        }

        [Fact]
        public void MoveAndRotateCarryTheAddInsEntitiesAndPlainOnes()
        {
            AddIn.Run(MarkScript + WeldScript);
            AddPlain(new Circle(new Point3d(1, 0, 0), Vector3d.ZAxis, 2));
            AddIn.Continue("MOVE\nall\n0,0\n5,0\nROTATE\nall\n0,0\n90\n");
            Assert.True(Wrapper<NodeMark>().MarkPosition.IsEqualTo(new Point3d(-10, 15, 0)));
            Assert.True(Wrapper<WeldJoint>().BaseEntity.StartPoint.IsEqualTo(new Point3d(-10, 35, 0)));
            Assert.True(AddIn.ModelSpace<Circle>().Single().Center.IsEqualTo(new Point3d(0, 6, 0)));
        }

        [Fact]
        public void ScalingFoldsTheScaleIntoOverallScaleOnce()
        {
            AddIn.Run(MarkScript);
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var ml = (MLeader)tr.GetObject(AddIn.ModelSpace<MLeader>().Single().ObjectId, OpenMode.ForWrite);
                ml.TransformBy(Matrix3d.Scaling(2, new Point3d(10, 10, 0)));
                tr.Commit();
            }
            Assert.Equal(2, Wrapper<NodeMark>().OverallScale);
            var output = AddIn.Continue("REGEN\n");
            Assert.Contains("circle 10,10,0 r=12 color=bylayer", output);
            Assert.Matches("h=7 \"\\d+\"", output);
        }

        [Fact]
        public void CopyMakesWrappedCopiesAndAViewLabelCopyTakesTheNextLetter()
        {
            AddIn.Run(MarkScript + "COPY\nlast\n0,0\n100,0\n");
            var marks = AddIn.ModelSpace<MLeader>().Select(m => (NodeMark)EntityWrapper.GetWrapper(m)).ToArray();
            Assert.Equal(new[] { 10.0, 110.0 }, marks.Select(m => m.MarkPosition.X));
            Assert.Equal(marks[0].NodeName, marks[1].NodeName);

            AddIn.Run("sibViewLabel\n10,10\n\nCOPY\nlast\n0,0\n10,0\n");
            var labels = AddIn.ModelSpace<DBText>().Select(t => t.TextString).ToArray();
            Assert.Equal(2, labels.Length);
            Assert.NotEqual(labels[0], labels[1]);
        }

        [Fact]
        public void ExplodeLeavesThePlainPiecesOfTheMarkAndTheWeldJoint()
        {
            AddIn.Run(MarkScript + "EXPLODE\nlast\n");
            var pieces = AddIn.ModelSpace<Entity>();
            Assert.Equal(new[] { "Circle", "DBText" }, pieces.Select(p => p.GetType().Name).OrderBy(n => n));
            Assert.All(pieces, p => Assert.Null(p.GetXDataForApplication(TelrarexApp.AppName)));

            AddIn.Run(WeldScript + "EXPLODE\nlast\n");
            Assert.Empty(AddIn.ModelSpace<Entity>().Where(e => EntityWrapper.GetWrapper(e) != null));
            Assert.True(AddIn.ModelSpace<Entity>().Length > 1);
        }

        [Fact]
        public void ACopiedGridPlanGetsItsOwnBlockAndAnExplodedOneLeavesAxesOutOfTheGrid()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\nCOPY\nlast\n0,0\n1000,0\n");
            var plans = AddIn.ModelSpace<BlockReference>();
            Assert.IsType<OrthogonalGridPlan>(EntityWrapper.GetWrapper(plans[1]));
            Assert.NotEqual(plans[0].BlockTableRecord, plans[1].BlockTableRecord);

            AddIn.Continue("EXPLODE\nlast\n");
            var pieces = AddIn.ModelSpace<Entity>().Skip(1).ToArray();
            var axes = pieces.Select(EntityWrapper.GetWrapper).OfType<SeparateAxis>().ToArray();
            Assert.NotEmpty(axes);
            Assert.All(axes, a => Assert.False(a.IsInGrid));
        }

        [Fact]
        public void ListListsTheMarksMultileaderAndTheWeldJointsPolyline()
        {
            var output = AddIn.Run(MarkScript + WeldScript + "LIST\nall\n");
            Assert.Contains("MLEADER", output);
            Assert.Contains("at point  X=50  Y=40", output);
            Assert.Contains("Text location: X=10  Y=10", output);
        }

        [Fact]
        public void SnapsAndExtentsOfTheMarkAndTheNodalLeaderComeFromTheirWrappers()
        {
            AddIn.Run(MarkScript + "sibNodalLeader\n60,60\n80,80\n100,90\n\n");
            Point3d[] Snap(Entity e, ObjectSnapModes mode)
            {
                var pts = new Point3dCollection();
                e.GetObjectSnapPoints(mode, System.IntPtr.Zero, Point3d.Origin, Point3d.Origin, Matrix3d.Identity, pts, new IntegerCollection());
                return pts.Cast<Point3d>().ToArray();
            }
            var leaders = AddIn.ModelSpace<MLeader>();
            Assert.Equal(new[] { new Point3d(10, 10, 0) }, Snap(leaders[0], ObjectSnapModes.ModeEnd));
            Assert.Empty(Snap(leaders[0], ObjectSnapModes.ModeIns));
            Assert.Equal(new[] { new Point3d(60, 60, 0) }, Snap(leaders[1], ObjectSnapModes.ModeCenter));
            var box = leaders[1].GeometricExtents;
            Assert.True(box.MinPoint.X <= 60 && box.MaxPoint.X >= 100);
        }

        [Fact]
        public void AnAppendedMarksStyleGoesIntoTheDrawingAndAnEntityOfAnUnknownTypeLosesTheAddInsXData()
        {
            AddIn.Run(MarkScript);
            var style = Wrapper<NodeMark>().StyleId;
            using (var tr = AddIn.Db.TransactionManager.StartOpenCloseTransaction())
            {
                var styles = (DBDictionary)tr.GetObject(Styles.StyleManager.GetStyleDictionaryId(AddIn.Db), OpenMode.ForRead);
                Assert.Contains(styles.Cast<DBDictionaryEntry>(), e => e.Key.Contains(style.ToString()));
            }

            var circle = new Circle(Point3d.Origin, Vector3d.ZAxis, 1);
            circle.XData = new ResultBuffer(new TypedValue(1001, TelrarexApp.RegAppName(AddIn.Db)), new TypedValue(1000, "NoSuchMark"),
                new TypedValue(1071, 256), new TypedValue(1000, ""));
            AddPlain(circle);
            // Xdata of the application name alone is the host's way to remove it: the circle is plain again.
            Assert.Null(AddIn.ModelSpace<Circle>().Single().GetXDataForApplication(TelrarexApp.AppName));
        }

        [Fact]
        public void ANewDrawingGetsTheTemplateStylesWhenTheOptionAsks()
        {
            bool TextStyle(string name)
            {
                using (var tr = AddIn.Db.TransactionManager.StartOpenCloseTransaction())
                    return ((TextStyleTable)tr.GetObject(AddIn.Db.TextStyleTableId, OpenMode.ForRead)).Has(name);
            }
            AddIn.Run("");
            Assert.False(TextStyle("GOST-2.304_Type-B"));
            UserOptions.Instance.AddStylesImmediately = true;
            try { AddIn.Continue("NEW\n"); }
            finally { UserOptions.Instance.AddStylesImmediately = false; }
            Assert.True(TextStyle("GOST-2.304_Type-B"));
        }

        [Fact]
        public void TheTitleBlocksOfAMovedFormatFollowIt()
        {
            AddIn.Run("sibFormat\ntvFormat=101;ok\n500,0\n");
            var format = AddIn.ModelSpace<BlockReference>().Single(r => EntityWrapper.GetWrapper(r) is Format);
            var before = AddIn.ModelSpace<Table>().Select(t => t.Position).ToArray();
            AddIn.Continue("MOVE\n" + format.Handle + "\n0,0\n100,50\n");
            Assert.Equal(before.Select(p => p + new Vector3d(100, 50, 0)), AddIn.ModelSpace<Table>().Select(t => t.Position));
        }

        [Fact]
        public void TheGridPlanMenuEditsAGridPlanAndRefusesAPlainBlockReference()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\n");
            Assert.Contains("Enter option [Horizontalaxisedit/Verticalaxisedit]", AddIn.Continue("SELECT\nlast\nCONTEXTMENU\nEdit grid plan\n^C\n"));

            ObjectId block;
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(AddIn.Db.BlockTableId, OpenMode.ForWrite);
                var btr = new BlockTableRecord { Name = "Plain" };
                block = blocks.Add(btr);
                tr.AddNewlyCreatedDBObject(btr, true);
                tr.Commit();
            }
            AddPlain(new BlockReference(Point3d.Origin, block));
            Assert.Contains("Select a grid plan first.", AddIn.Continue("SELECT\nlast\nCONTEXTMENU\nEdit grid plan\n"));
        }

        [Fact]
        public void AssociatingALeaderWithAPickedPointKeepsTheLinkAndTheLeadersBends()
        {
            AddIn.Run("sibNodalLeader\n10,10\n30,30\n50,40\n\n");
            var circle = AddPlain(new Circle(new Point3d(10, 10, 0), Vector3d.ZAxis, 1));
            var leader = AddIn.ModelSpace<MLeader>().Single().ObjectId;
            var path = new FullSubentityPath(new[] { circle }, SubentityId.Null);
            UI.SnapManager.Associate(leader, new PointRef { Path = path, Point = new Point3d(10, 10, 0) });
            using (var tr = AddIn.Db.TransactionManager.StartOpenCloseTransaction())
            {
                var ml = (MLeader)tr.GetObject(leader, OpenMode.ForRead);
                var dict = (DBDictionary)tr.GetObject(ml.ExtensionDictionary, OpenMode.ForRead);
                var link = ((Xrecord)tr.GetObject(dict.GetAt("TELRAREX_ASSOC_0"), OpenMode.ForRead)).Data.AsArray();
                Assert.Equal(circle, link[0].Value);
                Assert.Equal(new Point3d(50, 40, 0), ml.GetVertex(0, 2));
            }
        }

        [Fact]
        public void SaveWritesTheAddInsEntitiesAsProxiesWhenTheOptionAsksAndUnwrapsThemAfterwards()
        {
            var file = Path.Combine(Path.GetTempPath(), "telrarex-handlers.dwg");
            AddIn.Run(MarkScript);
            AddPlain(new Circle(Point3d.Origin, Vector3d.ZAxis, 1));
            var handle = AddIn.ModelSpace<MLeader>().Single().Handle.ToString();
            AddIn.Continue("SAVE\n" + file + "\n");
            var saved = File.ReadAllText(file);
            Assert.Contains("OBJECT " + handle + " SPDSExtProxy.ProxyEnt", saved);
            Assert.Contains(" Circle\n", saved);
            Assert.Equal(handle, Wrapper<NodeMark>().BaseEntity.Handle.ToString());
            Assert.DoesNotContain(AddIn.ModelSpace<Entity>(), e => e.GetType().Name == "ProxyEnt");

            UserOptions.Instance.SaveProxyGraphics = false;
            try { AddIn.Continue("SAVE\n" + file + "\n"); }
            finally { UserOptions.Instance.SaveProxyGraphics = true; }
            Assert.Contains("OBJECT " + handle + " MLeader", File.ReadAllText(file));
        }
    }
}
