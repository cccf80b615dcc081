using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Xunit;

namespace Telrarex.Tests
{
    // Weld joints, weld assemblies, weld legs and dead joints, each run from its command on scripted input.
    public class WeldTests
    {
        static Polyline Pline(bool closed, params double[] xy)
        {
            var p = new Polyline();
            for (int i = 0; i < xy.Length; i += 2) p.AddVertexAt(p.NumberOfVertices, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
            p.Closed = closed;
            return p;
        }

        static Polyline Plate(double x0, double y0, double x1, double y1) => Pline(true, x0, y0, x1, y0, x1, y1, x0, y1);

        /// <summary>The add-in's entities of that kind in model space, each read back from its xdata by a fresh wrapper.</summary>
        static W[] Wrappers<T, W>() where T : Entity where W : EntityWrapper =>
            AddIn.ModelSpace<T>().Select(EntityWrapper.GetWrapper).OfType<W>().ToArray();

        static Point3d[] Vertices(Polyline p) => Enumerable.Range(0, p.NumberOfVertices).Select(p.GetPoint3dAt).ToArray();

        static void AssertStyled(EntityWrapper w) => Assert.False(string.IsNullOrEmpty(w.StyleName));

        [Fact]
        public void WeldJointTracesSeamsOfTheTypeChosenInTheDialogEachEndedByEscAndDropsAOnePointSeam()
        {
            var output = AddIn.Run("sibWeldJoint\ntvWeldJoint=3;ok\n0,0\n10,0\n10,10\n^C\n20,0\n30,0\n^C\n40,0\n^C\nREGEN\n");
            var joints = Wrappers<Polyline, WeldJoint>();
            Assert.Equal(2, joints.Length);
            Assert.All(joints, j => { Assert.Equal(WeldJointType.AngularFactoryDiscreteInvisible, j.JointType); AssertStyled(j); });
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0) }, Vertices(joints[0].BaseEntity));
            Assert.Equal(new[] { new Point3d(20, 0, 0), new Point3d(30, 0, 0) }, Vertices(joints[1].BaseEntity));
            Assert.Contains("polyline 21,0,0 21,2,0", output); // the second seam's first stitch
        }

        [Fact]
        public void WeldJointSeamTakesArcLineAndCloseAtItsPointPrompt()
        {
            AddIn.Run("sibWeldJoint\nok\n10,0\n20,0\nA\n30,10\nL\n30,20\nC\n");
            var seam = Wrappers<Polyline, WeldJoint>().Single().BaseEntity;
            Assert.True(seam.Closed);
            Assert.Equal(new[] { 0, 0.414214, 0, 0 }, Enumerable.Range(0, 4).Select(i => System.Math.Round(seam.GetBulgeAt(i), 6)).ToArray()); // a quarter circle
        }

        [Fact]
        public void WeldJointGivesAPickedPolylineTheTypeChosenWithTheTypeKeyword()
        {
            AddIn.Run("");
            var h = AddIn.Add(Pline(false, 0, 0, 50, 0));
            AddIn.Continue($"sibWeldJoint\nok\nType\n13\nPolyline\n{h[0]}\n^C\n");
            Assert.Equal(WeldJointType.ButtMountingSolidVisible, Wrappers<Polyline, WeldJoint>().Single().JointType);
        }

        [Fact]
        public void WeldJointSideGripFlipsItsOwnSegmentBehindARepeatedPoint()
        {
            // The repeated point makes an empty segment 1, which has no side grip: the grip of segment 2 comes next.
            var output = AddIn.Run("sibWeldJoint\nok\n0,0\n10,0\n10,0\n10,10\n^C\n^C\nGRIPS\nlast\nGRIPMOVE\nlast\n8\n");
            Assert.Contains("grip 8: 8,5,0", output);
            var seam = Wrappers<Polyline, WeldJoint>().Single().BaseEntity;
            Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => seam.GetStartWidthAt(i) > 0).ToArray());
        }

        /// <summary>Where a weld joint of the type along (0,0)-(length,0) draws its stitches (the x where each stroke starts).</summary>
        static double[] Stitches(WeldJointType type, double length)
        {
            var joint = new WeldJoint(Pline(false, 0, 0, length, 0));
            joint.LoadDefaultsFromStyle();
            joint.JointType = type;
            var parts = new DBObjectCollection();
            joint.Explode(parts);
            return parts.OfType<Line>().Where(l => l.StartPoint.Y != l.EndPoint.Y).Select(l => System.Math.Round(l.StartPoint.X, 6)).ToArray();
        }

        [Fact]
        public void WeldStitchesAreCentredInTheirRunAndDiscreteWeldsRunInSeriesWithGaps()
        {
            // A stitch every StripeStep (2); the 1 left over out of 11 is split between both ends.
            Assert.Equal(new[] { 1.5, 3.5, 5.5, 7.5, 9.5 }, Stitches(WeldJointType.AngularFactorySolidVisible, 11));
            // Series of SeriesLength (4) with SeriesInterval (3) between them: 0-4, 7-11, 14-18.
            Assert.Equal(new[] { 1.0, 3, 8, 10, 15, 17 }, Stitches(WeldJointType.AngularFactoryDiscreteVisible, 20));
            // Mounting crosses (4 wide) every LargeCrossStep (4.5), centred at 3.25, 7.75, 12.25, 16.75: each stroke pair spans its centre.
            Assert.Equal(new[] { 5.25, 1.25, 9.75, 5.75, 14.25, 10.25, 18.75, 14.75 }, Stitches(WeldJointType.ButtMountingSolidVisible, 20));
        }

        [Fact]
        public void WeldAssemblyJoinsTwoPlatesStepsToTheNextTypeOnSpaceAndRefusesPlatesThatDoNotMeet()
        {
            AddIn.Run("");
            var h = AddIn.Add(Plate(0, 0, 100, 10), Plate(100, 0, 200, 10), Plate(40, 10, 50, 60), Plate(300, 0, 400, 10));
            var output = AddIn.Continue($"sibWeldAssembly\nButt\n{h[0]}\n{h[1]}\n150,5\nAccept\n" +
                $"sibWeldAssembly\nTee\n{h[0]}\n{h[2]}\n45,20\n\nAccept\n" +
                $"sibWeldAssembly\nButt\n{h[0]}\n{h[3]}\n150,5\n");
            var welds = Wrappers<Polyline, WeldAssembly>();
            Assert.Equal(new[] { WeldAssemblyType.Butt1SideBevel, WeldAssemblyType.Tee2SideBevel }, welds.Select(w => w.Type).ToArray());
            Assert.All(welds, AssertStyled);
            Assert.Equal(new Point3d(100, 0, 0), welds[0].BaseEntity.StartPoint);
            Assert.Equal(new Point3d(45, 10, 0), welds[1].BaseEntity.StartPoint);
            Assert.Contains(Properties.Resources.CannotCreateWeldAssemblyForSpecifiedObjects.Trim(), output);
        }

        [Fact]
        public void WeldLegFillsTheCornerOfTwoEdgesOnThePickedSidesUntilTheEdgesDoNotMeet()
        {
            AddIn.Run("");
            var h = AddIn.Add(Plate(0, 0, 100, 10), Plate(40, 10, 50, 60));
            var output = AddIn.Continue($"sibWeldLeg\n{h[0]} 70,10\n{h[1]} 50,30\n{h[0]} 20,10\n{h[1]} 40,30\n{h[0]} 20,10\n{h[0]} 20,0\n");
            var legs = Wrappers<Polyline, WeldLeg>();
            Assert.Equal(2, legs.Length);
            Assert.All(legs, l => { Assert.Equal(5.0, l.LegLength); AssertStyled(l); });
            Assert.Equal(new[] { new Point3d(50, 10, 0), new Point3d(55, 10, 0), new Point3d(50, 15, 0) }, Vertices(legs[0].BaseEntity));
            Assert.Equal(new[] { new Point3d(40, 10, 0), new Point3d(35, 10, 0), new Point3d(40, 15, 0) }, Vertices(legs[1].BaseEntity));
            Assert.Contains(Properties.Resources.CannotCreateWeldLeg.Trim(), output);
        }

        [Fact]
        public void WeldLegTakesTheFirstEdgeOfAPlatePickedAtItsStartVertex()
        {
            AddIn.Run("");
            var h = AddIn.Add(Pline(true, 100, 10, 0, 10, 0, 0, 100, 0), Plate(40, 10, 50, 60));
            AddIn.Continue($"sibWeldLeg\n{h[0]} 100,10\n{h[1]} 50,30\n");
            var leg = Wrappers<Polyline, WeldLeg>().Single();
            Assert.Equal(new[] { new Point3d(50, 10, 0), new Point3d(55, 10, 0), new Point3d(50, 15, 0) }, Vertices(leg.BaseEntity));
        }

        static DeadJoint[] DeadJoints() => Wrappers<MLeader, DeadJoint>();

        [Fact]
        public void DeadJointPlacesALeaderWithTheFieldsOfItsDialogAndDiscardsOneCancelledThere()
        {
            AddIn.Run("sibDeadJoint\nWelding\n10,10\n20,20\n" +
                "textJointDesignationExternal=C2;textCatetLenghtExternal=5;buttonJointKindExternal;contextMenuSizeType=#1;textJointStepExternal=200;textCountJoint=3;ok\n" +
                "sibDeadJoint\nSoldering\n50,10\n60,20\nok\nsibDeadJoint\nGluing\n80,10\n90,20\ncancel\n");
            var joints = DeadJoints();
            Assert.Equal(new[] { DeadJointType.Welding, DeadJointType.Soldering }, joints.Select(j => j.JointType).ToArray());
            Assert.All(joints, AssertStyled);
            var weld = joints[0];
            Assert.Equal(new[] { "C2", "5", "200", "3" }, new[] { weld.Designation, weld.CatetLenght, weld.JointStepSize, weld.CountJoints });
            Assert.Equal(KindJointSymbol.Intermittent, weld.KindJointSymbol);
            Assert.Equal(new Point3d(10, 10, 0), weld.BaseEntity.GetVertex(0, 0));
            Assert.Equal(new Point3d(20, 20, 0), weld.BaseEntity.GetVertex(0, 1));
            Assert.Equal(new[] { false, true }, joints.Select(HasArcSign).ToArray()); // the soldering sign
        }

        [Fact]
        public void DeadJointShelfAndBackgroundHoldOnlyItsTextsWhereverItStands()
        {
            var output = AddIn.Run("sibDeadJoint\nWelding\n1,1\n5,5\ntextJointDesignationExternal=C17;ok\n" +
                "sibDeadJoint\nWelding\n1001,1\n1005,5\ntextJointDesignationExternal=C17;ok\nSELECT\nlast\nsibDeadJointEdit\nok\nREGEN\n");
            var shelves = DeadJoints().Select(j => j.BaseEntity.GetVertex(0, 2).X - j.BaseEntity.GetVertex(0, 1).X).ToArray();
            Assert.Equal(shelves[0], shelves[1], 6);
            // The far joint's backgrounds (filled in the background colour) stay beside it.
            var corners = output.Substring(output.LastIndexOf("\nMLEADER ")).Split('\n').Where(l => l.Contains("color=33,40,48"))
                .SelectMany(l => l.Split(' ').Skip(3).Take(4)).ToArray();
            Assert.Equal(8, corners.Length);
            Assert.All(corners, c => Assert.True(double.Parse(c.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture) > 990, c));
        }

        [Fact]
        public void DeadJointDrawsTheRoughnessSignChosenInItsMenu()
        {
            AddIn.Run("sibDeadJoint\nWelding\n10,10\n20,20\nbuttonRoughnessTypeExternal;MenuRoughness=#1;textRoughnessTextExternal=Ra 6.3;ok\n");
            var joint = DeadJoints()[0];
            Assert.Equal(RoughnessSign.RemovalOfALayer, joint.RoughnessSignExternal);
            var parts = new DBObjectCollection();
            joint.Explode(parts);
            Assert.Contains(parts.OfType<Polyline>(), p => p.NumberOfVertices == 4); // the sign with its bar
        }

        static bool HasArcSign(DeadJoint joint)
        {
            var parts = new DBObjectCollection();
            joint.Explode(parts);
            return parts.OfType<Polyline>().Any(p => p.GetBulgeAt(0) != 0);
        }

        [Fact]
        public void DeadJointEditChangesThePickedJointInItsDialogAndCancelKeepsIt()
        {
            AddIn.Run("sibDeadJoint\nWelding\n10,10\n20,20\nok\nsibDeadJoint\nsTitching\n50,10\n60,20\nok\n");
            var h = AddIn.ModelSpace<MLeader>().Select(m => m.Handle.ToString()).ToArray();
            AddIn.Continue($"SELECT\n{h[0]}\nsibDeadJointEdit\ntextCategory=II;buttonCirculation=1;ok\n" +
                $"SELECT\n{h[1]}\nsibDeadJointEdit\ntextCountJoint=7;ok\nSELECT\n{h[0]}\nsibDeadJointEdit\ntextCategory=III;cancel\n");
            var joints = DeadJoints();
            Assert.Equal("II", joints[0].ControlCategory);
            Assert.True(joints[0].Circulation);
            Assert.Equal("7", joints[1].CountJoints);
            Assert.Equal(DeadJointType.Stitching, joints[1].JointType);
        }

        /// <summary>The texts the dead joint draws with these fields (the change is not kept).</summary>
        static string[] SymbolTexts(DeadJoint joint, DeadJointSymbolFields fields)
        {
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var dj = (DeadJoint)EntityWrapper.GetWrapper((Entity)tr.GetObject(joint.BaseEntity.ObjectId, OpenMode.ForWrite));
                dj.DeadJointSymbolFields = fields;
                var parts = new DBObjectCollection();
                dj.Explode(parts);
                tr.Abort();
                return parts.OfType<DBText>().Select(t => t.TextString).ToArray();
            }
        }

        [Fact]
        public void DeadJointSymbolTextJoinsItsFieldsWithTheSignsOfTheSideItIsOn()
        {
            AddIn.Run("sibDeadJoint\nWelding\n10,10\n20,20\nok\n");
            var fields = new DeadJointSymbolFields
            {
                StandardJoint = "G", Designation = "C2", Type = "A", CatetLenght = "5", JointLenght = "100", KindJointSymbol = KindJointSymbol.Zigzag, JointStepSize = "200",
                SubsidiarySignExternal = SubsidiarySign.CutEnforcement, SubsidiarySignInternal = SubsidiarySign.SmoothTransition, CountJoints = "3", IndexJoint = "12", ControlCategory = "II"
            };
            var joint = DeadJoints()[0];
            // Main text (with the leg, step and this side's sign glyphs), the other side's sign, then the texts along the arrow.
            Assert.Equal(new[] { "G-C2-A-\uE9515-100\uE953200\uE940", "\uE944", "3\u211612", "II" }, SymbolTexts(joint, fields));
            fields.ExternalSide = false;
            fields.KindJointSymbol = KindJointSymbol.None;
            Assert.Equal(new[] { "G-C2-A-\uE9515-100\uE944", "\uE940", "3\u211612", "II" }, SymbolTexts(joint, fields));
        }

        [Fact]
        public void OnlyAWeldingDeadJointKeepsTheWeldFieldsInItsDrawing()
        {
            AddIn.Run("sibDeadJoint\nWelding\n10,10\n20,20\nok\nsibDeadJoint\nSoldering\n50,10\n60,20\nok\n");
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                foreach (var joint in DeadJoints())
                {
                    var dj = (DeadJoint)EntityWrapper.GetWrapper((Entity)tr.GetObject(joint.BaseEntity.ObjectId, OpenMode.ForWrite));
                    dj.DeadJointSymbolFields = new DeadJointSymbolFields { Designation = "C2", CountJoints = "3", Circulation = true, AssemblyJoint = true, KindJointSymbol = KindJointSymbol.Zigzag, SubsidiarySignInternal = SubsidiarySign.CutEnforcement };
                    dj.SaveXProp();
                }
                tr.Commit();
            }
            var f = DeadJoints().Select(j => j.DeadJointSymbolFields).ToArray();
            Assert.Equal(new[] { "C2", "" }, f.Select(x => x.Designation).ToArray());
            Assert.Equal(new[] { KindJointSymbol.Zigzag, KindJointSymbol.None }, f.Select(x => x.KindJointSymbol).ToArray());
            Assert.Equal(new[] { SubsidiarySign.CutEnforcement, SubsidiarySign.None }, f.Select(x => x.SubsidiarySignInternal).ToArray());
            Assert.Equal(new[] { true, false }, f.Select(x => x.AssemblyJoint).ToArray());
            Assert.All(f, x => { Assert.Equal("3", x.CountJoints); Assert.True(x.Circulation); });
        }
    }
}
