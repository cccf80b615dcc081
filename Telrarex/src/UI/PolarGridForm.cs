/*
 * Edits the polar and radial axis lists of a polar grid in a modal AutoCAD dialog and caches the
 * last accepted grid as a static string. The polar tab shows AxisData.MajorAxes and the radial tab
 * shows AxisData.OrthogonalAxes.List. The designer sets the row limits (polar 2 to 50, radial 1 to
 * 50), and no CanRemoveFilter is set. A checkbox mirrors whether all axes on the selected tab
 * carry the suffix "с", guarded by changedCheckStatusByCode in both directions. OK closes only
 * when Validate passes, and FormClosing repeats that check for every close except Cancel.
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
    public partial class PolarGridForm : Form
    {
        #region Fields

        /// <summary>
        /// Shared by all PolarGridForm instances in the process and separate from the orthogonal
        /// form's cache. It is empty until the first accepted OK with SaveState set.
        /// </summary>
        private static string _axisDataCache = string.Empty;

        private bool _saveState;

        #endregion

        #region Properties

        /// <summary>
        /// The grids and the insert point control are bound to this, and the caller reads it back
        /// after ShowModal returns.
        /// </summary>
        public GridAxisData AxisData { get; protected set; }

        /// <summary>
        ///     Возвращает или задает значение, показывающее необходимость сохранения состояния формы в кэше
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

        #endregion

        #region static members

        /// <summary>
        ///     показывает PolarGridForm в Autocad context 
        /// </summary>
        /// <param name="axisData"> axisdata </param>
        /// <returns> результат dialog window </returns>
        public static DialogResult ShowModal(GridAxisData axisData)
        {
            // Editing caller-supplied data must not touch the shared cache, hence SaveState false.
            // The initializer runs after the constructor, but SaveState is read only in
            // FormClosed.
            var polarGridForm = new PolarGridForm(axisData) { SaveState = false };
            return Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(polarGridForm);
        }

        /// <summary>
        ///     показывает PolarGridForm в Autocad context 
        /// </summary>
        /// <returns> результат dialog window </returns>
        public static DialogResult ShowModal()
        {
            // This instance starts from the cache and, when it closes with OK, writes its grid
            // back for the next parameterless call.
            return Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new PolarGridForm() { SaveState = true });
        }

        #endregion

        #region constructors

        /// <summary>
        /// The inner dataGridPlan controls exist only after InitializeComponent, so both Validating
        /// hooks are attached right after it.
        /// </summary>
        private void CustomInitializeComponent()
        {
            InitializeComponent();

            gridPlanPolar.dataGridPlan.Validating += gridPlan_Validating;
            
            gridPlanRadial.dataGridPlan.Validating += gridPlan_Validating;
        }

        /// <summary>
        /// Leaving an edited grid re-evaluates whether every suffix on the visible tab is "с" and
        /// updates the box to match.
        /// </summary>
        private void gridPlan_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SetIndexCheckBox();
        }

        /// <summary>
        ///     Конструктор
        /// </summary>
        public PolarGridForm()
        {
            this.CustomInitializeComponent();

            if (string.IsNullOrEmpty(_axisDataCache))
            {
                // init plan 
                this.AxisData = new GridAxisData(typeof(PolarGridPlan));
            }
            else
            {
                // Rebuilds the last accepted polar grid from its serialized form.
                this.AxisData = GridAxisData.Deserialize(_axisDataCache);
            }

            // insert point control is visible in dialog window
            this.insertPointControl.ShowSpecifyOnScreen = true;

            // The box starts cleared whatever suffixes the cached grid holds; the data-driven
            // state comes only after a tab switch or grid validation.
            indexCheckBox.Checked = false;

            this.Initialize();
        }

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="axisData"> данные сетки </param>
        public PolarGridForm(GridAxisData axisData)
        {
            this.CustomInitializeComponent();

            this.AxisData = axisData;

            // insert point control invisible in dialog
            this.insertPointControl.ShowSpecifyOnScreen = false;

            // Derives the box from the caller's data before the grids are bound, since it reads
            // AxisData directly.
            this.SetIndexCheckBox();

            this.Initialize();
        }
        /// <summary>
        /// While true, indexCheckBox_CheckedChanged returns at once, so programmatic updates never
        /// call SetAllToC or CrearAllIndex.
        /// </summary>
        private bool changedCheckStatusByCode;
        /// <summary>
        ///     Установить флажок общего индекса по текущим осям
        /// </summary>
        private void SetIndexCheckBox()
        {
            try
            {
                // Without this flag, turning the box off because one axis lacks "с" would clear
                // every other axis's "с" too. The finally always resets it.
                changedCheckStatusByCode = true;
                if (this.AxisData != null)
                {
                    // Index 0 is the polar tab backed by MajorAxes; otherwise the radial tab
                    // backed by OrthogonalAxes is checked.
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
        /// Проверить все ли индексы с 'с'
        /// </summary>
        /// <param name="axes"></param>
        /// <returns></returns>
        private bool isAllC(System.ComponentModel.BindingList<GridAxis> axes)
        {
            // A null list yields false, but an empty list yields true because the loop never runs.
            if (axes != null)
            {
                foreach (var axis in axes)
                {
                    // Uses an ordinal string comparison, so null or any other text counts as a
                    // mismatch and ends the scan early.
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
        /// Всем индексам присвоить 'с'
        /// </summary>
        private void SetAllToC()
        {
            // Writes "с" only on the selected tab's axes and leaves the other tab untouched.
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
        /// Всем индексам присвоить ''
        /// </summary>
        private void CrearAllIndex()
        {
            // Clears suffixes to the empty string on the selected tab only, mirroring SetAllToC.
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
        ///     инициализация формы по полному AxisData state
        /// </summary>
        private void Initialize()
        {
            if (this.AxisData != null)
            {
                // The polar grid gets MajorAxes with member name List, set before the source,
                // while the radial grid gets OrthogonalAxes.List itself.
                this.gridPlanPolar.DataMember = "List";
                this.gridPlanPolar.DataSource = this.AxisData.MajorAxes;
                this.gridPlanRadial.DataSource = this.AxisData.OrthogonalAxes.List;

                this.insertPointControl.Point = this.AxisData.InsertionPoint;
            }
        }

        #endregion constructors

        /// <summary>
        ///     обработчик Ок button
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Only valid data leads to an explicit Close. The button's DialogResult OK still ends
            // the modal dialog, so FormClosing runs Validate again and keeps the form open when it
            // fails.
            if (this.AxisData != null && this.AxisData.Validate())
            {
                this.Close();
            }
        }

        /// <summary>
        ///     обработчик cancel button
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     обработчик закрытия формы
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void PolarGridForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Serializes only after OK, with data present and SaveState set, so cancelling keeps
            // whatever grid was cached before.
            if (this.DialogResult == DialogResult.OK && this.AxisData != null && this.SaveState)
            {
                // сериализация state.
                _axisDataCache = GridAxisData.Serialize(this.AxisData);
            }
        }

        /// <summary>
        ///     вызов SibCommand PickPoint
        ///     необходимо прятать и показывать форму
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void insertPointControl_PickPoint(object sender, PickPointEventArgs e)
        {
            // The dialog is hidden during the drawing prompt and shown again afterwards. The point
            // is stored only when the prompt status is OK.
            Hide();

            var result = SibCommands.PickPoint();
            if (result.Status == PromptStatus.OK)
            {
                e.PointValue = result.Value;
            }

            Show();
        }

        private void PolarGridForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel carries DialogResult Cancel and skips validation, so it always closes. Any
            // other close with invalid data is refused and the message is shown with the form's
            // title.
            if (!this.AxisData.Validate() && this.DialogResult != DialogResult.Cancel)
            {
                e.Cancel = true;
                MessageBox.Show(Resources.InvalidCellData, Text);
            }
        }

        private void indexCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Ignores changes made by SetIndexCheckBox; only a user's click rewrites suffixes.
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
                // Without data the box cannot stay checked. The nested CheckedChanged this raises
                // reaches the same branch and ends because the value is already false.
                indexCheckBox.Checked = false;
            }
        }

        private void tabControlAxes_Selected(object sender, TabControlEventArgs e)
        {
            // Switching tabs shows the other axis list, so the box is recomputed from that list's
            // suffixes.
            this.SetIndexCheckBox();
        }
    }
}
