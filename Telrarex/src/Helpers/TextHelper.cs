/*
 * Converts between raw text with CRLF line breaks and MText contents, splitting it into lines or
 * joining escaped lines with the \P paragraph code.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;

namespace Telrarex.Helpers
{
    class TextHelper
    {
        static internal readonly string MTextParagraphChars = "\r\n";
        /// <summary>
        /// Returns two entries: the first line and the rest, with further breaks turned into
        /// spaces, so "a\r\nb\r\nc" gives "a" and "b c".
        /// </summary>
        static internal string[] Parse2TextLines(string sRawText)
        {
            string[] TextLines = sRawText.Split(new string[] { TextHelper.MTextParagraphChars }, 2, StringSplitOptions.None);
            if (TextLines.Length == 0)
            {
                TextLines = new string[2] { string.Empty, string.Empty };
            }
            else if (TextLines.Length < 2)
            {
                TextLines = new string[2] { TextLines[0], string.Empty };
            }
            else if (TextLines.Length >= 2)
            {
                TextLines[1] = TextLines[1].Replace(MTextParagraphChars, " ");
            }
            return TextLines;
        }
        static internal string[] ParseAllTextLines(string sRawText)
        {
            return sRawText.Split(new string[] { TextHelper.MTextParagraphChars }, StringSplitOptions.None);
        }
        static internal string EscapeString(string s)
        {
            if(string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Backslashes are doubled first, so the ones added before braces are not doubled
            // again.
            return s.Replace(@"\",@"\\").Replace("{","\\{").Replace("}", "\\}");
        }
        /// <summary>
        /// Trailing empty lines are dropped and inner ones kept, so ("A", "", "B", "") gives
        /// A\P\PB. With no non-empty line the result is empty.
        /// </summary>
        static internal string ComposeTextContents(params string[] aLines)
        {
            int iLastNonEmptyLine = Array.FindLastIndex(
                aLines,
                s => !string.IsNullOrEmpty(s));
            if (iLastNonEmptyLine < 0)
            {
                return string.Empty;
            }
            string sMtext = EscapeString(aLines[0]);
            for (int i = 1; i <= iLastNonEmptyLine; i++)
            {
                sMtext += @"\P" + EscapeString(aLines[i]);
            }
            return sMtext;
        }
    }
}
