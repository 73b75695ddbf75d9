using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace IFCout_Cloud_AS
{
    /// <summary>
    /// Geometry records the exploder output and the Advance Steel bodies are parsed into; the cast
    /// in BrepSimpleClone turns them into the IFCoutCommon ones.
    /// </summary>
    public class PointXYZ
    {
        public double x, y, z;
        /// <summary>
        /// Fields are public and mutable. Copying a PointXYZ reference shares the same point.
        /// </summary>
        public PointXYZ(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    }

    public class VectorXYZ
    {
        public double x, y, z;
        /// <summary>
        /// The parameterless constructor leaves all three components at 0.
        /// </summary>
        public VectorXYZ() { }
        public VectorXYZ(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    }

    public enum SurfaceType { Plane, Sphere, Cylinder, HalfCylinder, Cone, Torus }

    public enum eFilletTypes { kFilletStraight, kFilletConcav, kFilletConvex }

    public enum ReleaseVersion { IFC4, IFC2x3_TC1, IFC2x2 }

    public class IFCSurface
    {
        public SurfaceType _surfaceType;
        /// <summary>
        /// _surfaceType selects the subclass the surface is read as.
        /// </summary>
        public bool bIsVoid;
    }

    public class IFCFlatPlane : IFCSurface
    {
        /// <summary>
        /// Every list field in these records starts empty rather than null. Callers can add without
        /// a check unless a field is reassigned.
        /// </summary>
        public List<PointXYZ> _points = new List<PointXYZ>();
        /// <summary>
        /// Hole loops of the face, one point list each.
        /// </summary>
        public List<List<PointXYZ>> _innerpoints = new List<List<PointXYZ>>();
        public List<int> _indexes = new List<int>();
    }

    public class IFCSphere : IFCSurface
    {
        public Point3d Center, northPole, southPole;
        public double Radius;
    }

    public class IFCCylinder : IFCSurface
    {
        public Point3d startPt, endPt;
        public double Radius;
    }

    /// <summary>
    /// Two end arcs (or end circles for an eccentric reducer).
    /// </summary>
    public class IFCHalfCylinder : IFCSurface
    {
        public List<Curve3d> _curves = new List<Curve3d>();
        public bool _isReducer;
    }

    public class IFCCone : IFCSurface
    {
        public Point3d BaseCenter, Apex;
        public double HalfAngle, LowerBound, Radius, Length;
        public Vector3d AxisOfSymmetry, ReferenceAxis;
    }

    public class IFCTorus : IFCSurface
    {
        public Point3d Center;
        public double ds21, ds22, MajorRadius, MinorRadius, Angle;
        public Vector3d AxisOfSymmetry, ReferenceAxis;
        public bool IsLemon, FullTorus;
    }

    public class IFCTessellate
    {
        /// <summary>
        /// There is one point list per tessellated piece.
        /// </summary>
        public List<List<Point3d>> _AllPoints = new List<List<Point3d>>();
    }

    public class IFCExternalSurface
    {
        public List<PointXYZ> _AllPoints = new List<PointXYZ>();
    }

    public class IFCNurbSurface
    {
        public int degreeInU, degreeInV, numControlPointsInU, numControlPointsInV;
        /// <summary>
        /// A full control net holds numControlPointsInU × numControlPointsInV points, so 4 × 3
        /// gives 12.
        /// </summary>
        public List<Point3d> ControlPoints = new List<Point3d>();
        public List<double> uKnots = new List<double>(), vKnots = new List<double>(), weights = new List<double>();
        public List<CELine> lineCurves = new List<CELine>();
        public List<CECircle> circleCurves = new List<CECircle>();
        public List<CEArc> arcleCurves = new List<CEArc>();
        public List<CEEllipse> ellipsCurves = new List<CEEllipse>();
        public List<IFCNurbCurve> nurbCurves = new List<IFCNurbCurve>();
    }

    public class IFCNurbCurve
    {
        public int degree;
        public List<Point3d> ControlPoints = new List<Point3d>();
        public List<double> uKnots = new List<double>(), weights = new List<double>();
        public Point3d StartPt, EndPt;
    }

    public class CELine : CECurve
    {
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }

    /// <summary>
    /// Pt1 is the centre, Pt2 and Pt3 the start and end points.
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

    /// <summary>
    /// Lines and arcs are kept in separate lists, so this type does not record the order in which
    /// they alternate along the polyline.
    /// </summary>
    public class CEPolyline : CECurve
    {
        public List<CELine> Lines { get; set; } = new List<CELine>();
        public List<CEArc> Arcs { get; set; } = new List<CEArc>();
    }

    /// <summary>
    /// Normal holds the text direction.
    /// </summary>
    public class CEText : CECurve
    {
        public PointXYZ Point { get; set; }
        public double rotation { get; set; }
        public double height { get; set; }
        /// <summary>
        /// Text starts as "" so an unset label is never null.
        /// </summary>
        public string Text { get; set; } = "";
    }
}
