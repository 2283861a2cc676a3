using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

namespace PluginReader
{
    public class VMColor
    {
        public int r = 128;
        public int g = 128;
        public int b = 128;

        /// <summary>
        /// The text material names are built from, e.g. "200,50,50".
        /// </summary>
        public override string ToString()
        {
            return r + "," + g + "," + b;
        }
    }

    public class C3dPoint3d
    {
        public double x;
        public double y;
        public double z;

        public C3dPoint3d(double X, double Y, double Z)
        {
            x = X;
            y = Y;
            z = Z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000};{1:0.000};{2:0.000}", x, y, z);
        }
    }

    public class Triangle
    {
        public C3dPoint3d p1;
        public C3dPoint3d p2;
        public C3dPoint3d p3;
    }

    /// <summary>
    /// IFC files hold no breaklines, so none is ever made; the host only counts them.
    /// </summary>
    public class Breakline
    {
    }

    public class FeatureData
    {
        public NameValueCollection featureData = new NameValueCollection();
    }

    /// <summary>
    /// One IFC object with triangles.
    /// </summary>
    public class VMSurface
    {
        public int index;
        public string ID = string.Empty;
        public string name = string.Empty;
        public string ObjType = string.Empty;
        public string Group = string.Empty;
        public VMColor color = new VMColor();
        public List<Triangle> triangles = new List<Triangle>();
        public List<Breakline> breakLines = new List<Breakline>();
        public FeatureData featureData = new FeatureData();
        public List<int> listAttributeIndex = new List<int>();
    }

    public class PipeNetwork
    {
        public string name = string.Empty;
    }

    /// <summary>
    /// A rectangular manhole; width and height are its plan sizes.
    /// </summary>
    public class C3dStruct
    {
        public string name = string.Empty;
        public PipeNetwork pipeNetwork;
        public C3dPoint3d centerPoint;
        public double elevSump;
        public double elevRim;
        public double width;
        public double height;

        public double getHeight()
        {
            return height;
        }

        public double getWidth()
        {
            return width;
        }
    }

    /// <summary>
    /// A round manhole: width and height are both its diameter.
    /// </summary>
    public class CircleStruct : C3dStruct
    {
    }

    public class IFCConfiguration
    {
        public bool bCreateSubGroups = false;
    }

    public enum IFCAttributeType
    {
        Text,
        Integer,
        Real,
        Boolean
    }

    public class IFCPluginAttributeType
    {
        public string name = string.Empty;
        public IFCAttributeType attributeType = IFCAttributeType.Text;
        public string unit = string.Empty;
    }

    public class IFCAttributeValue
    {
        public string AttributeValue = string.Empty;
        public int AttributeTypeIndex;
    }

    public static class PathUtil
    {
        /// <summary>
        /// The path of toFile relative to the folder that holds fromFile, e.g. "C:\p\a.dwg" and
        /// "C:\p\m\b.ifc" give "m\b.ifc".
        /// </summary>
        public static string RelativePathTo(string fromFile, string toFile)
        {
            Uri relative = new Uri(fromFile).MakeRelativeUri(new Uri(toFile));
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', '\\');
        }
    }
}
