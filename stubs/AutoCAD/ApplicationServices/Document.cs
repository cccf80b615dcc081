// Stand-in for the host's API (Autodesk.AutoCAD.ApplicationServices): not the real host.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public class DocumentLockModeWillChangeEventArgs : EventArgs
    {
    }

    public sealed class DocumentCollection : IEnumerable
    {
        readonly List<Document> docs = new List<Document>();
        public Document MdiActiveDocument { get; private set; }
        public int Count => docs.Count;
        public IEnumerator GetEnumerator() => docs.GetEnumerator();

        public event DocumentCollectionEventHandler DocumentCreated, DocumentToBeDestroyed, DocumentActivated, DocumentToBeDeactivated;

        internal void Add(Document doc)
        {
            docs.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            Activate(doc);
        }

        internal void Activate(Document doc)
        {
            if (MdiActiveDocument == doc) return;
            if (MdiActiveDocument != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            MdiActiveDocument = doc;
            if (doc != null) HostApplicationServices.WorkingDatabase = doc.Database;
            if (doc != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
        }

        internal void Close(Document doc)
        {
            if (!docs.Contains(doc)) return;
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            docs.Remove(doc);
            if (MdiActiveDocument == doc) Activate(docs.Count > 0 ? docs[docs.Count - 1] : null);
        }
    }

    public sealed class Document
    {
        internal Document(Database database, string name)
        {
            Database = database; Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public string CommandInProgress { get; internal set; } = "";
        public Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        public event CommandEventHandler CommandWillStart, CommandEnded, CommandCancelled, CommandFailed;
        public event EventHandler ImpliedSelectionChanged;

        /// <summary>The stand-in runs one command at a time on one thread, so the lock only marks the scope.</summary>
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>Queues the text as further command-line input: a space or a line break ends one input, ESC cancels.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Host.Queue(command);

        internal void OnCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandCancelled(string name) => CommandCancelled?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandFailed(string name) => CommandFailed?.Invoke(this, new CommandEventArgs(name));
        internal void OnImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock() { }
        public void Dispose() { }
    }
}
