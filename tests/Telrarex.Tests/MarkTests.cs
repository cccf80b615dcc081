using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Commands;
using Telrarex.Entities;
using Telrarex.Styles;
using Xunit;
using AxisJig = Telrarex.Commands.SibCommands.SeparateAxisJig;

namespace Telrarex.Tests
{
    // Marks, symbols and axes, each run from its command on scripted input.
    public class MarkTests
    {
        static Polyline Pline(params double[] xy)
        {
            var p = new Polyline();
            for (int i = 0; i < xy.Length; i += 2) p.AddVertexAt(p.NumberOfVertices, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
            return p;
        }

        /// <summary>The add-in's entities of that kind in model space, each read back from its xdata by a fresh wrapper, all styled.</summary>
        static W[] Wrappers<T, W>() where T : Entity where W : EntityWrapper
        {
            var result = AddIn.ModelSpace<T>().Select(EntityWrapper.GetWrapper).OfType<W>().ToArray();
            Assert.All(result, w => Assert.False(string.IsNullOrEmpty(w.StyleName)));
            return result;
        }

        static void AssertPoint(double x, double y, Point3d p) => Assert.True(p.IsEqualTo(new Point3d(x, y, 0)), p.ToString());

        [Fact]
        public void NodeMarkPlacesNumberedMarksUntilEnter()
        {
            AddIn.Run("sibNodeMark\n10,10\n20,20\n\n");
            var marks = AddIn.ModelSpace<MLeader>().Select(m => (NodeMark)EntityWrapper.GetWrapper(m)).ToArray();
            Assert.Equal(2, marks.Length);
            Assert.Equal(new[] { 10.0, 20.0 }, marks.Select(m => m.BaseEntity.MText.Location.X));
            Assert.Equal(int.Parse(marks[0].NodeName) + 1, int.Parse(marks[1].NodeName));
        }

        [Fact]
        public void PositionalMarkPlacesMarksNumberedOnUntilEnter()
        {
            var output = AddIn.Run("sibPositionalMark\n10,10\nten\n20,20\n\nREGEN\n");
            Assert.Contains("Invalid point.", output);
            var marks = Wrappers<MLeader, PositionalMark>();
            Assert.Equal(2, marks.Length);
            Assert.Equal(new[] { 10.0, 20.0 }, marks.Select(m => m.BaseEntity.MText.Location.X));
            Assert.Equal(int.Parse(marks[0].BaseEntity.MText.Contents) + 1, int.Parse(marks[1].BaseEntity.MText.Contents));
            Assert.Contains("circle 20,20,0 r=6", output);
        }

        [Fact]
        public void LevelMarkShowsTheHeightAboveItsBasePointAndEnterTakesANewBase()
        {
            // Enter at the insertion point of a repeated mark goes back to the base point prompt.
            var output = AddIn.Run("sibLevelMark\n0,0\n10,0\n30,0\n10,1500\n30,1500\n10,-500\n30,-500\n\n0,1000\n10,1500\n30,1500\n\n\nREGEN\n");
            var marks = Wrappers<MLeader, LevelMark>();
            Assert.Equal(new[] { 0, 1.5, -0.5, 0.5 }, marks.Select(m => Math.Round(m.Value, 6)));
            AssertPoint(0, 1000, marks[3].BasePoint);
            AssertPoint(30, 1500, marks[1].LeaderPoint);
            Assert.Contains("\"1,500\"", output);
            Assert.Contains("\"-0,500\"", output);
        }

        [Fact]
        public void LevelMarkOnPlanIsPlacedAtEachPointAndEnterPlacesNone()
        {
            var output = AddIn.Run("sibLevelMarkOnPlan\n10,10\nsibLevelMarkOnPlan\n40,10\nsibLevelMarkOnPlan\n\nREGEN\n");
            var marks = Wrappers<MLeader, LevelMarkOnPlan>();
            Assert.Equal(new[] { 10.0, 40.0 }, marks.Select(m => m.InsertionPoint.X));
            Assert.Contains("\"0,000\"", output);
        }

        [Fact]
        public void LineConstructionMarkTakesTheLineThenTheTextPlaceAndText()
        {
            AddIn.Run("sibLineConstructionMark\n0,0\n50,0\n25,10\nA-A\n0,20\n50,20\n40,30\n\n^C\n");
            var marks = AddIn.ModelSpace<MLeader>().Select(m => (LineConstructionMark)EntityWrapper.GetWrapper(m)).ToArray();
            Assert.Equal(2, marks.Length);
            Assert.Equal("A-A", marks[0].MainText);
            Assert.Equal(Properties.Resources.DefaultLeaderText, marks[1].MainText);
            AssertPoint(0, 20, marks[1].ptStartLine);
            Assert.Equal(-10, marks[1].DistFromEndLine, 6);
            AssertPoint(40, 20, marks[1].BaseEntity.TextLocation);
        }

        [Fact]
        public void EndMarkerGoesOnAPolylineWithTheEndsChosenInItsDialog()
        {
            AddIn.Run("");
            var h = AddIn.Add(Pline(0, 0, 50, 0), Pline(0, 10, 50, 10), new Line(Point3d.Origin, new Point3d(0, 50, 0)));
            var output = AddIn.Continue($"sibEndMarker\n{h[2]}\n{h[0]}\nMenuSideA=#1;MenuSideB=#15;buttonOk\nsibEndMarker\n{h[1]}\ncancel\nREGEN\n");
            Assert.Contains(Properties.Resources.SelectedObjectIsNotPolyline, output);
            var markers = Wrappers<Polyline, EndMarker>();
            Assert.Equal(new[] { EndMarkerType.HookLeft, EndMarkerType.Simple }, markers.Select(m => m.StartType).ToArray());
            Assert.Equal(new[] { EndMarkerType.Circle, EndMarkerType.Simple }, markers.Select(m => m.EndType).ToArray());
            Assert.Contains("circle 50,0,0", output);
        }

        [Fact]
        public void EndMarkerEditChangesTheSelectedMarkerInItsDialog()
        {
            AddIn.Run("");
            var pline = Pline(0, 0, 50, 0);
            new EndMarker(pline) { StartType = EndMarkerType.HookLeft, EndType = EndMarkerType.Circle }.SaveXProp();
            var h = AddIn.Add(pline);
            // Without a selection the command does nothing.
            var output = AddIn.Continue($"sibEndMarkerEdit\nSELECT\n{h[0]}\nsibEndMarkerEdit\nMenuSideA=#2;buttonOk\n");
            Assert.Single(output.Split(new[] { "Dialog" }, StringSplitOptions.None).Skip(1));
            var marker = Wrappers<Polyline, EndMarker>().Single();
            Assert.Equal(EndMarkerType.HookRight, marker.StartType);
            Assert.Equal(EndMarkerType.Circle, marker.EndType);
        }

        [Fact]
        public void HoleFillingPlacesHolesAsSetAndConvertsAPlainCircle()
        {
            AddIn.Run("");
            var h = AddIn.Add(new Circle(new Point3d(50, 50, 0), Vector3d.ZAxis, 20));
            var output = AddIn.Continue($"sibHoleFilling\n10,10\nD\n4\n30,10\nT\n99\n2\nC\n{h[0]}\n\n");
            Assert.Contains("Invalid option keyword.", output);
            var holes = Wrappers<Circle, HoleFilling>().OrderBy(f => f.Position.X).ToArray();
            Assert.Equal(new[] { 10.0, 4, 40 }, holes.Select(f => f.Diameter));
            Assert.Equal(new[] { HoleFillingType.TLQuarter | HoleFillingType.BRQuarter, HoleFillingType.TLQuarter | HoleFillingType.BRQuarter, HoleFillingType.TLQuarter },
                holes.Select(f => f.FillingType).ToArray());
        }

        [Fact]
        public void AllocationRangeMeasuresBothBoundariesAcrossTheCurveAndRefusesAnotherPlane()
        {
            AddIn.Run("");
            var other = Pline(0, 0, 0, 10);
            other.Normal = Vector3d.XAxis;
            var h = AddIn.Add(Pline(0, 0, 100, 0), other);
            var output = AddIn.Continue($"sibAllocationRange\n{h[1]}\nsibAllocationRange\n{h[0]} 30,0\n30,20\n30,-20\nsibAllocationRange\n{h[0]} 70,5\n70,30\n70,10\n");
            Assert.Contains(Properties.Resources.EntityIsLocatedOnDifferentPlane, output);
            var ranges = Wrappers<Polyline, AllocationRange>();
            Assert.Equal(new[] { 30.0, 70 }, ranges.Select(r => r.InsertionPoint.X));
            Assert.Equal(new[] { 20.0, 30 }, ranges.Select(r => r.FirstBoundary));
            Assert.Equal(new[] { -20.0, 10 }, ranges.Select(r => r.SecondBoundary));
        }

        [Fact]
        public void BreakingMasksBetweenItsLinesOrAroundTheFrameAndRefusesATooThinOne()
        {
            var output = AddIn.Run("SIBBREAKING\n0,0\n50,0\n25,0\nSIBBREAKING\n0,0\n50,0\n25,5\nSIBBREAKING\nM\nO\n0,20\n50,40\nREGEN\n");
            Assert.Contains(Properties.Resources.BreakingTooThin, output);
            var breakings = Wrappers<Wipeout, Breaking>();
            Assert.Equal(new[] { BreakingMaskingType.Inner, BreakingMaskingType.Outer }, breakings.Select(b => b.MaskingType).ToArray());
            AssertPoint(50, 0, breakings[0].SecondPoint);
            AssertPoint(50, 5, breakings[0].Skew);
            AssertPoint(50, 40, breakings[1].Skew);
            // The inner mask lies between its two break lines, the outer one around the frame.
            Assert.Contains("polygon 0,0,0 22.5,0,0", output);
            Assert.Contains("polygon -18.569534,12.572186,0", output);
        }

        [Fact]
        public void BreakingPickedClockwiseMasksItsWholeStrip()
        {
            var output = AddIn.Run("SIBBREAKING\n0,0\n50,0\n25,-5\nREGEN\n");
            // The mask starts on the second point and closes back to it, not across the strip to the first point.
            Assert.Contains("polygon 50,0,0 ", output);
            Assert.Contains(" 50,-5,0 50,0,0 color=33,40,48 filled", output);
        }

        [Fact]
        public void BoundingFormTakesItsSideFromTheDirectionPointAndConvertsAPolyline()
        {
            AddIn.Run("");
            var h = AddIn.Add(Pline(0, 100, 50, 100));
            AddIn.Continue($"SIBBOUNDINGFORM\n_W\n0,0\n50,0\n50,30\n\n25,-10\n0,50\n60,50\n\n30,60\nPolyline\n{h[0]}\n\n");
            var forms = Wrappers<Polyline, BoundingForm>().OrderBy(f => f.BaseEntity.StartPoint.Y).ToArray();
            Assert.Equal(new[] { 3, 2, 2 }, forms.Select(f => f.BaseEntity.NumberOfVertices));
            Assert.Equal(BoundingFormType.Waterproofing, forms[0].BoundaryType);
            Assert.Equal(-forms[0].StripeDirection, forms[1].StripeDirection);
            Assert.Equal(BoundingFormType.BoundaryHatching, forms[2].BoundaryType);
        }

        [Fact]
        public void BoundingFormEscapedAtTheDirectionPromptIsNotAdded()
        {
            AddIn.Run("SIBBOUNDINGFORM\n0,0\n50,0\n50,30\n\n^C\n");
            Assert.Empty(Wrappers<Polyline, BoundingForm>());
        }

        [Fact]
        public void WaterproofingDashesOnAnArcFollowTheArc()
        {
            AddIn.Run("SIBBOUNDINGFORM\n_W\n0,0\n100,0\n\n50,-10\n\n");
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                ((Polyline)tr.GetObject(AddIn.ModelSpace<Polyline>().Single().ObjectId, OpenMode.ForWrite)).SetBulgeAt(0, 1);
                tr.Commit();
            }
            // The half circle runs around (50,0) with radius 50; each dash lies along it, its arcs short ones.
            var dashes = AddIn.Continue("REGEN\n").Split('\n').Where(l => l.Contains("polygon") && l.Contains("filled")).ToArray();
            Assert.NotEmpty(dashes);
            foreach (var xy in dashes.SelectMany(l => l.Split(' ').Where(t => t.Count(c => c == ',') == 2)).Select(t => t.Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray()))
                Assert.InRange(new Point3d(xy[0], xy[1], 0).DistanceTo(new Point3d(50, 0, 0)), 48, 53);
        }

        [Fact]
        public void SeparateAxisNamesEachNewAxisNextAndDrawsRadialOnesAsArcs()
        {
            AddIn.Run("");
            AxisJig.AxisNextValue = "1";
            // The radial axis ends off its circle: the end is pulled onto it, and its text sits at the marker beyond it.
            AddIn.Continue("sibSeparateAxis\nL\n0,0\n0,50\n20,0\n20,50\n\nsibSeparateAxis\nR\n0,0\n50,0\n0,30\n\n");
            var axes = Wrappers<MLeader, SeparateAxis>();
            Assert.Equal(new[] { "1", "2", "3" }, axes.Select(a => a.AxisName1));
            AssertPoint(20, 50, axes[1].SecondPoint);
            Assert.Equal(Math.Tan(Math.PI / 8), axes[2].Bulge, 6);
            Assert.Equal(50, axes[2].Radius, 6);
            Assert.True(axes[2].MarkerPoint.IsEqualTo(((MLeader)axes[2].BaseEntity).TextLocation));
        }

        [Fact]
        public void SeparateAxisEditAddsAMarkerFromItsGripAndWantsOneAxis()
        {
            AddIn.Run("");
            AxisJig.AxisNextValue = "1";
            var output = AddIn.Continue("sibSeparateAxis\nL\n0,0\n0,50\n20,0\n20,50\n\n");
            var h = AddIn.ModelSpace<MLeader>().Select(m => m.Handle.ToString()).ToArray();
            // Grip 5 is the edit grip at the end marker.
            output = AddIn.Continue($"GRIPMOVE\n{h[0]}\n5\n01\nSELECT\n{h[0]} {h[1]}\nsibSAEdit\nE\n");
            Assert.Contains(Properties.Resources.OGPSelectOneEntity, output);
            Assert.Equal(new[] { 2, 1 }, Wrappers<MLeader, SeparateAxis>().Select(a => a.NumberOfMarkers));
        }

        [Fact]
        public void OrientationMarkerEditNamesTheMarkerFromItsGripAndRefusesAnExcludedLetter()
        {
            AddIn.Run("");
            AddIn.Continue("sibSeparateAxis\nL\n0,0\n0,50\n\n");
            var h = AddIn.ModelSpace<MLeader>().Single().Handle.ToString();
            // sibSAEdit 03 adds the orientation marker; grip 7 is its edit grip.
            AddIn.Continue($"SELECT\n{h}\nsibSAEdit\nE\n03\nGRIPMOVE\n{h}\n7\n01\nБ\nGRIPMOVE\n{h}\n7\n01\nЗ\nsibSAOrientationMarkerEdit\nE\n04\n");
            var axis = Wrappers<MLeader, SeparateAxis>().Single();
            Assert.Equal("Б", axis.OrientationMarkerNameSecond);
            Assert.True(axis.OrientationMarkerOffsetSecond < 0);
        }

        [Fact]
        public void AxisNamesCountOnSkippingExcludedLettersAndOnlyNumbersOrOneRepeatedLetterAreAccepted()
        {
            string Next(string name) { AxisJig.AxisNextValue = name; Assert.Equal(name, AxisJig.AxisNextValue); return AxisJig.AxisNextValue; }
            Assert.Equal(new[] { "10", "И", "П", "АА", "ВВ", "AA", "b" }, new[] { "9", "Ж", "Н", "Я", "ББ", "Z", "a" }.Select(Next));
            Assert.All(new[] { "12", "", "ББ", "A" }, s => Assert.True(AxisJig.IsStringAcceptable(s), s));
            Assert.All(new[] { "З", "AB", "1A", "-", null }, s => Assert.False(AxisJig.IsStringAcceptable(s), s));
        }

        [Fact]
        public void LinearBreakLineHasItsZigzagInTheMiddleAndRunsBackwardsFromTheRight()
        {
            AddIn.Run("");
            var style = (IBreakingStyle)StyleManager.GetDefaultStyle(typeof(Breaking));
            var line = Breaking.GetBreakLine(BreakingType.Linear, Point2d.Origin, new Vector2d(100, 0), style, false, true, 2, false).Select(v => v.Vertex).ToArray();
            double l = style.ZigzagLength * 2, w = style.ZigzagWidth, o = style.Overhang * 2;
            Assert.Equal(new[] { -o, 50 - l / 2, 50 - l / 4, 50 + l / 4, 50 + l / 2, 100 + o }, line.Select(p => Math.Round(p.X, 9)));
            Assert.Equal(new[] { 0, 0, w, -w, 0, 0 }, line.Select(p => Math.Round(p.Y, 9)));
            var back = Breaking.GetBreakLine(BreakingType.Linear, Point2d.Origin, new Vector2d(100, 0), style, false, false, 2, false).Select(v => v.Vertex).Reverse();
            Assert.All(back.Zip(line, (b, p) => b.GetDistanceTo(p)), d => Assert.True(d < 1e-9));
            var hatch = Breaking.GetBreakLine(BreakingType.Linear, Point2d.Origin, new Vector2d(100, 0), style, false, true, 2, true);
            Assert.Equal(new[] { 0.0, 100 }, new[] { hatch.First().Vertex.X, hatch.Last().Vertex.X });
        }
    }
}
