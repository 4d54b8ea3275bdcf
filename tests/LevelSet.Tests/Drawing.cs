/*
 * Wraps one host engine per test. The constructor starts it with the plug-in assembly loaded, and
 * Run feeds a script line by line, collects the command-line output and chooses who answers modal
 * dialogs. The read helpers each use a short open-close transaction, so tests can inspect model
 * space, block contents and dictionaries between scripts without holding a transaction of their
 * own. The script constants give the point answers for a set with two levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using StandIn;
using StandIn.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LevelSet.Tests
{
    /// <summary>Runs a command-line script in the host engine with the real plug-in, on a new drawing.</summary>
    public sealed class Drawing
    {
        public Engine Engine { get; }
        public string Output { get; private set; } = "";

        public Drawing(string script = "", Action<Form> dialog = null)
        {
            // Each Drawing starts its own engine on a new drawing, loading the plug-in from the
            // assembly that contains RLmethod.RL.
            Engine = Engine.Start(typeof(RLmethod.RL).Assembly.Location);
            if (script.Length > 0) Run(script, dialog);
        }

        public Database Database => Engine.Database;

        public string Run(string script, Action<Form> dialog = null)
        {
            // Without a handler, the engine's PlayDialog answers dialogs, and scripts feed it
            // lines such as OK or Cancel.
            Session.ModalDialogHandler = dialog ?? Engine.PlayDialog;
            var output = new StringWriter();
            Engine.Run(new StringReader(script), output);
            // Output accumulates across every run of this drawing, while the return value holds
            // only this run's text.
            Output += output.ToString();
            return output.ToString();
        }

        /// <summary>Model-space entities of a type, read in an open-close transaction.</summary>
        public List<T> ModelSpace<T>() where T : Entity
        {
            using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(Database.CurrentSpaceId, OpenMode.ForRead);
                return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
            }
        }

        /// <summary>
        /// Only anonymous *U block references in model space count as level sets; a reference to a
        /// named block does not.
        /// </summary>
        public List<BlockReference> LevelSets => ModelSpace<BlockReference>().Where(b => b.Name.StartsWith("*U")).ToList();

        /// <summary>The entities of a block reference's block record.</summary>
        public List<T> Contents<T>(BlockReference bref) where T : Entity
        {
            using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
            {
                var btr = (BlockTableRecord)tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                return btr.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
            }
        }

        public T Open<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
                return (T)tr.GetObject(id, OpenMode.ForRead);
        }

        /// <summary>The values of an Xrecord in an object's extension dictionary.</summary>
        public object[] XData(DBObject obj, string key)
        {
            var dict = Open<DBDictionary>(obj.ExtensionDictionary);
            // The entry under key must be an Xrecord: a missing key or another object type throws
            // instead of returning empty.
            return Open<Xrecord>(dict.GetAt(key)).Data.AsArray().Select(v => v.Value).ToArray();
        }

        /// <summary>A LevelSet at 0,0 with levels from (0,3) to (5,3) and from (0,-1.5) to (5,-1.5); dialog lines before OK.</summary>
        public const string TwoLevels = "RL\nOK\n0,0\n0,3\n5,3\n0,-1.5\n5,-1.5\n\n";

        /// <summary>
        /// dialogLines go between RL and OK, so a test can set dialog controls by name, for example
        /// cBoxHasTTFCorrection=1, before drawing the same two levels as TwoLevels.
        /// </summary>
        public static string TwoLevelsWith(string dialogLines) => "RL\n" + dialogLines + "\nOK\n0,0\n0,3\n5,3\n0,-1.5\n5,-1.5\n\n";
    }
}
