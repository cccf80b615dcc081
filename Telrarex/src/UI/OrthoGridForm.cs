/*
 * Edits the two axis lists of an orthogonal grid in a modal AutoCAD dialog and keeps the last
 * accepted grid in a static cache. The horizontal tab is bound to AxisData.MajorAxes.List and the
 * vertical tab to AxisData.OrthogonalAxes.List, while the insert point control shows
 * AxisData.InsertionPoint. One checkbox mirrors whether every axis on the selected tab has the
 * suffix "с". SetIndexCheckBox pushes the data into the checkbox under the
 * changedCheckStatusByCode guard, and indexCheckBox_CheckedChanged pushes a user's click back into
 * the suffixes. FormClosing refuses to close while AxisData fails Validate, unless the dialog
 * result is Cancel.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Telrarex.Commands;
using Telrarex.Entities;
using Telrarex.Properties;
using Telrarex.UI.GridViewModel;

namespace Telrarex.UI
{
    public partial class OrthoGridForm : Form
    {
        #region properties

        /// <summary>
        /// This is the object the grids and the insert point control are bound to, and callers read
        /// it after the dialog returns. The suffix loops below change its axes in place.
        /// </summary>
        public GridAxisData AxisData { get; protected set; }

        #endregion

        #region shared

        /// <summary>
        /// Serialized AxisData shared by every OrthoGridForm in the process. An empty string means
        /// nothing has been accepted yet, so the parameterless constructor builds a fresh
        /// OrthogonalGridPlan grid. Only FormClosed writes it.
        /// </summary>
        private static string _axisDataCache = string.Empty;

        private bool _saveState;

        /// <summary>
        ///     Возвращает или задает логическое значение, показывающее это окно сохраняет состояние или нет
        /// </summary>
        public bool SaveState
        {
            get
            {
                return _saveState;
            }
            set
            {
                _saveState = value;
            }
        }

        /// <summary>
        ///     показывает  OrthoGridForm в Autocad context 
        /// </summary>
        /// <param name="axisData"> axisdata </param>
        /// <returns> результат dialog window </returns>
        public static DialogResult ShowModal(GridAxisData axisData)
        {
            // SaveState is false here, so caller-supplied data is never written to the shared
            // cache. The object initializer runs after the constructor, which is harmless because
            // SaveState is read only on close.
            var orthoGridForm = new OrthoGridForm(axisData) { SaveState = false };
            return Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(orthoGridForm);
        }

        /// <summary>
        ///     показывает OrthoGridForm в Autocad context 
        /// </summary>
        /// <returns> результат dialog window </returns>
        public static DialogResult ShowModal()
        {
            // With SaveState true, the form starts from the cached grid. On OK with valid data it
            // stores its result back for the next call.
            return Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new OrthoGridForm() { SaveState = true });
        }

        #endregion

        #region Конструкторы

        /// <summary>
        /// The designer controls exist only after InitializeComponent, so the Validating handlers
        /// on each grid's inner dataGridPlan are attached here. Both constructors call this first.
        /// </summary>
        private void CustomInitializeComponent()
        {
            InitializeComponent();

            gridPlanHorizontal.dataGridPlan.Validating += gridPlan_Validating;

            gridPlanVertical.dataGridPlan.Validating += gridPlan_Validating;
        }

        /// <summary>
        /// Re-derives the checkbox when a grid validates, so suffixes typed by hand show up. For
        /// example, typing "с" into the only axis that lacked it turns the box on.
        /// </summary>
        private void gridPlan_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SetIndexCheckBox();
        }

        /// <summary>
        ///     Конструктор
        /// </summary>
        public OrthoGridForm()
        {
            this.CustomInitializeComponent();

            if (string.IsNullOrEmpty(_axisDataCache))
            {
                // init plan 
                this.AxisData = new GridAxisData(typeof(OrthogonalGridPlan));
            }
            else
            {
                // Restores the last grid accepted with OK, so reopening the dialog starts from it.
                this.AxisData = GridAxisData.Deserialize(_axisDataCache);
            }

            // insert point control is visible in dialog window
            this.insertPointControl.ShowSpecifyOnScreen = true;
            // Unlike the other constructor, this one clears the box without looking at the cached
            // suffixes.
            indexCheckBox.Checked = false;
            this.Initialize();
        }

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="axisData"> данные сетки </param>
        public OrthoGridForm(GridAxisData axisData)
        {
            this.CustomInitializeComponent();

            this.AxisData = axisData;

            // insert point control invisible in dialog
            this.insertPointControl.ShowSpecifyOnScreen = false;

            // This runs before Initialize binds the grids, which is fine because it reads AxisData
            // directly rather than the grids.
            this.SetIndexCheckBox();

            this.Initialize();
        }

        /// <summary>
        ///     Установить флажок общего индекса по текущим осям
        /// </summary>
        private void SetIndexCheckBox()
        {
            try
            {
                // While this flag is set, indexCheckBox_CheckedChanged ignores the change. Without
                // it, unchecking a tab whose suffixes are "с" and "" would run CrearAllIndex and
                // wipe the single "с". The finally clears the flag even if reading the lists
                // throws.
                changedCheckStatusByCode = true;
                if (this.AxisData != null)
                {
                    // Tab 0 is the horizontal page backed by MajorAxes; any other index is the
                    // vertical page backed by OrthogonalAxes.
                    if (this.tabControlAxes.SelectedIndex == 0)
                    {
                        if (this.isAllC(AxisData.MajorAxes.List))
                        {
                            indexCheckBox.Checked = true;
                        }
                        else
                        {
                            indexCheckBox.Checked = false;
                        }
                    }
                    else
                    {
                        if (this.isAllC(AxisData.OrthogonalAxes.List))
                        {
                            indexCheckBox.Checked = true;
                        }
                        else
                        {
                            indexCheckBox.Checked = false;
                        }
                    }
                }
                else
                {
                    indexCheckBox.Checked = false;
                }
            }
            finally
            {
                changedCheckStatusByCode = false;
            }
        }
        
        /// <summary>
        /// Проверить все ли индексы с "с"
        /// </summary>
        /// <param name="axes"></param>
        /// <returns></returns>
        private bool isAllC(System.ComponentModel.BindingList<GridAxis> axes)
        {
            // A null list counts as not all "с". An empty list skips the loop and returns true, so
            // an empty tab shows the box checked.
            if (axes != null)
            {
                foreach (var axis in axes)
                {
                    // This is an exact ordinal comparison, so a null or differently written suffix
                    // fails.
                    if (axis.Suffix != "с")
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// Всем индексам присвоить "с"
        /// </summary>
        private void SetAllToC()
        {
            // Only the selected tab's axes change, which is the same tab SetIndexCheckBox
            // inspected; the other tab keeps its suffixes.
            if (this.AxisData != null)
            {
                if (this.tabControlAxes.SelectedIndex == 0)
                {
                    foreach (var axis in this.AxisData.MajorAxes.List)
                    {
                        axis.Suffix = "с";
                    }
                }
                else
                {
                    foreach (var axis in this.AxisData.OrthogonalAxes.List)
                    {
                        axis.Suffix = "с";
                    }
                }
            }
        }
        /// <summary>
        /// Всем индексам присвоить ""
        /// </summary>
        private void CrearAllIndex()
        {
            // Each axis of the selected tab gets the empty string, which makes isAllC false as
            // soon as the tab has any axis.
            if (this.AxisData != null)
            {
                if (this.tabControlAxes.SelectedIndex == 0)
                {
                    foreach (var axis in this.AxisData.MajorAxes.List)
                    {
                        axis.Suffix = "";
                    }
                }
                else
                {
                    foreach (var axis in this.AxisData.OrthogonalAxes.List)
                    {
                        axis.Suffix = "";
                    }
                }
            }
        }
        /// <summary>
        ///     Инициализация формы в зависимости от AxisData
        /// </summary>
        private void Initialize()
        {
            if (this.AxisData != null)
            {
                this.gridPlanHorizontal.DataSource = this.AxisData.MajorAxes.List;
                this.gridPlanVertical.DataSource = this.AxisData.OrthogonalAxes.List;
                this.insertPointControl.Point = this.AxisData.InsertionPoint;

                // Keeps at least one axis in the whole grid. Removing hcount horizontal rows is
                // allowed if one horizontal axis remains or the vertical tab has any. With 3
                // horizontal and 0 vertical axes, removing 2 leaves 1 and passes, while removing 3
                // leaves 0 and fails.
                this.gridPlanHorizontal.CanRemoveFilter = hcount => (this.gridPlanHorizontal.AxesCount - hcount >= 1 || this.gridPlanVertical.AxesCount > 0);
                // Same rule from the vertical side: vertical rows can all go only while the
                // horizontal tab still has an axis.
                this.gridPlanVertical.CanRemoveFilter = vcount => (this.gridPlanVertical.AxesCount - vcount >= 1 || this.gridPlanHorizontal.AxesCount > 0);
            }
        }

        #endregion Конструкторы

        #region Обработчики событий
        /// <summary>
        /// True only inside SetIndexCheckBox, so programmatic checkbox updates do not rewrite
        /// suffixes.
        /// </summary>
        private bool changedCheckStatusByCode;

        /// <summary>
        /// The button's DialogResult is OK, so this close goes through FormClosing, which keeps the
        /// form open if the data is invalid.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void OrthoGridForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The cache is written only after OK, with data present and SaveState set. A cancelled
            // dialog, or one opened with caller data, leaves the previous cache untouched.
            if (this.DialogResult == DialogResult.OK && this.AxisData != null && this.SaveState)
            {
                _axisDataCache = GridAxisData.Serialize(this.AxisData);
            }
        }

        private void insertPointControl_PickPoint(object sender, PickPointEventArgs e)
        {
            // The modal form is hidden so the user can pick in the drawing, then shown again. A
            // prompt that does not return OK leaves e.PointValue unchanged.
            Hide();

            var result = SibCommands.PickPoint();
            if (result.Status == PromptStatus.OK)
            {
                e.PointValue = result.Value;
            }

            Show();
        }

        private void OrthoGridForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The cancel button has DialogResult Cancel and CausesValidation false, so cancelling
            // always closes. Any other close with invalid data stays open and shows the message.
            if (!this.AxisData.Validate() && this.DialogResult != DialogResult.Cancel)
            {
                e.Cancel = true;
                MessageBox.Show(Resources.InvalidCellData, Text);
            }
        }

        #endregion

        private void tabControlAxes_Selected(object sender, TabControlEventArgs e)
        {
            // Each tab has its own suffixes, so the box is re-derived for the newly selected tab.
            this.SetIndexCheckBox();
        }

        private void indexCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if(changedCheckStatusByCode)
            {
                return;
            }

            if (this.AxisData != null)
            {
                var cb = sender as CheckBox;
                if (cb != null)
                {
                    if (cb.Checked)
                    {
                        this.SetAllToC();
                    }
                    else
                    {
                        this.CrearAllIndex();
                    }
                }
            }
            else
            {
                // With no data there is nothing to change, so the box is forced off. The nested
                // CheckedChanged takes this same branch and stops, because the value no longer
                // changes.
                indexCheckBox.Checked = false;
            }
        }
    }
}
