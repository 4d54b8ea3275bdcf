// Stand-in for AutoCAD's application, documents and context menus (part of the AutoCAD stand-in in
// stubs/): one document at a time, its command line read from StandIn.Session, alerts printed, modal
// dialogs shown for real (Windows Forms) with a handler that plays the user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace StandIn
{
    /// <summary>Stand-in only: where the host's command line comes from and goes to.</summary>
    public static class Session
    {
        private static readonly LinkedList<string> pending = new LinkedList<string>();

        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>Reads the next line the user types; null at the end of input.</summary>
        public static Func<string> Input { get; set; } = () => null;

        /// <summary>Plays the user on a modal dialog while it is shown (set by the host or a test).</summary>
        public static Action<Form> ModalDialogHandler { get; set; }

        /// <summary>Text queued by SendStringToExecute is read before the user's next line.</summary>
        public static void Queue(string text)
        {
            var tokens = text.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.None).ToList();
            if (tokens.Count > 1 && tokens[tokens.Count - 1] == "") tokens.RemoveAt(tokens.Count - 1);
            for (int i = tokens.Count - 1; i >= 0; i--) pending.AddFirst(tokens[i]);
        }

        public static string ReadLine()
        {
            if (pending.Count == 0) return Input();
            string s = pending.First.Value;
            pending.RemoveFirst();
            return s;
        }

        public static void ClearQueue() => pending.Clear();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class DocumentLock : DisposableWrapper { }

    public sealed class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database();
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event EventHandler ImpliedSelectionChanged;

        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>Queues the text as command-line input, run after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) =>
            StandIn.Session.Queue(command);

        /// <summary>Stand-in only: raised by the host around each command.</summary>
        public void OnCommandWillStart(string globalName) => CommandWillStart?.Invoke(this, new CommandEventArgs(globalName));
        public void OnCommandEnded(string globalName) => CommandEnded?.Invoke(this, new CommandEventArgs(globalName));
        internal void OnImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> documents = new List<Document>();

        public Document MdiActiveDocument { get; private set; }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        /// <summary>Stand-in only: closes the open drawing (if any) and opens a new empty one.</summary>
        public Document NewDrawing()
        {
            foreach (Document old in documents.ToList())
            {
                DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(old));
                documents.Remove(old);
            }
            var doc = new Document("Drawing" + (++opened) + ".dwg");
            documents.Add(doc);
            MdiActiveDocument = doc;
            HostApplicationServices.WorkingDatabase = doc.Database;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        private int opened;

        public IEnumerator<Document> GetEnumerator() => documents.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Application
    {
        private static readonly List<KeyValuePair<RXClass, ContextMenuExtension>> menus = new List<KeyValuePair<RXClass, ContextMenuExtension>>();

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static void ShowAlertDialog(string message) => StandIn.Session.Out.WriteLine("[Alert] " + message);

        public static DialogResult ShowModalDialog(Form formToShow) => ShowModalDialog(null, formToShow, true);

        /// <summary>Shows the real form; the session's dialog handler, if any, acts on it once it is shown.</summary>
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition)
        {
            Action<Form> handler = StandIn.Session.ModalDialogHandler;
            EventHandler shown = null;
            if (handler != null)
            {
                shown = (s, e) => { formToShow.Shown -= shown; handler(formToShow); };
                formToShow.Shown += shown;
            }
            return formToShow.ShowDialog(owner);
        }

        public static void AddObjectContextMenuExtension(RXClass runtimeClass, ContextMenuExtension extension) =>
            menus.Add(new KeyValuePair<RXClass, ContextMenuExtension>(runtimeClass, extension));

        /// <summary>Stand-in only: the object context menus added for a class.</summary>
        public static IEnumerable<ContextMenuExtension> GetObjectContextMenus(RXClass runtimeClass) =>
            menus.Where(p => p.Key == runtimeClass).Select(p => p.Value).ToList();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;
        public static void ShowAlertDialog(string message) => ApplicationServices.Application.ShowAlertDialog(message);
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class MenuItem
    {
        public MenuItem(string value) { Text = value; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        public event EventHandler Click;
        /// <summary>Stand-in only: the user clicks the item.</summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class MenuItemCollection : System.Collections.ObjectModel.Collection<MenuItem> { }

    public class ContextMenuExtension
    {
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        public event EventHandler Popup;
        /// <summary>Stand-in only: the menu is about to be shown.</summary>
        public void OnPopup() => Popup?.Invoke(this, EventArgs.Empty);
    }
}
