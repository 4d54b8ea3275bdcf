/*
 * Sets up the level-set add-in when AutoCAD loads it. It registers the object context menus, hooks
 * a point monitor into every drawing already open and into each drawing created later, and
 * switches on the grip and transform overrules. The point monitor keeps the latest raw cursor
 * point, taken only when the input history carries the Gravity flag, in a public static field.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using RelativeLevel;

[assembly: ExtensionApplication(typeof(RLContextMenu.InitializationItems))]
namespace RLContextMenu
{
   public class InitializationItems : IExtensionApplication
   {
      public void Initialize()
      {
         RLMenu.MyContextMenu();

         //use pointMonitor for last point for event DocumentCreated
         DocumentCollection docCol = acApp.DocumentManager;
         // Drawings opened after load never pass through the loop below, so this handler gives
         // them the same point monitor and forced pick.
         docCol.DocumentCreated += new DocumentCollectionEventHandler(dm_DocumentCreated);
         foreach (Document doc in docCol)
         {
            doc.Editor.PointMonitor += new PointMonitorEventHandler(Editor_PointMonitor);
            doc.Editor.TurnForcedPickOn();

         }

         Commands.GripOverruleOnOff();
         Commands.TransformByOverruleON();
         Commands.overruleGripDoneInStart = true;
      }

      public void dm_DocumentCreated(object sender, DocumentCollectionEventArgs e)
      {
         if (e.Document == null) { return; }
         //use pointMonitor for last point for event DocumentCreated
         e.Document.Editor.PointMonitor +=
            new PointMonitorEventHandler(Editor_PointMonitor);
         e.Document.Editor.TurnForcedPickOn();
      }

      bool firstPick = false;
      public static Point3d firstPoint = Point3d.Origin;
      private void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
      {
         Document doc = acApp.DocumentManager.MdiActiveDocument;
         if (doc == null) { return; }

         Database db = doc.Database;
         Editor ed = doc.Editor;
         try
         {
            // This tests the Gravity bit of the history flags. firstPick flips on each matching
            // event, so it alternates between true and false, while firstPoint is overwritten
            // every time.
            if ((e.Context.History & PointInputHistoryBits.Gravity) > 0)
            {
               firstPick = !firstPick;
               firstPoint = e.Context.RawPoint;
            }
         }
         catch
         {
             //useful for debug
         }
      }

      public void Terminate()
      {
      }
   }
}
