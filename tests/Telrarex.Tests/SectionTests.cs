using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Telrarex.Helpers;
using Xunit;

namespace Telrarex.Tests
{
    // Sections, views and view labels, each run from its command on scripted input; their letters and look direction.
    public class SectionTests
    {
        // The letters handed out in turn: the excluded ones (З, Й, О, Х...) are skipped.
        const string Letters = "АБВГДЕЖИКЛМНПРСТУФШЭЮЯ";
        static string Next(string letter) => Letters[Letters.IndexOf(letter) + 1].ToString();

        static T[] Wrappers<T>() where T : EntityWrapper =>
            AddIn.ModelSpace<Entity>().Select(EntityWrapper.GetWrapper).OfType<T>().ToArray();

        [Fact]
        public void SectionRunsThroughPickedPointsLooksToThePickedSideAndTakesTheNextLetter()
        {
            // A section of one point is dropped and gives its letter back.
            AddIn.Run("sibSection\n0,0\n100,0\n^C\n0,-10\n^C\nsibSection\n0,50\n^C\nsibSection\n0,50\n100,50\n^C\n0,60\n^C\n");
            var s = Wrappers<Section>();
            Assert.Equal(2, s.Length);
            Assert.Equal(new Point3d(100, 50, 0), s[1].BaseEntity.GetPoint3dAt(1));
            Assert.Equal(Next(s[0].Number), s[1].Number);
            Assert.Equal(SectionLookDirection.LeftToRight, s[0].Direction);
            Assert.Equal(SectionLookDirection.RightToLeft, s[1].Direction);
            Assert.True(s[0].TextPosition.Y < 0 && s[1].TextPosition.Y > 50);
        }

        [Fact]
        public void PolylineKeywordTurnsAPolylineIntoASection()
        {
            AddIn.Run("");
            var pline = new Polyline();
            pline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pline.AddVertexAt(1, new Point2d(50, 0), 0, 0, 0);
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                ((BlockTableRecord)tr.GetObject(AddIn.Db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
            AddIn.Continue("sibSection\nPolyline\nlast\n^C\n");
            Assert.False(string.IsNullOrEmpty(Assert.Single(Wrappers<Section>()).Number));
        }

        [Fact]
        public void AViewWithOpenArrowsExplodesIntoTheLinesItIsDrawnWith()
        {
            // The view stays selected after the palette, so EXPLODE takes it.
            AddIn.Run("sibView\n0,0\n20,0\n0,30\nsibProperties\nSELECT\nlast\nPALETTE\nArrowHeadType=View type 2;button_Save\nPALETTE\ncancel\nEXPLODE\n");
            var pieces = AddIn.ModelSpace<Entity>();
            Assert.Empty(pieces.OfType<Solid>());
            // Each arrow: its shaft and the two sides of its head.
            Assert.Equal(6, pieces.OfType<Line>().Count());
        }

        [Fact]
        public void ViewPlacesTwoParallelArrowsOrOneWithTheNextLetter()
        {
            // A view cancelled at its first point is dropped.
            AddIn.Run("sibView\n0,0\n^C\nsibView\n0,0\n20,0\n0,30\nsibView\nArrows\n1\n0,100\n0,120\n");
            var v = Wrappers<View>();
            Assert.Equal(2, v.Length);
            Assert.True(v[0].HaveSecondArrow());
            Assert.Equal(new Point3d(0, 30, 0), v[0].SecondArrowHead);
            Assert.Equal(new Point3d(10, 30, 0), v[0].SecondArrowTail);
            Assert.False(v[1].HaveSecondArrow());
            Assert.Equal(new Point3d(0, 110, 0), v[1].FirstArrowTail);
            Assert.Equal(Next(v[0].Number), v[1].Number);
        }

        [Fact]
        public void ViewKeepsItsFlippedDirectionAndLosesItsSecondArrowByGrips()
        {
            // Grip 3 flips the look direction, then grip 4 removes the second arrow; grip 0 then moves the view twice.
            AddIn.Run("sibView\n0,0\n20,0\n0,30\nGRIPMOVE\nlast\n3\n^C\nGRIPMOVE\nlast\n4\n^C\nGRIPMOVE\nlast\n0\n-10,10\nGRIPMOVE\nlast\n0\n-10,20\n");
            var v = Assert.Single(Wrappers<View>());
            Assert.Equal(SectionLookDirection.RightToLeft, v.Direction);
            Assert.Equal(new Point3d(0, 20, 0), v.FirstArrowHead);
            Assert.Equal(new Point3d(-10, 20, 0), v.FirstArrowTail);
            Assert.False(v.HaveSecondArrow());
        }

        [Fact]
        public void ViewLabelPlacesViewAndSectionLabelsWithTheNextLetter()
        {
            AddIn.Run("sibViewLabel\n10,10\nType\nSection\n30,30\n\n");
            var l = Wrappers<ViewLabel>();
            Assert.Equal(2, l.Length);
            Assert.Equal(new Point3d(30, 30, 0), l[1].Position);
            Assert.False(l[0].IsSectionLabel);
            Assert.True(l[1].IsSectionLabel);
            Assert.Equal(Next(l[0].Number), l[1].Number);
        }

        [Fact]
        public void NextLetterSkipsExcludedOnesComesBackWhenFreedAndFollowsALetterSetByHand()
        {
            var h = new DesignationManager.TextIncrementHelper();
            string Take() { var s = h.GetNextDesignation(new DBText()); h.ClearReservation(); return s; }
            Assert.Equal("АБВГДЕЖИ", string.Concat(Enumerable.Range(0, 8).Select(i => Take())));
            Assert.Equal("К", h.GetNextDesignation(new DBText()));
            h.FreeReservation();
            Assert.Equal("К", Take());
            h.UpdateDesignationsBegining("Ф");
            Assert.Equal("Ш", Take());
            h.UpdateDesignationsBegining("7");
            Assert.Equal("8", Take());
        }

        [Fact]
        public void ANumberSetByHandWithoutAPrefixDropsThePrefixOfTheOneBefore()
        {
            var h = new DesignationManager.TextIncrementHelper();
            string Take() { var s = h.GetNextDesignation(new DBText()); h.ClearReservation(); return s; }
            h.UpdateDesignationsBegining("А-1");
            Assert.Equal("А-2", Take());
            h.UpdateDesignationsBegining("7");
            Assert.Equal("8", Take());
        }
    }
}
