using System.Linq;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Commands;
using Telrarex.Entities;
using Xunit;

namespace Telrarex.Tests
{
    // Sheet formats, title blocks, tables, technical notes and linetypes, each run from its command on scripted input.
    public class SheetTests
    {
        static Format[] Formats() => AddIn.ModelSpace<BlockReference>().Select(r => EntityWrapper.GetWrapper(r)).OfType<Format>().ToArray();

        static Line L(double x0, double y0, double x1, double y1) => new Line(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));

        [Fact]
        public void FormatInsertsFrameAndPlacesItsTitleBlocks()
        {
            // A3 landscape frame only, then A4 portrait with title blocks 1 and 3 of BasicNotes.dwg.
            AddIn.Run("sibFormat\ntvFormat=402;ok\n10,10\nsibFormat\ntvFormat=101;ok\n500,0\n");
            var f = Formats();
            Assert.Equal("A3 Landscape, A4 Portrait", string.Join(", ", f.Select(x => x.Designation + " " + x.Orientation)));
            var ext = f[0].BaseEntity.GeometricExtents;
            Assert.Equal(new Point3d(10, 10, 0), ext.MinPoint);
            Assert.Equal(new Point3d(430, 307, 0), ext.MaxPoint);

            var tables = AddIn.ModelSpace<Table>();
            Assert.Equal(2, f[1].CountRelation());
            // The main inscription sits in the inner bottom right corner, the extra columns left of the inner frame.
            Assert.Equal(new Point3d(520, 60, 0), tables[0].Position);
            Assert.Equal(new Point3d(508, 90, 0), tables[1].Position);
            var bi = (BasicInscription)EntityWrapper.GetWrapper(tables[0]);
            Assert.Equal("Main inscription", bi.InscriptionType);
            Assert.Equal(f[1].BaseEntity.ObjectId, bi.GetRelation(0));
        }

        [Fact]
        public void FormatRefusesAnInvalidMultiplicity()
        {
            AddIn.Run("sibFormat\ntvFormat=402;ok\n0,0\n");
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var f = (Format)EntityWrapper.GetWrapper((Entity)tr.GetObject(Formats()[0].BaseEntity.ObjectId, OpenMode.ForWrite));
                f.Multiplicity = 8;
                Assert.Equal(1, f.Multiplicity);
                f.Multiplicity = 3;
                f.SaveXProp();
                tr.Commit();
            }
            var back = Formats()[0];
            Assert.Equal(3, back.Multiplicity);
            Assert.Equal(new Point3d(891, 420, 0), back.BaseEntity.GeometricExtents.MaxPoint);
        }

        [Fact]
        public void FormatSizesAndMultiplicities()
        {
            Assert.Equal(new[] { 1189, 841, 594, 420, 297, 210 }, Enumerable.Range(0, 6).Select(Format.MaxSide));
            Assert.Equal(new[] { 841, 594, 420, 297, 210, 148 }, Enumerable.Range(0, 6).Select(Format.MinSide));
            Format.GetSizes(4, 3, true, out int v, out int c);
            Assert.Equal((630, 297), (v, c));
            Format.GetSizes(4, 3, false, out v, out c);
            Assert.Equal((210, 891), (v, c));
            Assert.Equal((2, -1), (Format.GetDesignation(594), Format.GetDesignation(594.5)));
            Assert.True(Format.IsValidMultiplicity(0, 2) && Format.IsValidMultiplicity(4, 9));
            Assert.False(Format.IsValidMultiplicity(3, 2) || Format.IsValidMultiplicity(0, 4) || Format.IsValidMultiplicity(5, 2) || Format.IsValidMultiplicity(6, 1));
        }

        [Fact]
        public void BasicInscriptionGoesToPointOrToPickedFormat()
        {
            // Form 6 by its bottom right corner at the point; then form 3 on a format (a table picked by mistake is refused).
            AddIn.Run("sibBasicInscription\ntvBasicInscriptions=1;ok\n100,100\nsibFormat\ntvFormat=402;ok\n1000,0\n");
            var first = AddIn.ModelSpace<Table>()[0];
            var o = AddIn.Continue("sibBasicInscription\ntvBasicInscriptions=0;ok\nFormat\n" + first.Handle + "\nlast\n");
            Assert.Contains("Entity is not a format.", o);
            var tables = AddIn.ModelSpace<Table>();
            Assert.Equal(new Point3d(-85, 115, 0), tables[0].Position);
            Assert.Equal(new Point3d(1230, 60, 0), tables[1].Position);
            Assert.Equal(Formats()[0].BaseEntity.ObjectId, ((BasicInscription)EntityWrapper.GetWrapper(tables[1])).GetRelation(0));
        }

        [Fact]
        public void RotatedBasicInscriptionKeepsItsCornerOnTheMovedGrip()
        {
            // Form 6 by its bottom right corner at the point, turned a quarter about it, its grip moved 10 along X.
            AddIn.Run("sibBasicInscription\ntvBasicInscriptions=1;ok\n100,100\nROTATE\nlast\n100,100\n90\nGRIPMOVE\nlast\n0\n110,100\n");
            var bi = (BasicInscription)EntityWrapper.GetWrapper(AddIn.ModelSpace<Table>().Single());
            Assert.True(bi.Position.IsEqualTo(new Point3d(110, 100, 0)), bi.Position.ToString());
        }

        [Fact]
        public void RegisterTableIsCopiedToThePoint()
        {
            AddIn.Run("sibRegisterTable\ntvBasicInscriptions=0;ok\n0,0\nsibRegisterTable\ntvBasicInscriptions=1;ok\n0,100\nsibRegisterTable\ncancel\n");
            var tables = AddIn.ModelSpace<Table>();
            Assert.Equal(new[] { "Sheet", "Designation" }, tables.Select(t => t.Cells[0, 0].TextString));
            Assert.Equal(new Point3d(0, 100, 0), tables[1].Position);
        }

        [Fact]
        public void ToTableRecognizesCellsFromLinesAndTexts()
        {
            AddIn.Run("");
            var frame = new Polyline();
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(40, 0), new Point2d(40, 20), new Point2d(0, 20) }) frame.AddVertexAt(frame.NumberOfVertices, p, 0, 0, 0);
            frame.Closed = true;
            var mt = new MText { Location = new Point3d(20, 15, 0), Contents = "B", TextHeight = 2.5 };
            AddIn.Add(frame, L(0, 10, 40, 10), L(15, 0, 15, 20), L(0, 0, 40, 20),
                new DBText { Position = new Point3d(2, 15, 0), TextString = "A", Height = 3 }, mt,
                new DBText { Position = new Point3d(20, 8, 0), TextString = "D" }, new DBText { Position = new Point3d(17, 5, 0), TextString = "E" },
                new DBText { Position = new Point3d(50, 50, 0), TextString = "out" });
            // Twice (the first table is left out of the second pick), then an empty selection.
            AddIn.Continue("sibToTable\nall\nsibToTable\nall\nsibToTable\n\n");
            var tables = AddIn.ModelSpace<Table>();
            Assert.Equal(2, tables.Length);
            var t = tables[1];
            Assert.Equal((2, 2), (t.Rows.Count, t.Columns.Count));
            Assert.Equal(new Point3d(0, 20, 0), t.Position);
            Assert.Equal((15.0, 25.0), (t.Columns[0].Width, t.Columns[1].Width));
            Assert.Equal(new[] { "A", "B", "", "D E" }, new[] { t.Cells[0, 0], t.Cells[0, 1], t.Cells[1, 0], t.Cells[1, 1] }.Select(x => x.TextString ?? ""));
            Assert.Equal(3.0, t.Cells[0, 0].TextHeight);
        }

        [Fact]
        public void ToTableNeedsTwoBordersEachWay()
        {
            var engine = new TableRecognitionEngine();
            engine.AppendLine(L(0, 0, 10, 0));
            engine.AppendLine(L(0, 5, 10, 5));
            engine.AppendLine(L(0, 0, 0, 5));
            engine.AppendLine(L(0, 5, 0, 10));
            Assert.Null(engine.CreateTable(ObjectId.Null));
        }

        [Fact]
        public void TechnicalNotesArePlacedAndEditedFromTheContextMenu()
        {
            AddIn.Run("sibTechnicalNotes\n10,10\n30,0\nok\n1. Concrete B25.\nsibTechnicalNotes\n100,10\n120,0\nok\n\n");
            var notes = AddIn.ModelSpace<MText>();
            Assert.Equal(new[] { "1. Concrete B25.", "\\pxi-2,l2;1.\t" }, notes.Select(m => m.Contents));
            Assert.Equal(3.5, ((Specifications)EntityWrapper.GetWrapper(notes[1])).TextHeight);
            var o = AddIn.Continue("SELECT\n" + notes[0].Handle + "\nCONTEXTMENU\nInsert text from SPDS notebook...\nok\n1. Steel C245.\n");
            Assert.Contains("Dialog Technical Notes", o);
            Assert.Equal("1. Steel C245.", AddIn.ModelSpace<MText>()[0].Contents);
        }

        [Fact]
        public void GostLinetypesAreLoadedAndOneIsMadeCurrent()
        {
            AddIn.Run("sibGOSTLinetype\nLinetype=DASHDOT_axis;ok\nsibGOSTLinetype\nLinetype=DASHED_GOST;ok\nsibGOSTLinetype\ncancel\n");
            using (var tr = AddIn.Db.TransactionManager.StartTransaction())
            {
                var lt = (LinetypeTable)tr.GetObject(AddIn.Db.LinetypeTableId, OpenMode.ForRead);
                // The dialog offers the whole file; the drawing keeps the chosen ones.
                Assert.True(lt.Has("DASHDOT_axis") && lt.Has("DASHED_GOST"));
                Assert.Equal("DASHED_GOST", ((LinetypeTableRecord)tr.GetObject(AddIn.Db.Celtype, OpenMode.ForRead)).Name);
                tr.Commit();
            }
        }
    }
}
