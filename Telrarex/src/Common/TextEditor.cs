/*
 * Wraps AutoCAD's in-place and programmatic MText editors. InvokeMTextEditor opens the interactive
 * editor between Lang's layout switch and restore, and InsertMTextContent pushes text into the
 * editor that is already open. The remaining methods reach the TextEditor API in acdbmgd through
 * reflection, swallow every exception and return null, empty or nothing on failure. A handle from
 * Create feeds GetParagraphs, TextEditorParagraph.SetAlignment and Redraw, and Close saves changes
 * back into the MText and ends the editor. ConvertRTF runs that same sequence internally to turn
 * RTF into MText contents.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Telrarex.Helpers;
namespace Telrarex.Common
{
    public static class TextEditor
    {
        #region Methods

        /// <summary>
        /// The first character of the text, or -1 when the text is empty, decides the keyboard
        /// layout. The editor opens with all text selected and tab input disabled, and the previous
        /// layout is restored after Invoke returns. The method always returns true.
        /// </summary>
        public static bool InvokeMTextEditor(Autodesk.AutoCAD.DatabaseServices.MText mtext)
        {
            Lang.Instance.OnRLang(mtext.Text.Length > 0 ? mtext.Text[0] : -1);
            Autodesk.AutoCAD.ApplicationServices.InplaceTextEditorSettings teSettings = new Autodesk.AutoCAD.ApplicationServices.InplaceTextEditorSettings();
            teSettings.Flags = Autodesk.AutoCAD.ApplicationServices.InplaceTextEditorSettings.EditFlags.SelectAll;
            teSettings.TabSupported = false;
            Autodesk.AutoCAD.ApplicationServices.InplaceTextEditor.Invoke(mtext, teSettings);
            Lang.Instance.OFFLang();
            return true;
        }
        /// <summary>
        /// return true if InplaceTextEditor is available
        /// </summary>
        public static bool IsAvailable
        {
            // Loads the acmgd assembly and reports whether it defines InplaceTextEditor; a missing
            // assembly or any other exception yields false.
            get
            {
                try
                {
                    Assembly asm = Assembly.Load("acmgd");
                    if (null == asm)
                        return false;
                    var inplaceTextEditorType = asm.GetType("Autodesk.AutoCAD.ApplicationServices.InplaceTextEditor");
                    if (null == inplaceTextEditorType)
                        return false;
                    else
                        return true;
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
        /// <summary>
        /// Does nothing unless an in-place editor is currently open. With numbering on, the content
        /// becomes a numbered paragraph. Otherwise, when there is a cursor, a paragraph break is
        /// added before or after the content, depending on the text before the cursor.
        /// </summary>
        public static void InsertMTextContent(string mtextContent, bool isNumbering, int count)
        {
            Autodesk.AutoCAD.ApplicationServices.InplaceTextEditor inplaceTextEditor = Autodesk.AutoCAD.ApplicationServices.InplaceTextEditor.Current;
            if (null != inplaceTextEditor)
            {
                string addMText = mtextContent;
                if (inplaceTextEditor.NumberingEnabled)
                {

                    // NumberingEnabled is true in this branch, so this turns automatic lists on.
                    inplaceTextEditor.AutoListEnabled = inplaceTextEditor.NumberingEnabled;
                    // The number is the editor's paragraph count, or count when Paragraphs is
                    // null. For example, with 3 paragraphs and content "Bolt", the inserted text
                    // is "3.\tBolt" followed by a paragraph break.
                    int currentParagraphCount = inplaceTextEditor.Paragraphs == null ? count : inplaceTextEditor.Paragraphs.Count();
                    addMText = string.Format("{1}.\t{0}{2}", mtextContent, currentParagraphCount, Autodesk.AutoCAD.DatabaseServices.MText.ParagraphBreak);
                }
                else if (null != inplaceTextEditor.Cursor)
                {
                    try
                    {
                        // Select all text between the start of the text and the cursor
                        inplaceTextEditor.MakeSelection(inplaceTextEditor.StartOfText, inplaceTextEditor.Cursor.Location);

                        // Retrieve the content of the selected text
                        Autodesk.AutoCAD.DatabaseServices.MText mtext = new Autodesk.AutoCAD.DatabaseServices.MText();
                        // Assigning the selection to a scratch MText lets its Text property give
                        // the plain text without formatting codes.
                        mtext.Contents = inplaceTextEditor.Selection.SelectionString;

                        // If the text before the cursor already ends in a paragraph mark, the
                        // break goes after the content; otherwise the break goes first, so the
                        // content starts its own paragraph.
                        if (mtext.Text.EndsWith(TextHelper.MTextParagraphChars))
                        {
                            addMText += Autodesk.AutoCAD.DatabaseServices.MText.ParagraphBreak;
                        }
                        else
                        {
                            addMText = Autodesk.AutoCAD.DatabaseServices.MText.ParagraphBreak + addMText;
                        }

                        inplaceTextEditor.ClearSelection();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        // An InvalidInput error from the selection steps is handled like text
                        // ending in a paragraph, so the break is appended. Any other error ends
                        // the method without inserting anything.
                        if (Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput == ex.ErrorStatus)
                        {
                            addMText += Autodesk.AutoCAD.DatabaseServices.MText.ParagraphBreak;
                        }
                        else
                            return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                // Falls back to the current selection when the editor has no cursor.
                var cursor = (inplaceTextEditor.Cursor != null) ? inplaceTextEditor.Cursor : inplaceTextEditor.Selection;
                // The editor receives the plain text as UTF-16 little-endian bytes, which is what
                // Encoding.Unicode produces.
                var textBytes = System.Text.Encoding.Unicode.GetBytes(addMText);
                cursor.InsertImportedText(Autodesk.AutoCAD.DatabaseServices.TextEditorSelectionbase.InsertTextType.PlainText, textBytes);
                // Removing and redrawing the highlight refreshes the display after the insert.
                inplaceTextEditor.RemoveHightlight();
                inplaceTextEditor.DrawHightlight();
            }
        }

        /// <summary>
        /// Creates a text editor over a new empty MText and imports rtfText as rich text at its
        /// cursor, or at its selection. It then closes the editor with ExitSave and returns the
        /// resulting MText contents. Any failure, including a missing type or member, returns the
        /// empty string.
        /// </summary>
        public static string ConvertRTF(string rtfText)
        {
            string result = string.Empty;
            try
            {
                Assembly asm = Assembly.Load("acdbmgd");
                if (null == asm)
                {
                    return result;
                }

                Autodesk.AutoCAD.DatabaseServices.MText mtext = new Autodesk.AutoCAD.DatabaseServices.MText();
                Type teType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor");
                Type tesbType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditorSelectionbase");
                Type instType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditorSelectionbase+InsertTextType");
                Type tExitStatus = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor+ExitStatus");
                MethodInfo method = teType.GetMethod("CreateTextEditor", BindingFlags.Static | BindingFlags.Public);
                var te = method.Invoke(null, new object[] { mtext });

                var cursor = teType.GetProperty("Cursor").GetValue(te, null);
                if (cursor == null)
                {
                    cursor = teType.GetProperty("Selection").GetValue(te, null);
                }

                MethodInfo miItt = tesbType.GetMethod("InsertImportedText");
                // GetValue ignores its argument for a static field such as an enum member, so this
                // yields the RichTextFormat value.
                var rft = instType.GetField("RichTextFormat").GetValue(instType);
                // Encoding.ASCII turns every character above 127 into '?', so rtfText has to carry
                // non-ASCII characters as RTF escapes.
                var rtfTextBytes = Encoding.ASCII.GetBytes(rtfText);
                miItt.Invoke(cursor, new object[] { rft, rtfTextBytes });

                var es = tExitStatus.GetField("ExitSave").GetValue(tExitStatus);
                // Closing with ExitSave writes the editor's content into mtext, which is only read
                // back after this call.
                teType.GetMethod("Close").Invoke(te, new object[] { es });

                result = mtext.Contents;
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the text editor object for mtext, or null when the assembly, type or method
        /// cannot be used. The object is later passed to Close to save the edits and end editing.
        /// </summary>
        public static object Create(Autodesk.AutoCAD.DatabaseServices.MText mtext)
        {
            object te = null;
            try
            {
                Assembly asm = Assembly.Load("acdbmgd");
                if (null == asm)
                {
                    return te;
                }
                
                Type teType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor");
                MethodInfo method = teType.GetMethod("CreateTextEditor", BindingFlags.Static | BindingFlags.Public);
                te = method.Invoke(null, new object[] {mtext});
            }
            catch (Exception)
            {
            }

            return te;
        }

        /// <summary>
        /// Returns the editor's Paragraphs as an object array for TextEditorParagraph.SetAlignment.
        /// It returns null when the call fails or when the value cannot be cast to an object array,
        /// since the cast exception is caught.
        /// </summary>
        public static object[] GetParagraphs(object textEditor)
        {
            object[] paragraphs = null;
            try
            {
                Assembly asm = Assembly.Load("acdbmgd");
                if (null == asm)
                {
                    return paragraphs;
                }
                Type teType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor");
                paragraphs = (object[]) teType.GetProperty("Paragraphs").GetValue(textEditor, null);
            }
            catch (Exception)
            {
            }

            return paragraphs;
        }

        /// <summary>
        /// Any failure is ignored and leaves the editor as it was.
        /// </summary>
        public static void Redraw(object textEditor)
        {
            try
            {
                Assembly asm = Assembly.Load("acdbmgd");
                if (null == asm)
                {
                    return;
                }
                Type teType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor");
                teType.GetMethod("Redraw").Invoke(textEditor, new object[0]);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends editing with ExitSave so changes made through the editor are stored in its MText,
        /// as ConvertRTF does inline.
        /// </summary>
        public static void Close(object textEditor)
        {
            try
            {
                Assembly asm = Assembly.Load("acdbmgd");
                if (null == asm)
                {
                    return;
                }
                Type teType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor");
                Type exitStatusType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditor+ExitStatus");
                object exitSave = exitStatusType.GetField("ExitSave").GetValue(exitStatusType);
                teType.GetMethod("Close").Invoke(textEditor, new object[] { exitSave });
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }

    public static class TextEditorParagraph
    {
        #region Methods

        /// <summary>
        /// strAlignment has to match an AlignmentType member name exactly. An unknown name makes
        /// GetField return null, the following GetValue throws, and the paragraph keeps its
        /// alignment.
        /// </summary>
        public static void SetAlignment(object paragraph, string strAlignment)
        {
            try
            {
                Assembly asm = Assembly.Load("acdbmgd");
                if (null == asm)
                {
                    return;
                }
                Type teType = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditorParagraph");
                Type desiredEnumStrip = asm.GetType("Autodesk.AutoCAD.DatabaseServices.TextEditorParagraph+AlignmentType");
                var desiredValue = desiredEnumStrip.GetField(strAlignment).GetValue(desiredEnumStrip);
                if (null != desiredValue)
                {
                    teType.GetProperty("Alignment").SetValue(paragraph, desiredValue, null);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
