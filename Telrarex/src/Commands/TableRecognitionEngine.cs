using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Commands
{
    /// <summary>
    /// Builds a table from lines and texts picked in the drawing: the horizontal lines give the
    /// row borders, the vertical lines the column borders, and each text lands in the cell that
    /// contains its position. Only the values are kept, so the source entities may be closed
    /// before the table is made.
    /// </summary>
    internal class TableRecognitionEngine
    {
        private class CellText
        {
            public Point3d Position;
            public string Text;
            public double Height;
        }

        private readonly List<double> _rowBorders = new List<double>();
        private readonly List<double> _columnBorders = new List<double>();
        private readonly List<CellText> _texts = new List<CellText>();

        /// <summary>
        /// A horizontal line adds a row border at its Y, a vertical one a column border at its X;
        /// slanted lines are left out.
        /// </summary>
        public void AppendLine(Line line)
        {
            Vector3d delta = line.EndPoint - line.StartPoint;
            if (delta.IsZeroLength())
                return;
            if (Math.Abs(delta.Y) <= Tolerance.Global.EqualPoint)
                AddBorder(_rowBorders, line.StartPoint.Y);
            else if (Math.Abs(delta.X) <= Tolerance.Global.EqualPoint)
                AddBorder(_columnBorders, line.StartPoint.X);
        }

        public void AppendMText(MText mtext)
        {
            _texts.Add(new CellText { Position = mtext.Location, Text = mtext.Text, Height = mtext.TextHeight });
        }

        public void AppendDBText(DBText text)
        {
            _texts.Add(new CellText { Position = text.Position, Text = text.TextString, Height = text.Height });
        }

        /// <summary>
        /// The table of the given style with its top left corner on the first borders, or null
        /// without two row borders and two column borders. Texts outside the borders are left out;
        /// texts of one cell are joined top to bottom, left to right.
        /// </summary>
        public Table CreateTable(ObjectId tableStyle)
        {
            if (_rowBorders.Count < 2 || _columnBorders.Count < 2)
                return null;

            // Rows run downwards from the highest border, columns to the right from the leftmost.
            List<double> rows = _rowBorders.OrderByDescending(y => y).ToList();
            List<double> columns = _columnBorders.OrderBy(x => x).ToList();

            Table table = new Table();
            table.TableStyle = tableStyle;
            table.SetSize(rows.Count - 1, columns.Count - 1);
            table.Position = new Point3d(columns[0], rows[0], 0);
            for (int i = 0; i < rows.Count - 1; i++)
                table.Rows[i].Height = rows[i] - rows[i + 1];
            for (int j = 0; j < columns.Count - 1; j++)
                table.Columns[j].Width = columns[j + 1] - columns[j];

            foreach (CellText text in _texts.OrderByDescending(t => t.Position.Y).ThenBy(t => t.Position.X))
            {
                int row = rows.FindIndex(y => y < text.Position.Y) - 1;
                int column = columns.FindIndex(x => x > text.Position.X) - 1;
                if (row < 0 || column < 0)
                    continue;
                Cell cell = table.Cells[row, column];
                if (String.IsNullOrEmpty(cell.TextString))
                {
                    cell.TextString = text.Text;
                    cell.TextHeight = text.Height;
                }
                else
                {
                    cell.TextString += " " + text.Text;
                }
            }
            return table;
        }

        private static void AddBorder(List<double> borders, double value)
        {
            if (!borders.Any(b => Math.Abs(b - value) <= Tolerance.Global.EqualPoint))
                borders.Add(value);
        }
    }
}
