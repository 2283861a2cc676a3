/*
 * xUnit tests that read data/sample.ifc through IFCController and drain its getNext enumerators
 * for materials, groups, surfaces, triangles, infos, attribute types, attribute values and
 * manholes until each returns null or false. The window tests drive Dialog, NewUI, FrmInfor and
 * TreeListView by setting control values and clicking buttons, then check the groups the window
 * handed back through getGroups. NewController and Load build the controller, and
 * HostSetsTheChosenModel repeats the host's step after OK. Tests run one at a time because the
 * controller's current model is shared static state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IController;
using PluginReader;
using Xunit;

// The controller keeps its current model in a static field, and the windows share one UI thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IController.Tests
{
    /// <summary>
    /// Drives IFCController, Dialog and NewUI the way the host and the import windows do, on
    /// data/sample.ifc: two walls (red) and a slab (blue) in millimetres, a proxy without readable
    /// geometry, and a round and a rectangular manhole in the system "Sewer".
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// Resolved against the test assembly's base directory, so data/sample.ifc must be copied
        /// next to the built tests.
        /// </summary>
        static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.ifc");

        /// <summary>
        /// Builds a controller as the host would before any import: no current model, the sample's
        /// folder as working path, and "IFCENGINE" as reader.
        /// </summary>
        static IFCController NewController()
        {
            IFCController controller = new IFCController();
            // The current model is static: each test starts, as the host does, without one.
            controller.currentModel = null;
            // Maps these four keys to themselves, so any lookup of them returns the English key.
            foreach (string key in new[] { "Ready", "Move row up", "Move row down", "Breakline" })
                controller.translations[key] = key;
            controller.InitWorkingPath(Path.GetDirectoryName(Sample));
            controller.setReaderEngine("IFCENGINE");
            return controller;
        }

        /// <summary>
        /// The transform as these tests write it has the form "origin|scale|rotation|1", each part
        /// three values split by ';'. For example, "10;20;0" shifts by (10, 20, 0), "2;1;1" doubles
        /// x, and "90;0;90" turns 90 degrees about x and about z. The load must accept the
        /// transform (result 1) and read the sample with no saved groups.
        /// </summary>
        static IFCController Load(string transform)
        {
            IFCController controller = NewController();
            Assert.Equal(1, controller.settransformParams(transform));
            Assert.True(controller.getModel(Sample, new List<MgdPluginGroup>()));
            return controller;
        }

        /// <summary>
        /// Each getNextGroup call returns the following group, and null ends the walk.
        /// </summary>
        static List<string> Groups(IFCController controller)
        {
            List<string> groups = new List<string>();
            MgdPluginGroup group;
            while ((group = controller.getNextGroup()) != null)
                groups.Add(group.name);
            return groups;
        }

        /// <summary>
        /// The material comes back through a ref argument, so the two lists stay parallel:
        /// materials[i] belongs to surfaces[i]. info, group and cut are passed but not checked.
        /// </summary>
        static List<VMSurface> Surfaces(IFCController controller, List<string> materials)
        {
            List<VMSurface> surfaces = new List<VMSurface>();
            int info = 0, group = 0;
            string material = string.Empty;
            CUT_MODE cut = CUT_MODE.NO_CUT;
            VMSurface surface;
            while ((surface = controller.getNextSurface(ref info, ref group, ref material, ref cut)) != null)
            {
                surfaces.Add(surface);
                materials.Add(material);
            }
            return surfaces;
        }

        /// <summary>
        /// Walks the manholes the same way as Surfaces, ignoring the ref outputs.
        /// </summary>
        static List<C3dStruct> Manholes(IFCController controller)
        {
            List<C3dStruct> manholes = new List<C3dStruct>();
            int info = 0, group = 0;
            string material = string.Empty;
            C3dStruct manhole;
            while ((manhole = controller.getNextStruct(ref info, ref group, ref material)) != null)
                manholes.Add(manhole);
            return manholes;
        }

        /// <summary>
        /// What the host does after the import window's OK: it sets the chosen model again with
        /// the window's groups and re-reads its models.
        /// </summary>
        static void HostSetsTheChosenModel(IFCController controller)
        {
            // Needs a current model, so a window or Load must have read one first. The groups are
            // those the window wrote into the controller.
            controller.setModel(controller.getCurrentModelName(), controller.getGroups(), controller.MainGroup, controller.currentModel.GroupBy, true);
            controller.initModels();
        }

        static void AssertPoint(double x, double y, double z, C3dPoint3d p)
        {
            // Six decimals absorb rounding from converting millimetres to metres and from
            // rotation.
            Assert.Equal(x, p.x, 6);
            Assert.Equal(y, p.y, 6);
            Assert.Equal(z, p.z, 6);
        }

        [Fact]
        public void ImportGivesMaterialsGroupsAndTrianglesInMetresMovedByTheOrigin()
        {
            // Shifts the origin to (10, 20, 0) with unit scale and no rotation.
            IFCController controller = Load("10;20;0|1;1;1|0;0;0|1");

            List<string> materials = new List<string>();
            MgdPluginMaterial material;
            while ((material = controller.getNextMaterial()) != null)
                materials.Add(material.name + " " + controller.getMaterialIndex(material.name));
            Assert.Equal(new[] { "Wall-204,51,51 -1", "Slab-51,102,204 -2" }, materials);

            // Sewer comes from the manholes' system; Slab and Wall come from the object types.
            Assert.Equal(new[] { "Sewer", "Slab", "Wall" }, Groups(controller));

            List<string> surfaceMaterials = new List<string>();
            List<VMSurface> surfaces = Surfaces(controller, surfaceMaterials);
            Assert.Equal(new[] { "Slab", "Wall 1", "Wall 2" }, surfaces.Select(s => s.name));
            Assert.Equal(new[] { "Slab-51,102,204", "Wall-204,51,51", "Wall-204,51,51" }, surfaceMaterials);
            Assert.Equal(new[] { 12, 12, 20 }, surfaces.Select(s => controller.getTriangles(s).Count));
            // The slab's corner (1000, 2000, -200) mm of the storey, in metres, plus the origin.
            AssertPoint(11, 22, -0.2, controller.getTriangles(surfaces[0])[0].p1);
            // Wall 2 is turned 90 degrees: its outline's y (0, 200, 1000 mm) runs along -x from x = 11.
            Assert.Equal(new[] { 10.0, 10.8, 11.0 }, controller.getTriangles(surfaces[2]).SelectMany(t => new[] { t.p1, t.p2, t.p3 }).Select(p => Math.Round(p.x, 6)).Distinct().OrderBy(x => x));
        }

        [Fact]
        public void ScaleThenRotationAboutXThenZReachTheTriangles()
        {
            // The expected point also fixes the order of steps. Rotating about z first would turn
            // (2, 2, -0.2) into (-2, 2, -0.2), and then about x into (-2, 0.2, 2), which is not
            // the asserted point.
            IFCController controller = Load("0;0;0|2;1;1|90;0;90|1");
            List<VMSurface> surfaces = Surfaces(controller, new List<string>());
            // (1, 2, -0.2) scaled to (2, 2, -0.2), about x to (2, 0.2, 2), about z to (-0.2, 2, 2).
            AssertPoint(-0.2, 2, 2, controller.getTriangles(surfaces[0])[0].p1);
        }

        [Fact]
        public void InfosCarryTheIndexesOfTheirAttributes()
        {
            IFCController controller = Load("0;0;0|1;1;1|0;0;0|1");

            List<string> infos = new List<string>();
            string info = string.Empty, groupName = string.Empty;
            int nGuid = 0;
            GROUP_TYPE type = GROUP_TYPE.OTHER_GROUP;
            List<int> attributes = new List<int>();
            // Each info lists indexes into the value list that getNextAttribute walks. Those
            // indexes follow read order, not the info order: Wall 1 owns 0–2, Wall 2 owns 3–5, and
            // the Slab owns 6–7. The slab has two because it has no IsExternal.
            while (controller.getNextInfo(ref info, ref groupName, ref nGuid, ref type, ref attributes))
                infos.Add(groupName + ":" + string.Join(",", attributes));
            Assert.Equal(new[] { "Slab:6,7", "Wall:0,1,2", "Wall:3,4,5" }, infos);

            List<string> types = new List<string>();
            string name = string.Empty, unit = string.Empty;
            int kind = 0;
            // The attribute kind is an int and is cast to IFCAttributeType here. The unit is empty
            // unless the file gives one, as for Thickness.
            while (controller.getNextAttributeType(ref name, ref kind, ref unit))
                types.Add(name + " " + (IFCAttributeType)kind + " " + unit);
            Assert.Equal(new[] { "FireRating Text ", "Thickness Real MILLIMETRE", "IsExternal Boolean " }, types);

            List<string> values = new List<string>();
            string value = string.Empty;
            int typeIndex = 0;
            // typeIndex is the position in the type list above: 0 FireRating, 1 Thickness, 2
            // IsExternal. Values stay as written, so "200" is still in millimetres, unlike
            // geometry.
            while (controller.getNextAttribute(ref value, ref typeIndex))
                values.Add(value + ":" + typeIndex);
            Assert.Equal(new[] { "F90:0", "200:1", "True:2", "F30:0", "200:1", "False:2", "F90:0", "200:1" }, values);
        }

        [Fact]
        public void ManholesAreRoundOrRectangularInTheirNetwork()
        {
            IFCController controller = Load("0;0;0|1;1;1|0;0;0|1");
            List<C3dStruct> manholes = Manholes(controller);

            Assert.Equal(2, manholes.Count);
            // The round manhole is a CircleStruct with equal width and height. Its centre lies at
            // the sump elevation, -2.5, below a rim at 0.
            Assert.IsType<CircleStruct>(manholes[0]);
            Assert.Equal(1.0, manholes[0].getHeight(), 6);
            Assert.Equal(1.0, manholes[0].getWidth(), 6);
            AssertPoint(5, 5, -2.5, manholes[0].centerPoint);
            Assert.Equal(-2.5, manholes[0].elevSump, 6);
            Assert.Equal(0, manholes[0].elevRim, 6);
            // The rectangular manhole is a plain C3dStruct with different width and height.
            Assert.IsType<C3dStruct>(manholes[1]);
            Assert.Equal(0.8, manholes[1].getWidth(), 6);
            Assert.Equal(1.2, manholes[1].getHeight(), 6);
            Assert.Equal(-2.0, manholes[1].elevSump, 6);
            Assert.All(manholes, m => Assert.Equal("Sewer", m.pipeNetwork.name));

            // MH 1 in no system goes to the network "Pipe Network", which the host's saved groups
            // leave unselected: the manholes after it still come.
            string file = Path.Combine(Path.GetTempPath(), "unassigned.ifc");
            // The copy differs only where "(#140,#150)" becomes "(#150)". It goes to the temp
            // folder and is overwritten on each run.
            File.WriteAllText(file, File.ReadAllText(Sample).Replace("(#140,#150)", "(#150)"));
            controller = NewController();
            // The saved groups are given to getModel as the previous choice; only the name and
            // GROUP_TYPE.NETWORK matter to this test.
            Assert.True(controller.getModel(file, new List<MgdPluginGroup> { new MgdPluginGroup("Pipe Network", "", CUT_MODE.NO_CUT, GROUP_TYPE.NETWORK, false, false, 1) }));
            Assert.Equal(new[] { "MH 2" }, Manholes(controller).Select(m => m.name));
        }

        [Fact]
        public void GroupingByAPropertyRegroupsTheSurfaces()
        {
            IFCController controller = Load("0;0;0|1;1;1|0;0;0|1");
            // initModels follows the grouping change so that the groups and surfaces are built
            // again by the property value.
            controller.setGroupByProperty("IsExternal");
            controller.initModels();

            // The slab has no IsExternal: its group has an empty name, shown as " ".
            Assert.Equal(new[] { " ", "False", "Sewer", "True" }, Groups(controller));
            // Surfaces now come in group order: Slab (" "), Wall 2 (False), Wall 1 (True).
            Assert.Equal(new[] { "Slab", "Wall 2", "Wall 1" }, Surfaces(controller, new List<string>()).Select(s => s.name));
        }

        [Fact]
        public void ReadProblemsGoToTheErrorLog()
        {
            IFCController controller = Load("0;0;0|1;1;1|0;0;0|1");
            // The sample still reads, but the log names entity #91 and its type.
            Assert.Contains("#91 IFCBOOLEANCLIPPINGRESULT", controller.currentModel.reader.errorLog.ToString());

            List<string> lines = File.ReadAllLines(Sample).ToList();
            // Finds the line defining entity #34 and removes its closing parenthesis, so that line
            // can no longer be parsed.
            int bad = lines.FindIndex(l => l.StartsWith("#34="));
            lines[bad] = lines[bad].Replace(");", ";");
            string file = Path.Combine(Path.GetTempPath(), "malformed.ifc");
            File.WriteAllLines(file, lines);

            controller = NewController();
            // Reading the broken file reports failure.
            Assert.False(controller.getModel(file, new List<MgdPluginGroup>()));
            // setModel keeps the model that failed to read, with its log.
            Assert.True(controller.setModel(file, new List<MgdPluginGroup>(), "malformed", Model.GroupByObjType, true));
            Assert.Contains("line " + (bad + 1) + ":", controller.currentModel.reader.errorLog.ToString());
            // The failed model yields no groups.
            Assert.Null(controller.getNextGroup());
        }

        [Fact]
        public void InfoWindowShowsTheTranslatedTexts()
        {
            IFCController controller = NewController();
            // The window's caption and close button take their texts from these two translation
            // keys.
            controller.translations["Infors"] = "Meldungen";
            controller.translations["Close"] = "Schliessen";
            using (FrmInfor window = new FrmInfor(controller))
            {
                window.Show();
                Assert.Equal("Meldungen", window.Text);
                Assert.Equal("Schliessen", window.Controls.Find("btnClose", true)[0].Text);
            }
        }

        /// <summary>
        /// Searches nested containers too and takes the first match. A missing name throws instead
        /// of returning null.
        /// </summary>
        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// oldGroups is set before Show. Typing the path and clicking Reload reads the file as a
        /// user would, filling the group grid.
        /// </summary>
        static Dialog ShowDialogWithSample(IFCController controller)
        {
            Dialog dialog = new Dialog(controller);
            dialog.oldGroups = new List<MgdPluginGroup>();
            dialog.Show();
            Find<TextBox>(dialog, "txtFile").Text = Sample;
            Find<Button>(dialog, "btnReload").PerformClick();
            return dialog;
        }

        [Fact]
        public void DialogReadsTheTypedFileAndHandsItsGridToTheModel()
        {
            IFCController controller = NewController();
            // Adds a material name to the controller's list before the dialog opens; the Wall row
            // picks it below.
            controller.materialList.Add("B_Col_DBlue");
            using (Dialog dialog = ShowDialogWithSample(controller))
            {
                DataGridView grid = Find<DataGridView>(dialog, "dataGridGroups");
                // Rows come in the same order as Groups returns.
                Assert.Equal(new[] { "Sewer", "Slab", "Wall" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Group"].Value));
                grid.Rows[0].Cells["Selected"].Value = false;
                grid.Rows[1].Cells["Selected"].Value = false;
                grid.Rows[2].Cells["Material"].Value = "B_Col_DBlue";
                Find<Button>(dialog, "btnOk").PerformClick();

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // A group whose material is "<Object Color>" prints without it, so only Wall shows
                // its chosen material.
                Assert.Equal(new[] { "Sewer False", "Slab False", "Wall True B_Col_DBlue" },
                    controller.getGroups().Select(g => g.name + " " + g.selected + (g.materialName == "<Object Color>" ? "" : " " + g.materialName)));
                // The unchecked network stays a network: none of its manholes is imported.
                HostSetsTheChosenModel(controller);
                Assert.Empty(Manholes(controller));
            }
        }

        [Fact]
        public void DialogStaysOpenOnAnInvalidOriginAndImportsTheCorrectedOne()
        {
            IFCController controller = NewController();
            using (Dialog dialog = ShowDialogWithSample(controller))
            {
                // "x" is not a number, so the origin is invalid.
                Find<TextBox>(dialog, "txtOrigo").Text = "1;x;0";
                int messages = 0;
                // This is the Windows Forms timer, so its Tick runs on the UI thread's message
                // loop. That loop keeps running while OK's modal message box is open, which lets
                // the handler close the box so PerformClick can return.
                using (Timer closer = new Timer { Interval = 200 })
                {
                    // Closes the message box that OK shows.
                    closer.Tick += (sender, e) =>
                    {
                        // ToList takes a snapshot first, because closing a form changes
                        // Application.OpenForms during the loop.
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                        {
                            form.Close();
                            messages++;
                        }
                    };
                    closer.Start();
                    Find<Button>(dialog, "btnOk").PerformClick();
                }

                // Exactly one message was shown. The dialog has no result and stays open with the
                // bad text, so the user can correct it.
                Assert.Equal(1, messages);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.True(dialog.Visible);
                Assert.Equal("1;x;0", Find<TextBox>(dialog, "txtOrigo").Text);

                Find<TextBox>(dialog, "txtOrigo").Text = "1;2;0";
                Find<Button>(dialog, "btnOk").PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // The host then sets the chosen model again and re-reads its models with the transform.
                HostSetsTheChosenModel(controller);
                // The slab's corner (1, 2, -0.2) m plus the corrected origin.
                AssertPoint(2, 4, -0.2, controller.getTriangles(Surfaces(controller, new List<string>())[0])[0].p1);
            }
        }

        [Fact]
        public void DialogReportsAFileItCanNotReadAndThenReadsAGoodOne()
        {
            IFCController controller = NewController();
            // Built by hand rather than with ShowDialogWithSample, because this test first loads a
            // path that does not exist.
            using (Dialog dialog = new Dialog(controller))
            {
                dialog.oldGroups = new List<MgdPluginGroup>();
                dialog.Show();
                string missing = Path.Combine(Path.GetTempPath(), "nothere", "missing.ifc");
                Find<TextBox>(dialog, "txtFile").Text = missing;
                Find<Button>(dialog, "btnReload").PerformClick();

                Button info = Find<Button>(dialog, "btnInfo");
                // After the failed read, the test expects the info button to turn gray.
                Assert.Equal(Color.Gray, info.BackColor);
                info.PerformClick();
                // Single also checks that exactly one info window opened.
                FrmInfor infos = Application.OpenForms.OfType<FrmInfor>().Single();
                Assert.Equal("Can not read file: " + missing, infos.txtErrors.Text);
                infos.Close();

                Find<TextBox>(dialog, "txtFile").Text = Sample;
                Find<Button>(dialog, "btnReload").PerformClick();
                // Reloading a readable file after the failure fills the grid with the three
                // groups.
                Assert.Equal(3, Find<DataGridView>(dialog, "dataGridGroups").Rows.Count);
            }
        }

        [Fact]
        public void GridMenuChecksAllFromTheSubGroupColumnAndHasNoCutModeToSet()
        {
            IFCController controller = NewController();
            using (Dialog dialog = ShowDialogWithSample(controller))
            {
                DataGridView grid = Find<DataGridView>(dialog, "dataGridGroups");
                // The pointer enters a cell of the Sub group column, as before a right click there.
                typeof(DataGridView).GetMethod("OnCellMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(1, 0) });
                // Reads the dialog's private menu items by field name, so renaming those fields
                // breaks this test.
                Func<string, ToolStripMenuItem> item = name => (ToolStripMenuItem)typeof(Dialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);

                // Unchecking from the Sub group column clears Selected on every row, not just row
                // 0; Check all then sets every row again.
                item("cntxMenuUnCheckAll").PerformClick();
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.False((bool)r.Cells["Selected"].Value));
                item("cntxMenuCheckAll").PerformClick();
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.True((bool)r.Cells["Selected"].Value));

                // Over a row header Windows raises CellMouseEnter with column -1 (Mono raises none):
                // the menu then opens with the cut mode item off, as the grid has no cut mode.
                typeof(Dialog).GetMethod("dataGridGroups_CellMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { grid, new DataGridViewCellEventArgs(-1, 0) });
                ContextMenuStrip menu = grid.ContextMenuStrip;
                // The menu is shown at a point inside the grid, so it goes through its opening
                // before the cut mode item's Enabled state is checked.
                menu.Show(grid, 5, 30);
                Assert.False(item("cntxMenuSetSameCutMode").Enabled);
                menu.Close();
            }
        }

        [Fact]
        public void NewUIListsTheGroupsAndHandsTheUncheckedRowToTheModel()
        {
            // Unlike Dialog, NewUI lists the groups of a model that is already loaded, so Load
            // comes first.
            IFCController controller = Load("0;0;0|1;1;1|0;0;0|1");
            using (NewUI window = new NewUI(controller))
            {
                window.oldGroups = new List<MgdPluginGroup>();
                window.Show();
                TreeListView list = Find<TreeListView>(window, "listViewGroup");
                Assert.Equal(3, list.Items.Count);
                // Each item shows the group name, its material in the first sub-item, and a check
                // mark that starts as true.
                Assert.Equal(new[] { "Sewer <Object Color> True", "Slab <Object Color> True", "Wall <Object Color> True" },
                    Enumerable.Range(0, 3).Select(i => list.Items[i].Text + " " + list.Items[i].SubItems[1].Text + " " + list.Items[i].Checked));

                list.Items[0].Checked = false;
                list.Items[1].Checked = false;
                // Import writes the check states back into the controller's groups.
                Find<Button>(window, "btnImport").PerformClick();

                Assert.Equal(DialogResult.OK, window.DialogResult);
                Assert.Equal(new[] { "Sewer False", "Slab False", "Wall True" }, controller.getGroups().Select(g => g.name + " " + g.selected));
                // The unchecked network stays a network: none of its manholes is imported.
                HostSetsTheChosenModel(controller);
                Assert.Empty(Manholes(controller));
            }
        }

        [Fact]
        public void TreeListViewSortsExpandsAndChecksRecursively()
        {
            using (Form form = new Form())
            {
                TreeListView list = new TreeListView();
                // With Recursive check boxes, checking or unchecking a parent carries to its
                // children, as the end of the test shows.
                list.CheckBoxes = CheckBoxesTypes.Recursive;
                // Sorts by column 0 ascending, so items added as b, c, a are shown as a, b, c.
                list.Comparer = new TreeListViewItemCollection.TreeListViewItemCollectionComparer { Column = 0, SortOrder = SortOrder.Ascending };
                form.Controls.Add(list);
                form.Show();

                TreeListViewItem b = list.Items.Add(new TreeListViewItem("b"));
                list.Items.Add(new TreeListViewItem("c"));
                list.Items.Add(new TreeListViewItem("a"));
                TreeListViewItem child = b.Items.Add(new TreeListViewItem("b1"));
                // The cast reads the base ListView's visible rows. Before b is expanded, its child
                // b1 is not among them.
                Assert.Equal(new[] { "a", "b", "c" }, ((ListView)list).Items.Cast<ListViewItem>().Select(i => i.Text));

                TreeListViewItem expanded = null;
                list.AfterExpand += (sender, e) => expanded = e.Item;
                // Expanding inserts b1 right after its parent and raises AfterExpand with b.
                b.Expand();
                Assert.Same(b, expanded);
                Assert.Same(b, child.Parent);
                Assert.Equal(new[] { "a", "b", "b1", "c" }, ((ListView)list).Items.Cast<ListViewItem>().Select(i => i.Text));

                b.Checked = true;
                Assert.True(child.Checked);
                b.Checked = false;
                Assert.False(child.Checked);
            }
        }
    }
}
