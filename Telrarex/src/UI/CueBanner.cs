using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telrarex.Controls
{
    /// <summary>
    /// Extender that gives text boxes a cue banner: a grey hint shown while the box is empty.
    /// The hint is a label inside the text box; with CueBannerShowFocused it stays while the box
    /// has the focus, otherwise it goes away on focus. Clicking the hint focuses the box; the hint
    /// takes the box's font and background.
    /// </summary>
    [ProvideProperty("CueBannerText", typeof(TextBox))]
    [ProvideProperty("CueBannerShowFocused", typeof(TextBox))]
    public class CueBanner : Component, IExtenderProvider
    {
        private class Cue
        {
            public Label Label;
            public bool ShowFocused;
        }

        private Dictionary<TextBox, Cue> m_cues = new Dictionary<TextBox, Cue>();

        public CueBanner()
        {
        }

        public CueBanner(IContainer container)
        {
            container.Add(this);
        }

        public bool CanExtend(object extendee)
        {
            return extendee is TextBox;
        }

        public string GetCueBannerText(TextBox textBox)
        {
            return GetCue(textBox).Label.Text;
        }

        public void SetCueBannerText(TextBox textBox, string text)
        {
            GetCue(textBox).Label.Text = text;
            UpdateCue(textBox);
        }

        public bool GetCueBannerShowFocused(TextBox textBox)
        {
            return GetCue(textBox).ShowFocused;
        }

        public void SetCueBannerShowFocused(TextBox textBox, bool showFocused)
        {
            GetCue(textBox).ShowFocused = showFocused;
            UpdateCue(textBox);
        }

        private Cue GetCue(TextBox textBox)
        {
            Cue cue;
            if (!m_cues.TryGetValue(textBox, out cue))
            {
                // Placed a little right of the caret so the caret stays visible in an empty box.
                cue = new Cue { Label = new Label { AutoSize = true, Location = new Point(3, 1), ForeColor = SystemColors.GrayText, Cursor = Cursors.IBeam } };
                cue.Label.Click += (sender, e) => textBox.Focus();
                textBox.Controls.Add(cue.Label);
                textBox.TextChanged += (sender, e) => UpdateCue(textBox);
                textBox.GotFocus += (sender, e) => UpdateCue(textBox);
                textBox.LostFocus += (sender, e) => UpdateCue(textBox);
                m_cues.Add(textBox, cue);
            }
            return cue;
        }

        private void UpdateCue(TextBox textBox)
        {
            Cue cue = m_cues[textBox];
            cue.Label.Visible = textBox.TextLength == 0 && !string.IsNullOrEmpty(cue.Label.Text) && (cue.ShowFocused || !textBox.Focused);
        }
    }
}
