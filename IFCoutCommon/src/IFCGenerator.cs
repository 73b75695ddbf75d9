/*
 * Turns one exported record's geometric primitives into GeometryGym IFC entities in the model held
 * in _db, and holds the shared state that a derived exporter fills for each record. Cylinders,
 * half cylinders, tori, spheres and cones all become faceted breps. Each is made by revolving a
 * two-dimensional profile of (axial distance, radius) points, while surfaces, tessellations and
 * curves are built from their points directly. Every point goes through one coordinate cache, so
 * coincident vertices become one entity, and AddFace then drops the repeats; this is how faces
 * that collapse at an axis or seam disappear. Each finished item passes through AddShape into
 * ShapeArray, optionally with a shared surface style, and SetProperties later attaches the current
 * part's names and values to the element built from those shapes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GeometryGym.Ifc;

namespace IFCoutCommon
{
    /// <summary>
    /// Holds the exporter for the mode (IfcUtils or IfcUtils_ADVS) and is the base both build on:
    /// the model state and the geometry that turns one record into IFC entities. Round primitives
    /// are written as faceted breps, revolved in Segments steps.
    /// </summary>
    internal class IFCGenerator
    {
        /// <summary>
        /// Steps per full turn, so each step is 15 degrees; a half cylinder uses 12 of them and a
        /// partial revolve at least 2.
        /// </summary>
        const int Segments = 24;
        internal IfcUtils IfcUtils;
        internal IfcUtils_ADVS IfcUtils_ADVS;
        public string csMessage = "";
        /// <summary>
        /// When true, SetProperties skips every property whose value is null or empty.
        /// </summary>
        internal bool bExportWithValueOnly;

        protected bool m_bShowColor;
        protected ReleaseVersion _ReleaseVersion;
        protected int _iCounter;
        protected DatabaseIfc _db;
        /// <summary>
        /// IfcUtils passes this to the database as its tolerance.
        /// </summary>
        protected double RoundVal = 0.00001;
        protected IfcBuilding _building;
        /// <summary>
        /// Taken from this assembly's version; IfcUtils writes it as the model's application
        /// version.
        /// </summary>
        protected string CurrentVersion = typeof(IFCGenerator).Assembly.GetName().Version.ToString();
        protected IFCUnits _IFCUnits = IFCUnits.Millimetre;
        protected IfcProject _project;
        protected string sFile = "";
        protected BrepSimpleClone _brepSimpleClone;
        protected StringCollection entNames;
        protected List<IfcShapeRepresentation> ShapeArray;
        /// <summary>
        /// Part data of the record being exported; AddShape reads its Transparency and
        /// SetProperties its property lists, so it must be set before either runs.
        /// </summary>
        protected Plant3DPartData _currentPart;
        protected List<List<PointXYZ>> AllPoints;
        protected IfcProductDefinitionShape _rep;
        /// <summary>
        /// Representation type AddShape gives to geometric sets; DoOneEntity changes it to
        /// GeometricCurveSet before adding curves, and the new value stays for later records.
        /// </summary>
        protected ShapeRepresentationType shaprep = ShapeRepresentationType.Brep;
        protected List<IfcCartesianPoint> cartpts;
        protected List<int> AllPointsIndexes;
        protected string SolidModel = "Brep";
        /// <summary>
        /// Keyed by exact coordinates, so values that differ only in the last bit still give
        /// separate point entities.
        /// </summary>
        readonly Dictionary<Tuple<double, double, double>, IfcCartesianPoint> _points = new Dictionary<Tuple<double, double, double>, IfcCartesianPoint>();
        /// <summary>
        /// Keyed by red, green, blue and transparency, so every shape with the same colour and
        /// transparency reuses one style entity.
        /// </summary>
        readonly Dictionary<Tuple<int, int, int, double>, IfcSurfaceStyle> _styles = new Dictionary<Tuple<int, int, int, double>, IfcSurfaceStyle>();

        internal void SetFilePath(string file)
        {
            sFile = file;
        }

        /// <summary>
        /// Mode 0 makes an IfcUtils and any other value an IfcUtils_ADVS; the other field and this
        /// instance's own model state are left as they were.
        /// </summary>
        internal void Set(int imode, ReleaseVersion release, string file, bool showColor)
        {
            if (imode == 0)
                IfcUtils = new IfcUtils(release, file, showColor);
            else
                IfcUtils_ADVS = new IfcUtils_ADVS(release, file, showColor);
        }

        internal int GetCount()
        {
            // CreateFromRepresentation adds one for each record that produced at least one shape.
            return _iCounter;
        }

        /// <summary>
        /// Equal coordinates give the same point entity, so faces share their vertices.
        /// </summary>
        protected void GetPointFromList(ref IfcCartesianPoint cpt, PointXYZ pt)
        {
            Tuple<double, double, double> key = Tuple.Create(pt.x, pt.y, pt.z);
            // On a miss the new entity is both stored and returned through cpt; on a hit the
            // cached entity comes back and no new point is written.
            if (!_points.TryGetValue(key, out cpt))
                _points[key] = cpt = new IfcCartesianPoint(_db, pt.x, pt.y, pt.z);
        }

        protected void GetPointFromList(ref IfcCartesianPoint cpt, int index)
        {
            // Reads cartpts by position, so the index must lie inside that list.
            cpt = cartpts[index];
        }

        protected IfcSolidModel DoSingleCylinder(IFCCylinder cy)
        {
            // A full turn of RevolveAlong's rectangle gives a closed cylinder whose ends are
            // triangle fans around the axis points.
            return RevolveAlong(cy, 2 * Math.PI);
        }

        /// <summary>
        /// A closed solid between the two end arcs (see IFCHalfCylinder); without a start direction,
        /// half a turn about the axis from any side.
        /// </summary>
        protected void ExportHalfCylinder(IFCHalfCylinder cy)
        {
            if (cy.StartDir == null || cy.Normal == null)
            {
                AddShape(RevolveAlong(cy, Math.PI), SolidModel);
                return;
            }
            // x points at the first arc point and y is a quarter turn on, so the arc starts at
            // StartDir; x and y span the end plane only while Normal is not parallel to StartDir.
            double[] x = Unit(Vec(cy.StartDir)), y = Unit(Cross(Vec(cy.Normal), x));
            // A reducer's two radii differ, so it gets a full ring of 24 steps, a cone frustum; a
            // half cylinder gets 12 steps covering half a turn.
            int n = cy.IsReducer ? Segments : Segments / 2;
            List<IfcCartesianPoint>[] rings = { new List<IfcCartesianPoint>(), new List<IfcCartesianPoint>() };
            for (int i = 0; i < 2; i++)
                for (int j = 0; j <= n; j++)
                {
                    PointXYZ c = i == 0 ? cy.startPt : cy.endPt;
                    // j % Segments maps the reducer's last step (j = 24) back to angle 0, so its
                    // point is the same cached entity as the first; Radius2 applies only to a
                    // reducer's end ring, e.g. Radius 50 and Radius2 30 give a 50 ring at startPt
                    // and a 30 ring at endPt.
                    double r = i == 1 && cy.IsReducer ? cy.Radius2 : cy.Radius, t = 2 * Math.PI * (j % Segments) / Segments;
                    IfcCartesianPoint pt = null;
                    GetPointFromList(ref pt, new PointXYZ(c.x + r * (x[0] * Math.Cos(t) + y[0] * Math.Sin(t)),
                        c.y + r * (x[1] * Math.Cos(t) + y[1] * Math.Sin(t)), c.z + r * (x[2] * Math.Cos(t) + y[2] * Math.Sin(t))));
                    rings[i].Add(pt);
                }
            List<IfcFace> faces = new List<IfcFace>();
            for (int j = 0; j < n; j++)
                AddFace(faces, new List<IfcCartesianPoint> { rings[0][j], rings[0][j + 1], rings[1][j + 1], rings[1][j] });
            // The start ring is reversed so the two caps run in opposite directions; for a reducer
            // Distinct removes the repeated closing point, leaving 24 vertices per cap.
            AddFace(faces, Enumerable.Reverse(rings[0]).ToList());
            AddFace(faces, rings[1]);
            // The flat side of a half cylinder; for a reducer its points coincide and no face is added.
            AddFace(faces, new List<IfcCartesianPoint> { rings[0][n], rings[1][n], rings[1][0], rings[0][0] });
            AddShape(new IfcFacetedBrep(new IfcClosedShell(faces)), SolidModel);
        }

        IfcFacetedBrep RevolveAlong(IFCCylinder cy, double angle)
        {
            // The axis is left unnormalised here; Revolve normalises it, and its length becomes
            // the profile's axial extent.
            double[] axis = Sub(cy.endPt, cy.startPt);
            double length = Math.Sqrt(Dot(axis, axis));
            // A rectangle in (axial, radius), e.g. length 200 and radius 25 gives (0,0), (0,25),
            // (200,25), (200,0); each radius-0 corner collapses to one entity per end, so the edge
            // along the axis keeps only two distinct points and adds no face, while the end edges
            // become triangle fans.
            List<double[]> profile = new List<double[]> { new[] { 0, 0.0 }, new[] { 0, cy.Radius }, new[] { length, cy.Radius }, new[] { length, 0.0 } };
            return Revolve(profile, cy.startPt, axis, null, angle);
        }

        protected IfcSolidModel DoSingleTorus(IFCTorus tor)
        {
            List<double[]> profile = new List<double[]>();
            for (int i = 0; i < Segments; i++)
            {
                double t = 2 * Math.PI * i / Segments;
                // A circle of MinorRadius around (0, MajorRadius); the radius is clamped at 0 so a
                // minor radius larger than the major one cannot carry points across the axis.
                profile.Add(new[] { tor.MinorRadius * Math.Sin(t), Math.Max(0, tor.MajorRadius + tor.MinorRadius * Math.Cos(t)) });
            }
            // A partial torus (an elbow) runs from ds21 to ds22, measured from ReferenceAxis.
            double sweep = tor.ds22 - tor.ds21;
            // A sweep of zero or less wraps by a full turn, e.g. ds21 = 3π/2 and ds22 = π/2 give
            // −π, which becomes π.
            if (sweep <= 0)
                sweep += 2 * Math.PI;
            // A full torus ignores ds21 and starts at the reference direction.
            return Revolve(profile, tor.Center, Vec(tor.AxisOfSymmetry), Vec(tor.ReferenceAxis), tor.FullTorus ? 2 * Math.PI : sweep, tor.FullTorus ? 0 : tor.ds21);
        }

        protected IfcSolidModel DoSingleSphere(IFCSphere sp)
        {
            // The axis runs from the south pole to the north pole; without both poles, or with
            // coincident poles, Revolve falls back to Z.
            double[] axis = sp.northPole != null && sp.southPole != null ? Sub(sp.northPole, sp.southPole) : null;
            List<double[]> profile = new List<double[]>();
            // Thirteen points trace a half circle of radius R from axial −R to +R in 15° steps,
            // with the radius peaking at R on the equator.
            for (int i = 0; i <= Segments / 2; i++)
                profile.Add(new[] { -sp.Radius * Math.Cos(2 * Math.PI * i / Segments), sp.Radius * Math.Sin(2 * Math.PI * i / Segments) });
            return Revolve(profile, sp.Center, axis, null, 2 * Math.PI);
        }

        protected IfcSolidModel DoSingleCone(IFCCone cn)
        {
            // The x and y of pt4 and pt3 are used directly as (axial, radius) pairs, and pt1.x as
            // the axial end on the axis; both end points lie on the axis, so the ends close as
            // triangle fans.
            List<double[]> profile = new List<double[]> { new[] { 0, 0.0 }, new[] { cn.pt4.x, cn.pt4.y }, new[] { cn.pt3.x, cn.pt3.y }, new[] { cn.pt1.x, 0.0 } };
            return Revolve(profile, cn.conebase, Vec(cn.AxisOfSymmetry), Vec(cn.ReferenceAxis), 2 * Math.PI);
        }

        /// <summary>
        /// Turns a closed profile (distance along the axis, radius) about the axis through origin,
        /// starting at the angle start from refDir, and closes a partial turn with the profile at
        /// both ends. A missing or zero axis is Z.
        /// </summary>
        IfcFacetedBrep Revolve(List<double[]> profile, PointXYZ origin, double[] axis, double[] refDir, double angle, double start = 0)
        {
            // A null or zero-length axis becomes Z, so this Unit never divides by zero.
            double[] a = Unit(axis != null && Dot(axis, axis) > 0 ? axis : new[] { 0, 0, 1.0 });
            // refDir is projected onto the plane across the axis; a refDir parallel to the axis
            // projects to zero, and Unit then gives NaN, which the next test catches.
            double[] x = refDir == null ? null : Unit(Sub(refDir, Mul(a, Dot(a, refDir))));
            if (x == null || double.IsNaN(x[0]))
                x = Unit(Cross(a, Math.Abs(a[0]) < 0.9 ? new[] { 1.0, 0, 0 } : new[] { 0, 1.0, 0 }));
            double[] y = Cross(a, x);
            // The 1e-9 tolerance lets a 2π that was computed in floating point count as a full
            // turn.
            bool full = angle >= 2 * Math.PI - 1e-9;
            // A partial turn uses as many 15° steps as it needs, at least 2: a quarter turn gives
            // 6 and a 10° turn gives 2.
            int n = full ? Segments : Math.Max(2, (int)Math.Ceiling(Segments * angle / (2 * Math.PI)));
            IfcCartesianPoint[,] grid = new IfcCartesianPoint[profile.Count, n + 1];
            for (int i = 0; i < profile.Count; i++)
                for (int j = 0; j <= n; j++)
                {
                    // On a full turn the last column reuses angle start, so its points are the
                    // same cached entities as column 0 and the shell closes without a second row
                    // of seam vertices.
                    double t = start + angle * (full && j == n ? 0 : j) / n, u = profile[i][0], r = profile[i][1];
                    GetPointFromList(ref grid[i, j], new PointXYZ(origin.x + a[0] * u + r * (x[0] * Math.Cos(t) + y[0] * Math.Sin(t)),
                        origin.y + a[1] * u + r * (x[1] * Math.Cos(t) + y[1] * Math.Sin(t)), origin.z + a[2] * u + r * (x[2] * Math.Cos(t) + y[2] * Math.Sin(t))));
                }
            List<IfcFace> faces = new List<IfcFace>();
            for (int i = 0; i < profile.Count; i++)
                for (int j = 0; j < n; j++)
                {
                    // k wraps to 0 so the last profile point joins back to the first, treating the
                    // profile as a closed loop.
                    int k = (i + 1) % profile.Count;
                    AddFace(faces, new List<IfcCartesianPoint> { grid[i, j], grid[k, j], grid[k, j + 1], grid[i, j + 1] });
                }
            if (!full)
            {
                // A partial turn is capped by the profile itself at both ends, with the start cap
                // reversed so the two caps run opposite ways.
                AddFace(faces, Enumerable.Range(0, profile.Count).Select(i => grid[i, 0]).Reverse().ToList());
                AddFace(faces, Enumerable.Range(0, profile.Count).Select(i => grid[i, n]).ToList());
            }
            return new IfcFacetedBrep(new IfcClosedShell(faces));
        }

        static void AddFace(List<IfcFace> faces, List<IfcCartesianPoint> pts)
        {
            // Distinct removes repeated point entities; because GetPointFromList gives one entity
            // per coordinate triple, faces that collapse at an axis or seam lose their repeats and
            // are skipped when fewer than three points remain.
            pts = pts.Distinct().ToList();
            if (pts.Count > 2)
                faces.Add(new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(pts), true)));
        }

        protected void ExportExternalSurface(IFCExternalSurface ex)
        {
            List<IfcFace> faces = new List<IfcFace>();
            // All points of the surface form one polygon face in an open shell, which is added
            // only when at least three of them are distinct.
            AddFace(faces, ex._AllPoints.Select(p => { IfcCartesianPoint c = null; GetPointFromList(ref c, p); return c; }).ToList());
            if (faces.Count > 0)
                AddShape(new IfcShellBasedSurfaceModel(new List<IfcShell> { new IfcOpenShell(faces) }), "SurfaceModel");
        }

        /// <summary>
        /// The record carries no surface data, so no face is made from it.
        /// </summary>
        protected void SetFacesFromNurbSurface(IFCNurbSurface ns, ref List<IfcAdvancedFace> faces)
        {
        }

        protected void DoTesselate(IFCTessellate tesel, ref List<IfcFace> faces)
        {
            // Each polygon becomes its own face in the caller's list, so the polygons of every
            // tessellation in a record end up in one shell.
            foreach (List<PointXYZ> poly in tesel._AllPoints)
                AddFace(faces, poly.Select(p => { IfcCartesianPoint c = null; GetPointFromList(ref c, p); return c; }).ToList());
        }

        protected void SetLine(ref IfcPolyline line, CECurve ce)
        {
            // Any curve that is not a CELine leaves line as it was passed in; callers pass null
            // and test for it.
            CELine l = ce as CELine;
            if (l == null)
                return;
            IfcCartesianPoint start = null, end = null;
            GetPointFromList(ref start, l.StartPt);
            GetPointFromList(ref end, l.EndPt);
            line = new IfcPolyline(start, end);
        }

        protected void SetArc(ref IfcTrimmedCurve arc, CECurve ce)
        {
            CEArc a = ce as CEArc;
            if (a == null)
                return;
            IfcCartesianPoint start = null, end = null;
            // The arc lies on a circle centred at Pt1 with axis Normal and is trimmed by point
            // from Pt2 to Pt3 in the circle's positive sense.
            GetPointFromList(ref start, a.Pt2);
            GetPointFromList(ref end, a.Pt3);
            IfcCircle circle = new IfcCircle(Placement(a.Pt1, a.Normal, a.Perp), a.CalculatedRadius);
            arc = new IfcTrimmedCurve(circle, new IfcTrimmingSelect(start), new IfcTrimmingSelect(end), true, IfcTrimmingPreference.CARTESIAN);
        }

        protected void SetCircle(ref IfcCircle circle, CECurve ce)
        {
            CECircle c = ce as CECircle;
            if (c != null)
                circle = new IfcCircle(Placement(c.Center, c.Normal, c.Perp), c.Radius);
        }

        protected void SetEllipse(ref IfcEllipse ellipse, CECurve ce)
        {
            CEEllipse e = ce as CEEllipse;
            if (e == null)
                return;
            // Without MajorAxis, the ellipse's major axis follows Perp.
            VectorXYZ major = e.MajorAxis == null ? e.Perp : new VectorXYZ(e.MajorAxis.x, e.MajorAxis.y, e.MajorAxis.z);
            ellipse = new IfcEllipse(Placement(e.Center, e.Normal, major), e.MajorRadius, e.MinorRadius);
        }

        IfcAxis2Placement3D Placement(PointXYZ origin, VectorXYZ axis, VectorXYZ refDir)
        {
            IfcCartesianPoint loc = null;
            GetPointFromList(ref loc, origin);
            // Only the location goes through the point cache; each call writes two new direction
            // entities.
            return new IfcAxis2Placement3D(loc, new IfcDirection(_db, axis.x, axis.y, axis.z), new IfcDirection(_db, refDir.x, refDir.y, refDir.z));
        }

        /// <summary>
        /// Booleans are written as CSG, surface models as SurfaceModel and curve sets under shaprep;
        /// other items under the given type.
        /// </summary>
        protected void AddShape(IfcGeometricRepresentationItem item, string type)
        {
            // Geometric sets take shaprep and never reach Enum.Parse, so the type passed with them
            // need not name a ShapeRepresentationType; for any other item an unknown name throws.
            ShapeRepresentationType t = item is IfcBooleanResult ? ShapeRepresentationType.CSG
                : item is IfcShellBasedSurfaceModel ? ShapeRepresentationType.SurfaceModel
                : item is IfcGeometricSet ? shaprep : (ShapeRepresentationType)Enum.Parse(typeof(ShapeRepresentationType), type);
            ShapeArray.Add(new IfcShapeRepresentation(item, t));
            if (!m_bShowColor)
                return;
            // One style for each colour and transparency, shared by the shapes that have it.
            Tuple<int, int, int, double> key = Tuple.Create(_brepSimpleClone.RED, _brepSimpleClone.GREEN, _brepSimpleClone.BLUE, _currentPart.Transparency);
            IfcSurfaceStyle style;
            if (!_styles.TryGetValue(key, out style))
                _styles[key] = style = new IfcSurfaceStyle(new IfcSurfaceStyleRendering(new IfcColourRgb(_db, key.Item1 / 255.0, key.Item2 / 255.0, key.Item3 / 255.0), key.Item4));
            // The styled item is created only to link item and style in _db; nothing here keeps
            // it.
            new IfcStyledItem(item, style);
        }

        /// <summary>
        /// One grid in the building, at the height of its first U axis: each axis is named by Tag1
        /// on a line from StartPt to EndPt. IFC needs both U and V axes, so without either no grid is made.
        /// </summary>
        internal void AddGrid(List<Feature> uAxes, List<Feature> vAxes)
        {
            if (uAxes.Count == 0 || vAxes.Count == 0)
                return;
            // Axes are two-dimensional polylines that drop z; the grid's placement supplies the
            // height.
            Func<Feature, IfcGridAxis> axis = f => new IfcGridAxis(f.Tag1,
                new IfcPolyline(new IfcCartesianPoint(_db, f.StartPt.x, f.StartPt.y), new IfcCartesianPoint(_db, f.EndPt.x, f.EndPt.y)), true);
            IfcLocalPlacement placement = new IfcLocalPlacement(new IfcAxis2Placement3D(new IfcCartesianPoint(_db, 0, 0, uAxes[0].StartPt.z)));
            new IfcGrid(_building, placement, uAxes.Select(axis).ToList(), vAxes.Select(axis).ToList()) { Name = "Grid" };
        }

        /// <summary>
        /// Names the element after the part when it has no name, types it with s, and writes the
        /// part's properties as a property set (only those with a value when bExportWithValueOnly).
        /// </summary>
        protected void SetProperties(IfcElement element, string s = "")
        {
            // The name is filled only while it is still null, so a name a caller already set is
            // kept.
            if (element.Name == null)
                element.Name = _brepSimpleClone.Name;
            if (s.Length > 0 && element.ObjectType == null)
                element.ObjectType = s;
            List<IfcPropertySingleValue> props = new List<IfcPropertySingleValue>();
            // Names and values pair up by index up to the shorter list: three names and two values
            // give two properties.
            for (int i = 0; i < _currentPart.PropNames.Count && i < _currentPart.PropValues.Count; i++)
                if (!bExportWithValueOnly || !string.IsNullOrEmpty(_currentPart.PropValues[i]))
                    props.Add(new IfcPropertySingleValue(_db, _currentPart.PropNames[i], _currentPart.PropValues[i]));
            if (props.Count > 0)
                new IfcPropertySet(element, _currentPart.PnPClassName, props);
        }

        /// <summary>
        /// Null stays null, so Revolve can fall back when an axis or reference direction is absent.
        /// </summary>
        static double[] Vec(VectorXYZ v) { return v == null ? null : new[] { v.x, v.y, v.z }; }
        static double[] Sub(PointXYZ p, PointXYZ q) { return new[] { p.x - q.x, p.y - q.y, p.z - q.z }; }
        static double[] Sub(double[] p, double[] q) { return new[] { p[0] - q[0], p[1] - q[1], p[2] - q[2] }; }
        static double[] Mul(double[] p, double f) { return new[] { p[0] * f, p[1] * f, p[2] * f }; }
        static double Dot(double[] p, double[] q) { return p[0] * q[0] + p[1] * q[1] + p[2] * q[2]; }
        static double[] Cross(double[] p, double[] q) { return new[] { p[1] * q[2] - p[2] * q[1], p[2] * q[0] - p[0] * q[2], p[0] * q[1] - p[1] * q[0] }; }
        /// <summary>
        /// A zero vector gives NaN components, which Revolve tests for after projecting refDir.
        /// </summary>
        static double[] Unit(double[] p) { return Mul(p, 1 / Math.Sqrt(Dot(p, p))); }
    }
}
