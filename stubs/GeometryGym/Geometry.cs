// Stand-in for GeometryGym.Ifc geometry entities: only the constructors and members IFCoutCommon calls.
using System.Collections.Generic;
using System.Linq;

namespace GeometryGym.Ifc
{
    public enum IfcBooleanOperator { UNION, DIFFERENCE }
    public enum IfcTrimmingPreference { CARTESIAN, PARAMETER }
    public enum ShapeRepresentationType { Brep, CSG, Curve3D, GeometricCurveSet, SurfaceModel, SweptSolid, AdvancedBrep }

    public interface IfcBooleanOperand { }
    public interface IfcGeometricSetSelect { }
    public interface IfcShell { }

    public abstract class IfcGeometricRepresentationItem : BaseClassIfc
    {
        protected IfcGeometricRepresentationItem(DatabaseIfc db) : base(db) { }
    }

    public class IfcCartesianPoint : IfcGeometricRepresentationItem
    {
        readonly double[] _xyz;
        public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) : base(db) { _xyz = new[] { x, y, z }; }
        public IfcCartesianPoint(DatabaseIfc db, double x, double y) : base(db) { _xyz = new[] { x, y }; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _xyz }; }
    }

    public class IfcDirection : IfcGeometricRepresentationItem
    {
        readonly double[] _xyz;
        public IfcDirection(DatabaseIfc db, double x, double y, double z) : base(db) { _xyz = new[] { x, y, z }; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _xyz }; }
    }

    public class IfcAxis2Placement3D : IfcGeometricRepresentationItem
    {
        readonly IfcCartesianPoint _location;
        readonly IfcDirection _refDirection;
        public IfcDirection Axis { get; set; }
        public IfcAxis2Placement3D(IfcCartesianPoint location) : base(location.Database) { _location = location; }
        public IfcAxis2Placement3D(IfcCartesianPoint location, IfcDirection axis, IfcDirection refDirection) : this(location) { Axis = axis; _refDirection = refDirection; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _location, Axis, _refDirection }; }
    }

    public class IfcPolyLoop : IfcGeometricRepresentationItem
    {
        readonly List<IfcCartesianPoint> _points;
        public IfcPolyLoop(List<IfcCartesianPoint> points) : base(points[0].Database) { _points = points; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _points }; }
    }

    public class IfcFaceOuterBound : BaseClassIfc
    {
        readonly IfcPolyLoop _loop;
        readonly bool _orientation;
        public IfcFaceOuterBound(IfcPolyLoop loop, bool orientation) : base(loop.Database) { _loop = loop; _orientation = orientation; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _loop, _orientation }; }
    }

    public class IfcFace : BaseClassIfc
    {
        readonly IfcFaceOuterBound _bound;
        public IfcFace(IfcFaceOuterBound bound) : base(bound.Database) { _bound = bound; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { new[] { _bound } }; }
    }

    public class IfcAdvancedFace : IfcFace
    {
        /// <summary>
        /// The only constructor is private, so no advanced face can be made here and
        /// IfcAdvancedBrep cannot be given any faces. GeometryGym's IfcAdvancedFace has public
        /// constructors taking bounds and a face surface.
        /// </summary>
        IfcAdvancedFace() : base(null) { }
    }

    public class IfcClosedShell : BaseClassIfc, IfcShell
    {
        readonly List<IfcFace> _faces;
        public IfcClosedShell(List<IfcFace> faces) : base(faces[0].Database) { _faces = faces; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _faces }; }
    }

    public class IfcOpenShell : IfcClosedShell
    {
        /// <summary>
        /// Here IfcOpenShell derives from IfcClosedShell, so an open shell is accepted wherever a
        /// closed one is, such as an IfcFacetedBrep's outer shell. In GeometryGym and the IFC
        /// schema the two are separate subtypes of IfcConnectedFaceSet.
        /// </summary>
        public IfcOpenShell(List<IfcFace> faces) : base(faces) { }
    }

    public abstract class IfcSolidModel : IfcGeometricRepresentationItem, IfcBooleanOperand
    {
        protected IfcSolidModel(DatabaseIfc db) : base(db) { }
    }

    public class IfcFacetedBrep : IfcSolidModel
    {
        readonly IfcClosedShell _outer;
        public IfcFacetedBrep(IfcClosedShell outer) : base(outer.Database) { _outer = outer; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _outer }; }
    }

    public class IfcAdvancedBrep : IfcSolidModel
    {
        readonly IfcClosedShell _outer;
        public IfcAdvancedBrep(List<IfcAdvancedFace> faces) : base(faces[0].Database) { _outer = new IfcClosedShell(faces.ConvertAll(f => (IfcFace)f)); }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _outer }; }
    }

    public class IfcShellBasedSurfaceModel : IfcGeometricRepresentationItem
    {
        readonly List<IfcShell> _shells;
        public IfcShellBasedSurfaceModel(List<IfcShell> shells) : base(((BaseClassIfc)shells[0]).Database) { _shells = shells; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _shells }; }
    }

    public class IfcBooleanResult : IfcGeometricRepresentationItem, IfcBooleanOperand
    {
        readonly IfcBooleanOperator _op;
        readonly IfcBooleanOperand _first, _second;
        public IfcBooleanResult(IfcBooleanOperator op, IfcBooleanOperand first, IfcBooleanOperand second) : base(((BaseClassIfc)first).Database)
        { _op = op; _first = first; _second = second; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _op, _first, _second }; }
    }

    public abstract class IfcCurve : IfcGeometricRepresentationItem, IfcGeometricSetSelect
    {
        protected IfcCurve(DatabaseIfc db) : base(db) { }
    }

    public class IfcPolyline : IfcCurve
    {
        readonly IfcCartesianPoint[] _points;
        public IfcPolyline(IfcCartesianPoint start, IfcCartesianPoint end) : base(start.Database) { _points = new[] { start, end }; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _points }; }
    }

    public class IfcCircle : IfcCurve
    {
        public IfcAxis2Placement3D Position { get; set; }
        readonly double _radius;
        public IfcCircle(IfcAxis2Placement3D position, double radius) : base(position.Database) { Position = position; _radius = radius; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { Position, _radius }; }
    }

    public class IfcEllipse : IfcCurve
    {
        readonly IfcAxis2Placement3D _position;
        readonly double _semiAxis1, _semiAxis2;
        public IfcEllipse(IfcAxis2Placement3D position, double semiAxis1, double semiAxis2) : base(position.Database)
        { _position = position; _semiAxis1 = semiAxis1; _semiAxis2 = semiAxis2; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _position, _semiAxis1, _semiAxis2 }; }
    }

    public class IfcTrimmingSelect
    {
        internal readonly IfcCartesianPoint Point;
        /// <summary>
        /// Holds only a Cartesian point, so every trim is written as a point. GeometryGym's
        /// IfcTrimmingSelect can also carry a parameter value.
        /// </summary>
        public IfcTrimmingSelect(IfcCartesianPoint point) { Point = point; }
    }

    public class IfcTrimmedCurve : IfcCurve
    {
        readonly IfcCurve _basis;
        readonly IfcTrimmingSelect _trim1, _trim2;
        readonly IfcTrimmingPreference _preference;
        public bool SenseAgreement { get; }
        public IfcTrimmedCurve(IfcCurve basis, IfcTrimmingSelect trim1, IfcTrimmingSelect trim2, bool senseAgreement, IfcTrimmingPreference preference) : base(basis.Database)
        { _basis = basis; _trim1 = trim1; _trim2 = trim2; SenseAgreement = senseAgreement; _preference = preference; }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return new object[] { _basis, new[] { _trim1.Point }, new[] { _trim2.Point }, SenseAgreement, _preference }; }
    }

    public class IfcGeometricSet : IfcGeometricRepresentationItem
    {
        readonly List<IfcGeometricSetSelect> _elements;
        public IfcGeometricSet(List<IfcGeometricSetSelect> elements) : base(((BaseClassIfc)elements[0]).Database) { _elements = elements; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _elements }; }
    }

    public abstract class IfcProfileDef : BaseClassIfc
    {
        protected readonly string _name;
        protected IfcProfileDef(DatabaseIfc db, string name) : base(db) { _name = name; }
    }

    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        readonly IfcCurve _curve;
        public IfcArbitraryClosedProfileDef(string name, IfcCurve curve) : base(curve.Database, name) { _curve = curve; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { new Raw(".AREA."), _name, _curve }; }
    }

    public class IfcCircleProfileDef : IfcProfileDef
    {
        readonly double _radius;
        public IfcCircleProfileDef(DatabaseIfc db, string name, double radius) : base(db, name) { _radius = radius; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { new Raw(".AREA."), _name, null, _radius }; }
    }

    public class IfcExtrudedAreaSolid : IfcSolidModel
    {
        readonly IfcProfileDef _profile;
        readonly IfcAxis2Placement3D _position;
        readonly IfcDirection _direction;
        readonly double _depth;
        public IfcExtrudedAreaSolid(IfcProfileDef profile, IfcAxis2Placement3D position, IfcDirection direction, double depth) : base(profile.Database)
        { _profile = profile; _position = position; _direction = direction; _depth = depth; }
        public IfcExtrudedAreaSolid(IfcProfileDef profile, double depth) : this(profile, null, new IfcDirection(profile.Database, 0, 0, 1), depth) { }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _profile, _position, _direction, _depth }; }
    }

    public class IfcShapeRepresentation : BaseClassIfc
    {
        readonly IfcGeometricRepresentationItem _item;
        readonly ShapeRepresentationType _type;
        public IfcShapeRepresentation(IfcGeometricRepresentationItem item, ShapeRepresentationType type) : base(item.Database)
        { _item = item; _type = type; item.Database.GetContext(); }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return new object[] { Database.GetContext(), "Body", _type.ToString(), new[] { _item } }; }
    }

    public class IfcColourRgb : BaseClassIfc
    {
        readonly double _red, _green, _blue;
        public IfcColourRgb(DatabaseIfc db, double red, double green, double blue) : base(db) { _red = red; _green = green; _blue = blue; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { null, _red, _green, _blue }; }
    }

    /// <summary>Attributes in the same order in IFC2X3, IFC4 and IFC4X3 (Transparency is Shading's from IFC4).</summary>
    public class IfcSurfaceStyleRendering : BaseClassIfc
    {
        readonly IfcColourRgb _colour;
        readonly double _transparency;
        public IfcSurfaceStyleRendering(IfcColourRgb colour, double transparency) : base(colour.Database) { _colour = colour; _transparency = transparency; }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return new object[] { _colour, _transparency, null, null, null, null, null, null, new Raw(".NOTDEFINED.") }; }
    }

    public class IfcSurfaceStyle : BaseClassIfc
    {
        readonly IfcSurfaceStyleRendering _rendering;
        public IfcSurfaceStyle(IfcSurfaceStyleRendering rendering) : base(rendering.Database) { _rendering = rendering; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { null, new Raw(".BOTH."), new[] { _rendering } }; }
    }

    /// <summary>IFC2X3 styles an item only through an IfcPresentationStyleAssignment.</summary>
    public class IfcStyledItem : BaseClassIfc
    {
        readonly IfcGeometricRepresentationItem _item;
        readonly BaseClassIfc _style;
        public IfcStyledItem(IfcGeometricRepresentationItem item, IfcSurfaceStyle style) : base(item.Database)
        {
            _item = item;
            _style = Database.Release == ReleaseVersion.IFC2x3 ? Database.Ent("IfcPresentationStyleAssignment", (object)new[] { style }) : style;
        }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _item, new[] { _style }, null }; }
    }

    public class IfcProductDefinitionShape : BaseClassIfc
    {
        readonly List<IfcShapeRepresentation> _reps;
        public IfcProductDefinitionShape(List<IfcShapeRepresentation> reps) : base(reps[0].Database) { _reps = reps; }
        public IfcProductDefinitionShape(IfcShapeRepresentation rep) : this(new List<IfcShapeRepresentation> { rep }) { }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { null, null, _reps }; }
    }

    public abstract class IfcObjectPlacement : BaseClassIfc
    {
        protected IfcObjectPlacement(DatabaseIfc db) : base(db) { }
    }

    public class IfcLocalPlacement : IfcObjectPlacement
    {
        readonly IfcAxis2Placement3D _placement;
        public IfcLocalPlacement(IfcAxis2Placement3D placement) : base(placement.Database) { _placement = placement; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { null, _placement }; }
    }
}
