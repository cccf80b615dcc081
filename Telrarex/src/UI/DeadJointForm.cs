/*
 * Edits the fields of a dead-joint symbol in a dialog whose controls are data-bound to a working
 * clone of the caller's fields. A caller assigns DeadJointSymbolFields. The setter clones it into
 * _djFieldsOnForm, and LoadControls rebinds every edit control to that clone, while UpdateControls
 * redraws images, captions and enabled states from it. The popup menus for joint kind, subsidiary
 * sign, roughness and arrowhead write into the same clone and then call UpdateControls. Only OK
 * copies the clone back into the field the property returns, so Cancel leaves the result as it
 * was. The constructor's type number picks the joint type, the GOST category listed in both combo
 * boxes, and whether the welding panel is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telrarex.Entities;

using Binding = System.Windows.Forms.Binding;
using TechnicalDictionary = Telrarex.Common.TechnicalDictionary.TechnicalDictionary;
using TechnicalDictionaryView = Telrarex.Common.TechnicalDictionary.TechnicalDictionaryView;
using Node = Telrarex.Common.TechnicalDictionary.Node;
using NodeType = Telrarex.Common.TechnicalDictionary.NodeType;

namespace Telrarex.UI
{
    public partial class DeadJointForm : Form
    {
        /// <summary>
        /// Joint type number fixed by the constructor. UpdateList maps 0 to 5 to a DeadJointType
        /// and any other value to welding, and LoadControls shows the welding panel only when it is
        /// 0.
        /// </summary>
        private int Type;

        /// <summary>
        /// Order matters here. Type is set first because the later calls read it.
        /// InitializeComponent must create the image lists and menus before PrepareTypeMenu fills
        /// MenuArrowType. UpdateList comes last because its JointType assignment runs LoadControls
        /// and UpdateControls, which index those menus and image lists.
        /// </summary>
        public DeadJointForm(int type)
        {
            Type = type;
            InitializeComponent();
            PrepareTypeMenu();
            UpdateList();
        }

        // Список стрелок
        List<ArrowHeadType> m_ListArrowhead = new List<ArrowHeadType>(
            from ArrowHeadType t in Enum.GetValues(typeof(ArrowHeadType))
            where t != ArrowHeadType.Custom && t != ArrowHeadType.Arrow && t != ArrowHeadType.OpenArrow
            select t);

        /// <summary>
        /// Holds every DeadJointType value in declaration order. A type's position here is used as
        /// its image index in imageListJointType, so the enum order has to follow the six images
        /// LineWeld, LineSolder, LineGlue, LineStitch, LineBracketsOverlap and LineBracketsCorner.
        /// </summary>
        List<DeadJointType> m_ListJointType = new List<DeadJointType>(
            from DeadJointType t in Enum.GetValues(typeof(DeadJointType)) select t);

        // Заполнение настроек типа стрелки
        private void PrepareTypeMenu()
        {
            // Adds one image-only menu item per image, so menu item i, image i and
            // m_ListArrowhead[i] all describe the same arrowhead. MenuArrowType_ItemClicked relies
            // on that match, so the image list order must follow m_ListArrowhead.
            for (int i = 0; i < imageListArrowType.Images.Count; i++)
            {
                MenuArrowType.Items.Add(string.Empty);
                MenuArrowType.Items[i].Image = imageListArrowType.Images[i];
                MenuArrowType.Items[i].DisplayStyle = ToolStripItemDisplayStyle.Image;
                MenuArrowType.Items[i].ImageScaling = ToolStripItemImageScaling.None;
            }

            // With AutoSize off, the table-layout menus keep a fixed width of 40 pixels instead of
            // sizing themselves to their items.
            MenuArrowType.AutoSize = false;
            MenuArrowType.Width = 40;

            // The joint type and roughness menus get the same fixed 40-pixel width.
            MenuJointType.AutoSize = false;
            MenuJointType.Width = 40;
            MenuRoughness.AutoSize = false;
            MenuRoughness.Width = 40;
        }

        /// <summary>
        /// Depth-first walk that appends the DisplayText of every text node under genNode to
        /// listText, recursing through nested generic nodes and keeping tree order. Other node
        /// types are skipped, and a genNode that is not generic adds nothing. The list is appended
        /// to and never cleared, so several categories can be gathered into one list.
        /// </summary>
        void GetTextListFromNode(Telrarex.Common.TechnicalDictionary.Node genNode, List<string> listText)
        {

            if (genNode.Type == NodeType.GenericNode)
            {
                foreach (Node node in genNode.Children)
                {
                    if(node.Type==NodeType.GenericNode)
                        GetTextListFromNode(node,listText);
                    else if(node.Type==NodeType.TextNode)
                        listText.Add(node.Text.DisplayText);                       
                }

            }


        }
        /// <summary>
        /// Both GOST combo boxes get the same items, replacing what they held, so switching between
        /// the external and internal panels shows one shared list.
        /// </summary>
        void FillingGostList(List<string> listItem)
        {
            textGostNameExternal.Items.Clear();
            textGostNameExternal.Items.AddRange(listItem.ToArray());
            textGostNameExternal.Update();

            textGostNameInternal.Items.Clear();
            textGostNameInternal.Items.AddRange(listItem.ToArray());
            textGostNameInternal.Update();
        }

        /// <summary>
        /// Used when the chosen category yields no text nodes, so neither combo box keeps entries
        /// left over from an earlier type.
        /// </summary>
        void EraseGostList()
        {
            textGostNameExternal.Items.Clear();
            textGostNameInternal.Items.Clear();
        }

        string[] _weldGostTypes = new string[] { "" };

        /// <summary>
        /// Collects the GOST names for welding. Every category whose name equals the welding
        /// literal contributes its text nodes, and same-named categories are concatenated. If the
        /// dictionary's DeadJointGOST is null, the method returns without touching the combo boxes,
        /// so they keep whatever items they had.
        /// </summary>
        void GetWeldingTypes()
        {
            
            if (TechnicalDictionary.Instance.DeadJointGOST != null)
            {
                List<string> listText = new List<string>();
                // A fresh view is built on each call; only its Categories are read here.
                TechnicalDictionaryView docView = new TechnicalDictionaryView(TechnicalDictionary.Instance.DeadJointGOST);
                foreach (Node categoryNode in docView.Categories)
                {
                    if (Equals(categoryNode.Name, "Соединения сварные"))
                        GetTextListFromNode(categoryNode, listText);
                }

                // A non-empty result replaces both combo lists, and an empty one clears them.
                if (listText.Count > 0)
                    FillingGostList(listText);
                else
                    EraseGostList();
                
            }
        }

        string[] _solderGostTypes = new string[] { "" };

        /// <summary>
        /// Same collection as GetWeldingTypes, matching the soldering category literal.
        /// </summary>
        void GetSolderingTypes()
        {

            if (TechnicalDictionary.Instance.DeadJointGOST != null)
            {
                List<string> listText = new List<string>();
                TechnicalDictionaryView docView = new TechnicalDictionaryView(TechnicalDictionary.Instance.DeadJointGOST);
                foreach (Node categoryNode in docView.Categories)
                {
                    if (Equals(categoryNode.Name, "Соединения пайкой"))
                        GetTextListFromNode(categoryNode, listText);
                }

                if (listText.Count > 0)
                    FillingGostList(listText);
                else
                    EraseGostList();

            }
        }
        string[] _gluingGostTypes = new string[] { "" };
        /// <summary>
        /// Same collection as GetWeldingTypes, matching the gluing category literal.
        /// </summary>
        void GetGluingTypes()
        {

            if (TechnicalDictionary.Instance.DeadJointGOST != null)
            {
                List<string> listText = new List<string>();
                TechnicalDictionaryView docView = new TechnicalDictionaryView(TechnicalDictionary.Instance.DeadJointGOST);
                foreach (Node categoryNode in docView.Categories)
                {
                    if (Equals(categoryNode.Name, "Соединения клеевые"))
                        GetTextListFromNode(categoryNode, listText);
                }

                if (listText.Count > 0)
                    FillingGostList(listText);
                else
                    EraseGostList();

            }
        }
        string[] _stitchingGostTypes = new string[] { "" };
        /// <summary>
        /// Same collection as GetWeldingTypes, matching the stitching category literal.
        /// </summary>
        void GetStitchingTypes()
        {

            if (TechnicalDictionary.Instance.DeadJointGOST != null)
            {
                List<string> listText = new List<string>();
                TechnicalDictionaryView docView = new TechnicalDictionaryView(TechnicalDictionary.Instance.DeadJointGOST);
                foreach (Node categoryNode in docView.Categories)
                {
                    if (Equals(categoryNode.Name, "Соединения сшиванием"))
                        GetTextListFromNode(categoryNode, listText);
                }

                if (listText.Count > 0)
                    FillingGostList(listText);
                else
                    EraseGostList();

            }
        }
        string[] _bracketsGostTypes = new string[] { "" };
        /// <summary>
        /// Same collection for the brackets category literal. UpdateList uses it for both
        /// BracketsOverlap and BracketsCorner.
        /// </summary>
        void GetBracketsTypes()
        {

            if (TechnicalDictionary.Instance.DeadJointGOST != null)
            {
                List<string> listText = new List<string>();
                TechnicalDictionaryView docView = new TechnicalDictionaryView(TechnicalDictionary.Instance.DeadJointGOST);
                foreach (Node categoryNode in docView.Categories)
                {
                    if (Equals(categoryNode.Name, "Соединения скобками"))
                        GetTextListFromNode(categoryNode, listText);
                }

                if (listText.Count > 0)
                    FillingGostList(listText);
                else
                    EraseGostList();

            }
        }


        /// <summary>
        /// Result handed back to the caller. It changes only in the property setter and in
        /// SaveControls, which OK runs.
        /// </summary>
        private DeadJointSymbolFields _djFieldsDrawing = new DeadJointSymbolFields();
        /// <summary>
        /// Working copy that every bound control and popup menu edits. If it is replaced,
        /// LoadControls must run again so the bindings point at the new object.
        /// </summary>
        private DeadJointSymbolFields _djFieldsOnForm = new DeadJointSymbolFields();
        /// <summary>
        /// Snapshot taken in checkBoxSides_Click so the side swap can still read the old internal
        /// values after they have been overwritten.
        /// </summary>
        private DeadJointSymbolFields _djFieldsTemp = new DeadJointSymbolFields();
        /// <summary>
        /// The getter returns the last saved fields. That is the object the caller assigned until
        /// OK is pressed, and afterwards a new clone of the working copy. So a caller must read the
        /// property after the dialog closes rather than keep the reference it passed in.
        /// </summary>
        internal DeadJointSymbolFields DeadJointSymbolFields
        {
            get
            {
                return _djFieldsDrawing;
            }
            set
            {
                _djFieldsDrawing = value;
                // Edits go to a clone so the caller's object is not modified while the dialog is
                // open. LoadControls then points every control at that clone.
                _djFieldsOnForm = (DeadJointSymbolFields)_djFieldsDrawing.Clone();
                LoadControls();
                UpdateControls();
            }
        }

        private ArrowHeadType _arrowHeadType = ArrowHeadType.HalfArrow;
        /// <summary>
        /// Setting the arrowhead reruns LoadControls and UpdateControls, which look the value up in
        /// m_ListArrowhead to pick an image. Custom, Arrow and OpenArrow are filtered out of that
        /// list, so IndexOf returns -1 for them and no image index matches.
        /// </summary>
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                return _arrowHeadType;
            }
            set
            {
                _arrowHeadType = value;
                LoadControls();
                UpdateControls();
            }
        }
        private DeadJointType _jointType;
        /// <summary>
        /// The joint type lives only on the form, not in the fields object, and UpdateList sets it
        /// from Type. Like ArrowHeadType, each assignment rebinds and redraws the whole form.
        /// </summary>
        public DeadJointType JointType
        {
            get
            {
                return _jointType;
            }
            set
            {
                _jointType = value;
                LoadControls();
                UpdateControls();
            }
        }

        private bool m_extSide = false;
        public bool _extSide
        {
            get
            {
                return m_extSide;
            }
            set
            {
                m_extSide = value;
            }
        }

        /// <summary>
        /// Redraws only what the bindings do not cover: button images, captions, enabled states and
        /// which side's panels are visible. It reads the working copy and the check boxes but never
        /// rebinds, so it can be called after every menu choice.
        /// </summary>
        private void UpdateControls()
        {
            buttonArrowType.Image = imageListArrowType.Images[m_ListArrowhead.IndexOf(ArrowHeadType)];
            buttonJointType.Image = imageListJointType.Images[m_ListJointType.IndexOf(JointType)];
            Bitmap image=null,image2=null;
            // A roughness sign's numeric value is used as an index into MenuRoughness.Items, so
            // the enum order has to match the menu order. RoughnessSign.None leaves the image null
            // and the button blank.
            if (_djFieldsOnForm.RoughnessSignExternal != RoughnessSign.None)
            {
                // The menu image is cloned so the button owns its own bitmap and the rotation
                // below does not change the menu item.
                image = (Bitmap)MenuRoughness.Items[(int)_djFieldsOnForm.RoughnessSignExternal].Image.Clone();
            }
            if (_djFieldsOnForm.RoughnessSignInternal != RoughnessSign.None)
            {
                image2 = (Bitmap)MenuRoughness.Items[(int)_djFieldsOnForm.RoughnessSignInternal].Image.Clone();
                // The internal sign is drawn rotated 180 degrees relative to the external one.
                image2.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }

            buttonRoughnessTypeExternal.Image = image;
            buttonRoughnessTypeInternal.Image = image2;

            // Признак узлообразования
            // Кнопка узла - buttonAssemblyJoint, цепного соединения - buttonCirculation
            // Кнопка "Признак узлообразования"
            buttonAssemblyJoint.Image = buttonAssemblyJoint.Checked ? Properties.Resources.AssemblyOn :
                                                                       Properties.Resources.AssemblyOff;

            // Кнопка цепного соединения
            buttonCirculation.Image = buttonAssemblyJoint.Checked ? (buttonCirculation.Checked ? Properties.Resources.NodeAonCon :
                                                                         Properties.Resources.NodeAonCoff) :
                                                        (buttonCirculation.Checked ? Properties.Resources.NodeAoffCon :
                                                            Properties.Resources.NodeAoffCoff);
            // Both step fields depend on one shared KindJointSymbol. They are enabled together,
            // and only when a joint kind other than None is chosen.
            textJointStepExternal.Enabled = textJointStepInternal.Enabled =(_djFieldsOnForm.KindJointSymbol == KindJointSymbol.None) ? false : true;
            
            
            // The external and internal kind buttons always show the same caption because one
            // KindJointSymbol serves both sides.
            buttonJointKindExternal.Text = buttonJointKindInternal.Text = DeadJointSymbols.ToDisplayString(_djFieldsOnForm.KindJointSymbol);
            // The boolean tells ToDisplayString which side the sign belongs to: false for the
            // external button, true for the internal one.
            buttonSubsidiarySignExternal.Text = DeadJointSymbols.ToDisplayString(_djFieldsOnForm.SubsidiarySignExternal,false);
            buttonSubsidiarySignInternal.Text = DeadJointSymbols.ToDisplayString(_djFieldsOnForm.SubsidiarySignInternal,true);
            // A roughness text can be typed only once a roughness sign has been chosen for that
            // side.
            textRoughnessTextExternal.Enabled = (_djFieldsOnForm.RoughnessSignExternal == RoughnessSign.None) ? false : true;
            textRoughnessTextInternal.Enabled = (_djFieldsOnForm.RoughnessSignInternal == RoughnessSign.None) ? false : true;
            // Text is set directly as well as through the binding, so the boxes show the values
            // after menu and swap changes made outside the controls.
            textRoughnessTextExternal.Text = _djFieldsOnForm.RoughnessTextExternal;
            textRoughnessTextInternal.Text = _djFieldsOnForm.RoughnessTextInternal;
            // The caption switches between the welding GOST resource text and the general
            // dead-joint GOST text.
            labelGOST.Text = JointType.Equals(DeadJointType.Welding) ?
                                                        Properties.Resources.WeldJointGOST:
                                                        Properties.Resources.DeadJointGOST;
            // Checked means the external side. The button is captioned to match, and only that
            // side's common and weld panels are visible while the other side's pair is hidden.
            if (buttonSides.Checked)
            {
                buttonSides.Text = Properties.Resources.SideExternal;
            }
            else
            {
                buttonSides.Text = Properties.Resources.SideInternal;
            }
            panelExternalCommon.Visible = buttonSides.Checked;
            panelExternalWeld.Visible = buttonSides.Checked;
            panelInternalCommon.Visible = !buttonSides.Checked;
            panelInternalWeld.Visible = !buttonSides.Checked;

        }

        /// <summary>
        /// Re-derives JointType and the GOST list from Type. Assigning JointType runs LoadControls
        /// and UpdateControls before the GOST list is filled. Called from the constructor, the Load
        /// event, ClearControls and the joint-type menu. Example: Type 5 sets BracketsCorner and
        /// loads the brackets list, which Type 4 shares.
        /// </summary>
        void UpdateList()
        {
            switch (Type)
            {
                case 0:
                    JointType = DeadJointType.Welding;
                    GetWeldingTypes();
                    break;
                case 1:
                    JointType = DeadJointType.Soldering;
                    GetSolderingTypes();
                    break;
                case 2:
                    JointType = DeadJointType.Gluing;
                    GetGluingTypes();
                    break;
                case 3:
                    JointType = DeadJointType.Stitching;
                    GetStitchingTypes();
                    break;
                case 4:
                    JointType = DeadJointType.BracketsOverlap;
                    GetBracketsTypes();
                    break;
                case 5:
                    JointType = DeadJointType.BracketsCorner;
                    GetBracketsTypes();
                    break;
                // Any number outside 0 to 5, for example -1 or 6, falls back to welding.
                default:
                    JointType = DeadJointType.Welding;
                    GetWeldingTypes();
                     break;





            }
        }

         /// <summary>
         /// Sets the form width and button positions for the current Type, then rebinds all edit
         /// controls to _djFieldsOnForm. Runs on every assignment of DeadJointSymbolFields,
         /// ArrowHeadType and JointType.
         /// </summary>
         void LoadControls()
        {
            #region Отображение
            buttonArrowType.Image = imageListArrowType.Images[m_ListArrowhead.IndexOf(ArrowHeadType)];
             
            buttonJointType.Image = imageListJointType.Images[m_ListJointType.IndexOf(JointType)];

            // Welding shows the weld panel and the assembly check box and widens the form to 16
            // pixels past the panel's right edge. Other types hide both and cut the form to 20
            // pixels past the panel's left edge.
            if (Type == 0)
            {
                panelWeld.Visible = true;
                buttonAssemblyJoint.Visible = true;
                SetBounds(Location.X, Location.Y,
                    panelWeld.Location.X + panelWeld.Size.Width + 16,
                    Size.Height);
            }
            else
            {
                panelWeld.Visible = false;
                buttonAssemblyJoint.Visible = false;
                SetBounds(Location.X, Location.Y, 
                    panelWeld.Location.X + 20,
                    Size.Height);
            }
            // OK and Cancel are right-aligned from the new width. Example: with a width of 500 and
            // both buttons 75 wide, Cancel starts at 500 - 75 - 20 = 405 and OK at 500 - 75 - 8 -
            // 75 - 20 = 322, ending at 397, 8 pixels left of Cancel.
            buttonOK.SetBounds(Size.Width - buttonOK.Size.Width - 8 - buttonCancel.Size.Width - 20,
                buttonOK.Location.Y, buttonOK.Size.Width, buttonOK.Size.Height);
            buttonCancel.SetBounds(Size.Width - buttonCancel.Size.Width - 20,
                buttonCancel.Location.Y, buttonCancel.Size.Width, buttonCancel.Size.Height);
            // Separator lines stretch from their left edge to 18 pixels short of the form width,
            // so they follow the width chosen above.
            labelParametersLine.SetBounds(labelParametersLine.Location.X, labelParametersLine.Location.Y,
                Size.Width - labelParametersLine.Location.X - 18, labelParametersLine.Size.Height);
            labelRequirementsLine.SetBounds(labelRequirementsLine.Location.X, labelRequirementsLine.Location.Y,
                Size.Width - labelRequirementsLine.Location.X - 18, labelRequirementsLine.Size.Height);

            labelLineBottom.SetBounds(labelLineBottom.Location.X, labelLineBottom.Location.Y,
                Size.Width - labelLineBottom.Location.X - 18, labelLineBottom.Size.Height);
            #endregion
     
            #region Привязки
        
            // Bindings must be removed first because this method runs repeatedly, and adding a
            // second binding for the same property of a control throws. The old bindings would
            // also still point at a replaced working copy.
            ClearBindings(Controls);
            // Passing true turns on formatting, so values are converted between the control
            // property and the field. textCategory below is the only binding without it.
            buttonSides.DataBindings.Add(new Binding("Checked", _djFieldsOnForm, "ExternalSide", true));
            buttonCirculation.DataBindings.Add(new Binding("Checked", _djFieldsOnForm, "Circulation", true));
            buttonAssemblyJoint.DataBindings.Add(new Binding("Checked", _djFieldsOnForm, "AssemblyJoint", true));  
             
            textCountJoint.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "CountJoints", true));
            textIndexJoint.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "IndexJoint", true));
            textCategory.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "ControlCategory"));
            textGostNameExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "StandardJoint", true));
            textJointDesignationExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "Designation", true));
            // Type here is a property of the fields object, not the form's Type field.
            textJointMethodExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "Type", true));
            textCatetLenghtExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "CatetLenght", true));
            textJointLenghtExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "JointLenght", true));
            textJointStepExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "JointStepSize", true));
            textRoughnessTextExternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "RoughnessTextExternal",true));


            // The internal controls bind to the same properties as the external ones for
            // StandardJoint, Designation, Type, CatetLenght, JointLenght and JointStepSize, so
            // both panels edit one value. Only the roughness text has a field per side.
            textGostNameInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "StandardJoint", true));
            textJointDesignationInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "Designation", true));
            textJointMethodInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "Type", true));
            textCatetLenghtInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "CatetLenght", true));
            textJointLenghtInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "JointLenght", true));
            textJointStepInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "JointStepSize", true));
            textRoughnessTextInternal.DataBindings.Add(new Binding("Text", _djFieldsOnForm, "RoughnessTextInternal", true));
            #endregion
        }

         /// <summary>
         /// Resets the working copy to defaults: half arrowhead, external side, all texts empty and
         /// every sign and kind None. The ArrowHeadType assignment comes first and already rebinds
         /// and redraws; the fields are then reset and pushed back to the controls.
         /// </summary>
         void ClearControls()
        {
            ArrowHeadType = ArrowHeadType.HalfArrow;
            _djFieldsOnForm.ExternalSide = true;
            _djFieldsOnForm.Circulation = false;
            _djFieldsOnForm.AssemblyJoint = false;
            
            _djFieldsOnForm.CountJoints = string.Empty;
            _djFieldsOnForm.IndexJoint = string.Empty;
            _djFieldsOnForm.ControlCategory = string.Empty;

            _djFieldsOnForm.StandardJoint = string.Empty;
            _djFieldsOnForm.Designation = string.Empty;
            _djFieldsOnForm.Type = string.Empty;
            _djFieldsOnForm.CatetLenght = string.Empty;
            _djFieldsOnForm.JointLenght = string.Empty;
            _djFieldsOnForm.KindJointSymbol = KindJointSymbol.None;
            _djFieldsOnForm.JointStepSize = string.Empty;
            
            _djFieldsOnForm.TechnicalRequirements = string.Empty;

            _djFieldsOnForm.SubsidiarySignExternal = SubsidiarySign.None;
            _djFieldsOnForm.RoughnessTextExternal = String.Empty;
            _djFieldsOnForm.RoughnessSignExternal = RoughnessSign.None;

            _djFieldsOnForm.SubsidiarySignInternal = SubsidiarySign.None;
            _djFieldsOnForm.RoughnessTextInternal = String.Empty;
            _djFieldsOnForm.RoughnessSignInternal = RoughnessSign.None;

            // ReadValue pushes the reset values into the bound controls placed directly on the
            // form. Controls inside the panels are rebound by the UpdateList call below, whose
            // JointType assignment runs LoadControls, and adding a binding reads the current value
            // into the control.
            foreach (Control ctrl in Controls)
                foreach (Binding bind in ctrl.DataBindings)
                {
                    bind.ReadValue();
                }

            UpdateList();
        }

         /// <summary>
         /// Recurses through containers and clears bindings only on controls that have no children,
         /// which is where every bound control here sits. The panels' own binding lists are left
         /// alone.
         /// </summary>
         void ClearBindings(Control.ControlCollection FormControls)
        {
            foreach (Control formControl in FormControls)
            {
                if (formControl.Controls.Count == 0)
                    formControl.DataBindings.Clear();
                else ClearBindings(formControl.Controls);
            }
        }

        /// <summary>
        /// The only place the working copy reaches the result. A clone is stored so later edits in
        /// the form do not change what the caller reads.
        /// </summary>
        void SaveControls()
        {
            _djFieldsDrawing = (DeadJointSymbolFields)_djFieldsOnForm.Clone();
        }

        /// <summary>
        /// The designer gives this button DialogResult.OK, so a modal caller sees OK. Saving
        /// happens before Close.
        /// </summary>
        void okButton_Click(object sender, EventArgs e)
        {
            SaveControls();
            Close();
        }

        /// <summary>
        /// Closes without SaveControls, leaving the result field as it was.
        /// </summary>
        void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clearing keeps Type, so the GOST list and joint type are restored for the same type
        /// rather than reset to welding.
        /// </summary>
        void clearButton_Click(object sender, EventArgs e)
        {
            ClearControls();
            UpdateControls();
        }

        /// <summary>
        /// Shared by the assembly and circulation check boxes. The circulation image depends on
        /// both checked states, so each change redraws both.
        /// </summary>
        void buttonsClick_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Swaps the per-side subsidiary sign, roughness text and roughness sign between external
        /// and internal. The snapshot is needed because the first assignment overwrites the
        /// internal value before the external one is set. With external A and internal B, internal
        /// becomes A and external takes B from the snapshot. Shared fields and ExternalSide are not
        /// changed here.
        /// </summary>
        void checkBoxSides_Click(object sender, EventArgs e)
        {
            _djFieldsTemp = (DeadJointSymbolFields)_djFieldsOnForm.Clone();

            _djFieldsOnForm.SubsidiarySignInternal = _djFieldsOnForm.SubsidiarySignExternal;
            _djFieldsOnForm.SubsidiarySignExternal = _djFieldsTemp.SubsidiarySignInternal;

            _djFieldsOnForm.RoughnessTextInternal = _djFieldsOnForm.RoughnessTextExternal;
            _djFieldsOnForm.RoughnessTextExternal = _djFieldsTemp.RoughnessTextInternal;

            _djFieldsOnForm.RoughnessSignInternal = _djFieldsOnForm.RoughnessSignExternal;
            _djFieldsOnForm.RoughnessSignExternal = _djFieldsTemp.RoughnessSignInternal;


            UpdateControls();
        }

        /// <summary>
        /// One menu serves both kind buttons. It opens 40 pixels left of whichever button was
        /// clicked, and showing it against that button records the button as the menu's
        /// SourceControl for MenuJointKind_ItemClicked.
        /// </summary>
        private void JointKindButton_Click(object sender, EventArgs e)
        {
            if (sender.Equals(buttonJointKindExternal))
            {
                MenuJointKind.Show(buttonJointKindExternal, -40, 0);
            }
            else
            {
                MenuJointKind.Show(buttonJointKindInternal, -40, 0);
            }
            MenuJointKind.Focus();
        }

        /// <summary>
        /// The clicked item's position becomes the KindJointSymbol value, so the menu order None,
        /// intermittent, zigzag must match the enum's numeric order. Both branches write the same
        /// field. When the source is neither button, nothing changes, but the form is still
        /// redrawn.
        /// </summary>
        private void MenuJointKind_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (MenuJointKind.SourceControl.Name == buttonJointKindExternal.Name)
            {
                _djFieldsOnForm.KindJointSymbol = (KindJointSymbol)(MenuJointKind.Items.IndexOf(e.ClickedItem));
            }
            else if (MenuJointKind.SourceControl.Name == buttonJointKindInternal.Name)
            {
                _djFieldsOnForm.KindJointSymbol = (KindJointSymbol)(MenuJointKind.Items.IndexOf(e.ClickedItem));
            }
            UpdateControls();
        }

        /// <summary>
        /// Each side has its own subsidiary-sign menu, so the side is known from which menu raises
        /// ItemClicked rather than from SourceControl.
        /// </summary>
        private void SubsidiarySignButton_Click(object sender, EventArgs e)
        {
            if (sender.Equals(buttonSubsidiarySignExternal))
            {
                MenuSubsidiarySign.Show(buttonSubsidiarySignExternal, -40, 0);
                MenuSubsidiarySign.Focus();
            }
            else
            {
                MenuSubsidiarySignInternal.Show(buttonSubsidiarySignInternal, -40, 0);
                MenuSubsidiarySignInternal.Focus();
            }
        }

        /// <summary>
        /// The item's position in the raising menu becomes that side's SubsidiarySign value. Both
        /// menus list their four items in the same order.
        /// </summary>
        private void MenuSubsidiarySign_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (sender.Equals(MenuSubsidiarySign))
            {
                _djFieldsOnForm.SubsidiarySignExternal = (SubsidiarySign)MenuSubsidiarySign.Items.IndexOf(e.ClickedItem);
            }
            else if (sender.Equals(MenuSubsidiarySignInternal))
            {
                _djFieldsOnForm.SubsidiarySignInternal = (SubsidiarySign)MenuSubsidiarySignInternal.Items.IndexOf(e.ClickedItem);
            }
            UpdateControls();
        }

        // Нажатие на кнопку типа стрелки
        private void buttonArrowType_Click(object sender, EventArgs e)
        {
            // Opens the arrowhead menu 40 pixels left of the button.
            MenuArrowType.Show(buttonArrowType, -40, 0);
            MenuArrowType.Focus();
        }

        /// <summary>
        /// The item's position indexes both imageListArrowType and m_ListArrowhead, which
        /// PrepareTypeMenu kept in step. Assigning ArrowHeadType then reruns LoadControls and
        /// UpdateControls, which set the same image again from the type.
        /// </summary>
        private void MenuArrowType_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            buttonArrowType.Text = string.Empty;
            int i = MenuArrowType.Items.IndexOf(e.ClickedItem);
            buttonArrowType.Image = imageListArrowType.Images[MenuArrowType.Items.IndexOf(e.ClickedItem)];
            ArrowHeadType = m_ListArrowhead[MenuArrowType.Items.IndexOf(e.ClickedItem)];
            UpdateControls();
        }
        
        // Нажатие на кнопку типа соединения
        private void buttonJointType_Click(object sender, EventArgs e)
        {
            MenuJointType.Show(buttonJointType, -40, 0);
            MenuJointType.Focus();
        }

        /// <summary>
        /// Shows the clicked image. UpdateList then re-derives JointType from the constructor's
        /// Type, not from the clicked item, and its JointType assignment redraws buttonJointType
        /// from that type.
        /// </summary>
        private void MenuJointType_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            buttonJointType.Text = string.Empty;
            int i = MenuJointType.Items.IndexOf(e.ClickedItem);
            buttonJointType.Image = e.ClickedItem.Image;
            UpdateList();

        }

        /// <summary>
        /// Handles both roughness buttons. The menu opens 36 pixels to the right of the clicked
        /// button, which becomes its SourceControl.
        /// </summary>
        private void buttonRoughnessTypeExternal_Click(object sender, EventArgs e)
        {
            if (sender.Equals(buttonRoughnessTypeExternal))
            {
                MenuRoughness.Show(buttonRoughnessTypeExternal, 36, 0);
            }
            else
            {
                MenuRoughness.Show(buttonRoughnessTypeInternal, 36, 0);
            }
            MenuRoughness.Focus();
        }

        /// <summary>
        /// The item's position becomes the RoughnessSign for the side whose button opened the menu.
        /// UpdateControls later uses that same number to index back into MenuRoughness.Items for
        /// the button image.
        /// </summary>
        private void MenuRoughness_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (MenuRoughness.SourceControl.Name == buttonRoughnessTypeExternal.Name)
            {
                _djFieldsOnForm.RoughnessSignExternal = (RoughnessSign)(MenuRoughness.Items.IndexOf(e.ClickedItem));
            }
            else if (MenuRoughness.SourceControl.Name == buttonRoughnessTypeInternal.Name)
            {
                _djFieldsOnForm.RoughnessSignInternal = (RoughnessSign)(MenuRoughness.Items.IndexOf(e.ClickedItem));
            }
            UpdateControls();
        }

        private void FieldsTextChanged(object sender, EventArgs e)
        {
        }

        private void textFieldsDockChanged(object sender, EventArgs e)
        {
        }

        private void buttonJointType_Click_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs UpdateList again when the form loads, after a caller may have assigned
        /// DeadJointSymbolFields, so the joint type, GOST lists and bindings are set up once more
        /// on top of those fields.
        /// </summary>
        private void DeadJointForm_Load(object sender, EventArgs e)
        {
            UpdateList();
        }
    }
}
