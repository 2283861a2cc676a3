/*
 * Opens an IFC file once through the IfcEngine library and keeps it, then on each ReadIFCFile call
 * clears and rebuilds its public lists: triangle surfaces with colours and attributes, and
 * manholes gathered into named pipe networks. InitWorkingPath followed by Init resolves a relative
 * file path before reading. Every vertex and manhole origin passes through Transform, so changing
 * mPosition, mRotation or mScale and reading again rebuilds the geometry without parsing again.
 * Progress goes out through OnReaderEventMessage, and errors collect in errorLog. The sort methods
 * reorder surfaces and renumber their indexes, and CleanData drops the parsed file so the next
 * read parses again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IfcEngine;

namespace PluginReader
{
    /// <summary>
    /// Reads an IFC file through the IFC engine into the surfaces, manholes, colours and
    /// attributes that the controller hands to the host.
    /// </summary>
    public class Reader
    {
        public delegate void readerEventMessage(int mode, int value, string message);

        /// <summary>
        /// Mode 1 sets the maximum to the number of objects, mode 2 adds one step per object.
        /// </summary>
        public event readerEventMessage OnReaderEventMessage;

        /// <summary>
        /// The controller's translation table; a key with no entry is shown as it is.
        /// </summary>
        public static Dictionary<string, string> translations = new Dictionary<string, string>();

        /// <summary>
        /// The path of the host's open design file, which the host sets; empty when there is none.
        /// </summary>
        public static string currentWDGName = string.Empty;

        /// <summary>
        /// Init may replace this with the path joined to the working path.
        /// </summary>
        public string _filePath = string.Empty;
        private string _workingPath = string.Empty;
        /// <summary>
        /// Null until ReadIFCFile opens the file; CleanData sets it back to null.
        /// </summary>
        private IfcFile _file = null;

        /// <summary>
        /// While true the parsed file is kept; clearing it makes the next ReadIFCFile parse again.
        /// </summary>
        public bool isRead = false;

        /// <summary>
        /// Added last in Transform, after scaling and rotation, so it is in output units.
        /// </summary>
        public C3dPoint3d mPosition = new C3dPoint3d(0, 0, 0);
        /// <summary>Radians about x, y and z.</summary>
        public C3dPoint3d mRotation = new C3dPoint3d(0, 0, 0);
        /// <summary>
        /// Per-axis factors applied first; AddStruct also uses x for a manhole's width and y for
        /// its height.
        /// </summary>
        public C3dPoint3d mScale = new C3dPoint3d(1, 1, 1);

        /// <summary>
        /// Each surface's index equals its position here; SortByGroup renumbers after reordering.
        /// </summary>
        public List<VMSurface> surfaces = new List<VMSurface>();
        /// <summary>One colour per key ObjType + "-" + colour, the name Model.getNextMesh builds.</summary>
        public Dictionary<string, VMColor> newcolors = new Dictionary<string, VMColor>();
        /// <summary>
        /// One entry per distinct property name, in first-seen order; values refer to it by
        /// position.
        /// </summary>
        public List<IFCPluginAttributeType> ListIFCAttributeType = new List<IFCPluginAttributeType>();
        /// <summary>
        /// One entry per property per surface; surface.listAttributeIndex holds positions into this
        /// list.
        /// </summary>
        public List<IFCAttributeValue> ListIFCAttributeValue = new List<IFCAttributeValue>();
        public List<C3dStruct> structs = new List<C3dStruct>();
        public List<PipeNetwork> pipeNetworks = new List<PipeNetwork>();
        /// <summary>
        /// Emptied only when a fresh parse starts, so Init and engine-check messages stay until
        /// then.
        /// </summary>
        public StringBuilder errorLog = new StringBuilder();

        public Reader(string filePath)
        {
            _filePath = filePath;
        }

        public static string GetCurrentWDGName()
        {
            return currentWDGName;
        }

        private static string Translate(string key)
        {
            string text;
            // A null table or a missing key returns the key itself.
            return translations != null && translations.TryGetValue(key, out text) ? text : key;
        }

        private void Message(int mode, int value, string message)
        {
            if (OnReaderEventMessage != null)
                OnReaderEventMessage(mode, value, message);
        }

        public void LogError(string message)
        {
            errorLog.AppendLine(message);
        }

        public void InitWorkingPath(string path)
        {
            _workingPath = path;
        }

        /// <summary>
        /// Resolves a relative file path against the working path; false for an empty path.
        /// </summary>
        public bool Init()
        {
            if (string.IsNullOrEmpty(_filePath))
            {
                LogError(Translate("No IFC file is given."));
                return false;
            }
            // Backslashes are normalised only for the rooted test, so "m\b.ifc" with working path
            // "C:\p" becomes "C:\p\m\b.ifc"; with no working path the path stays as given.
            if (!Path.IsPathRooted(_filePath.Replace('\\', Path.DirectorySeparatorChar)) && _workingPath.Length > 0)
                _filePath = Path.Combine(_workingPath, _filePath);
            return true;
        }

        /// <summary>
        /// Parses the file once, then builds the surfaces and manholes anew with the current
        /// transform: file units to metres when autoScale, then scale, rotation about x, y and z,
        /// and position.
        /// </summary>
        public bool ReadIFCFile(string engine, bool autoScale)
        {
            // The match is case-sensitive.
            if (engine != "IFCENGINE")
            {
                LogError(Translate("Unknown IFC engine:") + " " + engine);
                return false;
            }
            if (!isRead)
            {
                errorLog.Length = 0;
                try
                {
                    _file = IfcFile.Open(_filePath);
                }
                catch (Exception e)
                {
                    // isRead stays false, so the next call tries to open the file again.
                    LogError(_filePath + ": " + e.Message);
                    return false;
                }
                foreach (string warning in _file.Warnings)
                    LogError(warning);
                isRead = true;
            }

            // Without clearing, each read with a new transform would append duplicates.
            ClearItems();

            // With autoScale off, coordinates stay in file units; on, a LengthUnit of 0.001 turns
            // 2500 into 2.5 before scaling.
            double unit = autoScale ? _file.LengthUnit : 1;
            // Mode 1 sets the progress maximum; each object then adds one step.
            Message(1, _file.Objects.Count, Translate("Reading IFC objects"));
            foreach (IfcObject o in _file.Objects)
            {
                Message(2, 1, o.Name);
                // Each triangle is nine doubles, three points at offsets 0, 3 and 6, flattened so
                // every consecutive triple forms one triangle.
                List<C3dPoint3d> points = o.Triangles.SelectMany(t => new[] { Transform(t, 0, unit), Transform(t, 3, unit), Transform(t, 6, unit) }).ToList();
                // Chambers become manholes even without triangles; other objects with no triangles
                // are dropped.
                if (string.Equals(o.TypeName, "DistributionChamberElement", StringComparison.OrdinalIgnoreCase))
                    AddStruct(o, points, unit);
                else if (points.Count > 0)
                    AddSurface(o, points);
            }
            return true;
        }

        private C3dPoint3d Transform(double[] p, int offset, double unit)
        {
            double x = p[offset] * unit * mScale.x, y = p[offset + 1] * unit * mScale.y, z = p[offset + 2] * unit * mScale.z;
            // Rotates about x, then y, then z; with rotation z of π/2 the point (1,0,0) becomes
            // (0,1,0).
            double c = Math.Cos(mRotation.x), s = Math.Sin(mRotation.x), t;
            t = y * c - z * s; z = y * s + z * c; y = t;
            c = Math.Cos(mRotation.y); s = Math.Sin(mRotation.y);
            t = x * c + z * s; z = z * c - x * s; x = t;
            c = Math.Cos(mRotation.z); s = Math.Sin(mRotation.z);
            t = x * c - y * s; y = x * s + y * c; x = t;
            return new C3dPoint3d(x + mPosition.x, y + mPosition.y, z + mPosition.z);
        }

        private void AddSurface(IfcObject o, List<C3dPoint3d> points)
        {
            VMSurface surface = new VMSurface();
            surface.index = surfaces.Count;
            surface.ID = o.GlobalId ?? string.Empty;
            surface.name = o.Name ?? string.Empty;
            surface.ObjType = o.TypeName;
            surface.Group = o.TypeName;
            // An object without a colour keeps the default grey 128,128,128.
            if (o.Color != null)
            {
                surface.color.r = o.Color[0];
                surface.color.g = o.Color[1];
                surface.color.b = o.Color[2];
            }
            // The bound skips a trailing partial triple.
            for (int i = 0; i + 2 < points.Count; i += 3)
                surface.triangles.Add(new Triangle { p1 = points[i], p2 = points[i + 1], p3 = points[i + 2] });

            // For example "Wall-200,50,50"; surfaces sharing type and colour share one entry.
            string key = surface.ObjType + "-" + surface.color.ToString();
            if (!newcolors.ContainsKey(key))
                newcolors.Add(key, surface.color);

            foreach (IfcProperty p in o.Properties)
            {
                // NameValueCollection joins repeated names into one comma-separated value.
                surface.featureData.featureData.Add(p.Name, p.Value);
                // A name's type and unit are fixed by its first occurrence; later differing types
                // are not recorded.
                int type = ListIFCAttributeType.FindIndex(a => a.name == p.Name);
                if (type < 0)
                {
                    ListIFCAttributeType.Add(new IFCPluginAttributeType { name = p.Name, attributeType = Kind(p.ValueType), unit = p.Unit ?? string.Empty });
                    type = ListIFCAttributeType.Count - 1;
                }
                // The position the value is about to take in ListIFCAttributeValue.
                surface.listAttributeIndex.Add(ListIFCAttributeValue.Count);
                ListIFCAttributeValue.Add(new IFCAttributeValue { AttributeValue = p.Value, AttributeTypeIndex = type });
            }
            surfaces.Add(surface);
        }

        private static IFCAttributeType Kind(string valueType)
        {
            switch (valueType)
            {
                case "IFCBOOLEAN":
                case "IFCLOGICAL":
                    return IFCAttributeType.Boolean;
                case "IFCINTEGER":
                case "IFCCOUNTMEASURE":
                    return IFCAttributeType.Integer;
                case "IFCREAL":
                    return IFCAttributeType.Real;
                default:
                    // Any other measure, e.g. "IFCLENGTHMEASURE", counts as Real; null and all
                    // other types are Text.
                    return valueType != null && valueType.EndsWith("MEASURE") ? IFCAttributeType.Real : IFCAttributeType.Text;
            }
        }

        /// <summary>
        /// A manhole: round for a circle profile, else rectangular, in the network of its system.
        /// </summary>
        private void AddStruct(IfcObject o, List<C3dPoint3d> points, double unit)
        {
            // The "Circle" match is case-sensitive; any other profile gives a rectangle.
            C3dStruct manhole = o.ProfileKind == "Circle" ? new CircleStruct() : new C3dStruct();
            manhole.width = o.ProfileWidth * unit * mScale.x;
            // A round manhole's height is its diameter, scaled by x like the width.
            manhole.height = o.ProfileKind == "Circle" ? manhole.width : o.ProfileHeight * unit * mScale.y;
            manhole.name = o.Name ?? string.Empty;
            manhole.centerPoint = Transform(o.Origin, 0, unit);
            // Sump and rim are the lowest and highest transformed vertex; without triangles both
            // take the centre's height.
            manhole.elevSump = points.Count > 0 ? points.Min(p => p.z) : manhole.centerPoint.z;
            manhole.elevRim = points.Count > 0 ? points.Max(p => p.z) : manhole.centerPoint.z;

            // Objects without a system share the translated default network; networks are matched
            // by exact name, so each name gets one.
            string network = o.SystemName ?? Translate("Pipe Network");
            manhole.pipeNetwork = pipeNetworks.Find(n => n.name == network);
            if (manhole.pipeNetwork == null)
            {
                manhole.pipeNetwork = new PipeNetwork { name = network };
                pipeNetworks.Add(manhole.pipeNetwork);
            }
            structs.Add(manhole);
        }

        public void SortGroupByObjectType()
        {
            foreach (VMSurface surface in surfaces)
                surface.Group = surface.ObjType;
            SortByGroup();
        }

        /// <summary>
        /// Groups by the value of the named property; objects without it go to the empty group.
        /// </summary>
        public void SortGroupByProperties(string name)
        {
            foreach (VMSurface surface in surfaces)
                surface.Group = surface.featureData.featureData[name] ?? string.Empty;
            SortByGroup();
        }

        private void SortByGroup()
        {
            // OrderBy is stable, so read order is kept within a group; ordinal order puts "B"
            // before "a".
            surfaces = surfaces.OrderBy(s => s.Group, StringComparer.Ordinal).ToList();
            for (int i = 0; i < surfaces.Count; i++)
                surfaces[i].index = i;
        }

        public List<string> ListProperties()
        {
            // Distinct property names from every surface read, in ordinal order.
            return ListIFCAttributeType.Select(a => a.name).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        private void ClearItems()
        {
            // The parsed file and isRead stay, so the next read rebuilds without parsing.
            surfaces.Clear();
            newcolors.Clear();
            ListIFCAttributeType.Clear();
            ListIFCAttributeValue.Clear();
            structs.Clear();
            pipeNetworks.Clear();
        }

        public void CleanData()
        {
            ClearItems();
            _file = null;
            isRead = false;
        }
    }
}
