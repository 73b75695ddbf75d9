using System.Collections.Generic;
using System.Collections.Specialized;
using GeometryGym.Ifc;

namespace IFCoutCommon
{
    public enum IFCVersion { IFC2x2, IFC2x3, IFC2x3_TC1, IFC4, IFC4x3 }

    public enum IFCUnits { Millimetre, Centimetre, Meter, Foot, Inch }

    public enum ExportedPropertyMode { PSET_WITH_REVITALISTID }

    public enum SurfaceType { IFCToruse }

    public class Point3D
    {
        public double X, Y, Z;
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public class PointXYZ
    {
        public double x, y, z;
        public PointXYZ() { }
        public PointXYZ(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    }

    public class VectorXYZ
    {
        public double x, y, z;
        public VectorXYZ() { }
        public VectorXYZ(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    }

    /// <summary>
    /// One part handed over by a plug-in: its primitives, curves and part data.
    /// </summary>
    public class BrepSimpleClone
    {
        public Plant3DPartData _plnt = new Plant3DPartData();
        public List<IFCFlatPlane> _planes = new List<IFCFlatPlane>();
        public List<List<IFCFlatPlane>> _Multiplanes = new List<List<IFCFlatPlane>>();
        public List<IFCSphere> _spheres = new List<IFCSphere>();
        public List<IFCTorus> _toruses = new List<IFCTorus>();
        public List<IFCCone> _cones = new List<IFCCone>();
        public List<IFCHalfCylinder> _halfCylinders = new List<IFCHalfCylinder>();
        public List<IFCCylinder> _cylinders = new List<IFCCylinder>();
        public List<IFCExternalSurface> _externalSurfaces = new List<IFCExternalSurface>();
        public List<CECurve> _curves = new List<CECurve>();
        public List<IFCNurbSurface> _nurbSurfaces = new List<IFCNurbSurface>();
        public List<IFCTessellate> _tesselates = new List<IFCTessellate>();
        public List<CEText> Texts = new List<CEText>();
        public List<List<PointXYZ>> _AllPoints = new List<List<PointXYZ>>();
        public StringCollection entNames;
        public string Name;
        public bool _IsInsulation;
        public int RED, BLUE, GREEN;

        /// <summary>
        /// The ellipse flag and the face count are the plug-in's; nothing here reads them.
        /// </summary>
        public BrepSimpleClone(StringCollection entNames, int iEllipCylinder, string Name, int RED, int BLUE, int GREEN, int _iFaceCount)
        {
            this.entNames = entNames;
            this.Name = Name;
            this.RED = RED;
            this.BLUE = BLUE;
            this.GREEN = GREEN;
        }
    }

    public class CECurve
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public VectorXYZ Normal { get; set; } = new VectorXYZ(0, 0, 1);
        public VectorXYZ Perp { get; set; } = new VectorXYZ(1, 0, 0);
    }

    public class Plant3DPartData : CECurve
    {
        public string PnPGuid { get; set; } = "";
        public string PnPClassName { get; set; } = "";
        public string StructuralName { get; set; } = "";
        public string ExtendedType { get; set; } = "";
        public string RoleDescription { get; set; } = "";
        public bool IsPlant3d { get; set; }
        public bool IsStructural { get; set; }
        public bool IsBlock { get; set; }
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public PointXYZ Origin { get; set; } = new PointXYZ();
        public double InsulationDiameter { get; set; }
        public double Transparency { get; set; }
        public List<Feature> Features { get; set; } = new List<Feature>();
    }

    public class Feature
    {
        public bool IsHole { get; set; }
        public double HoleDimOrXDist { get; set; }
        public double HoleDepthOrYDist { get; set; }
        public PointXYZ Center { get; set; } = new PointXYZ();
        public PointXYZ StartPt { get; set; } = new PointXYZ();
        public PointXYZ EndPt { get; set; } = new PointXYZ();
        public VectorXYZ Normal { get; set; } = new VectorXYZ(0, 0, 1);
        public VectorXYZ Perp { get; set; } = new VectorXYZ(1, 0, 0);
        public string Tag1 { get; set; } = "";
    }

    public class CELine : CECurve
    {
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }

    /// <summary>
    /// Pt1 is the centre, Pt2 and Pt3 the start and end points, counter-clockwise about Normal.
    /// </summary>
    public class CEArc : CECurve
    {
        public PointXYZ Pt1 { get; set; }
        public PointXYZ Pt2 { get; set; }
        public PointXYZ Pt3 { get; set; }
        public double CalculatedRadius { get; set; }
        public double Angle1 { get; set; }
        public double Angle2 { get; set; }
    }

    public class CECircle : CECurve
    {
        public PointXYZ Center { get; set; }
        public double Radius { get; set; }
    }

    public class CEEllipse : CECurve
    {
        public PointXYZ Center { get; set; }
        public PointXYZ MajorAxis { get; set; }
        public PointXYZ MinorAxis { get; set; }
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
    }

    public class CEPolyline : CECurve
    {
        public List<CELine> Lines { get; set; } = new List<CELine>();
        public List<CEArc> Arcs { get; set; } = new List<CEArc>();
    }

    public class CEText
    {
    }

    internal class CEOpening
    {
        public IfcExtrudedAreaSolid OpenSol;
        public VectorXYZ Normal;
        public PointXYZ Center;
        public VectorXYZ Perp;
    }

    public class IFCFlatPlane
    {
        public List<PointXYZ> _points = new List<PointXYZ>();
        public List<int> _indexes = new List<int>();
    }

    public class IFCCylinder
    {
        public bool bIsVoid;
        public double Radius;
        public PointXYZ startPt, endPt;
    }

    /// <summary>
    /// Half a turn at Radius from StartDir (centre to the first end arc's start) about Normal (that
    /// arc's); a reducer is a full turn from Radius at startPt to Radius2 at endPt.
    /// </summary>
    public class IFCHalfCylinder : IFCCylinder
    {
        public VectorXYZ StartDir, Normal;
        public double Radius2;
        public bool IsReducer;
    }

    public class IFCTorus
    {
        public bool bIsVoid, IsLemon, FullTorus;
        public double MajorRadius, MinorRadius, ds21, ds22, Angle;
        public PointXYZ Center;
        public VectorXYZ AxisOfSymmetry, ReferenceAxis;
        public SurfaceType _surfaceType;
    }

    public class IFCSphere
    {
        public bool bIsVoid;
        public double Radius;
        public PointXYZ Center, northPole, southPole;
        public List<PointXYZ> SamplePoints = new List<PointXYZ>();
    }

    /// <summary>
    /// pt4, pt3 and pt1 are the profile (axis along X, radius along Y) from conebase that turns about the axis.
    /// </summary>
    public class IFCCone
    {
        public bool bIsVoid;
        public double Radius, LowerBound, HalfAngle, Length, totalLength, apexLength;
        public VectorXYZ AxisOfSymmetry, ReferenceAxis;
        public PointXYZ Apex, BaseCenter, conebase, pt1, pt3, pt4;
    }

    public class IFCExternalSurface
    {
        public List<PointXYZ> _AllPoints = new List<PointXYZ>();
    }

    public class IFCNurbSurface
    {
    }

    public class IFCTessellate
    {
        public List<List<PointXYZ>> _AllPoints = new List<List<PointXYZ>>();
    }

    public class Translation
    {
        public string Symbol = "", name = "", nativeName = "", dir = "";
    }

    public class LanguageItem
    {
        public int Serial;
        public string English = "", Local = "";
    }

    public static class SteelMemberCode
    {
        // The product's hidden strings are not carried here, so the code they build stays empty.
        public static string Concrete() { return ""; }
        public static string Steel() { return ""; }
        public static string Roof() { return ""; }
        public static string Ceiling(string s) { return s; }
    }
}
