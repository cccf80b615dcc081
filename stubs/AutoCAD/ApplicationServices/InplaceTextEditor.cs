// Stand-in for the host's API (Autodesk.AutoCAD.ApplicationServices): not the real host.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class InplaceTextEditorSettings
    {
        [Flags]
        public enum EditFlags { None = 0, SelectAll = 1, CursorAtEnd = 2 }
        public EditFlags Flags { get; set; }
        public bool TabSupported { get; set; } = true;
    }

    /// <summary>
    /// The host's in-place text editor. In the stand-in, <see cref="Invoke"/> reads one input line: the new
    /// contents of the text (an empty line keeps them, ^C cancels). No editor stays open afterwards.
    /// </summary>
    public sealed class InplaceTextEditor
    {
        readonly MText text;
        InplaceTextEditor(MText text) { this.text = text; }

        public static InplaceTextEditor Current { get; private set; }

        public static void Invoke(MText mtext, InplaceTextEditorSettings settings)
        {
            Current = new InplaceTextEditor(mtext);
            try
            {
                var line = Host.Prompt("Text <" + mtext.Contents + ">: ");
                if (!string.IsNullOrEmpty(line) && !Host.IsCancel(line)) mtext.Contents = line;
            }
            finally { Current = null; }
        }

        public bool NumberingEnabled { get; set; }
        public bool AutoListEnabled { get; set; }
        public IEnumerable<TextEditorParagraph> Paragraphs => null;
        public TextEditorCursor Cursor => null;
        public TextEditorSelection Selection => null;
        public TextEditorLocation StartOfText => null;
        public void MakeSelection(TextEditorLocation start, TextEditorLocation end) { }
        public void ClearSelection() { }
        public void RemoveHightlight() { }
        public void DrawHightlight() { }
    }
}
