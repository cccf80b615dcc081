/*
 * Hosts a property-grid panel, placed into an AutoCAD palette set, for editing the styles of the
 * currently selected entities. StyleSelector drives it: each SelectedStylesChanged event re-runs
 * Init. Init groups the selected styles by type into EditedStyles entries of the combo box,
 * ordered by localized class name. Grid edits go through the selected EditedStyles, whose
 * IsChanged flag enables Save, Cancel and Apply To All. Save and Cancel commit or roll back and
 * then ask StyleSelector to refresh the selection. While an edit is handled,
 * StyleSelector.IsUpdateDisabled is held true and reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Telrarex.Entities;
using Telrarex.Properties;
using Telrarex.Styles;
using System.Linq;

namespace Telrarex.UI
{
    /// <summary>
    /// Панель создания и редактирования свойств стилей элементов
    /// </summary>
    internal class EntityStyleCtrl : UserControl
    {
        #region nested classes
        /// <summary>
        /// Класс для группы стилей в ComboBox панели EntityStyleCtrl
        /// </summary>
        internal class EditedStyles : StylesSetChanger, PropertyCtrl.IComboItem
        {
            #region CST
            /// <summary>
            /// The name is the localized type name shown in the combo box, and styles are the
            /// selected styles of that type.
            /// </summary>
            internal EditedStyles(Document doc, string name, Style[] styles)
                : base(doc, name, styles) { }
            #endregion

            #region Properties
            /// <summary>
            /// The grid receives this whole array as its selected objects, so all styles of the
            /// group are shown and edited together.
            /// </summary>
            public object[] Objects { get { return Styles; } }
            #endregion

            #region Overrides
            override public string ToString()
            {
                int count = Count;
                string str = "styles";
                // The Russian plural forms are used only when the localized Yes resource is the
                // Russian word; otherwise the English "styles" is used.
                if (Resources.Yes == "Да")
                {
                    // Russian noun agreement works from the last digit and the last two digits. A
                    // last digit of 0 or 5–9, or last two digits of 11–19, take the many-form. A
                    // last digit of 1 takes the singular, and 2–4 take the few-form. Example: 21
                    // gives the singular, 12 the many-form and 23 the few-form.
                    int r1  = count % 10;
                    int r2  = count % 100;
                    if ( r1 > 4 || r1 == 0 || (r2 > 10 && r2 < 20) )
                        str = "стилей";
                    else if (r1 == 1)
                        str = "стиль";
                    else
                        str = "стиля";
                }
                // A group of exactly one style shows only its name. Any other count is appended,
                // for example "Name (3 styles)" with English resources.
                return count != 1 ? Name + " (" + count.ToString() + " " + str + ")" : Name;
            }
            #endregion
        }
        #endregion

        #region Fields
        /// <summary>
        /// The palette set this control was added to by PlaceTo.
        /// </summary>
        private Autodesk.AutoCAD.Windows.PaletteSet m_palleteSet;
        #endregion

        #region Properties
        /// <summary>
        /// The document last passed to Init; the Save handler uses it to re-announce the implied
        /// selection.
        /// </summary>
        Document CurrentDocument { get; set; }

        /// <summary>
        /// Панель свойств
        /// </summary>
        public PropertyCtrl PropertyControl { get { return propertyCtrl; } }
        #endregion

        #region Constructor
        public EntityStyleCtrl()
        {
            InitializeComponent();
            SetMinSize();

            // Для режима 'не выбран ни один стиль'
            propertyCtrl.ComboBox.Items.Add(Resources.NoSelectedStyles);
            propertyCtrl.ComboBox.SelectedIndex = 0;

            // The handler is attached to a static StyleSelector event, which is how the panel
            // learns of every selection change.
            StyleSelector.SelectedStylesChanged += new StylesDelegate(ProcessStylesChanged);

            // Nothing is edited yet, so Save, Cancel and Apply To All start disabled and
            // unchecked.
            propertyCtrl.SaveButtonEnabled = false;
            propertyCtrl.CancelButtonEnabled = false;
            propertyCtrl.ApplyToAllEnabled = false; // видимость и доступность кнопки
            propertyCtrl.ApplyToAllChecked = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Move the EntityStyleCtrl control into the PaletteSet
        /// </summary>
        /// <param name="ps">the palette</param>
        public void PlaceTo(Autodesk.AutoCAD.Windows.PaletteSet ps)
        {
            // Any exception while attaching to the palette is swallowed. If it happens before the
            // last step, m_palleteSet stays unset.
            try
            {
                ps.Style = PaletteSetStyles.ShowAutoHideButton |
                           PaletteSetStyles.ShowCloseButton |
                           PaletteSetStyles.ShowPropertiesMenu;

                this.Dock = DockStyle.Fill;
                this.Name = "propertyGrid";
                this.TabIndex = 0;
                this.TabStop = true;
                // The control is registered in the palette under the name assigned just above.
                ps.Add(this.Name, this);
                ps.MinimumSize = new System.Drawing.Size(300, 300); // минимальные размеры окна, если получится
                ps.SizeChanged += new PaletteSetSizeEventHandler(this.paletteSetSizeEventHandler);
                m_palleteSet = ps;
            }
            catch (Exception)
            { }
        }

        private void SetMinSize()
        {
        }

        /// <summary>
        /// Печатает сообщение об ошибке
        /// </summary>
        /// <param name="message">сообщения</param>
        void ShowError(string message)
        {
            MessageBox.Show(message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Инициализация панели свойств стилей элементов
        /// </summary>
        /// <param name="doc">документ, в котором инициализируется панель</param>
        internal void Init(Document doc)
        {
            // This document is kept for propertyCtrl_OnSave. Init runs again on every selection
            // change, so it must fully repopulate the panel.
            CurrentDocument = doc;
            // Очистить Combobox
            foreach ( object o in propertyCtrl.ComboBox.Items )
            {
                // Each group left from the previous selection is cleared before the panel is
                // rebuilt.
                EditedStyles es = o as EditedStyles;
                if (es != null)
                    es.Clear();
            }
            propertyCtrl.Clear();

            // Кнопка Apply то All
            propertyCtrl.ApplyToAllVisible = !StyleSelector.IsCreateMode;

            Style.UseEntityStyleEditor = true;
            
            // Обновить информацию из выбираемого набора примитивов
            StylesDictionary styles = StyleSelector.GetSelectedStyles(doc);

            // Выполнить сортировку
            SortedDictionary<string, Style[]> dic = new SortedDictionary<string, Style[]>();
            // Each style type becomes one combo entry. The SortedDictionary orders entries by
            // localized class name, and its Add throws if two types share one localized name.
            foreach (Type stype in styles.Keys)
            {
                TypedStyleGroup group = styles[stype];
                string name = Style.GetLocalizedClassName(group.StyleType);
                Style[] values = group.Values.ToArray();

                // Сформировать список, подлежащий сортировке
                dic.Add(name, values);
            }

            // Сформировать комобобокс
            foreach (KeyValuePair<string, Style[]> kv in dic)
            {
                EditedStyles es = new EditedStyles(doc, kv.Key, kv.Value);
                propertyCtrl.ComboBox.Items.Add(es);
            }

            // Комбобокс по умолчанию отображает инициализированную строку
            if (dic.Count == 0)
            {
                propertyCtrl.ComboBox.Items.Add(Resources.NoSelectedStyles);
            }
            // Index 0 is the first group in name order, or the placeholder when nothing is
            // selected.
            propertyCtrl.ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Получив событие об изменении стиля всех выделенных элементов, обновляем панель свойств
        /// </summary>
        /// <param name="doc">Текущий активный документ</param>
        /// <param name="styles">Стили выделенных элементов</param>
        private void ProcessStylesChanged(Document doc, StylesDictionary styles)
        {
            // An enabled Save button means edits are still pending. When the selection becomes
            // empty outside StyleSelector's update mode, those edits are applied with applyToAll
            // false before Init rebuilds the panel.
            if (!StyleSelector.IsUpdateMode && styles.Count == 0 && propertyCtrl.SaveButtonEnabled)
            {
                ApplyChanges(false); // если кнопка апдейта ещё активна, значит, меняли-таки стиль, а потом объекты выбрали
            }

            Init(doc);
        }

        /// <summary>
        /// Применить изменения
        /// </summary>
        private void ApplyChanges(bool applyToAll)
        {
            try
            {
                // The flag is held true until the finally block, which also runs on the early
                // return and on exceptions.
                StyleSelector.IsUpdateDisabled = true;
                EditedStyles es = propertyCtrl.SelectedComboItem as EditedStyles;
                // With the placeholder selected there is nothing to apply. The return still runs
                // the finally block but skips UpdateSelectionSet below.
                if (es == null)
                    return;

                // Apply changes
                es.ApplyChanges(applyToAll);
                // Reassigning SelectedObjects and refreshing makes the grid re-read the styles
                // after the change.
                propertyCtrl.Grid.SelectedObjects = es.Objects;
                propertyCtrl.Grid.Refresh();

                // Disabled save button
                propertyCtrl.SaveButtonEnabled = false;
                propertyCtrl.CancelButtonEnabled = false;
                propertyCtrl.ApplyToAllEnabled = false; // видимость и доступность кнопки
                propertyCtrl.ApplyToAllChecked = false;
                // The same group is reselected so the combo box keeps showing it after the update.
                propertyCtrl.SelectedComboItem = es;
            }
            catch (Exception exclude)
            {
                ShowError(exclude.Message);
            }
            finally
            {
                StyleSelector.IsUpdateDisabled = false;
            }

            // Runs after the flag is released, and also after an error has been reported.
            StyleSelector.UpdateSelectionSet();
        }

        private void propertyCtrl_OnSave(object sender, EventArgs e)
        {
            // The Apply To All check box state is passed on to EditedStyles.ApplyChanges.
            // Afterwards, if Init has run, that document's implied selection is re-announced to
            // StyleSelector.
            ApplyChanges(propertyCtrl.ApplyToAllChecked);
            if (CurrentDocument != null)
            {
                StyleSelector.ImpliedSelectionChanged(CurrentDocument, null);
            }            
        }

        private void propertyCtrl_OnCancel(object sender, EventArgs e)
        {
            try
            {
                StyleSelector.IsUpdateDisabled = true;
                // Mirrors ApplyChanges but calls CancelChanges and does not reassign the selected
                // combo item. A placeholder selection likewise returns before UpdateSelectionSet.
                EditedStyles es = propertyCtrl.SelectedComboItem as EditedStyles;
                if (es == null)
                    return;

                // Apply changes
                es.CancelChanges();
                propertyCtrl.Grid.SelectedObjects = es.Objects;
                propertyCtrl.Grid.Refresh();

                // Disabled save button
                propertyCtrl.SaveButtonEnabled = false;
                propertyCtrl.CancelButtonEnabled = false;
                propertyCtrl.ApplyToAllEnabled = false; // видимость и доступность кнопки
                propertyCtrl.ApplyToAllChecked = false;
            }
            catch (Exception exclude)
            {
                ShowError(exclude.Message);
            }
            finally
            {
                StyleSelector.IsUpdateDisabled = false;
            }

            StyleSelector.UpdateSelectionSet();
        }

        /// <summary>
        /// Обработка ручного ввода значений или выбора значений из списков
        /// </summary>
        private void propertyCtrl_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                StyleSelector.IsUpdateDisabled = true;
                EditedStyles es = propertyCtrl.SelectedComboItem as EditedStyles;
                if (es == null)
                    return;

                // IsChanged is read before HandleStyleChanges runs, so the buttons follow the flag
                // as it stood before this edit was handled. Unlike Save and Cancel, this handler
                // does not call UpdateSelectionSet.
                bool changed = es.IsChanged;
                es.HandleStyleChanges();
                propertyCtrl.Grid.SelectedObjects = es.Objects;
                propertyCtrl.Grid.Refresh();

                propertyCtrl.SaveButtonEnabled = changed;
                propertyCtrl.CancelButtonEnabled = changed;
                propertyCtrl.ApplyToAllEnabled = changed; // видимость и доступность кнопки
            }
            catch (Exception exclude)
            {
                ShowError(exclude.Message);
            }
            finally
            {
                StyleSelector.IsUpdateDisabled = false;
            }
        }

        /// <summary>
        /// Обработка валидации изменений
        /// </summary>
        private void propertyCtrl_OnChangeValidating(object sender, CancelEventArgs e)
        {
            try
            {
                // The change is blocked, with one error message, as soon as any style in the group
                // lacks a unique name. Exceptions here are ignored, which leaves the change
                // allowed unless Cancel was already set.
                EditedStyles es = propertyCtrl.SelectedComboItem as EditedStyles;
                if (es == null)
                    return;

                foreach (Style s in es.Styles)
                {
                    if (!s.HasUniqueName)
                    {
                        ShowError(Resources.NonUniqueName);
                        e.Cancel = true;
                        break;
                    }
                }
            }
            catch (Exception) { }
        }

        private void paletteSetSizeEventHandler(object sender, PaletteSetSizeEventArgs e)
        {
        }
        #endregion

        #region Temporary generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityStyleCtrl));
            this.propertyCtrl = new PropertyCtrl();
            this.SuspendLayout();
            // 
            // propertyCtrl
            // 
            this.propertyCtrl.ApplyToAllChecked = false;
            this.propertyCtrl.ApplyToAllEnabled = true;
            this.propertyCtrl.ApplyToAllVisible = true;
            this.propertyCtrl.CancelButtonEnabled = true;
            this.propertyCtrl.ComboText = "";
            resources.ApplyResources(this.propertyCtrl, "propertyCtrl");
            this.propertyCtrl.MinimumSize = new System.Drawing.Size(0, 100);
            this.propertyCtrl.Name = "propertyCtrl";
            this.propertyCtrl.RegenOnSave = true;
            this.propertyCtrl.SaveButtonEnabled = true;
            this.propertyCtrl.SelectedComboItem = null;
            this.propertyCtrl.ShowComboGroup = true;
            this.propertyCtrl.OnSave += new System.EventHandler(this.propertyCtrl_OnSave);
            this.propertyCtrl.OnChangeValidating += new System.ComponentModel.CancelEventHandler(this.propertyCtrl_OnChangeValidating);
            this.propertyCtrl.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyCtrl_PropertyValueChanged);
            this.propertyCtrl.OnCancel += new System.EventHandler(this.propertyCtrl_OnCancel);
            // 
            // EntityStyleCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyCtrl);
            this.MinimumSize = new System.Drawing.Size(0, 100);
            this.Name = "EntityStyleCtrl";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Created in InitializeComponent, which also connects its OnSave, OnCancel,
        /// PropertyValueChanged and OnChangeValidating events to the handlers above.
        /// </summary>
        private PropertyCtrl propertyCtrl;
        #endregion

    }
}
