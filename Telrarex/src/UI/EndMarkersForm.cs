/*
 * Shows a dialog where the user picks a marker image for each end of an item, side A and side B,
 * and returns the choices as indexes into one shared image list. Both drop-down menus are filled
 * from that list in the same order, so an item's position in a menu is also its image index and
 * the value stored in typeSideA or typeSideB. Side B images are always drawn turned 180 degrees. A
 * caller can set both indexes and call UpdateForm to show them, then read them back after OK,
 * which turns any unset side into 0.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telrarex.UI
{
    public class EndMarkersForm : Form
    {
        /// <summary>
        /// Highlighted item position used by the mouse-wheel handler, kept between 0 and the last
        /// item of menu A.
        /// </summary>
        private int currentIndex;

        private IContainer components;
        private Label label1;
        private Button buttonSideA;
        private Button buttonSideB;
        private ContextMenuStrip MenuSideA;
        private ContextMenuStrip MenuSideB;
        private ImageList imageListIconsArmatures;
        private Button buttonClear;
        private Button buttonCancel;
        private Button buttonOk;
        private Button buttonFlip;
        private ImageList imageListIconsEnds;
        private ImageList imageListMarkers;
        private Label labelArmature;
        private Label labelEnds;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Label labelLineTop;
        private Label label2;
        private Label label3;

        public int typeSideA
        {
            get
            {
                return _typeSideA;
            }
            set
            {
                _typeSideA = value;
            }
        }
        /// <summary>
        /// -1 means no marker chosen yet; buttonOk_Click, buttonReverse_Click and UpdateForm treat
        /// it that way.
        /// </summary>
        private int _typeSideA = -1;

        public int typeSideB
        {
            get
            {
                return _typeSideB;
            }
            set
            {
                _typeSideB = value;
            }
        }

        private int _typeSideB = -1;


        public EndMarkersForm()
        {
            InitializeComponent();
            // Must come after InitializeComponent, since it needs the image list and menus created
            // there.
            PrepareMarkerList();
        }

        private void PrepareMarkerList()
        {
            FillList(this.MenuSideA, this.imageListMarkers, false);
            FillList(this.MenuSideB, this.imageListMarkers, true);
        }

        private void buttonSideA_Click(object sender, EventArgs e)
        {
            // FillList fixes the menu width at 60, so an x offset of -60 places menu A's right
            // edge at the button's left edge.
            this.MenuSideA.Show(buttonSideA, new Point(-60, 0));
        }

        private void buttonSideB_Click(object sender, EventArgs e)
        {
            this.MenuSideB.Show(buttonSideB, new Point(85, 0));
        }
        
        private void buttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            // An unset side (-1) is reported as 0, so after OK both indexes are at least 0.
            if (typeSideA == -1)
            {                
                typeSideA = 0;
            }
            if (typeSideB == -1)
            {               
                typeSideB = 0;                
            }
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        
        private void buttonClear_Click(object sender, EventArgs e)
        {
            buttonSideA.Text = buttonSideB.Text = "";
            buttonSideA.Image = buttonSideB.Image = this.imageListIconsArmatures.Images[0];
            // Shows image 0 of the armature icon list rather than of the marker list the menus
            // use.
            typeSideA = typeSideB = 0;
        }

        private void MenuSideA_Opened(object sender, EventArgs e)
        {
            this.MenuSideA.Focus();
        }

        private void MenuSideB_Opened(object sender, EventArgs e)
        {
            this.MenuSideB.Focus();
        }

        private void MenuSideA_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            buttonSideA.Text = "";
            // The clicked item's position equals the image index because FillList adds one item
            // per image, in order.
            buttonSideA.Image = imageListMarkers.Images[MenuSideA.Items.IndexOf(e.ClickedItem)];
            typeSideA = MenuSideA.Items.IndexOf(e.ClickedItem);
        }

        private void MenuSideB_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            buttonSideB.Text = "";
            buttonSideB.Image = RotateImage(imageListMarkers.Images[MenuSideB.Items.IndexOf(e.ClickedItem)]);
            typeSideB = MenuSideB.Items.IndexOf(e.ClickedItem);
        }



        private void MenuSideA_MouseWheel(object sender, MouseEventArgs e)
        {
            int newIndex;
            // A positive Delta moves one item up, a negative one down; at either end nothing
            // changes. From currentIndex 0, a positive Delta does nothing.
            if (e.Delta > 0 && this.currentIndex > 0)
            {
                ToolStripItemCollection items = this.MenuSideA.Items;
                EndMarkersForm endMarkersForm = this;
                newIndex = this.currentIndex - 1;
                int previousIndex = newIndex;
                endMarkersForm.currentIndex = newIndex;
                items[previousIndex].Select();
                return;
            }
            if (e.Delta < 0 && this.currentIndex < this.MenuSideA.Items.Count - 1)
            {
                ToolStripItemCollection toolStripItemCollections = this.MenuSideA.Items;
                EndMarkersForm endMarkersForm1 = this;
                newIndex = this.currentIndex + 1;

                int nextIndex = newIndex;
                endMarkersForm1.currentIndex = newIndex;
                toolStripItemCollections[nextIndex].Select();
            }
        }



        private void buttonReverse_Click(object sender, EventArgs e)
        {
            // Swaps only when both sides have a choice. With A = 3 and B = 17, A becomes 17 and B
            // becomes 3, and B's new image is turned.
            if (typeSideA != -1 && typeSideB != -1)
            {
                buttonSideA.Text = "";
                buttonSideB.Text = "";
                int typInt = typeSideA;
                typeSideA = typeSideB;
                typeSideB = typInt;

                buttonSideA.Image = imageListMarkers.Images[typeSideA];
                buttonSideB.Image = RotateImage(imageListMarkers.Images[typeSideB]);

            }
        }

        /// <summary>
        /// Redraws both buttons from typeSideA and typeSideB; nothing is drawn unless both are set,
        /// so callers set both first.
        /// </summary>
        public void UpdateForm()
        {
            if (typeSideA != -1 && typeSideB != -1)
            {
                buttonSideA.Text = "";
                buttonSideB.Text = "";

                buttonSideA.Image = imageListMarkers.Images[typeSideA];                
                buttonSideB.Image = RotateImage(imageListMarkers.Images[typeSideB]);
            }
        }

        /// <summary>
        /// Adds one image-only item per image, at its own size with no scaling; bRotate turns each
        /// image 180 degrees for side B.
        /// </summary>
        void FillList(ContextMenuStrip menulist, ImageList imgList, bool bRotate)
        {
            for (int i = 0; i < imgList.Images.Count; i++)
            {
                menulist.Items.Add("");
                if (!bRotate)
                {
                    menulist.Items[i].Image = imgList.Images[i];
                }
                else
                {
                    menulist.Items[i].Image = (Image)RotateImage(imgList.Images[i]);                    
                }
                menulist.Items[i].DisplayStyle = ToolStripItemDisplayStyle.Image;
                menulist.Items[i].ImageScaling = ToolStripItemImageScaling.None;
            }
            menulist.AutoSize = false;
            menulist.Width = 60;
        }

        /// <summary>
        /// The image must be a Bitmap; it is turned in place and the same object is returned, with
        /// no new bitmap made here.
        /// </summary>
        Bitmap RotateImage(Image img)
        {
            Bitmap bmp = (Bitmap)img;
            bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
            return bmp;
        }

        private void labelLineTop_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires their handlers; most text, sizes and positions come from
        /// the form's resources, and layout stays suspended until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EndMarkersForm));
            this.label1 = new Label();
            this.buttonSideA = new Button();
            this.buttonSideB = new Button();
            this.imageListIconsArmatures = new ImageList(this.components);
            this.MenuSideA = new ContextMenuStrip(this.components);
            this.MenuSideB = new ContextMenuStrip(this.components);
            this.buttonClear = new Button();
            this.buttonCancel = new Button();
            this.buttonOk = new Button();
            this.buttonFlip = new Button();
            this.imageListIconsEnds = new ImageList(this.components);
            this.imageListMarkers = new ImageList(this.components);
            this.labelArmature = new Label();
            this.labelEnds = new Label();
            this.pictureBox1 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.labelLineTop = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonSideA
            // 
            resources.ApplyResources(this.buttonSideA, "buttonSideA");
            this.buttonSideA.MinimumSize = new Size(56, 28);
            this.buttonSideA.Name = "buttonSideA";
            this.buttonSideA.UseVisualStyleBackColor = true;
            this.buttonSideA.Click += new EventHandler(this.buttonSideA_Click);
            // 
            // buttonSideB
            // 
            resources.ApplyResources(this.buttonSideB, "buttonSideB");
            this.buttonSideB.MinimumSize = new Size(56, 28);
            this.buttonSideB.Name = "buttonSideB";
            this.buttonSideB.UseVisualStyleBackColor = true;
            this.buttonSideB.Click += new EventHandler(this.buttonSideB_Click);
            // 
            // imageListIconsArmatures
            // 
            this.imageListIconsArmatures.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListIconsArmatures.ImageStream")));
            this.imageListIconsArmatures.TransparentColor = Color.Transparent;
            this.imageListIconsArmatures.Images.SetKeyName(0, "A0_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(1, "A13_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(2, "A12_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(3, "A11_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(4, "A10_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(5, "A6_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(6, "A5_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(7, "A7_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(8, "A8_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(9, "A9_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(10, "A4_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(11, "A3_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(12, "A2_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(13, "A1_L.ico");
            this.imageListIconsArmatures.Images.SetKeyName(14, "A14_L.ico");
            // 
            // MenuSideA
            // 
            this.MenuSideA.ImageScalingSize = new Size(100, 18);
            this.MenuSideA.LayoutStyle = ToolStripLayoutStyle.Table;
            this.MenuSideA.Name = "MenuSideA";
            this.MenuSideA.RenderMode = ToolStripRenderMode.System;
            this.MenuSideA.ShowItemToolTips = false;
            resources.ApplyResources(this.MenuSideA, "MenuSideA");
            this.MenuSideA.Opened += new EventHandler(this.MenuSideA_Opened);
            this.MenuSideA.ItemClicked += new ToolStripItemClickedEventHandler(this.MenuSideA_ItemClicked);
            // 
            // MenuSideB
            // 
            this.MenuSideB.ImageScalingSize = new Size(54, 18);
            this.MenuSideB.Name = "MenuSideB";
            this.MenuSideB.RenderMode = ToolStripRenderMode.System;
            resources.ApplyResources(this.MenuSideB, "MenuSideB");
            this.MenuSideB.Opened += new EventHandler(this.MenuSideB_Opened);
            this.MenuSideB.ItemClicked += new ToolStripItemClickedEventHandler(this.MenuSideB_ItemClicked);
            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new EventHandler(this.buttonClear_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonFlip
            // 
            resources.ApplyResources(this.buttonFlip, "buttonFlip");
            this.buttonFlip.FlatAppearance.BorderSize = 0;
            this.buttonFlip.Name = "buttonFlip";
            this.buttonFlip.UseVisualStyleBackColor = false;
            this.buttonFlip.Click += new EventHandler(this.buttonReverse_Click);
            // 
            // imageListIconsEnds
            // 
            this.imageListIconsEnds.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListIconsEnds.ImageStream")));
            this.imageListIconsEnds.TransparentColor = Color.Transparent;
            this.imageListIconsEnds.Images.SetKeyName(0, "A0_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(1, "B2_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(2, "B1_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(3, "B4_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(4, "B3_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(5, "B6_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(6, "B5_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(7, "B8_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(8, "B7_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(9, "B9_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(10, "B10_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(11, "B12_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(12, "B11_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(13, "B13_L.ico");
            this.imageListIconsEnds.Images.SetKeyName(14, "B14_L.ico");
            // 
            // imageListMarkers
            // 
            this.imageListMarkers.ImageStream = ((ImageListStreamer)(resources.GetObject("imageListMarkers.ImageStream")));
            this.imageListMarkers.TransparentColor = Color.Transparent;
            this.imageListMarkers.Images.SetKeyName(0, "A0_L.ico");
            this.imageListMarkers.Images.SetKeyName(1, "A13_L.ico");
            this.imageListMarkers.Images.SetKeyName(2, "A12_L.ico");
            this.imageListMarkers.Images.SetKeyName(3, "A11_L.ico");
            this.imageListMarkers.Images.SetKeyName(4, "A10_L.ico");
            this.imageListMarkers.Images.SetKeyName(5, "A6_L.ico");
            this.imageListMarkers.Images.SetKeyName(6, "A5_L.ico");
            this.imageListMarkers.Images.SetKeyName(7, "A7_L.ico");
            this.imageListMarkers.Images.SetKeyName(8, "A8_L.ico");
            this.imageListMarkers.Images.SetKeyName(9, "A9_L.ico");
            this.imageListMarkers.Images.SetKeyName(10, "A4_L.ico");
            this.imageListMarkers.Images.SetKeyName(11, "A3_L.ico");
            this.imageListMarkers.Images.SetKeyName(12, "A2_L.ico");
            this.imageListMarkers.Images.SetKeyName(13, "A1_L.ico");
            this.imageListMarkers.Images.SetKeyName(14, "A14_L.ico");
            this.imageListMarkers.Images.SetKeyName(15, "B4_L.ico");
            this.imageListMarkers.Images.SetKeyName(16, "B3_L.ico");
            this.imageListMarkers.Images.SetKeyName(17, "B2_L.ico");
            this.imageListMarkers.Images.SetKeyName(18, "B1_L.ico");
            this.imageListMarkers.Images.SetKeyName(19, "B6_L.ico");
            this.imageListMarkers.Images.SetKeyName(20, "B5_L.ico");
            this.imageListMarkers.Images.SetKeyName(21, "B8_L.ico");
            this.imageListMarkers.Images.SetKeyName(22, "B7_L.ico");
            this.imageListMarkers.Images.SetKeyName(23, "B9_L.ico");
            this.imageListMarkers.Images.SetKeyName(24, "B10_L.ico");
            this.imageListMarkers.Images.SetKeyName(25, "B12_L.ico");
            this.imageListMarkers.Images.SetKeyName(26, "B11_L.ico");
            this.imageListMarkers.Images.SetKeyName(27, "B13_L.ico");
            this.imageListMarkers.Images.SetKeyName(28, "B14_L.ico");
            // 
            // labelArmature
            // 
            resources.ApplyResources(this.labelArmature, "labelArmature");
            this.labelArmature.Name = "labelArmature";
            // 
            // labelEnds
            // 
            resources.ApplyResources(this.labelEnds, "labelEnds");
            this.labelEnds.Name = "labelEnds";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.Maroon;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = Color.DarkBlue;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // labelLineTop
            // 
            resources.ApplyResources(this.labelLineTop, "labelLineTop");
            this.labelLineTop.BackColor = SystemColors.ActiveCaptionText;
            this.labelLineTop.BorderStyle = BorderStyle.FixedSingle;
            this.labelLineTop.FlatStyle = FlatStyle.Flat;
            this.labelLineTop.Name = "labelLineTop";
            this.labelLineTop.Click += new EventHandler(this.labelLineTop_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = SystemColors.ActiveCaptionText;
            this.label2.BorderStyle = BorderStyle.FixedSingle;
            this.label2.FlatStyle = FlatStyle.Flat;
            this.label2.Name = "label2";
            this.label2.Click += new EventHandler(this.labelLineTop_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = SystemColors.ActiveCaptionText;
            this.label3.BorderStyle = BorderStyle.FixedSingle;
            this.label3.FlatStyle = FlatStyle.Flat;
            this.label3.Name = "label3";
            this.label3.Click += new EventHandler(this.labelLineTop_Click);
            // 
            // EndMarkersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelLineTop);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelEnds);
            this.Controls.Add(this.labelArmature);
            this.Controls.Add(this.buttonFlip);
            this.Controls.Add(this.buttonSideB);
            this.Controls.Add(this.buttonSideA);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "EndMarkersForm";
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
