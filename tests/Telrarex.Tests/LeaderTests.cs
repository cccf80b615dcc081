using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Xunit;

namespace Telrarex.Tests
{
    // Leaders and the marks built on multileaders, each run from its command on scripted input, and their conversion.
    public class LeaderTests
    {
        /// <summary>The add-in's multileaders of that kind in model space, each read back from its xdata by a fresh wrapper.</summary>
        static W[] Leaders<W>() where W : EntityWrapper =>
            AddIn.ModelSpace<MLeader>().Select(EntityWrapper.GetWrapper).OfType<W>().ToArray();

        /// <summary>The first vertex of each leader line (the arrow points).</summary>
        static Point3d[] Arrows(MLeader m) =>
            m.GetLeaderIndexes().Cast<int>().SelectMany(l => m.GetLeaderLineIndexes(l).Cast<int>()).Select(m.GetFirstVertex).ToArray();

        static void AssertStyled(EntityWrapper w) => Assert.False(string.IsNullOrEmpty(w.StyleName));

        static Point3d P(double x, double y) => new Point3d(x, y, 0);

        static Polyline Rectangle(double x0, double y0, double x1, double y1)
        {
            var p = new Polyline();
            foreach (var v in new[] { new Point2d(x0, y0), new Point2d(x1, y0), new Point2d(x1, y1), new Point2d(x0, y1) }) p.AddVertexAt(p.NumberOfVertices, v, 0, 0, 0);
            p.Closed = true;
            return p;
        }

        [Fact]
        public void ChainLeaderGathersArrowsUntilEnterTwiceInARowAndUndoesAWrongArrow()
        {
            var output = AddIn.Run("sibChainLeader\n10,10\n15,5\nu\n20,20\n\nA1\n30,30\n40,30\n\n\n\nREGEN\n");
            var leaders = Leaders<ChainLeader>();
            Assert.Equal(2, leaders.Length);
            Assert.Equal(new[] { P(10, 10), P(20, 20) }, Arrows(leaders[0].BaseEntity));
            Assert.Equal(new[] { P(30, 30), P(40, 30) }, Arrows(leaders[1].BaseEntity));
            Assert.Equal(new[] { "A1", "Text" }, leaders.Select(l => l.MainText));
            Assert.All(leaders, AssertStyled);
            Assert.Contains("\"A1\"", output);
        }

        [Fact]
        public void CrestedLeaderTakesItsLeaderAngleAndCrestFromKeywordsAndUndoesAWrongArrow()
        {
            AddIn.Run("sibCrestedLeader\n10,10\n20,10\nLeaderAngle\n30\nCRestAngle\nVertical\n\nA1\n10,40\nu\n20,40\n\n\n\n");
            var leaders = Leaders<CrestedLeader>();
            Assert.Equal(2, leaders.Length);
            Assert.Equal(new[] { P(10, 10), P(20, 10) }, Arrows(leaders[0].BaseEntity));
            Assert.Equal(Math.PI / 6, leaders[0].LeadersDirection, 9);
            Assert.Equal(Math.PI / 2, leaders[0].CrestDirection, 9);
            Assert.Equal(new[] { P(20, 40) }, Arrows(leaders[1].BaseEntity));
            Assert.Equal(new[] { "A1", "Text" }, leaders.Select(l => l.MainText));
            Assert.All(leaders, AssertStyled);
        }

        [Fact]
        public void CrestedLeaderLinksTheArrowPlacedAfterAnUndoToThePointItSnappedOn()
        {
            AddIn.Run("");
            var line = AddIn.Add(new Line(P(0, 0), P(20, 0)))[0];
            AddIn.Continue("sibCrestedLeader\n50,50\nUndo\n20,0\n\n\n\n");   // the arrow on nothing is undone, the next one is on the line's end
            var leader = Leaders<CrestedLeader>().Single().BaseEntity;
            using (var tr = AddIn.Db.TransactionManager.StartOpenCloseTransaction())
            {
                Assert.False(leader.ExtensionDictionary.IsNull);
                var dict = (DBDictionary)tr.GetObject(leader.ExtensionDictionary, OpenMode.ForRead);
                var key = "TELRAREX_ASSOC_" + leader.GetLeaderIndexes().Cast<int>().SelectMany(l => leader.GetLeaderLineIndexes(l).Cast<int>()).Single();
                Assert.True(dict.Contains(key));
                var stored = ((Xrecord)tr.GetObject(dict.GetAt(key), OpenMode.ForRead)).Data.AsArray();
                Assert.Equal(line, ((ObjectId)stored[0].Value).Handle.ToString());
            }
        }

        [Fact]
        public void CrestedLeaderTextDraggedPastTheLeadersReversesTheCrest()
        {
            // Leaders at 45 degrees, crest to the right; grip 0 (the text) goes left of both leaders.
            AddIn.Run("sibCrestedLeader\n10,10\n20,10\n\nA1\n\nGRIPMOVE\nlast\n0\n0,13\n");
            var leader = Leaders<CrestedLeader>().Single();
            Assert.Equal(Math.PI, leader.CrestDirection, 9);
            Assert.Equal(P(0, 13), leader.ContentsPosition);
        }

        [Fact]
        public void NodalLeaderNumbersItsNodesTakesTextsFromKeywordsAndKeepsTheRadiiForABoundaryOnTheCentre()
        {
            NodalLeader.NodalLeaderNodeName = "1";
            AddIn.Run("sibNodalLeader\n10,10\n30,15\nNodename\n5\nSheetnumber\n7\n40,20\n100,10\n100,10\n110,30\n\n");
            var leaders = Leaders<NodalLeader>();
            Assert.Equal(2, leaders.Length);
            Assert.Equal(new[] { "5", "6" }, leaders.Select(l => l.NodeName));
            Assert.Equal(new[] { "7", "7" }, leaders.Select(l => l.SheetNumber));
            Assert.Equal(new[] { P(10, 10), P(100, 10) }, leaders.Select(l => l.NodeCenter));
            Assert.Equal(new[] { 20.0, 5.0 }, new[] { leaders[0].NodeXRadius, leaders[0].NodeYRadius });
            Assert.Equal(new[] { 10.0, 10.0 }, new[] { leaders[1].NodeXRadius, leaders[1].NodeYRadius });
            Assert.All(leaders, AssertStyled);
        }

        [Fact]
        public void NodalSecantLeaderCrossesTwoLinesTwiceInARow()
        {
            NodalSecantLeader.NodalSecantLeaderNodeName = "1";
            AddIn.Run("sibNodalSecantLeader\n10,10\n20,20\nnOdeaddress\nA-1\n30,20\n40,10\n50,10\n60,20\n\n");
            var leaders = Leaders<NodalSecantLeader>();
            Assert.Equal(2, leaders.Length);
            Assert.Equal(new[] { "1", "2" }, leaders.Select(l => l.NodeName));
            Assert.Equal("A-1", leaders[0].NodeAddress);
            Assert.Equal(new[] { P(10, 10), P(20, 20) }, Arrows(leaders[0].BaseEntity));
            Assert.Equal(new[] { P(40, 10), P(50, 10) }, Arrows(leaders[1].BaseEntity));
            Assert.All(leaders, AssertStyled);
        }

        [Fact]
        public void PositionalLeaderPlacesItsTextTwiceInARowAndStartsAnewAfterAnAbandonedConversion()
        {
            AddIn.Run("sibPositionalLeader\n10,10\n20,20\nP1\nConvert\n^C\n30,10\n40,20\n\n^C\n");
            var leaders = Leaders<PositionalLeader>();
            Assert.Equal(2, leaders.Length);
            Assert.Equal(new[] { P(10, 10), P(30, 10) }, leaders.Select(l => Arrows(l.BaseEntity).Single()));
            Assert.Equal(new[] { "P1", "Text" }, leaders.Select(l => l.MainText));
            Assert.All(leaders, AssertStyled);
        }

        [Fact]
        public void StageLeaderUndoesAWrongArrowKeepsTheLastTextForTheNextOneAndItsTextIsEditedOnDoubleClick()
        {
            AddIn.Run("sibStageLeader\n10,10\n20,20\nok\nREV 1\nsibStageLeader\n40,10\nUndo\n50,10\n\nok\n\n");
            var leaders = Leaders<StageLeader>();
            Assert.Equal(2, leaders.Length);
            Assert.Equal(new[] { P(10, 10), P(50, 10) }, leaders.Select(l => Arrows(l.BaseEntity).Single()));
            Assert.Equal(new[] { "REV 1", "REV 1" }, leaders.Select(l => (string)l.TextLines[0]));
            Assert.All(leaders, AssertStyled);

            // A double click runs the host's MLEADERCONTENTEDIT: the add-in shows its technical notes beside the text editor.
            var output = AddIn.Continue("SELECT\n" + leaders[0].BaseEntity.Handle + "\nMLEADERCONTENTEDIT\nok\nREV 2\n");
            Assert.Contains("Dialog Technical Notes", output);
            Assert.Equal("REV 2", (string)Leaders<StageLeader>()[0].TextLines[0]);
        }

        [Fact]
        public void RevisionMarkNumbersItsMarksAndRepeatsAPointPromptOnEnter()
        {
            AddIn.Run("sibRevisionMark\n10,10\n20,20\n30,10\n\n40,20\n^C\n");
            var marks = Leaders<RevisionMark>();
            Assert.Equal(2, marks.Length);
            Assert.Equal(new[] { P(10, 10), P(30, 10) }, marks.Select(m => Arrows(m.BaseEntity).Single()));
            Assert.NotEqual(marks[0].MainText, marks[1].MainText);
            Assert.All(marks, AssertStyled);
        }

        [Fact]
        public void RevisionMarkWithoutMaskingDrawsNoBackground()
        {
            AddIn.Run("sibRevisionMark\n10,10\n20,20\n^C\n");
            Assert.Contains("polygon", AddIn.Continue("REGEN\n"));
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var mark = (RevisionMark)EntityWrapper.GetWrapper((Entity)tr.GetObject(Leaders<RevisionMark>().Single().BaseEntity.ObjectId, OpenMode.ForWrite));
                mark.MaskBackground = false;
                mark.SaveXProp();
                tr.Commit();
            }
            Assert.DoesNotContain("polygon", AddIn.Continue("REGEN\n"));
        }

        [Fact]
        public void DipMarkSitsOnEachPickedCurveAndRefusesAnEntityThatIsNoCurve()
        {
            AddIn.Run("");
            var h = AddIn.Add(new Line(P(0, 0), P(100, 0)), new MText { Contents = "x" });
            var output = AddIn.Continue("sibDipMark\n" + h[1] + "\n" + h[0] + " 50,0\n60,10\n" + h[0] + " 20,0\n30,-10\n\n");
            Assert.Contains(Telrarex.Properties.Resources.EntityIsNotCurve, output);
            var marks = Leaders<DipKey>();
            Assert.Equal(2, marks.Length);
            Assert.Equal(new[] { P(50, 0), P(20, 0) }, marks.Select(m => m.PointOnCurve));
            Assert.All(marks, m => Assert.Equal(0, m.BaselineDirection.Y, 9));
            Assert.All(marks, AssertStyled);
        }

        [Fact]
        public void FragmentMarkBracesTwoPointsNumbersItsMarksAndIgnoresAnEndOnTheStart()
        {
            var output = AddIn.Run("sibFragmentMark\n10,10\n30,10\n20,20\nsibFragmentMark\n10,40\n10,40\n20,50\nREGEN\n");
            var marks = Leaders<FragmentMark>();
            Assert.Equal(2, marks.Length);
            Assert.Equal(new[] { P(10, 10), P(30, 10) }, Arrows(marks[0].BaseEntity).OrderBy(p => p.X));
            Assert.Equal(int.Parse(marks[0].FragmentName) + 1, int.Parse(marks[1].FragmentName));
            // The end on the start is not taken: the mark keeps its default width along X.
            Assert.Equal(P(10, 40), Arrows(marks[1].BaseEntity).OrderBy(p => p.X).First());
            Assert.True(Arrows(marks[1].BaseEntity).Max(p => p.X) > 10);
            Assert.All(marks, AssertStyled);
            Assert.Contains("arc ", output);
        }

        [Fact]
        public void AreaMarkMeasuresAContourOfPointsAndOnePickedInside()
        {
            AddIn.Run("sibAreaMark\nPoints\nNo\n0,0\n0,0\n20000,0\n20000,10000\n\n5000,5000\n");
            AddIn.Add(Rectangle(100000, 0, 104000, 5000));
            var output = AddIn.Continue("sibAreaMark\nInner\nNo\n101000,1000\n\n102000,2000\nREGEN\n");
            var marks = Leaders<AreaMark>();
            Assert.Equal(2, marks.Length);
            // Millimetre drawing: 20 x 10 m / 2 and 4 x 5 m.
            Assert.Equal(new[] { 100.0, 20.0 }, marks.Select(m => Math.Round(m.TotalArea * m.MeasurementScale * m.MeasurementScale, 6)));
            Assert.Equal(new[] { P(5000, 5000), P(102000, 2000) }, marks.Select(m => m.InsertionPoint));
            Assert.Equal(int.Parse(marks[0].Number) + 1, int.Parse(marks[1].Number));
            Assert.All(marks, AssertStyled);
            Assert.Contains("20,000 m²", output);
        }

        [Fact]
        public void AreaMarkEndsOnEscAtTheIslandsQuestionAndTakesAnIslandPickedInAnOffsetUcs()
        {
            AddIn.Run("");
            AddIn.Db.Ucsorg = new Point3d(100000, 0, 0);
            // The first pick of each contour is in the UCS, the jig's points in the world.
            var output = AddIn.Continue("sibAreaMark\nPoints\n^C\nsibAreaMark\nInner\n^C\n" +
                "sibAreaMark\nPoints\nYes\n0,0\n100000,0\n120000,0\n120000,10000\n\n5000,2000\n105000,2000\n107000,2000\n107000,4000\n\n\n110000,5000\n");
            // Esc at the islands question ends the command: each of the three is read at the command prompt.
            Assert.Equal(3, output.Split(new[] { "Command: sibAreaMark" }, StringSplitOptions.None).Length - 1);
            var mark = Assert.Single(Leaders<AreaMark>());
            // Millimetre drawing: 20 x 10 m / 2 less the island of 2 x 2 m / 2.
            Assert.Equal(98.0, Math.Round(mark.TotalArea * mark.MeasurementScale * mark.MeasurementScale, 6));
        }

        static MLeader PlainLeader(Point3d arrow, Point3d text)
        {
            var m = new MLeader();
            m.SetDatabaseDefaults(AddIn.Db);
            m.ContentType = ContentType.MTextContent;
            m.MText = new MText { Contents = "PLAIN" };
            m.AddLeaderLine(arrow);
            m.TextLocation = text;
            return m;
        }

        [Fact]
        public void ConversionTurnsPickedMultileadersIntoTheKindOfTheKeywordKeepingArrowAndText()
        {
            AddIn.Run("");
            var h = AddIn.Add(PlainLeader(P(10, 10), P(20, 20)), PlainLeader(P(50, 10), P(60, 20)), PlainLeader(P(90, 10), P(100, 20)));
            AddIn.Continue("SIBCOMPLEX*\nChain\n" + h[0] + "\nsTage\n" + h[1] + "\n\nSIBCLEADER-\nnOdal\n" + h[2] + "\n\n");
            Assert.Equal(P(10, 10), Arrows(Leaders<ChainLeader>().Single().BaseEntity).Single());
            var stage = Leaders<StageLeader>().Single();
            Assert.Equal(P(50, 10), Arrows(stage.BaseEntity).Single());
            Assert.Equal("PLAIN", (string)stage.TextLines[0]);
            Assert.Equal(P(90, 10), Arrows(Leaders<NodalLeader>().Single().BaseEntity).Single());
            Assert.All(Leaders<TextualLeader>(), AssertStyled);

            // Back to a plain multileader: the add-in's data goes, the leader stays.
            AddIn.Continue("SIBCOMPLEX*\nStandard\n" + h[0] + "\n\n");
            Assert.Equal(2, Leaders<EntityWrapper>().Length);
            Assert.Equal(3, AddIn.ModelSpace<MLeader>().Length);
        }

        [Fact]
        public void TheConvertKeywordOfACreationCommandReachesTheConversion()
        {
            AddIn.Run("");
            var h = AddIn.Add(PlainLeader(P(10, 10), P(20, 20)));
            AddIn.Continue("sibFragmentMark\nConvert\nPositional\n" + h[0] + "\n\n");
            Assert.Equal(P(10, 10), Arrows(Leaders<PositionalLeader>().Single().BaseEntity).Single());
            Assert.Empty(Leaders<FragmentMark>());
        }

        [Fact]
        public void ChainLeaderPullsItsArrowsOntoTheLineFromItsTextToTheFarthestArrow()
        {
            AddIn.Run("sibChainLeader\n10,10\n20,20\n18,12\n\nA1\n\n");
            Assert.Equal(new[] { P(10, 10), P(20, 20), P(15, 15) }, Arrows(Leaders<ChainLeader>().Single().BaseEntity));
        }

        [Fact]
        public void ChainLeaderMirrorGripWithEveryArrowOnItsTextLeavesTheText()
        {
            // Both arrows (grip 2 each time) dragged onto the text anchor, then the mirror grip (4) clicked.
            var output = AddIn.Run("sibChainLeader\n10,10\n20,20\n\nA1\n\nGRIPMOVE\nlast\n2\n23.181981,23.181981\n" +
                "GRIPMOVE\nlast\n2\n23.181981,23.181981\nGRIPMOVE\nlast\n4\n^C\n");
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(P(23.181981, 23.181981), Leaders<ChainLeader>().Single().ContentsPosition);
        }

        [Fact]
        public void AnArrowheadChosenOnItsGripIsTheHostsPredefinedBlockDrawnOnEachArrow()
        {
            // Grip 3 is the arrowhead grip beside the farthest arrow; Esc ends the grip edit.
            var output = AddIn.Run("sibChainLeader\n10,10\n20,20\n\nA1\n\nGRIPMOVE\nlast\n3\nDot\n^C\nREGEN\n");
            var leader = Leaders<ChainLeader>().Single();
            Assert.Equal(ArrowHeadType.Dot, leader.ArrowHeadType);
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                Assert.Equal("_DOT", ((BlockTableRecord)tr.GetObject(leader.BaseEntity.ArrowSymbolId, OpenMode.ForRead)).Name.ToUpperInvariant());
                tr.Commit();
            }
            // A dot of half the arrow size around each arrow point.
            Assert.Contains(" 10.375,10,0", output);
            Assert.Contains(" 20.375,20,0", output);
        }

        [Fact]
        public void StageLeaderRowsStackOnePitchApartWithTheLastOnTheShelf()
        {
            AddIn.Run("sibStageLeader\n10,10\n20,20\nok\nR1\\PR2\nEXPLODE\nall\n");
            var rows = AddIn.ModelSpace<DBText>();
            Assert.Equal(new[] { "R1", "R2" }, rows.Select(t => t.TextString));
            Assert.Equal(rows[1].Position.Y + 5.3, rows[0].Position.Y, 9);   // text height 3.5 and 0.9 above and below
            Assert.Equal(20.9, rows[1].Position.Y, 9);
            // A divider under each row, the same width, joined on the leader side.
            var lines = AddIn.ModelSpace<Line>().Where(l => l.StartPoint != P(10, 10)).ToArray();
            Assert.Equal(new[] { 25.3, 20.0, 25.3 }, lines.Select(l => Math.Round(l.StartPoint.Y, 9)));
            Assert.Equal(new[] { 25.3, 20.0, 20.0 }, lines.Select(l => Math.Round(l.EndPoint.Y, 9)));
        }

        [Fact]
        public void StageLeaderTextsAreDrawnTwiceInARow()
        {
            var output = AddIn.Run("sibStageLeader\n10,10\n25,30\nok\nSTAGE A\nsibStageLeader\n50,10\n65,30\nok\nSTAGE B\nREGEN\n");
            Assert.Contains("\"STAGE A\"", output);
            Assert.Contains("\"STAGE B\"", output);
        }

        [Fact]
        public void StageLeaderUndoneBeforeItsTextKeepsTheArrowOfTheNextPoint()
        {
            var output = AddIn.Run("sibStageLeader\n60,50\nUndo\n70,50\n80,70\nok\nS3\nREGEN\n");
            Assert.Contains("polyline 70,50,0 80,70,0", output);
        }

        [Fact]
        public void StageLeadersConvertedToOtherKindsStaySo()
        {
            var output = AddIn.Run("sibStageLeader\n10,10\n25,30\nok\nS1\nsibStageLeader\n50,10\n65,30\nok\nS2\n" +
                "SIBCOMPLEX*\nPositional\n1A\nStandard\n1E\n\nREGEN\n");
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(P(10, 10), Arrows(Leaders<PositionalLeader>().Single().BaseEntity).Single());
            Assert.Single(Leaders<EntityWrapper>());
        }

        [Fact]
        public void NodalSecantLeaderTextStaysBeyondTheSecondLineAfterAKeyword()
        {
            NodalSecantLeader.NodalSecantLeaderNodeName = "1";
            AddIn.Run("sibNodalSecantLeader\n10,10\n10,40\nNodename\n3\n30,30\n\n");
            var leader = Leaders<NodalSecantLeader>().Single();
            Assert.Equal(P(10, 45), leader.ContentsPosition);
            Assert.Equal("3", leader.NodeName);
        }

        [Fact]
        public void ChainLeaderPointEnteredTwiceGivesOneArrow()
        {
            AddIn.Run("sibChainLeader\n10,10\n10,10\n30,30\n\n\n\n");
            Assert.Equal(new[] { P(10, 10), P(30, 30) }, Arrows(Leaders<ChainLeader>().Single().BaseEntity));
        }

        [Fact]
        public void TextEditCommandsTypedWithNothingSelectedAskForTheText()
        {
            var output = AddIn.Run("sibTechnicalNotes\n10,10\n60,-20\n\n1. Concrete B25.\nMTEDIT\nlast\n\n" +
                "sibStageLeader\n10,10\n25,30\nok\nS1\nMLEADERCONTENTEDIT\nlast\n\n");
            Assert.DoesNotContain("error", output);
        }

        [Fact]
        public void AssocLinksTheLeaderToThePointSnappedOnAnEntityAndDropsTheLinkForAPointOnNothing()
        {
            AddIn.Run("sibNodalLeader\n10,10\n30,30\n50,40\n\n");
            var line = AddIn.Add(new Line(P(0, 0), P(20, 0)))[0];
            var leader = AddIn.ModelSpace<MLeader>().Single();
            Func<object[]> link = () =>
            {
                using (var tr = AddIn.Db.TransactionManager.StartOpenCloseTransaction())
                {
                    var dict = (DBDictionary)tr.GetObject(((MLeader)tr.GetObject(leader.ObjectId, OpenMode.ForRead)).ExtensionDictionary, OpenMode.ForRead);
                    return dict.Contains("TELRAREX_ASSOC_0") ? ((Xrecord)tr.GetObject(dict.GetAt("TELRAREX_ASSOC_0"), OpenMode.ForRead)).Data.AsArray().Select(v => v.Value).ToArray() : null;
                }
            };
            AddIn.Continue("sibAssoc\n" + leader.Handle + "\n20,0\n");   // the end point of the line
            var stored = link();
            Assert.Equal(line, ((ObjectId)stored[0]).Handle.ToString());
            Assert.Equal(P(20, 0), stored[1]);
            AddIn.Continue("sibAssoc\n" + leader.Handle + "\n25,0\n");   // 5 units away from any snap point
            Assert.Null(link());
        }
    }
}
