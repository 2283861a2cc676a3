// Stand-in for the 3D design host program that loads the IFC import plug-in. The host is not
// rebuilt: this example only does its part. It creates IFCController, hands it its tables, shows
// the import window (Dialog, or NewUI with --new-ui) or, given an IFC file, sets that model as the
// host does when it rebuilds a saved document, then walks the getNext... calls and prints what
// the host would build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using IController;
using PluginReader;

namespace PluginHost
{
    /// <summary>
    /// Runs the host's part in one pass: it sets up the controller, settles a model either through
    /// a window or from a file argument, then builds and prints.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Every key the plug-in looks up; the host's language is English, so each text is its key.
        /// </summary>
        static readonly string[] Keys =
        {
            "Ready", "Move row up", "Move row down", "Breakline", "is not found.", "Select another file.",
            "Close", "Surface", "Manhole", "Network", "Type", "Diameter", "Height", "Width",
            "Insertion Point", "Bottom", "Top", "IFCPlugin dialog", "Main group", "Filter sub group by",
            "Infos", "Help", "Cancel", "Object Info", "Check All", "Uncheck All", "Set Same Material",
            "Set Same Cut Mode", "Sub group", "Material", "Selected", "No Cut", "Cut", "Weld",
            "Other Group", "Pipe Network", "Alignment", "Corridor Surface", "Origo", "Scale", "Rotation",
            "Reading IFC objects", "No IFC file is given.", "Unknown IFC engine:"
        };

        [STAThread]
        static int Main(string[] args)
        {
            IFCController controller = new IFCController();
            // Each key maps to itself, so every lookup of these keys gives the English text
            // unchanged.
            foreach (string key in Keys)
                controller.translations[key] = key;
            // Infors is not among Keys; it gets the text of Infos rather than its own.
            controller.translations["Infors"] = "Infos";
            controller.materialList.Add("B_Col_LGrey");
            controller.materialList.Add("B_Col_DBlue");
            // The help page is looked for in a help folder beside the plug-in's assembly, not
            // beside the host program.
            controller.helpFilePath = Path.Combine(Path.GetDirectoryName(typeof(IFCController).Assembly.Location), "help", "IFCImport.html");
            controller.InitWorkingPath(Environment.CurrentDirectory);
            controller.setReaderEngine("IFCENGINE");

            // With no argument the classic Dialog opens, and with --new-ui NewUI opens; any other
            // first argument is taken as an IFC file path, so "PluginHost model.ifc" sets window
            // to false and skips both windows.
            bool window = args.Length == 0 || args[0] == "--new-ui";
            // Empty in both paths: no groups saved from an earlier import are handed over.
            List<MgdPluginGroup> oldGroups = new List<MgdPluginGroup>();
            if (!window)
                controller.setModel(args[0], oldGroups, Path.GetFileName(args[0]), Model.GroupByObjType, true);
            else
            {
                DialogResult result;
                if (args.Length == 0)
                    result = (DialogResult)controller.showDialog(oldGroups);
                else
                {
                    NewUI ui = new NewUI(controller);
                    ui.oldGroups = oldGroups;
                    result = ui.ShowDialog();
                }
                // Cancelling, or closing the window with no model chosen, ends the run with exit
                // code 0 before anything is built.
                if (result != DialogResult.OK || controller.currentModel == null)
                {
                    Console.WriteLine("Nothing imported.");
                    return 0;
                }
            }

            // The build runs StartBuild, then, after a window, setModel again with the model name,
            // groups, main group and grouping that the window left, then initModels; Print's
            // getNext... calls come only after all of these.
            controller.StartBuild();
            if (window)
                controller.setModel(controller.getCurrentModelName(), controller.getGroups(), controller.MainGroup, controller.currentModel.GroupBy, true);
            controller.initModels();
            Print(controller);
            return 0;
        }

        /// <summary>
        /// Drains each getNext... enumerator in turn until it returns null or false: materials,
        /// groups, infos, attribute types, attributes, surfaces, manholes, then breaklines.
        /// </summary>
        static void Print(IFCController controller)
        {
            MgdPluginMaterial material;
            while ((material = controller.getNextMaterial()) != null)
                Console.WriteLine("material {0} colour {1} index {2}", material.name, material.color, controller.getMaterialIndex(material.name));

            MgdPluginGroup group;
            while ((group = controller.getNextGroup()) != null)
                Console.WriteLine("group '{0}' material {1} selected {2} sub-group {3}", group.name, group.materialName, group.selected, group.groupIndex);

            // These ref variables only receive values; they are printed only after a call has
            // returned true.
            string info = string.Empty, groupName = string.Empty;
            int nGuid = 0;
            GROUP_TYPE groupType = GROUP_TYPE.OTHER_GROUP;
            List<int> attributes = new List<int>();
            while (controller.getNextInfo(ref info, ref groupName, ref nGuid, ref groupType, ref attributes))
                Console.WriteLine("info group '{0}' guid {1} attributes {2}", groupName, nGuid, string.Join(",", attributes));

            string name = string.Empty, unit = string.Empty;
            int kind = 0;
            while (controller.getNextAttributeType(ref name, ref kind, ref unit))
                Console.WriteLine("attribute type {0} kind {1} unit {2}", name, kind, unit);

            string value = string.Empty;
            int typeIndex = 0;
            while (controller.getNextAttribute(ref value, ref typeIndex))
                Console.WriteLine("attribute {0} type {1}", value, typeIndex);

            int infoIndex = 0, groupIndex = 0;
            string materialName = string.Empty;
            CUT_MODE cutMode = CUT_MODE.NO_CUT;
            VMSurface surface;
            while ((surface = controller.getNextSurface(ref infoIndex, ref groupIndex, ref materialName, ref cutMode)) != null)
            {
                // Prints the triangle count and the first corner of the first triangle, together
                // with the material's index as the controller resolves it by name.
                List<Triangle> triangles = controller.getTriangles(surface);
                Console.WriteLine("surface '{0}' info {1} sub-group {2} material {3} index {4} triangles {5} first vertex {6}",
                    surface.name, infoIndex, groupIndex, materialName, controller.getMaterialIndex(materialName), triangles.Count, triangles[0].p1);
            }

            // infoIndex, groupIndex and materialName are carried over from the surface loop and
            // passed again by ref to each getNextStruct call.
            C3dStruct manhole;
            while ((manhole = controller.getNextStruct(ref infoIndex, ref groupIndex, ref materialName)) != null)
                Console.WriteLine("manhole '{0}' network {1} {2} at {3} width {4:0.000} height {5:0.000} bottom {6:0.000} top {7:0.000}",
                    manhole.name, manhole.pipeNetwork.name, manhole.GetType().Name, manhole.centerPoint, manhole.getWidth(), manhole.getHeight(), manhole.elevSump, manhole.elevRim);

            int breaklines = 0;
            // The breaklines returned are only counted, never read.
            while (controller.getNextBreakline(ref infoIndex, ref groupIndex, ref materialName) != null)
                breaklines++;
            Console.WriteLine("breaklines {0}", breaklines);
        }
    }
}
