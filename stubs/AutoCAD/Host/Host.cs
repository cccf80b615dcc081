// Stand-in for the CAD host program: not the real host. Input, output, the session and the command loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD
{
    /// <summary>
    /// The host's part: one session with its documents, the loaded add-ins, their commands and the command loop.
    /// <c>Run(script)</c> runs commands on scripted input and returns what was printed.
    /// </summary>
    public static partial class Host
    {
        static TextReader input = TextReader.Null;
        static readonly LinkedList<string> pending = new LinkedList<string>(), queued = new LinkedList<string>();
        static bool cancelled;
        static readonly Stack<string> running = new Stack<string>();
        static int drawings;

        /// <summary>The last point entered (the base of <c>@dx,dy</c> input).</summary>
        public static Point3d LastPoint { get; internal set; }
        public static Document ActiveDocument => Application.DocumentManager.MdiActiveDocument;
        public static Database ActiveDatabase => ActiveDocument?.Database;
        internal static bool InCommand => running.Count > 0;

        // ---- output -----------------------------------------------------------------------------------------------

        /// <summary>Standard output, remembering whether a line has just begun.</summary>
        sealed class LineWriter : TextWriter
        {
            readonly TextWriter inner;
            public bool AtLineStart = true;
            public LineWriter(TextWriter inner) { this.inner = inner; }
            public override Encoding Encoding => inner.Encoding;
            public override void Write(char value) { inner.Write(value); AtLineStart = value == '\n'; }
            public override void Write(string value) { if (string.IsNullOrEmpty(value)) return; inner.Write(value); AtLineStart = value[value.Length - 1] == '\n'; }
            public override void Flush() => inner.Flush();
        }

        static LineWriter lineOut;
        static TextWriter consoleOut;
        static LineWriter Out { get { if (lineOut == null || Console.Out != consoleOut) SetOutput(Console.Out); return lineOut; } }
        static bool atLineStart => Out.AtLineStart;

        static void SetOutput(TextWriter writer)
        {
            lineOut = writer as LineWriter ?? new LineWriter(writer);
            Console.SetOut(lineOut);
            consoleOut = Console.Out;
        }

        /// <summary>Writes to the command line (standard output); a message's leading line break is dropped when a line has just begun.</summary>
        public static void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            text = text.Replace("\r\n", "\n");
            if (atLineStart && text[0] == '\n') text = text.Substring(1);
            if (text.Length == 0) return;
            Out.Write(text.Replace("\n", Environment.NewLine));
        }

        public static void WriteLine(string text)
        {
            if (!atLineStart) Write("\n");
            Write(text + "\n");
        }

        // ---- input ------------------------------------------------------------------------------------------------

        static string ReadLine()
        {
            if (pending.Count > 0) { var s = pending.First.Value; pending.RemoveFirst(); return s; }
            return input.ReadLine();
        }

        /// <summary>
        /// Prints the prompt on a line of its own, reads the answer (null at the end of input) and echoes it.
        /// <c>'PALETTE</c> works in the open palette (a transparent command), <c>'DIALOG</c> in the open modeless dialog, and prompts again.
        /// </summary>
        internal static string Prompt(string message)
        {
            while (true)
            {
                if (!atLineStart) Write("\n");
                Write(message);
                var line = ReadLine();
                Write((line ?? "") + "\n");
                var word = line?.Trim().ToUpperInvariant();
                if (word == "'DIALOG") DialogDriver.WorkModeless();
                else if (word == "'PALETTE") Palette();
                else return line;
            }
        }

        internal static bool IsCancel(string line) => line == null || line.Trim() == "^C" || line.IndexOf('\x1b') >= 0;
        internal static void NoteCancel() { if (InCommand) cancelled = true; }

        /// <summary>Text sent with SendStringToExecute: each space or line break ends one input, ESC cancels. It runs after the current command.</summary>
        internal static void Queue(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c == ' ' || c == '\n' || c == '\r') { queued.AddLast(sb.ToString()); sb.Clear(); }
                else if (c == '\x1b') { if (sb.Length > 0) queued.AddLast(sb.ToString()); sb.Clear(); queued.AddLast("^C"); }
                else sb.Append(c);
            }
            if (sb.Length > 0) queued.AddLast(sb.ToString());
            if (!InCommand) FlushQueue();
        }

        static void FlushQueue()
        {
            for (var n = queued.Last; n != null; n = n.Previous) pending.AddFirst(n.Value);
            queued.Clear();
        }

        // ---- session ----------------------------------------------------------------------------------------------

        /// <summary>Opens a new drawing (standard tables) and makes it the active document.</summary>
        public static Document NewDrawing()
        {
            var doc = new Document(CreateDatabase(), "Drawing" + (++drawings) + ".dwg");
            Application.DocumentManager.Add(doc);
            return doc;
        }

        /// <summary>Closes the active drawing (DocumentToBeDestroyed is raised); the last one opened before it becomes active.</summary>
        public static void CloseDrawing()
        {
            var doc = ActiveDocument;
            if (doc == null) return;
            Application.DocumentManager.Close(doc);
            doc.Database.Dispose();
        }

        /// <summary>Runs the commands of the script (one input per line) on the active drawing (a new one when none is open) and returns what was printed.</summary>
        public static string Run(string script)
        {
            var sw = new StringWriter();
            var (oldIn, oldOut) = (input, Console.Out);
            input = new StringReader(script ?? ""); SetOutput(sw);
            try { RunLoop(); }
            finally { input = oldIn; Console.SetOut(oldOut); pending.Clear(); queued.Clear(); }
            return sw.ToString();
        }

        /// <summary>Reads and runs commands until the end of input (or QUIT). Returns false after QUIT.</summary>
        static bool RunLoop()
        {
            if (ActiveDocument == null) NewDrawing();
            DialogDriver.Watch();
            while (true)
            {
                FlushQueue();
                if (!atLineStart) Write("\n");
                Write("Command: ");
                var line = ReadLine();
                if (line == null) { Write("\n"); return true; }
                Write(line + "\n");
                var name = line.Trim();
                if (name.Length == 0 || IsCancel(name) || name.StartsWith(";")) continue;
                if (!Execute(name)) return false;
            }
        }

        /// <summary>Runs one command by name (global name, case-insensitive; a leading '_', '.' or apostrophe is ignored). False after QUIT.</summary>
        public static bool Execute(string commandName)
        {
            var name = commandName.Trim().TrimStart('_', '.', '\'').ToUpperInvariant();
            var doc = ActiveDocument;
            if (name == "QUIT" || name == "EXIT") return false;
            Action body = HostCommand(name) ?? AddInCommand(name, doc);
            if (body == null) { WriteLine("Unknown command \"" + commandName.Trim() + "\".  Press F1 for help."); return true; }
            running.Push(name);
            bool outer = running.Count == 1;
            if (outer) cancelled = false;
            Application.SetHostVariable("CMDNAMES", string.Join("'", running.Reverse()));
            Application.SetHostVariable("CMDACTIVE", (short)1);
            doc.CommandInProgress = name;
            // The host reports an exception of an event handler and goes on with the command.
            try { doc.OnCommandWillStart(name); }
            catch (System.Exception ex) { WriteLine("; error: " + ex.GetType().FullName + ": " + ex.Message); Trace.WriteLine(ex.ToString()); }
            bool failed = false;
            try { body(); }
            catch (System.Exception ex)
            {
                failed = true;
                var e = ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex;
                WriteLine("; error: " + e.GetType().FullName + ": " + e.Message);
                Trace.WriteLine(e.ToString());
            }
            finally
            {
                running.Pop();
                Application.SetHostVariable("CMDNAMES", string.Join("'", running.Reverse()));
                Application.SetHostVariable("CMDACTIVE", (short)(running.Count > 0 ? 1 : 0));
                doc.CommandInProgress = running.Count > 0 ? running.Peek() : "";
            }
            if (failed) doc.OnCommandFailed(name);
            else if (cancelled && outer) doc.OnCommandCancelled(name);
            else doc.OnCommandEnded(name);
            if (running.Count == 0) doc.Editor.OnEnteringQuiescentState();
            return true;
        }

        // ---- the program ------------------------------------------------------------------------------------------

        /// <summary><c>acad.exe AddIn.dll [script]</c>: loads the add-in, runs the script (or standard input), terminates the add-ins.</summary>
        internal static int RunProgram(string[] args)
        {
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Error));
            Trace.AutoFlush = true;
            if (args.Length < 1) { Console.Error.WriteLine("usage: acad.exe AddIn.dll [script]"); return 2; }
            SetOutput(Console.Out);
            input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            NewDrawing();
            Load(args[0]);
            RunLoop();
            while (ActiveDocument != null) CloseDrawing();
            Terminate();
            Console.Out.Flush();
            return 0;
        }
    }
}
