/*
 * Builds a list box control for use as a property grid drop-down: Init replaces its items and
 * sizes it, and picking an item is treated like pressing Return so the choice takes effect at
 * once. Its height follows the item count, capped at 200 pixels.
 */
using dbg=System.Diagnostics;
using sysw = System.Windows;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using SC = System.ComponentModel;
using System.Security.Permissions;
using System.Collections.Generic;
using Telrarex.Entities;
using Telrarex.Styles;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;

namespace Telrarex.UI
{
  class StringListCtrl : System.Windows.Forms.UserControl
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ListBox listBox;

    public System.Windows.Forms.ListBox.ObjectCollection Items
    {
      get { return listBox.Items; }
    }

    public object SelectedItem
    {
      get { return listBox.SelectedItem; }
      set { listBox.SelectedItem = value; }
    }

    public StringListCtrl()
    {
      InitializeComponent();
      // With IntegralHeight off, the list box takes the exact height from UpdateHeight instead of
      // snapping to whole rows.
      listBox.IntegralHeight = false;
    }

    public StringListCtrl(System.Collections.Generic.IEnumerable<string> items)
      : this()
    {
      Init(items);
    }

    public void Init(System.Collections.Generic.IEnumerable<string> items)
    {
      listBox.Items.Clear();
      foreach (var item in items)
        listBox.Items.Add(item);
      UpdateHeight();
    }

    private void UpdateHeight()
    {
      // One row count plus 0.8 of a row for borders: 5 items of 13 pixels give 65 + 10 = 75; 20
      // items give 270, capped to 200.
      var height = Items.Count * listBox.ItemHeight + (int)(listBox.ItemHeight * 0.8);
      Height = System.Math.Min(200, height);
    }

    private void listBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Each selection change is handled as if Return were pressed, so picking an item confirms
      // it.
      ProcessDialogKey(System.Windows.Forms.Keys.Return);
    }

    private void listBox_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
    {
      // Height is recomputed on layout and on visibility changes so it matches the current items
      // when shown.
      UpdateHeight();
    }

    private void listBox_VisibleChanged(object sender, System.EventArgs e)
    {
      UpdateHeight();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Layout setup; the three items added here are cleared by Init before any use.
    /// </summary>
    private void InitializeComponent()
    {
      this.listBox = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      // 
      // listBox
      // 
      this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listBox.FormattingEnabled = true;
      this.listBox.Items.AddRange(new object[] {
            "aaa",
            "ssssd",
            "dddd"});
      this.listBox.Location = new System.Drawing.Point(0, 0);
      this.listBox.Name = "listBox";
      this.listBox.Size = new System.Drawing.Size(150, 147);
      this.listBox.TabIndex = 0;
      this.listBox.VisibleChanged += new System.EventHandler(this.listBox_VisibleChanged);
      this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
      this.listBox.Layout += new System.Windows.Forms.LayoutEventHandler(this.listBox_Layout);
      // 
      // StringListCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.listBox);
      this.Name = "StringListCtrl";
      this.ResumeLayout(false);
    }
  }
}
