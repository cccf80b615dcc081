using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Telrarex.UI.GridViewModel;
using Xunit;
using static Telrarex.Entities.GridPlan;
using Tip = Telrarex.Entities.GridPlan.GridPlanGripData.AxisTip;
using Kind = Telrarex.Entities.GridPlan.GridPlanGripData.AxisGripType;

namespace Telrarex.Tests
{
    // Orthogonal and polar grid plans: built from their dialog, edited by command, by grip and by the dialog again.
    public class GridPlanTests
    {
        /// <summary>A plan as a fresh wrapper reads it, with the axes and dimensions of its block.</summary>
        sealed class Plan
        {
            public GridPlan Wrapper;
            public SeparateAxis[] Axes;
            public Dimension[] Dims;
            public string Handle;
            public Point3d At => Wrapper.InsertionPoint;
            public string[] Names(AxisOrientation o) =>
                Enumerable.Range(0, Wrapper.Data().GetAxisCount(o)).Select(i => Wrapper.Data().GetAxis(o, i).Name1 + Wrapper.Data().GetAxis(o, i).Suffix1).ToArray();
            public double[] Positions(AxisOrientation o) =>
                Enumerable.Range(0, Wrapper.Data().GetAxisCount(o)).Select(i => Wrapper.Data().GetAxis(o, i).Position).ToArray();
        }

        static Plan[] Plans()
        {
            var db = AddIn.Db;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var plans = AddIn.ModelSpace<BlockReference>().Select(br =>
                {
                    var btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                    Assert.True(btr.IsAnonymous);
                    Assert.Single(btr.GetBlockReferenceIds(true, false).Cast<ObjectId>());
                    var parts = btr.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToArray();
                    return new Plan
                    {
                        Wrapper = (GridPlan)EntityWrapper.GetWrapper(br),
                        Axes = parts.OfType<MLeader>().Select(m => (SeparateAxis)EntityWrapper.GetWrapper(m)).ToArray(),
                        Dims = parts.OfType<Dimension>().ToArray(),
                        Handle = br.Handle.ToString(),
                    };
                }).ToArray();
                tr.Commit();
                return plans;
            }
        }

        /// <summary>The index GRIPMOVE takes for the grip of that kind on that end of that axis.</summary>
        static int Grip(Plan plan, AxisOrientation o, Kind kind, int axis, Tip tip)
        {
            var grips = new GripDataCollection();
            plan.Wrapper.BaseEntity.GetGripPoints(grips, 1, 5, Vector3d.ZAxis, GetGripPointsFlags.GripPointsOnly);
            int i = grips.ToList().FindIndex(g => g is GridPlanGripData d && d.gripType == GridPlanGripData.GripType.Axis
                && d.axisGripType == kind && d.Orientation == o && d.Id == axis && d.tip == tip);
            Assert.True(i >= 0);
            return i;
        }

        [Fact]
        public void OrthogonalPlanIsBuiltFromTheDialogThenFromItsLastRows()
        {
            // The dialog's grid rows: one added to the first tab (horizontal axes), all given the index "с".
            AddIn.Run("sibOrthogonalGridPlan\ntoolAdd;checkBoxOnScreen=0;textBoxX=100;textBoxY=50;indexCheckBox=1;ok\n" +
                      "sibOrthogonalGridPlan\nok\n0,300\n");
            Assert.Contains("\"Бс\"", AddIn.Continue("REGEN\n")); // the markers are drawn with their names
            var plans = Plans();
            Assert.Equal(new Point3d(100, 50, 0), plans[0].At);
            Assert.Equal(new Point3d(0, 300, 0), plans[1].At);
            foreach (var p in plans)
            {
                Assert.IsType<OrthogonalGridPlan>(p.Wrapper);
                Assert.Equal(new[] { "1", "2", "3" }, p.Names(AxisOrientation.Vertical));
                Assert.Equal(new[] { "Ас", "Бс", "Вс", "Гс" }, p.Names(AxisOrientation.Horizontal));
                Assert.Equal(new[] { 0.0, 60, 120 }, p.Positions(AxisOrientation.Vertical));
                Assert.Equal(new[] { "1", "2", "3", "А", "Б", "В", "Г" }, p.Axes.Select(a => a.AxisName1));
                Assert.All(p.Axes, a => Assert.True(a.IsInGrid));
                Assert.Equal(new[] { 120.0, 60, 60, 180, 60, 60, 60 }, p.Dims.Select(d => d.Measurement));
            }
        }

        [Fact]
        public void PolarPlanIsBuiltFromTheDialogOrOnScreen()
        {
            AddIn.Run("sibPolarGridPlan\ntoolAdd;checkBoxOnScreen=0;textBoxX=10;textBoxY=20;ok\nsibPolarGridPlan\nok\n0,0\n");
            var plans = Plans();
            Assert.Equal(new Point3d(10, 20, 0), plans[0].At);
            Assert.Equal(Point3d.Origin, plans[1].At);
            foreach (var p in plans)
            {
                Assert.IsType<PolarGridPlan>(p.Wrapper);
                Assert.Equal(new[] { 0.0, 45, 90, 135 }, p.Positions(AxisOrientation.Polar));
                Assert.Equal(new[] { 30.0, 60, 90 }, p.Positions(AxisOrientation.Radial));
                Assert.Equal(new[] { "1", "2", "3", "А", "Б", "В", "Г" }, p.Axes.Select(a => a.AxisName1));
                Assert.Equal(new[] { 30.0, 30, 30, 90 }, p.Dims.OfType<RotatedDimension>().Select(d => System.Math.Round(d.Measurement, 6)));
                Assert.Equal(4, p.Dims.OfType<Point3AngularDimension>().Count());
            }
        }

        [Fact]
        public void EitherPlanIsPlacedAtThePointPickedFromItsDialog()
        {
            AddIn.Run("sibOrthogonalGridPlan\ncheckBoxOnScreen=0;buttonPickPoint\n-40,-60\nok\n" +
                      "sibPolarGridPlan\ncheckBoxOnScreen=0;buttonPickPoint\n700,700\nok\n");
            Assert.Equal(new[] { new Point3d(-40, -60, 0), new Point3d(700, 700, 0) }, Plans().Select(p => p.At));
        }

        [Fact]
        public void OrthogonalPlanDimensionsTakeTheScaleOfTheDrawing()
        {
            AddIn.Run("");
            AddIn.Db.Cannoscale = (AnnotationScale)AddIn.Db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES").GetContext("1:2");
            AddIn.Continue("sibOrthogonalGridPlan\ncheckBoxOnScreen=0;ok\n");
            var dims = Plans().Single().Dims;
            Assert.NotEmpty(dims);
            Assert.All(dims, d => Assert.Equal(2, d.Dimscale));
        }

        [Fact]
        public void GripEditsRedrawEitherPlan()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\nsibPolarGridPlan\nok\n300,0\n");
            var ps = Plans();
            int move = Grip(ps[0], AxisOrientation.Vertical, Kind.Move, 1, Tip.Start), turn = Grip(ps[1], AxisOrientation.Polar, Kind.Move, 0, Tip.Start);
            AddIn.Continue($"GRIPMOVE\n{ps[0].Handle}\n{move}\n80,30\nGRIPMOVE\n{ps[1].Handle}\n{turn}\n380,30\n");
            ps = Plans();
            // The blocks are rebuilt: the dimensions measure the moved axes.
            Assert.Equal(80, ps[0].Dims[1].Measurement);
            Assert.Equal(24, System.Math.Round(ps[1].Dims.OfType<Point3AngularDimension>().ElementAt(1).Measurement * 180 / System.Math.PI));
        }

        [Fact]
        public void RowsTypedInTheDialogBuildThePlanOnceItsChecksPass()
        {
            // An empty name, then a zero step, is refused with a message and the dialog stays open.
            AddIn.Run("sibOrthogonalGridPlan\ngridPlanHorizontal[1,Name]=;checkBoxOnScreen=0;ok\nok\n" +
                      "gridPlanHorizontal[1,Name]=Ж;gridPlanHorizontal[1,Step]=0;ok\nok\ngridPlanHorizontal[1,Step]=75;ok\n");
            var axes = Plans().Single().Wrapper.Data();
            Assert.Equal("Ж", axes.GetAxis(AxisOrientation.Horizontal, 1).Name1);
            Assert.Equal(75, axes.GetAxis(AxisOrientation.Horizontal, 1).Position - axes.GetAxis(AxisOrientation.Horizontal, 0).Position);
        }

        [Fact]
        public void TheDialogsAutoButtonNamesTheAxesOnFromTheFirst()
        {
            // The dialog keeps its rows for the next plan, so they end as the default names.
            AddIn.Run("sibOrthogonalGridPlan\ngridPlanHorizontal[1,Name]=Ж;toolAuto;checkBoxOnScreen=0;ok\n");
            Assert.Equal(new[] { "А", "Б", "В" }, Plans().Single().Names(AxisOrientation.Horizontal));
        }

        [Fact]
        public void OgpEditChangesAStepOnTheSelectedPlanAndANameFromTheGrip()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\nsibOrthogonalGridPlan\nok\n0,300\n");
            var p = Plans()[1];
            int grip = Grip(p, AxisOrientation.Vertical, Kind.Edit, 1, Tip.Start);
            // A zero step and a name the axes never take are refused.
            AddIn.Continue($"SELECT\n{p.Handle}\nsibOGPEdit\nH\nS\n1\n01\n0\n80\n" +
                           $"SELECT\n{p.Handle}\nGRIPMOVE\n{p.Handle}\n{grip}\n07\nЁ\n" +
                           $"SELECT\n{p.Handle}\nGRIPMOVE\n{p.Handle}\n{grip}\n07\nК\n\n");
            var plans = Plans();
            Assert.Equal(new[] { 0.0, 80, 140 }, plans[1].Positions(AxisOrientation.Horizontal).Take(3));
            Assert.Equal(new[] { "1", "К", "3" }, plans[1].Names(AxisOrientation.Vertical));
            Assert.Equal("К", plans[1].Axes[1].AxisName1);
            Assert.Equal(new[] { 0.0, 60, 120 }, plans[0].Positions(AxisOrientation.Horizontal).Take(3));
        }

        [Fact]
        public void AxisEditsEndQuietlyOnALineOrAnAxisNumberPastTheLast()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\nsibPolarGridPlan\nok\n300,0\n");
            var before = Plans();
            string h0 = before[0].Handle, h1 = before[1].Handle;
            string line = AddIn.Add(new Line(new Point3d(0, -100, 0), new Point3d(50, -100, 0)))[0];
            // Past the last axis the command ends, and the rest of the line is taken as commands.
            var output = AddIn.Continue($"SELECT\n{line}\nsibOGPEdit\nSELECT\n{h0}\nsibOGPEdit\nH\nS\n99\n02\n2\n" +
                $"SELECT\n{h1}\nsibPGPEdit\nP\nS\n99\n02\n2\n" +
                $"SELECT\n{h1}\nsibPGPOrientationMarkerEdit\nR\nS\n99\n04\nSELECT\n{line}\nsibPGPOrientationMarkerEdit\nR\nS\n1\n04\n" +
                $"SELECT\n{h0}\nsibOGPOrientationMarkerEdit\nH\nS\n99\n04\nSELECT\n{line}\nsibOGPOrientationMarkerEdit\nH\nS\n1\n04\n");
            Assert.DoesNotContain("; error", output);
            var ps = Plans();
            Assert.Equal(before[0].Positions(AxisOrientation.Horizontal), ps[0].Positions(AxisOrientation.Horizontal));
            Assert.Equal(before[1].Names(AxisOrientation.Polar), ps[1].Names(AxisOrientation.Polar));
        }

        [Fact]
        public void OgpOrientationMarkerIsNamedFromItsGrip()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\nSELECT\nlast\nsibOGPEdit\nV\nS\n1\n03\n");
            var p = Plans()[0];
            int grip = Grip(p, AxisOrientation.Vertical, Kind.OrientationMarkerEdit, 1, Tip.Start);
            AddIn.Continue($"SELECT\n{p.Handle}\nGRIPMOVE\n{p.Handle}\n{grip}\n01\nЁ\nSELECT\n{p.Handle}\nGRIPMOVE\n{p.Handle}\n{grip}\n01\nД\n");
            p = Plans()[0];
            Assert.Equal("Д", p.Wrapper.Data().GetAxis(AxisOrientation.Vertical, 1).OrientationMarkerNameFirst);
            Assert.Equal("Д", p.Axes[1].OrientationMarkerNameFirst);
            Assert.NotEqual(0, p.Axes[1].OrientationMarkerOffsetFirst);
        }

        [Fact]
        public void PgpEditChangesARadialStepAndAPolarNameFromTheGrip()
        {
            AddIn.Run("sibPolarGridPlan\nok\n0,0\nsibPolarGridPlan\nok\n300,0\n");
            var p = Plans()[1];
            int grip = Grip(p, AxisOrientation.Polar, Kind.Edit, 1, Tip.End);
            AddIn.Continue($"SELECT\n{p.Handle}\nSPDS_EditPolarAxis\nR\nS\n1\n01\n0\n40\n" +
                           $"SELECT\n{p.Handle}\nGRIPMOVE\n{p.Handle}\n{grip}\n07\nЖ\n\n");
            var ps = Plans();
            Assert.Equal(new[] { 30.0, 70, 100 }, ps[1].Positions(AxisOrientation.Radial));
            Assert.Equal("Ж", ps[1].Names(AxisOrientation.Polar)[1]);
            Assert.Equal("Ж", ps[1].Axes[4].AxisName1);
            Assert.Equal(new[] { 30.0, 60, 90 }, ps[0].Positions(AxisOrientation.Radial));
        }

        [Fact]
        public void PgpOrientationMarkerIsNamedFromItsGrip()
        {
            AddIn.Run("sibPolarGridPlan\nok\n0,0\nSELECT\nlast\nsibPGPEdit\nP\nE\n1\n03\n");
            var p = Plans()[0];
            int grip = Grip(p, AxisOrientation.Polar, Kind.OrientationMarkerEdit, 1, Tip.End);
            AddIn.Continue($"SELECT\n{p.Handle}\nGRIPMOVE\n{p.Handle}\n{grip}\n01\nД\n");
            p = Plans()[0];
            Assert.Equal("Д", p.Wrapper.Data().GetAxis(AxisOrientation.Polar, 1).OrientationMarkerNameSecond);
            Assert.Equal("Д", p.Axes[4].OrientationMarkerNameSecond);
        }

        [Fact]
        public void BeditRebuildsEitherPlanFromItsDialogAndKeepsItWhenTheDialogRefusesItsRows()
        {
            AddIn.Run("sibOrthogonalGridPlan\nok\n0,0\nsibPolarGridPlan\nok\n300,0\n");
            var before = Plans();
            string h0 = before[0].Handle, h1 = before[1].Handle;
            int hCount = before[0].Names(AxisOrientation.Horizontal).Length, pCount = before[1].Names(AxisOrientation.Polar).Length;
            // Each dialog gets one more row in its first tab.
            AddIn.Continue($"SELECT\n{h0}\nsibBEDIT\ntoolAdd;ok\nSELECT\n{h1}\nsibBEDIT\ntoolAdd;ok\n" +
                           // An axis left without a name: the dialog refuses OK with a message, then is cancelled.
                           $"SELECT\n{h0}\nsibOGPEdit\nV\nS\n1\n07\n\n\nSELECT\n{h0}\nsibBEDIT\ntoolAdd;ok\nok\ncancel\n");
            var ps = Plans();
            Assert.Equal(hCount + 1, ps[0].Names(AxisOrientation.Horizontal).Length);
            Assert.Equal(before[0].Axes.Length + 1, ps[0].Axes.Length);
            Assert.Equal(new[] { "1", "", "3" }, ps[0].Names(AxisOrientation.Vertical));
            Assert.Equal(pCount + 1, ps[1].Names(AxisOrientation.Polar).Length);
            Assert.Equal(before[1].Dims.Length + 1, ps[1].Dims.Length);
            Assert.Equal(new Point3d(300, 0, 0), ps[1].At);
        }

        [Fact]
        public void NewAxesTakeTheNextNameAndStepAndStepsMoveTheAxesAfter()
        {
            AddIn.Run("");
            var axes = new GridAxisData(typeof(OrthogonalGridPlan)).MajorAxes;
            Assert.Equal(new[] { "А", "Б", "В" }, axes.List.Select(a => a.Name));
            Assert.Equal(new[] { 0.0, 60, 60 }, axes.List.Select(a => a.Step));
            var next = axes.NewAxis();
            Assert.Equal("Г", next.Name);
            Assert.Equal(180, next.Offset);
            axes.List[1].Step = 100;
            Assert.Equal(new[] { 0.0, 100, 160 }, axes.List.Select(a => a.Offset));
        }

        [Fact]
        public void DialogRowsAreRefusedForAnEmptyNameAZeroStepOrMoreThanACircle()
        {
            AddIn.Run("");
            var data = new GridAxisData(typeof(OrthogonalGridPlan));
            Assert.True(data.Validate());
            data.OrthogonalAxes.List[1].Name = "";
            Assert.False(data.Validate());
            data.OrthogonalAxes.List[1].Name = "2";
            data.MajorAxes.List[2].Step = 0;
            Assert.False(data.Validate());

            var polar = new GridAxisData(typeof(PolarGridPlan));
            Assert.True(polar.Validate());
            polar.MajorAxes.List[2].Step = 320;
            Assert.False(polar.Validate());
        }

        [Fact]
        public void PolarAnglesWrapAroundTheCircle()
        {
            AddIn.Run("");
            var angles = new GridAxisData(typeof(PolarGridPlan)).MajorAxes;
            Assert.Equal(OffsetMeasure.Angle, angles.Measure);
            angles.List[0].Offset = 330;
            Assert.Equal(new[] { 330.0, 75, 45 }, angles.List.Select(a => a.Step));
            angles.List[2].Step = 60;
            Assert.Equal(new[] { 330.0, 45, 105 }, angles.List.Select(a => a.Offset));
            Assert.Equal(165, angles.NewAxis().Offset);
        }

        [Fact]
        public void AxisRecordsOfBothKindsKeepTheirPlacesInTheBuffer()
        {
            var data = new GridPlanData(new byte[15748]);
            foreach (var name in new[] { "1", "2" }) data.AppendAxis(AxisOrientation.Vertical, new AxisProps { Name1 = name, Position = name.Length });
            data.AppendAxis(AxisOrientation.Horizontal, new AxisProps { Name1 = "ААААА", Suffix1 = "с", Position = 5 });
            data.InsertAxis(AxisOrientation.Vertical, new AxisProps { Name1 = "0" }, -1);
            data.DeleteAxis(AxisOrientation.Vertical, 1);
            Assert.Equal(2, data.GetAxisCount(AxisOrientation.Radial));
            Assert.Equal(new[] { "0", "2" }, new[] { 0, 1 }.Select(i => data.GetAxis(AxisOrientation.Vertical, i).Name1));
            var h = data.GetAxis(AxisOrientation.Polar, 0);
            Assert.Equal(("АААА", "с", 5.0), (h.Name1, h.Suffix1, h.Position));
            Assert.Null(data.GetAxis(AxisOrientation.Horizontal, 1));
        }
    }

    static class GridPlanTestExtensions
    {
        public static GridPlanData Data(this GridPlan plan) =>
            plan is OrthogonalGridPlan o ? (GridPlanData)o.Data : ((PolarGridPlan)plan).Data;
    }
}
