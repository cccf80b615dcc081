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
    /// contents of the text (an empty line keeps them, with what was inserted meanwhile, e.g. from a modeless
    /// dialog worked in with <c>'DIALOG</c>; ^C cancels). The cursor stands at the end. No editor stays open afterwards.
    /// </summary>
    public sealed class InplaceTextEditor
    {
        readonly TextEditor editor;
        InplaceTextEditor(MText text) { editor = TextEditor.CreateTextEditor(text); }

        public static InplaceTextEditor Current { get; private set; }

        public static void Invoke(MText mtext, InplaceTextEditorSettings settings)
        {
            Current = new InplaceTextEditor(mtext);
            try
            {
                var line = Host.Prompt("Text <" + mtext.Contents + ">: ");
                if (!string.IsNullOrEmpty(line) && !Host.IsCancel(line)) mtext.Contents = line;
                else Current.editor.Close(Host.IsCancel(line) ? TextEditor.ExitStatus.ExitQuit : TextEditor.ExitStatus.ExitSave);
            }
            finally { Current = null; }
        }

        public bool NumberingEnabled { get; set; }
        public bool AutoListEnabled { get; set; }
        public IEnumerable<TextEditorParagraph> Paragraphs => editor.Paragraphs;
        public TextEditorCursor Cursor => editor.Cursor;
        public TextEditorSelection Selection => editor.Selection;
        public TextEditorLocation StartOfText => editor.StartOfText;
        public void MakeSelection(TextEditorLocation start, TextEditorLocation end) => editor.MakeSelection(start, end);
        public void ClearSelection() => editor.ClearSelection();
        public void RemoveHightlight() { }
        public void DrawHightlight() { }
    }
}
