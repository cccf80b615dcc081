/*
 * Hosts a PropertyGrid together with Save and Cancel buttons, an Apply-to-all checkbox and an
 * entity combo box, and exposes them to callers as properties and events. At construction the
 * control's own toolbar items are moved onto the grid's built-in toolbar, the own toolbar is
 * removed, and the grid is stretched up to fill its place. Choosing an IComboItem in the combo, or
 * setting SelectedComboItem, loads that item's Objects into the grid. Save raises OnSave and then,
 * if RegenOnSave is true, queues a regen in the active AutoCAD document, while Cancel only raises
 * OnCancel. Resizing widens the combo and switches the button panel between a one-row and a
 * two-row layout.
 */
using System;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using Telrarex.Styles;

namespace Telrarex.UI
{
    internal partial class PropertyCtrl : UserControl
    {
        // Members
        private Point m_buttonsLocation;       // to save location
        private Point m_checkBoxLocation;     // to save location
        private Int32 m_buttonPanelHeight;  // to save
        /// <summary>
        /// Right edge of the checkbox minus 10 pixels, taken once in the constructor; the resize
        /// handler compares the Save button's X against it to choose the layout.
        /// </summary>
        private Int32 m_xBound;
        /// <summary>
        /// True while the button panel is in its doubled-height compact layout; the resize handler
        /// reads it to pick which switch to test and flips it after each switch.
        /// </summary>
        private Boolean m_smallSize = false;
        /// <summary>
        /// When true, Save queues a regen after the OnSave handlers have run; it starts as true.
        /// </summary>
        private Boolean m_regenOnSave = true;

        // Interface
        public Boolean RegenOnSave
        {
            get { return m_regenOnSave; }
            set { m_regenOnSave = value; }
        }

        public bool SaveButtonEnabled
        {
            get
            {
                return button_Save.Enabled;
            }
            set
            {
               button_Save.Enabled = value;
            }
        }

        public bool CancelButtonEnabled
        {
            get
            {
                return button_Cancel.Enabled;
            }
            set
            {
                button_Cancel.Enabled = value;
            }
        }

        public bool ApplyToAllEnabled
        {
            get
            {
                return this.checkBox_ApplyToAll.Enabled;
            }
            set
            {
                this.checkBox_ApplyToAll.Enabled = value;
            }
        }

        public bool ApplyToAllVisible
        {
            get
            {
                return this.checkBox_ApplyToAll.Visible;
            }
            set
            {
                this.checkBox_ApplyToAll.Visible = value;
            }
        }

        public bool ApplyToAllChecked
        {
            get
            {
                return this.checkBox_ApplyToAll.Checked;
            }
            set
            {
                this.checkBox_ApplyToAll.Checked = value;
            }
        }

        public PropertyGrid Grid
        {
            get
            {
                return this.propertyGrid;
            }
        }

        public string ComboText
        {
            get
            {
                return this.toolStripComboBox_Entity.Text;
            }
            set
            {
                this.toolStripComboBox_Entity.Text = value;
            }
        }

        public ToolStripComboBox ComboBox
        {
            get
            {
                return this.toolStripComboBox_Entity;
            }
        }

        [System.ComponentModel.Category("Design")]
        public bool ShowComboGroup
        {
            get
            {
                return this.toolStripComboBox_Entity.Visible;
            }
            set
            {
                this.toolStripComboBox_Entity.Visible = value;
                // Also sets the same visibility on every item from position 4 of the grid's
                // toolbar onward, through SetComboGroupVisible.
                SetComboGroupVisible(value);
            }
        }

        public IComboItem SelectedComboItem
        {
            get
            {
                // Null when nothing is selected or when the selected item does not implement
                // IComboItem.
                return this.ComboBox.SelectedItem as IComboItem;
            }
            set
            {
                // Changing the selection can also raise SelectedIndexChanged, whose handler loads
                // the same objects; the grid is set here as well, so it is updated even when the
                // index does not change.
                this.ComboBox.SelectedItem = value;
                if (value == null)
                {
                    this.propertyGrid.SelectedObject = null;
                }
                else
                {
                    this.propertyGrid.SelectedObjects = value.Objects;
                }
            }
        }

        /// <summary>
        /// Entries placed in the combo implement this: Objects is the set shown together in the
        /// grid, and ToString gives the text the combo displays.
        /// </summary>
        public interface IComboItem
        {
            object[] Objects { get; }
            string ToString();
        }


        // Events
        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            // Subscribers are attached straight to the grid's own event, so they receive the grid
            // as sender.
            add { propertyGrid.PropertyValueChanged += value; }
            remove { propertyGrid.PropertyValueChanged -= value; }
        }

        /// <summary>
        /// Raised by the Save button before any regen is queued.
        /// </summary>
        public event EventHandler OnSave;
        public event EventHandler OnCancel;
        /// <summary>
        /// Raised from the grid's Validating event with the same CancelEventArgs, so a handler that
        /// sets Cancel keeps focus in the grid.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler OnChangeValidating;


        // Interface
        public void Clear()
        {
            // Resets the combo list and text and leaves the grid with no selected object.
            ComboBox.Items.Clear();
            ComboBox.Text = "";
            this.Grid.SelectedObject = null;
        }


        // Methods
        public PropertyCtrl()
        {
            // InitToolbar must run after InitializeComponent because it moves the designer-created
            // items; the layout values below are read only after SetMinSize and InitToolbar have
            // run.
            InitializeComponent();
            SetMinSize();
            InitToolbar();
            m_buttonsLocation = button_Save.Location;
            m_checkBoxLocation = checkBox_ApplyToAll.Location;
            m_buttonPanelHeight = panel_Buttons.Height;
            // Example: a checkbox at X 8 with width 120 gives a bound of 118.
            m_xBound = checkBox_ApplyToAll.Location.X + checkBox_ApplyToAll.Width - 10;
        }

        /// <summary>
        /// Переносит кнопки своего тулбара на тулбар PropertyGrid и удаляет свой тулбар
        /// </summary>
        /// <returns>true, если перенос выполнен успешно</returns>
        private bool InitToolbar()
        {
            try
            {
                // Клонирование кнопок с PropertyGrid Тулбара на свой
                Control prlControl = this.propertyGrid;               // PropertyGrid control
                // The grid's child at index 3 is cast to ToolStrip; if it is another type, the
                // cast throws and the method returns false before anything is moved.
                Control pgControl = prlControl.Controls[3];       // ToolBar
                System.Windows.Forms.ToolStrip tools = (ToolStrip)pgControl;

                // Position 4 is removed before position 3, so index 3 still names the same item it
                // did before the first removal.
                tools.Items.RemoveAt(4);
                tools.Items.RemoveAt(3);

                // The items are copied to a list first because adding a ToolStripItem to another
                // strip takes it out of its current strip, which would change this.toolStrip.Items
                // while it is being enumerated.
                List<ToolStripItem> myContolsClone = new List<ToolStripItem>();
                foreach (ToolStripItem item in this.toolStrip.Items)
                {
                    myContolsClone.Add(item);
                }
                foreach (ToolStripItem item in myContolsClone)
                {
                    tools.Items.Add(item);
                }

                // Удаление своего Тулбара и сдвиг вверх
                Controls.Remove(this.toolStrip);
                // Keeps the grid's bottom edge where it was while moving its top to 0; for Top 25
                // and Height 200 the bottom is 225, so the grid becomes Top 0, Height 225.
                int y = propertyGrid.Top + propertyGrid.Height;
                propertyGrid.Top = 0;
                propertyGrid.Height = y;

                // Скрытие ненужных кнопок
                this.toolStripButton_Select.Visible = false;

                return true;
            }
            catch(Exception)
            {
                // On any failure the control's own toolbar stays in place; the constructor ignores
                // the result.
                return false;
            }
        }

        /// <summary>
        /// Задает минимальный размер SPDSControl для некоторых языков.
        /// </summary>
        private void SetMinSize()
        {
            try
            {
                // Из-за того, что в русской локали "Применить ко всем" слишком длинное, элементы наезжают друг на друга
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "ru-RU")
                {
                    // Other cultures keep the minimum set in InitializeComponent, 0 by 100.
                    MinimumSize = new System.Drawing.Size(300, 100);
                }
            }
            catch(Exception)
            {
            }
        }

        private void ShowError(string message)
        {
            // Uses the localized Error string as the caption.
            MessageBox.Show(message, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void SetComboGroupVisible(bool visible)
        {
            try
            {
                // Declare the PropertyGrid Toolstrips
                Control prlControl = this.propertyGrid;               // PropertyGrid control
                Control pgControl = prlControl.Controls[3];       // ToolBar
                System.Windows.Forms.ToolStrip tools = (ToolStrip)pgControl;

                // The end is taken once before the loop; only visibility changes inside it, so the
                // item count stays the same.
                int start = 4;// начиная с 4-го элемента
                int end = tools.Items.Count;
                for (int i = start; i < end; i++)
                {
                    ToolStripItem item = tools.Items[i];
                    item.Visible = visible;
                }

                // The Select button stays hidden whatever the visibility argument is.
                this.toolStripButton_Select.Visible = false;
            }
            catch(Exception)
            {
            }
        }

        // Handlers
        private void manyStylesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Debug view: the default StageLeader style and a clone whose TextHeight is 2
                // higher, for example 2.5 and 4.5, are shown together in the grid.
                StageLeaderStyle s1 = (StageLeaderStyle)StyleManager.GetDefaultStyle(typeof(Entities.StageLeader));
                StageLeaderStyle s2 = (StageLeaderStyle)s1.Clone();
                s2.TextHeight = s1.TextHeight + 2.0d;
                this.propertyGrid.SelectedObjects = new object[] { s1, s2 };

                ComboText = "StageLeader (various)";
            }
            catch(Exception)
            {
            }
        }

        private void differentTypeStylesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the default styles of two different entity types together; with several
                // objects selected, the grid lists only the properties they share.
                Style s1 = StyleManager.GetDefaultStyle(typeof(Entities.StageLeader));
                Style s2 = StyleManager.GetDefaultStyle(typeof(Entities.PositionalLeader));
                this.propertyGrid.SelectedObjects = new object[] { s1, s2 };

                ComboText = "StageLeader & PositionalLeader";
            }
            catch(Exception)
            {
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            // Subscribers run before the regen is queued.
            if (OnSave != null)
            {
                OnSave(this, e);
            }
            if (m_regenOnSave)
            {
                try
                {
                    // Обновление всех надписей
                    AcAp.Document acadDoc = AcAp.Core.Application.DocumentManager.MdiActiveDocument;
                    // Queues the _regen command on the active document, and the trailing newline
                    // submits it; any exception from getting the document or queuing the command
                    // is shown in an error box rather than thrown.
                    acadDoc.SendStringToExecute("_regen\n", true, false, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Telrarex.Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            // Cancel raises only OnCancel, and no regen is queued.
            if (OnCancel != null)
            {
                OnCancel(this, e);
            }
        }

        private void toolStripButton_ShowHelpPanel_Click(object sender, EventArgs e)
        {
            // The button checks on click, so Checked already holds the new state when this runs;
            // it starts checked, matching the grid's visible help pane.
            this.propertyGrid.HelpVisible = toolStripButton_ShowHelpPanel.Checked;
        }

        private void propertyGrid_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(OnChangeValidating != null) 
            {
                OnChangeValidating(this, e);
            }
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
        }

        private void toolStripComboBox_Entity_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // When nothing is selected, or the item does not implement IComboItem, the grid is
                // cleared instead.
                var item = this.ComboBox.SelectedItem as IComboItem;
                if (item == null)
                {
                    this.Grid.SelectedObject = null;
                }
                else
                {
                    this.Grid.SelectedObjects = item.Objects;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void PropertyCtrl_Resize(object sender, EventArgs e)
        {
            try
            {
                // Resize ComboBox
                int itemHeight = toolStripComboBox_Entity.Size.Height;
                // Example: a control 400 pixels wide gives a combo 290 pixels wide; any control
                // under 160 pixels wide gets the 50-pixel floor.
                int width = Math.Max(this.Width - 110, 50);
                this.toolStripComboBox_Entity.DropDownWidth = width;
                this.toolStripComboBox_Entity.Size = new Size(width, itemHeight);

                // Resize Buttons
                if(m_smallSize)
                {
                    // Урезанный размер, если место позволяет, то расширить
                    if (button_Save.Location.X > m_xBound)
                    {
                        // Returns to the one-row layout once the Save button's X is right of
                        // m_xBound; the height test skips the change if the panel already has its
                        // original height.
                        if (panel_Buttons.Height != m_buttonPanelHeight)   // оптимизация
                        {
                            int tmp_panelHeight = m_buttonPanelHeight;
                            Point loc = checkBox_ApplyToAll.Location;
                            checkBox_ApplyToAll.Location = new Point(loc.X, loc.Y + tmp_panelHeight);
                            panel_Buttons.Height = tmp_panelHeight;
                            m_smallSize = false;
                        }
                    }
                }
                else
                {
                    // Расширенный размер, если элементы наезжают друг на друга, то делаем компактнее
                    if (button_Save.Location.X <= m_xBound)
                    {
                        // Switches to the compact layout when the Save button's X is at or left of
                        // m_xBound; the height test makes sure the doubling is applied only once.
                        if (panel_Buttons.Height == m_buttonPanelHeight)   // оптимизация
                        {
                            int tmp_panelHeight = m_buttonPanelHeight;
                            // For an original height of 30 the panel becomes 60 and the checkbox
                            // moves up by 30; the expand branch reverses both, so repeated
                            // switches return to the starting positions.
                            panel_Buttons.Height = tmp_panelHeight * 2;
                            Point loc = checkBox_ApplyToAll.Location;
                            checkBox_ApplyToAll.Location = new Point(loc.X, loc.Y - tmp_panelHeight);
                            m_smallSize = true;
                        }
                    }

                }
            }

            catch(Exception)
            {
            }
        }

    }
}
