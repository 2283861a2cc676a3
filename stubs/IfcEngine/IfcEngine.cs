// Stand-in for the native IFC engine ("IFCENGINE") that the plug-in's reader calls. No registry
// serves that engine, so this small managed replacement does its part: it reads an IFC file in
// STEP text form (ISO 10303-21) and gives each product with a representation, its colour,
// properties, system and triangles in world coordinates, and the file's length unit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace IfcEngine
{
    public class IfcParseException : Exception
    {
        public IfcParseException(int line, string message) : base("line " + line + ": " + message) { }
    }

    public class IfcProperty
    {
        public string Name;
        public string Value;
        /// <summary>The type of the value as the file names it, e.g. IFCLABEL or IFCREAL.</summary>
        public string ValueType;
        /// <summary>Null when the file gives no unit.</summary>
        public string Unit;
    }

    public class IfcObject
    {
        public string GlobalId;
        public string Name;
        /// <summary>The entity name without "Ifc": IFCWALL gives "Wall".</summary>
        public string TypeName;
        public string ObjectType;
        /// <summary>Name of the IfcSystem the object is assigned to; null when none.</summary>
        public string SystemName;
        /// <summary>Surface colour as red, green, blue from 0 to 255; null when unstyled.</summary>
        public int[] Color;
        public List<IfcProperty> Properties = new List<IfcProperty>();
        /// <summary>Each triangle is nine world coordinates in file units.</summary>
        public List<double[]> Triangles = new List<double[]>();
        public double[] Origin = { 0, 0, 0 };
        /// <summary>Profile of the first extruded solid: "Rectangle", "Circle" or "Polyline"; null when none.</summary>
        public string ProfileKind;
        /// <summary>Rectangle: x and y size; circle: the diameter in both.</summary>
        public double ProfileWidth, ProfileHeight, Depth;
    }

    public class IfcFile
    {
        /// <summary>Metres per length unit of the file.</summary>
        public double LengthUnit = 1;
        public List<IfcObject> Objects = new List<IfcObject>();
        public List<string> Warnings = new List<string>();

        private Dictionary<int, Entity> _entities;

        /// <summary>
        /// Reads the file; a malformed file raises an IfcParseException that names its line.
        /// </summary>
        public static IfcFile Open(string path)
        {
            IfcFile file = new IfcFile();
            file._entities = new StepParser(File.ReadAllText(path)).Parse();
            file.Build();
            return file;
        }

        private Entity Get(object value)
        {
            Entity e;
            StepRef r = value as StepRef;
            return r != null && _entities.TryGetValue(r.Id, out e) ? e : null;
        }

        private IEnumerable<Entity> OfType(string type)
        {
            return _entities.Values.Where(e => e.Type == type);
        }

        private static List<object> List(object value)
        {
            return value as List<object> ?? new List<object>();
        }

        private static double Num(object value)
        {
            return value is double ? (double)value : 0;
        }

        private void Build()
        {
            foreach (Entity assignment in OfType("IFCUNITASSIGNMENT"))
                foreach (Entity unit in List(assignment.Args[0]).Select(Get))
                    if (unit != null && unit.Type == "IFCSIUNIT" && Enum(unit.Args[1]) == "LENGTHUNIT")
                        LengthUnit = Prefix(Enum(unit.Args[2]));

            Dictionary<int, int[]> colors = new Dictionary<int, int[]>();
            foreach (Entity styled in OfType("IFCSTYLEDITEM"))
            {
                int[] color = FindColor(styled.Args[1], 0);
                StepRef item = styled.Args[0] as StepRef;
                if (color != null && item != null) colors[item.Id] = color;
            }

            Dictionary<int, string> systems = new Dictionary<int, string>();
            foreach (Entity rel in OfType("IFCRELASSIGNSTOGROUP"))
            {
                Entity group = Get(rel.Args[6]);
                if (group == null || !group.Type.Contains("SYSTEM")) continue;
                foreach (object o in List(rel.Args[4]))
                    if (o is StepRef) systems[((StepRef)o).Id] = group.Args[2] as string;
            }

            Dictionary<int, List<IfcProperty>> properties = new Dictionary<int, List<IfcProperty>>();
            foreach (Entity rel in OfType("IFCRELDEFINESBYPROPERTIES"))
            {
                Entity set = Get(rel.Args[5]);
                if (set == null || set.Type != "IFCPROPERTYSET") continue;
                List<IfcProperty> props = List(set.Args[4]).Select(Get).Where(p => p != null && p.Type == "IFCPROPERTYSINGLEVALUE").Select(Property).ToList();
                foreach (object o in List(rel.Args[4]))
                {
                    if (!(o is StepRef)) continue;
                    int id = ((StepRef)o).Id;
                    if (!properties.ContainsKey(id)) properties[id] = new List<IfcProperty>();
                    properties[id].AddRange(props);
                }
            }

            foreach (Entity product in _entities.Values)
            {
                Entity shape = product.Args.Count >= 7 ? Get(product.Args[6]) : null;
                if (shape == null || shape.Type != "IFCPRODUCTDEFINITIONSHAPE") continue;

                IfcObject obj = new IfcObject();
                obj.GlobalId = product.Args[0] as string;
                obj.Name = product.Args[2] as string;
                obj.ObjectType = product.Args[4] as string;
                obj.TypeName = product.Type.Length > 3 ? product.Type.Substring(3, 1) + product.Type.Substring(4).ToLowerInvariant() : product.Type;
                systems.TryGetValue(product.Id, out obj.SystemName);
                if (properties.ContainsKey(product.Id)) obj.Properties = properties[product.Id];

                Frame frame = Placement(Get(product.Args[5]));
                obj.Origin = frame.O;
                foreach (Entity representation in List(shape.Args[2]).Select(Get).Where(r => r != null))
                    foreach (Entity item in List(representation.Args[3]).Select(Get).Where(i => i != null))
                    {
                        if (obj.Color == null && colors.ContainsKey(item.Id)) obj.Color = colors[item.Id];
                        if (!AddGeometry(obj, item, frame))
                            Warnings.Add("#" + item.Id + " " + item.Type + ": geometry not supported, object " + obj.GlobalId + " has no triangles from it");
                    }
                Objects.Add(obj);
            }
        }

        private static string Enum(object value)
        {
            StepEnum e = value as StepEnum;
            return e == null ? null : e.Name;
        }

        private static double Prefix(string prefix)
        {
            switch (prefix)
            {
                case "KILO": return 1000;
                case "HECTO": return 100;
                case "DECA": return 10;
                case "DECI": return 0.1;
                case "CENTI": return 0.01;
                case "MILLI": return 0.001;
                case "MICRO": return 1e-6;
                default: return 1;
            }
        }

        private int[] FindColor(object value, int depth)
        {
            foreach (object o in value is List<object> ? (List<object>)value : new List<object> { value })
            {
                Entity e = Get(o);
                if (e == null || depth > 6) continue;
                if (e.Type == "IFCCOLOURRGB")
                    return new[] { (int)Math.Round(Num(e.Args[1]) * 255), (int)Math.Round(Num(e.Args[2]) * 255), (int)Math.Round(Num(e.Args[3]) * 255) };
                foreach (object arg in e.Args)
                {
                    int[] color = FindColor(arg, depth + 1);
                    if (color != null) return color;
                }
            }
            return null;
        }

        private IfcProperty Property(Entity single)
        {
            IfcProperty p = new IfcProperty();
            p.Name = single.Args[0] as string;
            Entity value = single.Args[2] as Entity;
            if (value != null)
            {
                p.ValueType = value.Type;
                object v = value.Args.Count > 0 ? value.Args[0] : null;
                if (v is double) p.Value = ((double)v).ToString(CultureInfo.InvariantCulture);
                else if (v is StepEnum) p.Value = Enum(v) == "T" ? "True" : Enum(v) == "F" ? "False" : "Unknown";
                else p.Value = v as string ?? string.Empty;
            }
            Entity unit = Get(single.Args[3]);
            if (unit != null && unit.Type == "IFCSIUNIT")
                p.Unit = Enum(unit.Args[2]) + Enum(unit.Args[3]);
            else if (unit != null)
                p.Unit = unit.Args[2] as string;
            return p;
        }

        private double[] Point(object value)
        {
            Entity e = Get(value);
            List<object> c = e == null ? new List<object>() : List(e.Args[0]);
            return new[] { c.Count > 0 ? Num(c[0]) : 0, c.Count > 1 ? Num(c[1]) : 0, c.Count > 2 ? Num(c[2]) : 0 };
        }

        private Frame Placement(Entity placement)
        {
            if (placement == null || placement.Type != "IFCLOCALPLACEMENT") return new Frame();
            return Placement(Get(placement.Args[0])).Then(Axis(Get(placement.Args[1])));
        }

        /// <summary>
        /// IfcAxis2Placement3D (Location, Axis, RefDirection) or IfcAxis2Placement2D (Location,
        /// RefDirection).
        /// </summary>
        private Frame Axis(Entity axis)
        {
            Frame f = new Frame();
            if (axis == null) return f;
            f.O = Point(axis.Args[0]);
            bool flat = axis.Type == "IFCAXIS2PLACEMENT2D";
            if (!flat && Get(axis.Args[1]) != null) f.Z = Frame.Unit(Point(axis.Args[1]));
            object refDirection = flat ? axis.Args[1] : axis.Args[2];
            double[] x = Get(refDirection) != null ? Point(refDirection) : new double[] { 1, 0, 0 };
            double d = Frame.Dot(x, f.Z);
            f.X = Frame.Unit(new[] { x[0] - d * f.Z[0], x[1] - d * f.Z[1], x[2] - d * f.Z[2] });
            f.Y = Frame.Cross(f.Z, f.X);
            return f;
        }

        private bool AddGeometry(IfcObject obj, Entity item, Frame frame)
        {
            // Only extruded solids, faceted breps and triangulated face sets give triangles in
            // this stub; any other representation item, such as a mapped item or a boolean result,
            // gives none and only a warning, while a full IFC geometry engine tessellates those
            // items as well.
            switch (item.Type)
            {
                case "IFCEXTRUDEDAREASOLID":
                    return Extrude(obj, item, frame.Then(Axis(Get(item.Args[1]))));
                case "IFCFACETEDBREP":
                    foreach (Entity face in List(Get(item.Args[0]).Args[0]).Select(Get))
                    {
                        Entity bound = List(face.Args[0]).Select(Get).FirstOrDefault(b => b.Type == "IFCFACEOUTERBOUND") ?? Get(List(face.Args[0])[0]);
                        List<double[]> loop = List(Get(bound.Args[0]).Args[0]).Select(p => frame.Apply(Point(p))).ToList();
                        if (Enum(bound.Args[1]) == "F") loop.Reverse();
                        for (int i = 1; i + 1 < loop.Count; i++)
                            obj.Triangles.Add(Triangle(loop[0], loop[i], loop[i + 1]));
                    }
                    return true;
                case "IFCTRIANGULATEDFACESET":
                    List<double[]> coords = List(Get(item.Args[0]).Args[0]).Select(c => List(c).Select(Num).Concat(new double[] { 0, 0, 0 }).Take(3).ToArray()).ToList();
                    foreach (object t in List(item.Args[3]))
                    {
                        List<object> i = List(t);
                        obj.Triangles.Add(Triangle(frame.Apply(coords[(int)Num(i[0]) - 1]), frame.Apply(coords[(int)Num(i[1]) - 1]), frame.Apply(coords[(int)Num(i[2]) - 1])));
                    }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// IfcExtrudedAreaSolid (SweptArea, Position, ExtrudedDirection, Depth) of a rectangle,
        /// circle or closed polyline profile: both caps and the sides.
        /// </summary>
        private bool Extrude(IfcObject obj, Entity solid, Frame frame)
        {
            Entity profile = Get(solid.Args[0]);
            if (profile == null) return false;
            List<double[]> outline = new List<double[]>();
            double width, height;
            switch (profile.Type)
            {
                case "IFCRECTANGLEPROFILEDEF":
                    width = Num(profile.Args[3]);
                    height = Num(profile.Args[4]);
                    outline.Add(new[] { -width / 2, -height / 2 });
                    outline.Add(new[] { width / 2, -height / 2 });
                    outline.Add(new[] { width / 2, height / 2 });
                    outline.Add(new[] { -width / 2, height / 2 });
                    break;
                case "IFCCIRCLEPROFILEDEF":
                    width = height = 2 * Num(profile.Args[3]);
                    for (int i = 0; i < 24; i++)
                        outline.Add(new[] { width / 2 * Math.Cos(i * Math.PI / 12), width / 2 * Math.Sin(i * Math.PI / 12) });
                    break;
                case "IFCARBITRARYCLOSEDPROFILEDEF":
                    Entity curve = Get(profile.Args[2]);
                    if (curve == null || curve.Type != "IFCPOLYLINE") return false;
                    outline = List(curve.Args[0]).Select(p => Point(p)).ToList();
                    if (outline.Count > 1 && outline[0].SequenceEqual(outline[outline.Count - 1])) outline.RemoveAt(outline.Count - 1);
                    width = outline.Max(p => p[0]) - outline.Min(p => p[0]);
                    height = outline.Max(p => p[1]) - outline.Min(p => p[1]);
                    break;
                default:
                    return false;
            }
            if (profile.Type != "IFCARBITRARYCLOSEDPROFILEDEF")
            {
                Frame position = Axis(Get(profile.Args[2]));
                outline = outline.Select(p => position.Apply(new[] { p[0], p[1], 0 })).ToList();
            }
            if (Area(outline) < 0) outline.Reverse();

            double depth = Num(solid.Args[3]);
            double[] direction = Frame.Unit(Point(solid.Args[2]));
            if (obj.ProfileKind == null)
            {
                obj.ProfileKind = profile.Type == "IFCRECTANGLEPROFILEDEF" ? "Rectangle" : profile.Type == "IFCCIRCLEPROFILEDEF" ? "Circle" : "Polyline";
                obj.ProfileWidth = width;
                obj.ProfileHeight = height;
                obj.Depth = depth;
            }
            List<double[]> bottom = outline.Select(p => frame.Apply(new[] { p[0], p[1], 0 })).ToList();
            List<double[]> top = outline.Select(p => frame.Apply(new[] { p[0] + direction[0] * depth, p[1] + direction[1] * depth, direction[2] * depth })).ToList();
            foreach (int[] t in EarClip(outline))
            {
                obj.Triangles.Add(Triangle(bottom[t[0]], bottom[t[2]], bottom[t[1]]));
                obj.Triangles.Add(Triangle(top[t[0]], top[t[1]], top[t[2]]));
            }
            for (int i = 0; i < outline.Count; i++)
            {
                int j = (i + 1) % outline.Count;
                obj.Triangles.Add(Triangle(bottom[i], bottom[j], top[j]));
                obj.Triangles.Add(Triangle(bottom[i], top[j], top[i]));
            }
            return true;
        }

        private static double[] Triangle(double[] a, double[] b, double[] c)
        {
            return new[] { a[0], a[1], a[2], b[0], b[1], b[2], c[0], c[1], c[2] };
        }

        private static double Area(List<double[]> polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                double[] a = polygon[i], b = polygon[(i + 1) % polygon.Count];
                area += a[0] * b[1] - b[0] * a[1];
            }
            return area / 2;
        }

        private static double Turn(double[] a, double[] b, double[] c)
        {
            return (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]);
        }

        /// <summary>
        /// Cuts a counter-clockwise polygon into triangles, one convex corner with no other
        /// vertex inside it at a time, so concave outlines come out right.
        /// </summary>
        private static List<int[]> EarClip(List<double[]> polygon)
        {
            List<int> left = Enumerable.Range(0, polygon.Count).ToList();
            List<int[]> triangles = new List<int[]>();
            bool found = true;
            while (left.Count > 3 && found)
            {
                found = false;
                for (int i = 0; i < left.Count && !found; i++)
                {
                    int a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
                    if (Turn(polygon[a], polygon[b], polygon[c]) <= 0) continue;
                    found = !left.Any(k => k != a && k != b && k != c && Turn(polygon[a], polygon[b], polygon[k]) >= 0
                        && Turn(polygon[b], polygon[c], polygon[k]) >= 0 && Turn(polygon[c], polygon[a], polygon[k]) >= 0);
                    if (!found) continue;
                    triangles.Add(new[] { a, b, c });
                    left.RemoveAt(i);
                }
            }
            if (left.Count == 3) triangles.Add(left.ToArray());
            return triangles;
        }
    }

    /// <summary>A placement: three axes and an origin.</summary>
    internal class Frame
    {
        public double[] X = { 1, 0, 0 }, Y = { 0, 1, 0 }, Z = { 0, 0, 1 }, O = { 0, 0, 0 };

        public double[] Direction(double[] d)
        {
            return new[] { X[0] * d[0] + Y[0] * d[1] + Z[0] * d[2], X[1] * d[0] + Y[1] * d[1] + Z[1] * d[2], X[2] * d[0] + Y[2] * d[1] + Z[2] * d[2] };
        }

        public double[] Apply(double[] p)
        {
            double[] d = Direction(p);
            return new[] { O[0] + d[0], O[1] + d[1], O[2] + d[2] };
        }

        /// <summary>The local frame placed in this one.</summary>
        public Frame Then(Frame local)
        {
            Frame f = new Frame();
            f.X = Direction(local.X);
            f.Y = Direction(local.Y);
            f.Z = Direction(local.Z);
            f.O = Apply(local.O);
            return f;
        }

        public static double Dot(double[] a, double[] b)
        {
            return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        }

        public static double[] Cross(double[] a, double[] b)
        {
            return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }

        public static double[] Unit(double[] a)
        {
            double l = Math.Sqrt(Dot(a, a));
            return l == 0 ? new double[] { 0, 0, 1 } : new[] { a[0] / l, a[1] / l, a[2] / l };
        }
    }

    /// <summary>An instance #Id=TYPE(Args) of the DATA section, or a typed value TYPE(Args).</summary>
    internal class Entity
    {
        public int Id;
        public string Type;
        public List<object> Args;
    }

    internal class StepRef
    {
        public int Id;
    }

    internal class StepEnum
    {
        public string Name;
    }

    /// <summary>
    /// Reads the DATA section of a STEP file. Values are strings, doubles, StepEnum (.X.),
    /// StepRef (#n), lists, typed values (Entity) and null for $ and *.
    /// </summary>
    internal class StepParser
    {
        private readonly string _text;
        private int _pos;
        private int _line = 1;

        public StepParser(string text)
        {
            _text = text;
        }

        private IfcParseException Error(string message)
        {
            return new IfcParseException(_line, message);
        }

        private char Peek()
        {
            Skip();
            if (_pos >= _text.Length) throw Error("unexpected end of file");
            return _text[_pos];
        }

        private void Expect(char c)
        {
            if (Peek() != c) throw Error("'" + c + "' expected, found '" + _text[_pos] + "'");
            _pos++;
        }

        private void Skip()
        {
            while (_pos < _text.Length)
            {
                if (_text[_pos] == '\n') _line++;
                if (char.IsWhiteSpace(_text[_pos])) _pos++;
                else if (string.CompareOrdinal(_text, _pos, "/*", 0, 2) == 0)
                {
                    int end = _text.IndexOf("*/", _pos + 2, StringComparison.Ordinal);
                    if (end < 0) throw Error("comment not closed");
                    for (; _pos < end + 2; _pos++) if (_text[_pos] == '\n') _line++;
                }
                else break;
            }
        }

        private string Word()
        {
            Skip();
            int start = _pos;
            while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_' || _text[_pos] == '-')) _pos++;
            return _text.Substring(start, _pos - start).ToUpperInvariant();
        }

        public Dictionary<int, Entity> Parse()
        {
            Dictionary<int, Entity> entities = new Dictionary<int, Entity>();
            if (Word() != "ISO-10303-21") throw Error("not an ISO 10303-21 file");
            Expect(';');
            for (string word = Word(); word != "DATA"; word = Word())
            {
                if (word.Length == 0) throw Error("DATA section expected");
                if (Peek() == '(') List();
                Expect(';');
            }
            Expect(';');
            while (Peek() == '#')
            {
                _pos++;
                Entity entity = new Entity();
                int line = _line;
                if (!int.TryParse(Word(), out entity.Id)) throw Error("instance number expected");
                Expect('=');
                // Word() gives the empty type of a complex instance #n=(...).
                entity.Type = Word();
                entity.Args = List();
                Expect(';');
                if (entities.ContainsKey(entity.Id)) throw new IfcParseException(line, "#" + entity.Id + " defined twice");
                entities[entity.Id] = entity;
            }
            if (Word() != "ENDSEC") throw Error("instance or ENDSEC expected");
            return entities;
        }

        private List<object> List()
        {
            List<object> list = new List<object>();
            Expect('(');
            if (Peek() == ')')
            {
                _pos++;
                return list;
            }
            while (true)
            {
                list.Add(Value());
                if (Peek() == ')') break;
                Expect(',');
            }
            _pos++;
            return list;
        }

        private object Value()
        {
            char c = Peek();
            switch (c)
            {
                case '$':
                case '*':
                    _pos++;
                    return null;
                case '(':
                    return List();
                case '#':
                    _pos++;
                    StepRef r = new StepRef();
                    if (!int.TryParse(Word(), out r.Id)) throw Error("instance number expected");
                    return r;
                case '.':
                    int end = _text.IndexOf('.', _pos + 1);
                    if (end < 0) throw Error("enumeration not closed");
                    StepEnum e = new StepEnum { Name = _text.Substring(_pos + 1, end - _pos - 1) };
                    _pos = end + 1;
                    return e;
                case '\'':
                    StringBuilder s = new StringBuilder();
                    for (_pos++; ; _pos++)
                    {
                        if (_pos >= _text.Length) throw Error("string not closed");
                        if (_text[_pos] == '\'' && (_pos + 1 >= _text.Length || _text[_pos + 1] != '\'')) break;
                        if (_text[_pos] == '\'') _pos++;
                        s.Append(_text[_pos]);
                    }
                    _pos++;
                    return s.ToString();
            }
            if (char.IsDigit(c) || c == '-' || c == '+')
            {
                int start = _pos;
                while (_pos < _text.Length && "0123456789.eE+-".IndexOf(_text[_pos]) >= 0) _pos++;
                double d;
                if (!double.TryParse(_text.Substring(start, _pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw Error("bad number '" + _text.Substring(start, _pos - start) + "'");
                return d;
            }
            if (char.IsLetter(c))
                return new Entity { Type = Word(), Args = List() };
            throw Error("unexpected '" + c + "'");
        }
    }
}
