/*
 * Builds two context menus that AutoCAD shows for block references, and turns each menu click into
 * a typed command sent to the active drawing. The main menu holds the everyday level-set actions.
 * The second menu holds one "Others" item that groups less common actions. Neither menu decides
 * what its items do. Each Popup handler only re-checks the current pickfirst selection every time
 * a menu opens and shows, hides or disables items to match. Each item carries out its work through
 * the command its click sends.
 */
using System;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using RelativeLevel;

namespace RLContextMenu
{
    public class RLMenu
    {
        public static void MyContextMenu()
        {
            // Item order matters. contextMenu_Popup treats the last item in this collection (the
            // convert item) differently from the rest, so a new item must go before it.
            ContextMenuExtension cmen = new ContextMenuExtension();

            MenuItem mi = new MenuItem("• Add Level");
            cmen.MenuItems.Add(mi);
            mi.Click += new EventHandler(menuAddLevel_Click);

            MenuItem mi2 = new MenuItem("• Add Known Level");
            cmen.MenuItems.Add(mi2);
            mi2.Click += new EventHandler(menuAddKnownLevel_Click);

            MenuItem mi3 = new MenuItem("• Delete Level");
            mi3.Click += new EventHandler(menuDeleteLevel_Click);
            cmen.MenuItems.Add(mi3);

            MenuItem mi4 = new MenuItem("• Text Home");
            mi4.Click += new EventHandler(menuHomeText_Click);
            cmen.MenuItems.Add(mi4);

            MenuItem mi5 = new MenuItem("• Level Override");
            mi5.Click += new EventHandler(menuLevelOverride_Click);
            cmen.MenuItems.Add(mi5);

            MenuItem mi9 = new MenuItem("• LevelSet Properties");
            mi9.Click += new EventHandler(menuLevelProperies_Click);
            cmen.MenuItems.Add(mi9);

            MenuItem mi10 = new MenuItem("• Convert LevelSet to new version");
            mi10.Click += new EventHandler(menuConvertFromV1_Click);
            cmen.MenuItems.Add(mi10);

            #region SubContextMenu


            // This is a second extension on the same class, so that its visibility can be set
            // apart from the main menu by its own Popup handler.
            ContextMenuExtension cmen1 = new ContextMenuExtension();

            MenuItem mi72 = new MenuItem("• Others");
            cmen1.MenuItems.Add(mi72);

            MenuItem mi73 = new MenuItem("Toggle Symbol vertical orientation"); 
            mi73.Click += new EventHandler(menuToggleSymbol_Click);
            mi72.MenuItems.Add(mi73);
            MenuItem mi74 = new MenuItem("Toggle Symbol horizontal orientation"); 
            mi74.Click += new EventHandler(menuToggleHorizSymbol_Click);
            mi72.MenuItems.Add(mi74);
            // This blank-text item is added three times below to split the submenu into groups.
            // subContextMenu_Popup counts on the two symbol-toggle items staying at indexes 0 and
            // 1, so this item must not move ahead of them.
            MenuItem mismpac1 = new MenuItem(""); 
            mi72.MenuItems.Add(mismpac1);
            MenuItem rlorgin = new MenuItem("Relocate base point of LevelSet"); 
            rlorgin.Click += new EventHandler(menuLevelBase_Click);
            mi72.MenuItems.Add(rlorgin);
            MenuItem rlmirr = new MenuItem("Mirror LevelSet");
            rlmirr.Click += new EventHandler(menuMirror_Click);
            mi72.MenuItems.Add(rlmirr);
            mi72.MenuItems.Add(mismpac1);
            MenuItem rlmatchrl = new MenuItem("Match Properties");
            rlmatchrl.Click += new EventHandler(menuMatchRL_Click);
            mi72.MenuItems.Add(rlmatchrl);
            MenuItem rlmatchov = new MenuItem("Match Level Override");
            rlmatchov.Click += new EventHandler(menuMatchOverride_Click);
            mi72.MenuItems.Add(rlmatchov);
            mi72.MenuItems.Add(mismpac1);
            MenuItem mi8 = new MenuItem("Move Level");
            mi8.Click += new EventHandler(menuMoveLevel_Click);
            mi72.MenuItems.Add(mi8);
            MenuItem mi6 = new MenuItem("Length of Level line");
            mi6.Click += new EventHandler(menuSetLengthOfLevel_Click);
            mi72.MenuItems.Add(mi6);
            MenuItem mi7 = new MenuItem("Move Text");
            mi7.Click += new EventHandler(menuMoveText_Click);
            mi72.MenuItems.Add(mi7);
            #endregion

            #region Popup Event

            // The Popup handlers run each time the menu is about to show. Without them every item
            // would appear for any block reference, not only for level sets.
            cmen.Popup += new EventHandler(contextMenu_Popup);
            cmen1.Popup += new EventHandler(subContextMenu_Popup);

            #endregion


            #region Assign in AutoCAD new Context Menu

            // Both extensions are tied to the BlockReference class, which is why the Popup
            // handlers can cast the selected entity to BlockReference.
            acApp.AddObjectContextMenuExtension(RXObject.GetClass(typeof(BlockReference)), cmen);

            acApp.AddObjectContextMenuExtension(RXObject.GetClass(typeof(BlockReference)), cmen1);


            #endregion
        }

        /// <summary>
        /// Every click handler works the same way: the trailing space in the string ends the
        /// command as Enter would, the active document is activated, and the command is not echoed.
        /// </summary>
        static void menuAddLevel_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLI ", true, false, false);

        }

        static void menuAddKnownLevel_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLV ", true, false, false);

        }

        static void menuDeleteLevel_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLD ", true, false, false);

        }
        static void menuMoveLevel_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLM ", true, false, false);

        }
        static void menuSetLengthOfLevel_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLL ", true, false, false);

        }
        static void menuMoveText_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLT ", true, false, false);

        }
        static void menuHomeText_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLH ", true, false, false);

        }

        static void menuToggleSymbol_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLSV ", true, false, false);

        }

        static void menuToggleHorizSymbol_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLSH ", true, false, false);

        }
        static void menuLevelProperies_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLP ", true, false, false);

        }
        
        static void menuLevelOverride_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLLEVELOVERRIDE ", true, false, false);
        }
        static void menuMatchRL_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLMATCHPROP ", true, false, false);
        }
        static void menuMatchOverride_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLMATCHOVERRIDE ", true, false, false);
        }
        static void menuMirror_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLMIRROR ", true, false, false);
        }
        static void menuLevelBase_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLB ", true, false, false);
        }
        static void menuConvertFromV1_Click(object sender, EventArgs e)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("RLCVT ", true, false, false);
        }

        /// <summary>
        /// Shows the main menu only when exactly one level set on an unlocked layer is the
        /// pickfirst selection. An older-format level set shows only the convert item.
        /// </summary>
        static void contextMenu_Popup(object sender, EventArgs e)
        {
            try
            {
                ContextMenuExtension cmen = sender as ContextMenuExtension;
                if (cmen != null)
                {
                    Document doc = acApp.DocumentManager.MdiActiveDocument;
                    Editor ed = doc.Editor;
                    MenuItem mi = cmen.MenuItems[0];
                    // SelectImplied returns the objects already selected before the right-click. A
                    // status other than OK, or more or fewer than one object, leaves all three
                    // flags false, so every item is hidden.
                    PromptSelectionResult per = ed.SelectImplied();
                    bool RL = false;
                    bool RLv1 = false;
                    bool isLocked = false;
                    if (per.Status == PromptStatus.OK)
                    {
                        SelectionSet set = per.Value;
                        ObjectId[] idArray = set.GetObjectIds();
                        if (idArray.Length == 1)
                        {
                            ObjectId id = idArray[0];
                            Database db = doc.Database;
                            using (Transaction trans = db.TransactionManager.StartTransaction())
                            {
                                Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                                LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(ent.LayerId, OpenMode.ForRead);
                                // A locked layer blocks both checks below, so the menu stays
                                // hidden for anything that cannot be edited.
                                if (ltr.IsLocked) { isLocked = true;  ent.Dispose(); ltr.Dispose(); }
                                
                                // The current format is checked first, and the older format only
                                // if that fails, so at most one of RL and RLv1 becomes true.
                                if ((!isLocked) && (RLmethod.RL.IsRL((BlockReference)ent)))
                                { RL = true; }
                                else if ((!isLocked) && (RLmethodV1.RLv1.IsRL((BlockReference)ent)))
                                {
                                    RLv1 = true;
                                }
                                
                                trans.Commit();
                            }
                        }
                    }
                    // Example: with seven items and a current-format level set, RL is true and
                    // RLv1 is false, so indexes 0 to 5 are shown and index 6 (convert) is hidden.
                    // With an older-format level set only index 6 shows.
                    for (int i = 0; i < (cmen.MenuItems.Count); i++)
                    {
                        cmen.MenuItems[i].Visible = RL;
                        if (i == (cmen.MenuItems.Count - 1)) { cmen.MenuItems[i].Visible = RLv1; }
                    }
                }
            }
            catch
            {
                //useful for debug
            }
        }

        /// <summary>
        /// Shows the "Others" submenu under the same conditions as the main menu. It also enables
        /// the two symbol-toggle items only when the level set's properties report a symbol.
        /// </summary>
        static void subContextMenu_Popup(object sender, EventArgs e)
        {
            try
            {
                ContextMenuExtension cmen = sender as ContextMenuExtension;
                if (cmen != null)
                {
                    Document doc = acApp.DocumentManager.MdiActiveDocument;
                    Editor ed = doc.Editor;
                    MenuItem mi = cmen.MenuItems[0];
                    PromptSelectionResult per = ed.SelectImplied();
                    bool RL = false;
                    bool isLocked = false;
                    bool HasSymbol = false;
                    if (per.Status == PromptStatus.OK)
                    {
                        SelectionSet set = per.Value;
                        ObjectId[] idArray = set.GetObjectIds();
                        if (idArray.Length == 1)
                        {
                            ObjectId id = idArray[0];
                            Database db = doc.Database;
                            using (Transaction trans = db.TransactionManager.StartTransaction())
                            {
                                Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                                LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(ent.LayerId, OpenMode.ForRead);
                                if (ltr.IsLocked) { isLocked = true; ; ent.Dispose(); ltr.Dispose(); }
                                
                                if ((!isLocked) && (RLmethod.RL.IsRL((BlockReference)ent)))
                                {
                                    RL = true;
                                    // The properties are read within the transaction opened above,
                                    // given as the top transaction, so the selected entity stays
                                    // open while they are read.
                                    if (!RLmethod.RL.GetRLProperties((BlockReference)ent, RLmethod.RL.TransactionType.TopTransaction).HasSymbol) { HasSymbol = false; }
                                    else { HasSymbol = true; }

                                }

                                trans.Commit();
                            }
                        }
                    }
                    // cmen1 holds only the "Others" item, so this outer loop runs once. It sets
                    // that item's visibility and then walks its children.
                    for (int i = 0; i < (cmen.MenuItems.Count); i++)
                    {
                        cmen.MenuItems[i].Visible = RL;
                        MenuItem mi2  = cmen.MenuItems[0];
                        // Only indexes 0 and 1 (the vertical and horizontal symbol toggles) are
                        // ever read. The other values of j pass without touching the collection.
                        for (int j = 0; j <= (mi2.MenuItems.Count); j++)
                        {
                            if (((j == 0) || (j == 1)))
                            {
                                // This is set false first and then set from HasSymbol. Example:
                                // for a level set without a symbol, both toggles stay visible in
                                // the submenu but are greyed out.
                                mi2.MenuItems[j].Enabled = false;
                                if (HasSymbol) { mi2.MenuItems[j].Enabled = true; }
                                else { mi2.MenuItems[j].Enabled = false; }
                            }
                        }   

                       
                    }
                }
            }
            catch
            {
                //useful for debug
            }
        }


    }
}
