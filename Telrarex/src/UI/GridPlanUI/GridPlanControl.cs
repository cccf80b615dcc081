/*
 * Hosts a DataGridView of grid axes with a toolbar for adding and removing rows, auto-naming a run
 * of axes and copying one step value across rows. Setting DataSource binds the grid, either to
 * that object or to the value of its public property named by DataMember, so DataMember has to be
 * set first. UpdateTools runs at construction, on every selection change and after Add or Remove,
 * and recomputes which toolbar buttons are enabled from the row count, the selection, MinRowCount,
 * MaxRowCount, CanRemoveFilter and the list's CanAdd. Other grid handlers switch the grid's
 * AllowUserToAddRows around MaxRowCount, lock the first row's Step and Offset cells after binding
 * and check the step sum for angle lists; most handlers swallow exceptions.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

using GridViewModel = Telrarex.UI.GridViewModel; 
using Telrarex.Commands;
using Telrarex.Properties;

namespace Telrarex.UI.GridPlanUI
{
    public partial class GridPlanControl : UserControl
	{
        /// <summary>
        /// The bound object; the setter rebinds the grid through Initialze.
        /// </summary>
        private object _dataSource;
        /// <summary>
        /// Name of a property on DataSource whose value is bound instead of DataSource itself;
        /// empty means bind DataSource directly.
        /// </summary>
        private string _dataMember = string.Empty;
        /// <summary>
        /// Only read in dataGridPlan_RowsRemoved, where it is copied onto the grid once the row
        /// count drops below MaxRowCount.
        /// </summary>
        private bool _allowUserToAddRows;
        /// <summary>
        /// Used by UpdateTools and dataGridPlan_UserDeletingRow: 0 lets Add be enabled on an empty
        /// grid, and a negative value disables Remove entirely.
        /// </summary>
        private int _minRowCount = 1;
        /// <summary>
        /// Compared with the grid's row count, which includes the new-row placeholder when it is
        /// shown; reaching it turns off the grid's AllowUserToAddRows and disables Add.
        /// </summary>
        private int _maxRowCount = 50;
        /// <summary>
        /// Applied to the first row's Offset cell only in dataGridPlan_DataBindingComplete, so a
        /// later change shows after the next binding completes.
        /// </summary>
        private bool _disableFirstRowOffsetEdit = true;
        private bool _disableFirstRowStepEdit = true;
        /// <summary>
        /// Custom numeric format for the Step and Offset columns; "0.###" shows at most three
        /// decimals, e.g. 2.5 as "2.5" and 1.23456 as "1.235".
        /// </summary>
        private string _doubleFormatString = "0.###";
        //----
        public GridPlanControl()
        {
            // The grid and the tool buttons are created here, and Initialze and UpdateTools use
            // them, so this call must come first.
            InitializeComponent();
            // DataSource is still null here, so this returns at once; real binding happens in the
            // DataSource setter.
            Initialze();
            //-------
            UpdateTools();
        }
        //--------
        [Category("GridPlanControl")]
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                // Rebinding reads DataMember, so a DataMember set after this point is not used
                // until DataSource is assigned again.
                Initialze();
            }
        }
        
        //--------
        [Category("GridPlanControl")]
        public string DataMember
        {
            get { return _dataMember; }
            set 
            { 
                // Does not rebind; the new value takes effect on the next DataSource assignment.
                _dataMember = value;
            }
        }
        //--------
        [Category("GridPlanControl")]
        public int MinRowCount
        {
            get { return _minRowCount; }
            set
            {
                _minRowCount = value;
                // Button states depend on the bounds, so they are recomputed and the control
                // repainted at once.
                UpdateTools();
                this.Update();
            }
        }
        //--------
        [Category("GridPlanControl")]
        public int MaxRowCount
        {
            get { return _maxRowCount; }
            set
            {
                _maxRowCount = value;
                UpdateTools();
                this.Update();
            }
        }
        //----
        [Category("GridPlanControl")]
        public bool AllowUserToAddRows
        {
            get { return _allowUserToAddRows; }
            set { _allowUserToAddRows = value; }
        }
        //--------
        [Category("GridPlanControl")]
        public bool DisableFirstRowOffsetEdit
        {
            get { return _disableFirstRowOffsetEdit; }
            set
            {
                _disableFirstRowOffsetEdit = value;
                // Only repaints; the first row's ReadOnly flag is not changed here.
                this.Invalidate();
                this.Update();
            }
        }
        //--------
        [Category("GridPlanControl")]
        public bool DisableFirstRowStepEdit
        {
            get { return _disableFirstRowStepEdit; }
            set
            {
                _disableFirstRowStepEdit = value;
                this.Invalidate();
                this.Update();
            }
        }
        //--------
        [Category("GridPlanControl")]
        public string DoubleFormatString
        {
            get { return _doubleFormatString; }
            set
            {
                _doubleFormatString = value;
                // The repaint makes CellFormatting run again with the new format string.
                this.Invalidate();
                this.Update();
            }
        }

        //--------
        [Category("GridPlanControl")]
        [Browsable(false)]
        public Func<int, bool> CanRemoveFilter { get; set; }

        //--------
        [Category("GridPlanControl")]
        public int AxesCount
        {
            get 
            {
                // The placeholder row for new entries is not an axis, so it is excluded.
                return dataGridPlan.Rows.Cast<DataGridViewRow>().Count((r) => { return !r.IsNewRow; });
            }
        }
      
        //----
        private void Initialze()
        {
            // Nothing is bound until a DataSource is given.
            if (this.DataSource == null) return;
            //--------
            try
            {
                //--------
                if (string.IsNullOrEmpty(this.DataMember))
                {
                    this.dataGridPlan.DataSource = this.DataSource;
                }
                else
                {
                    //--------
                    PropertyInfo property = DataSource.GetType().GetProperty(this.DataMember);
                    // An unknown property name leaves the grid's earlier binding unchanged.
                    if (property != null)
                    {
                        dataGridPlan.DataSource = property.GetValue(this.DataSource, null);
                    }
                }
                //--------
                if (this.dataGridPlan.Rows.Count >= this.MaxRowCount)
                {
                    // E.g. with MaxRowCount 50, 50 rows already present hides the placeholder row
                    // so no 51st can be typed in.
                    this.dataGridPlan.AllowUserToAddRows = false;
                }
            }
            catch (Exception) { }
        }
        //----
        private void UpdateTools()
        {
            // Number of real axes, without the placeholder row.
            int startRowCount = dataGridPlan.Rows.Cast<DataGridViewRow>().Count((r) => { return !r.IsNewRow; });
            //------
            this.toolAuto.Enabled = startRowCount > 0;
            // Copying a step needs a source and at least one target, hence more than one Step
            // cell.
            this.toolStep.Enabled = this.GetSelectedCells("Step").Count > 1;
            //-------
            bool addOperation = (MinRowCount == 0) || (startRowCount > 0);
            // Add is allowed when axes already exist or MinRowCount is 0; Remove starts as allowed
            // only when whole rows are selected.
            bool removeOperation = dataGridPlan.SelectedRows.Count > 0;
            //-------
            if (addOperation || removeOperation)
            {
                //-------
                if (dataGridPlan.SelectedRows.Cast<object>().Any((row) => { return ((DataGridViewRow)row).IsNewRow; }))
                {
                    // A selection that touches the placeholder row disables both Add and Remove.
                    addOperation = false;
                    removeOperation = false;
                }
                //--------
                if (dataGridPlan.SelectedCells.Cast<object>().Any((c) => { return ((DataGridViewCell)c).OwningRow.IsNewRow; }))
                {
                    addOperation = false;
                    removeOperation = false;
                }
            }
            //----
            if (removeOperation)
            {
                // E.g. 5 axes with MinRowCount 2: selecting 3 leaves 2 and Remove stays on;
                // selecting 4 leaves 1 and turns it off. Selecting all axes passes only with
                // MinRowCount 0.
                int selectedRowCount = dataGridPlan.SelectedRows.Cast<DataGridViewRow>().Count((r) => { return !r.IsNewRow; });
                //-------
                if (MinRowCount < 0)
                {
                    removeOperation = false;
                }
                //-------
                if (selectedRowCount == startRowCount && MinRowCount > 0)
                {
                    removeOperation = false;
                }
                //-----
                if ((startRowCount - selectedRowCount) < MinRowCount)
                {
                    removeOperation = false;
                }
                //--------
                if (CanRemoveFilter != null && removeOperation)
                {
                    // The filter is asked last, only if every bound check passed, and gets the
                    // number of selected axes.
                    removeOperation = CanRemoveFilter(selectedRowCount);
                }
            }
            //-------
            if (addOperation && dataGridPlan.RowCount >= MaxRowCount) 
            {
                // RowCount includes the placeholder row, so it takes up one of the MaxRowCount
                // slots.
                addOperation = false;
            }
            //---
            if (addOperation && DataSource is GridViewModel.GridAxisList)
            {
                // For an axis list, the list's own CanAdd decides the final Add state.
                addOperation = ((GridViewModel.GridAxisList)DataSource).CanAdd;
            }
            //----
            this.toolAdd.Enabled = addOperation;
            this.toolRemove.Enabled = removeOperation;
            //-----
            if (this.dataGridPlan.Rows.Count >= this.MaxRowCount)
            {
                // The same cap as in Initialze, applied again each time the buttons are updated.
                this.dataGridPlan.AllowUserToAddRows = false;
            }
        }
        //----
        private List<DataGridViewCell> GetSelectedCells(string columnName)
        {
            //--------
            List<DataGridViewCell> cells = new List<DataGridViewCell>();
            //-------
            try
            {
                //-------
                if (dataGridPlan.SelectedRows.Count > 0)
                {
                    // Selected whole rows take priority: the cell in columnName of each selected
                    // real row, in row order.
                    return dataGridPlan.SelectedRows.Cast<DataGridViewRow>().Where((row) => { return !row.IsNewRow; })
                                                        .OrderBy((r) => { return r.Index; })
                                                        .Select((row) => { return row.Cells[columnName]; })
                                                        .ToList();
                }
                //-------
                if (dataGridPlan.SelectedColumns.Count > 0)
                {
                    // If no selected column has this name, First throws and the catch returns the
                    // empty list.
                    DataGridViewColumn column = dataGridPlan.SelectedColumns.Cast<DataGridViewColumn>().First((c) => { return c.Name == columnName; });
                    //---------
                    if (column != null)
                    {
                        // A selected matching column stands for every real row's cell in that
                        // column.
                        return dataGridPlan.Rows.Cast<DataGridViewRow>().Where((row) => { return !row.IsNewRow; })
                                                   .OrderBy((r) => { return r.Index; })
                                                   .Select((row) => { return row.Cells[columnName]; })
                                                   .ToList();
                    }
                }
                else if (dataGridPlan.SelectedCells.Count > 0)
                {
                    // Otherwise only the selected cells that lie in columnName and off the
                    // placeholder row, sorted by row.
                    cells = dataGridPlan.SelectedCells.Cast<DataGridViewCell>().Where((c) => { return c.OwningColumn.Name == columnName && !c.OwningRow.IsNewRow; })
                                                     .OrderBy((c) => { return c.RowIndex; })
                                                     .ToList();
                    //--------
                    return cells;
                }
            }
            //---
            catch (Exception) { }
            //--------             
            return cells;
        }
        //----
        private void dataGridPlan_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells come with index -1, so the column is checked before indexing Columns.
            try
            {
                //-----
                if (e.ColumnIndex != -1)
                {
                    //------
                    // set background color
                    if (dataGridPlan.Columns[e.ColumnIndex].Name == "DisplayName")
                    {
                        // The DisplayName column is always shaded like a read-only cell.
                        e.CellStyle.BackColor = SystemColors.InactiveCaption;
                    }
                    //------
                    string decimalFormatStr = this.DoubleFormatString;
                    //------
                    // axis step
                    if (dataGridPlan.Columns[e.ColumnIndex].Name == "Step")
                    {
                        e.CellStyle.Format = decimalFormatStr;
                    }
                    //------
                    // axis offset
                    if (dataGridPlan.Columns[e.ColumnIndex].Name == "Offset")
                    {
                        e.CellStyle.Format = decimalFormatStr;
                    }
                }
                //------
                // set background color for disabled cells
                if (e.RowIndex != -1 && e.ColumnIndex != -1 && dataGridPlan.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
                {
                    // Read-only cells, such as the first row's locked Step and Offset, get the
                    // same shading.
                    e.CellStyle.BackColor = SystemColors.InactiveCaption;
                }
            }
            catch (Exception) { }
        }
        //----
        private void toolAuto_Click(object sender, EventArgs e)
        {
            // Fewer than two selected Name cells falls back to every row, the placeholder row
            // included; the loop below skips rows with no bound axis.
            try
            {
                //------
                // Prefix, Name, Suffix
                List<DataGridViewCell> cells = this.GetSelectedCells("Name");
                //-------
                if (cells.Count < 2)
                {
                    //--------
                    cells = dataGridPlan.Rows.Cast<DataGridViewRow>().Select((r) => { return r.Cells["Name"]; }).ToList();
                }
                //-------
                if (cells.Any())
                {
                    //--------
                    GridViewModel.GridAxis a = (GridViewModel.GridAxis)cells.First().OwningRow.DataBoundItem;
                    //---
                    string prefix = a.Prefix;
                    // The first axis in range supplies the prefix, name and suffix for the whole
                    // range.
                    string name = a.Name;
                    string suffix = a.Suffix;
                    //-------
                    SibCommands.SeparateAxisJig.AxisNextValue = name;
                    //-------
                    for (int i = cells.First().RowIndex; i <= cells.Last().RowIndex; i++)
                    {
                        GridViewModel.GridAxis axis = (GridViewModel.GridAxis)dataGridPlan.Rows[i].DataBoundItem;
                        //--------
                        if (axis != null)
                        {
                            axis.Prefix = prefix;
                            // Each row in range takes the current value of AxisNextValue, seeded
                            // above with the first axis's name; rows between the first and last
                            // index are renamed even if they are not selected.
                            axis.Name = SibCommands.SeparateAxisJig.AxisNextValue;
                            axis.Suffix = suffix;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        //----
        private void toolStep_Click(object sender, EventArgs e)
        {
            // If no Step value is above double.Epsilon, First throws and the catch leaves every
            // step unchanged.
            try
            {
                List<DataGridViewCell> cells = GetSelectedCells("Step");
                //-------
                if (cells.Any())
                {
                    //------
                    DataGridViewCell originalCell = cells.First((c) => { return (double)c.Value > double.Epsilon; });
                    //-------
                    if (originalCell != null)
                    {
                        //-------
                        double newValue = (double)originalCell.Value;
                        //------
                        foreach (DataGridViewCell cell in cells)
                        {
                            //---------
                            // row 0 is first axis, no step for it
                            if (cell.RowIndex != 0)
                            {
                                // E.g. selected steps 0, 3, 0, 0 in rows 0 to 3: the first
                                // positive value is 3, so rows 1 to 3 become 3 and row 0 keeps 0.
                                cell.Value = newValue;
                            }
                        }
                    }
                }
                //-------
                this.Validate();
            }
            catch (Exception) { }
        }
        //----
        private void dataGridPlan_SelectionChanged(object sender, EventArgs e)
        {
            // Button states follow the selection, so each change recomputes them.
            UpdateTools();
        }
        //----
        private void dataGridPlan_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            //----
            var error = string.Format(Resources.InvalidCellValue, dataGridPlan.Columns[e.ColumnIndex].HeaderText);
            //----
            MessageBox.Show(error, Resources.InvalidCellValueCaption);
        }
        //---
        private void toolAdd_Click(object sender, EventArgs e)
        {
            // AddNew is skipped while the current row has uncommitted edits; the cast requires the
            // grid to be bound to a BindingList of GridAxis.
            try
            {
                //--------
                if (!this.dataGridPlan.IsCurrentRowDirty)
                {
                    ((BindingList<GridViewModel.GridAxis>)this.dataGridPlan.DataSource).AddNew();
                }
                //------
                UpdateTools();
                // Repaints the grid and moves focus to it so the added row can be edited straight
                // away.
                this.dataGridPlan.Update();
                this.dataGridPlan.Focus();
                //--------
                this.Validate();
            }
            catch ( Exception ) {}
        }
        //---
        private void toolRemove_Click(object sender, EventArgs e)
        {
            // Only whole selected rows are removed; each removal raises dataGridPlan_RowsRemoved,
            // which may turn row adding back on.
            try
            {
                //-------
                if (this.dataGridPlan.SelectedRows.Count > 0)
                {
                    //------
                    foreach (var row in this.dataGridPlan.SelectedRows)
                    {
                        //------
                        if (!((DataGridViewRow)row).IsNewRow)
                        {
                            // The placeholder row cannot be removed, so it is skipped.
                            this.dataGridPlan.Rows.Remove(((DataGridViewRow)row));
                        }
                    }
                    //--------
                    UpdateTools();
                }
                //---------
                this.Validate();
            }
            catch (Exception) { }
        }
        //-------------------
        private void dataGridPlan_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            //--------
            // allowed permanent axis
            // selected row is last?
            if (dataGridPlan.SelectedRows.Count >= dataGridPlan.RowCount - 1)
            {
                // RowCount includes the placeholder, e.g. 3 axes plus placeholder gives 4, so
                // selecting 3 rows would delete every axis and is cancelled.
                e.Cancel = true;
            }
            //--------
            // allowed permanent axis
            // not delete single axis
            if (dataGridPlan.RowCount <= this.MinRowCount + 1)
            {
                // E.g. MinRowCount 1 with one axis plus placeholder gives RowCount 2 and cancels
                // the deletion.
                e.Cancel = true;
            }
        }
        //----
        private void dataGridPlan_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                //--------
                if (dataGridPlan.Rows[e.RowIndex].IsNewRow == true)
                {
                }
            }
            catch (Exception) { }
        }
        //----
        private void dataGridPlan_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            //-------
            if (dataGridPlan.Rows.Count >= MaxRowCount)
            {
                // The user has just committed the placeholder row, so reaching the cap removes it.
                dataGridPlan.AllowUserToAddRows = false;
            }
        }
        //-----
        private void dataGridPlan_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            //---
            if (dataGridPlan.Rows.Count < MaxRowCount)
            {
                // Restores the configured AllowUserToAddRows value once there is room again.
                dataGridPlan.AllowUserToAddRows = AllowUserToAddRows;
            }
        }
        //---
        private void dataGridPlan_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            //--------
            // disable first row cell editing if need
            if (dataGridPlan.Rows.Count > 0)
            {
                // Re-applied after every binding; only the first row's Step and Offset cells are
                // locked or unlocked.
                foreach (DataGridViewCell cell in dataGridPlan.Rows[0].Cells.Cast<DataGridViewCell>())
                {
                    //----
                    if (cell.OwningColumn.Name == "Step")
                    {
                        cell.ReadOnly = DisableFirstRowStepEdit;
                    }
                    //----
                    if (cell.OwningColumn.Name == "Offset")
                    {
                        cell.ReadOnly = DisableFirstRowOffsetEdit;
                    }
                }
            }
            //------
            this.Invalidate();
            // Repaints at once so the read-only shading from CellFormatting appears.
            this.Update();
        }
        //----
        private void dataGridPlan_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                //-------
                // angle measure axes has some additional checkings
                if (DataSource is GridViewModel.GridAxisList)
                {
                    // Steps are summed without the first row's step, which has no meaning for the
                    // first axis; e.g. steps 0, 30, 45 give 75, and with MaxAngle 60 every row
                    // gets the error text, which is otherwise cleared.
                    GridViewModel.GridAxisList axes = (GridViewModel.GridAxisList)DataSource;
                    //--------
                    if (axes.Measure == GridViewModel.OffsetMeasure.Angle)
                    {
                        //-------
                        double series = axes.List.Sum((g) => { return g.Step; }) - axes.List[0].Step;
                        //------
                        foreach (DataGridViewRow row in dataGridPlan.Rows)
                        {
                            row.ErrorText = "";
                            if (series > axes.MaxAngle)
                            {
                                row.ErrorText = Resources.InvalidCellStepSum;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        //----
        private void dataGridPlan_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Each finished edit is validated again, so the step-sum check stays current.
            this.Validate();
        }
    }
}
