using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Telrarex.Controls
{
    /// <summary>
    /// List box for texts: each item is drawn word-wrapped on as many lines as it needs, numbered
    /// when ShowItemIndex is set. The item under the mouse gets a gradient from HoverItemColor1 to
    /// HoverItemColor2 and the selected one SelectedItemColor. With ShowActionButton, the hovered
    /// and the selected item show a button at their right end; clicking it raises ActionClick
    /// with the item. Needs DrawMode.OwnerDrawVariable.
    /// </summary>
    public class TextListBox : ListBox
    {
        public delegate void ActionButtonEventHandler(object sender, object listBoxItem);

        /// <summary>
        /// Raised when the action button of an item is clicked.
        /// </summary>
        public event ActionButtonEventHandler ActionClick;

        private const int Gap = 4;
        private const string ActionButtonText = "...";

        /// <summary>
        /// Index of the item under the mouse, -1 for none.
        /// </summary>
        private int m_hoverIndex = -1;

        public TextListBox()
        {
            DrawMode = DrawMode.OwnerDrawVariable;
            // Keeps the action buttons at the right edge when the width changes.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public Size ActionButtonSize { get; set; } = new Size(80, 25);
        public Color HoverItemColor1 { get; set; } = SystemColors.ButtonShadow;
        public Color HoverItemColor2 { get; set; } = SystemColors.ButtonFace;
        public Color SelectedItemColor { get; set; } = SystemColors.ButtonFace;
        public bool ShowActionButton { get; set; }
        public bool ShowItemIndex { get; set; }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            Size text = TextRenderer.MeasureText(GetText(e.Index), Font, new Size(TextWidth(ClientSize.Width), 0), TextFormatFlags.WordBreak);
            int height = text.Height + 2 * Gap;
            if (ShowActionButton)
                height = Math.Max(height, ActionButtonSize.Height + 2 * Gap);
            // A list box item is at most 255 pixels high.
            e.ItemHeight = Math.Min(255, height);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (e.Index < 0 || e.Index >= Items.Count)
                return;

            bool selected = (e.State & DrawItemState.Selected) != 0;
            bool hover = e.Index == m_hoverIndex;
            if (hover)
            {
                using (Brush brush = new LinearGradientBrush(e.Bounds, HoverItemColor1, HoverItemColor2, LinearGradientMode.Vertical))
                    e.Graphics.FillRectangle(brush, e.Bounds);
            }
            else
            {
                using (Brush brush = new SolidBrush(selected ? SelectedItemColor : BackColor))
                    e.Graphics.FillRectangle(brush, e.Bounds);
            }

            Rectangle text = new Rectangle(e.Bounds.Left + Gap, e.Bounds.Top + Gap, TextWidth(e.Bounds.Width), e.Bounds.Height - 2 * Gap);
            TextRenderer.DrawText(e.Graphics, GetText(e.Index), Font, text, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);

            if (ShowActionButton && (hover || selected))
                ButtonRenderer.DrawButton(e.Graphics, GetButtonBounds(e.Bounds), ActionButtonText, Font, false, PushButtonState.Normal);
            e.DrawFocusRectangle();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetHoverIndex(IndexFromPoint(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHoverIndex(-1);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!ShowActionButton || e.Button != MouseButtons.Left)
                return;
            int index = IndexFromPoint(e.Location);
            if (index >= 0 && index < Items.Count && GetButtonBounds(GetItemRectangle(index)).Contains(e.Location))
            {
                if (ActionClick != null)
                    ActionClick(this, Items[index]);
            }
        }

        private string GetText(int index)
        {
            string text = GetItemText(Items[index]);
            return ShowItemIndex ? (index + 1) + ". " + text : text;
        }

        /// <summary>
        /// Width left for the text in an item of the given width.
        /// </summary>
        private int TextWidth(int itemWidth)
        {
            int width = itemWidth - 2 * Gap;
            if (ShowActionButton)
                width -= ActionButtonSize.Width + Gap;
            return Math.Max(1, width);
        }

        private Rectangle GetButtonBounds(Rectangle item)
        {
            return new Rectangle(item.Right - Gap - ActionButtonSize.Width, item.Top + (item.Height - ActionButtonSize.Height) / 2,
              ActionButtonSize.Width, ActionButtonSize.Height);
        }

        private void SetHoverIndex(int index)
        {
            if (index == m_hoverIndex)
                return;
            InvalidateItem(m_hoverIndex);
            m_hoverIndex = index;
            InvalidateItem(m_hoverIndex);
        }

        private void InvalidateItem(int index)
        {
            if (index >= 0 && index < Items.Count)
                Invalidate(GetItemRectangle(index));
        }
    }
}
