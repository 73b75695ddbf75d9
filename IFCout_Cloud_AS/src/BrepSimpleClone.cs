/*
 * Converts a CAD-side body into the IFCoutCommon exchange type of the same name. The body can hold
 * flat planes, plane groups, spheres, cylinders, half cylinders, toruses, cones, curves, external
 * surfaces, NURBS surfaces, tessellations, point groups and part data. Geometry is collected
 * through the AddTo methods, which keep _iFaceCount in step with the lists, and the IsSingle,
 * IsEllipsoide and IsAssembly checks read that count. The explicit cast builds the exchange object
 * and hands it to one private Cvt method per kind; each writes its own fields of the result, so
 * their order does not matter. On the way vectors are normalized and points are rebuilt in
 * IFCoutCommon types.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Geometry;

namespace IFCout_Cloud_AS
{
    /// <summary>
    /// The Cvt methods read the public list fields directly. Filling a list directly instead of
    /// through an AddTo method leaves _iFaceCount behind.
    /// </summary>
    public class BrepSimpleClone
    {
        /// <summary>
        /// Only the value 1 counts, in IsEllipsoide. The copy constructor resets it to 0 instead of
        /// copying it.
        /// </summary>
        public int iEllipCylinder = 0;
        /// <summary>
        /// The three colour components are handed unchanged to the exchange constructor in the
        /// cast, and the copy constructor takes them from its source.
        /// </summary>
        public int RED = 0;
        public int BLUE = 0;
        public int GREEN = 0;
        /// <summary>
        /// Part data of this body. The cast always converts it, so it must not be null, and the
        /// copy constructor shares the same instance with its source.
        /// </summary>
        public Plant3DPartData _plnt = new Plant3DPartData();
        public List<IFCFlatPlane> _planes = new List<IFCFlatPlane>();
        /// <summary>
        /// Groups of planes; each inner list stays a separate group through CvtMultiplanes. The
        /// copy constructor does not take these over.
        /// </summary>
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
        /// <summary>
        /// Passed as is to the exchange constructor in the cast, and shared rather than copied by
        /// the copy constructor.
        /// </summary>
        public StringCollection entNames = new StringCollection();
        /// <summary>
        /// Point groups converted by CvtAllPoints; each inner list stays one group.
        /// </summary>
        public List<List<PointXYZ>> _AllPoints = new List<List<PointXYZ>>();
        internal List<CEText> Texts = new List<CEText>();

        public string Name = "";
        public bool _IsInsulation = false;
        /// <summary>
        /// Counts every item added through an AddTo method, whatever its kind. For example, one
        /// cylinder plus one plane gives 2, so IsSingleCylinder is then false.
        /// </summary>
        public int _iFaceCount = 0;
        public BrepSimpleClone()
        {
        }
        /// <summary>
        /// Builds a shallow partner of another body: each assigned list is the same instance as the
        /// source's, so adding to one body adds to both. With bAddPlanes true only the planes are
        /// shared and the other geometry lists stay empty; with false everything but the planes is
        /// shared. Multiplanes, point groups, texts and the insulation flag are never taken over.
        /// The face count is copied whole, so a source with 2 planes and 1 cylinder gives each
        /// partner a count of 3.
        /// </summary>
        public BrepSimpleClone(BrepSimpleClone brepSimpleClone, bool bAddPlanes)
        {

            _plnt = brepSimpleClone._plnt;
            iEllipCylinder = 0;
            Name = brepSimpleClone.Name;
            RED = brepSimpleClone.RED;
            BLUE = brepSimpleClone.BLUE;
            GREEN = brepSimpleClone.GREEN;
            entNames = brepSimpleClone.entNames;
            _iFaceCount = brepSimpleClone._iFaceCount;

            if (bAddPlanes == true)
            {
                _planes = brepSimpleClone._planes;
            }
            else
            {
                _spheres = brepSimpleClone._spheres;
                _toruses = brepSimpleClone._toruses;
                _cones = brepSimpleClone._cones;
                _halfCylinders = brepSimpleClone._halfCylinders;
                _cylinders = brepSimpleClone._cylinders;
                _externalSurfaces = brepSimpleClone._externalSurfaces;
                _curves = brepSimpleClone._curves;
                _nurbSurfaces = brepSimpleClone._nurbSurfaces;
                _tesselates = brepSimpleClone._tesselates;
            }
        }
        /// <summary>
        /// Counts only cylinders, spheres, toruses, cones and NURBS surfaces; planes, half
        /// cylinders, external surfaces and tessellations are ignored. One cylinder plus one torus
        /// gives 2 and so true, while ten planes alone give false.
        /// </summary>
        public bool IsAssembly()
        {
            return (_cylinders.Count + _spheres.Count + _toruses.Count + _cones.Count + _nurbSurfaces.Count >= 2);
        }
        public bool IsEllipsoide()
        {
            // True only when iEllipCylinder is 1, there are exactly two curves and at most three
            // faces were added. Curves themselves never raise _iFaceCount.
            return (iEllipCylinder == 1 && _curves.Count == 2 && _iFaceCount <= 3);
        }
        public bool IsSingleCone()
        {
            // Needs both exactly one cone and a face count of one. A cone put straight into
            // _cones, without AddToCones, leaves the count at 0 and gives false; the three checks
            // below work the same way.
            return (_cones.Count == 1) && _iFaceCount == 1;
        }
        public bool IsSingleSphere()
        {
            return (_spheres.Count == 1) && _iFaceCount == 1;
        }
        public bool IsSingleTorus()
        {
            return (_toruses.Count == 1) && _iFaceCount == 1;
        }
        public bool IsSingleCylinder()
        {
            return (_cylinders.Count == 1) && _iFaceCount == 1;
        }
        public void AddToCones(IFCCone cone)
        {
            // The count rises before the add, as in every AddTo method below. Each call counts one
            // face, so adding the same cone twice counts 2.
            _iFaceCount++;
            _cones.Add(cone);
        }
        public void AddToCylinders(IFCCylinder cy)
        {
            _iFaceCount++;
            _cylinders.Add(cy);
        }
        public void AddToHalfCylinders(IFCHalfCylinder cy)
        {
            _iFaceCount++;
            _halfCylinders.Add(cy);
        }
        public void AddToToruses(IFCTorus ifccy)
        {
            _iFaceCount++;
            _toruses.Add(ifccy);
        }
        public void AddToSpheres(IFCSphere sphere)
        {
            _iFaceCount++;
            _spheres.Add(sphere);
        }
        public void AddToExternalSurface(IFCExternalSurface exsurf)
        {
            _iFaceCount++;
            _externalSurfaces.Add(exsurf);
        }
        public void AddToPlanes(IFCFlatPlane pl)
        {
            _iFaceCount++;
            _planes.Add(pl);
        }
        /// <summary>
        /// Gives the exchange curve a unit normal, a perpendicular chosen from that normal by
        /// GetPerpendicularVector, and the source curve's colour. The source normal's length does
        /// not matter: (0,0,5) becomes (0,0,1).
        /// </summary>
        private static void SetCurveData(IFCoutCommon.CECurve lifc, CECurve tes)
        {

            var tnor = new Autodesk.AutoCAD.Geometry.Vector3d(tes.Normal.x, tes.Normal.y, tes.Normal.z);
            var nor = tnor.GetNormal();
            var perp = nor.GetPerpendicularVector();
            lifc.Normal = new IFCoutCommon.VectorXYZ(nor.X, nor.Y, nor.Z);
            lifc.Perp = new IFCoutCommon.VectorXYZ(perp.X, perp.Y, perp.Z);
            lifc.Red = tes.Red;
            lifc.Blue = tes.Blue;
            lifc.Green = tes.Green;
        }
        /// <summary>
        /// Rebuilds each tessellation's point groups as new IFCoutCommon lists, keeping group order
        /// and point order. Only the point groups are carried over.
        /// </summary>
        private static void CvtTesselate(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            List<IFCoutCommon.IFCTessellate> _tesselates = new List<IFCoutCommon.IFCTessellate>();
            foreach (var item in brep._tesselates)
            {
                var tess = new IFCoutCommon.IFCTessellate();
                var _AllPoints = new List<List<IFCoutCommon.PointXYZ>>();
                foreach (var group in item._AllPoints)
                {
                    var points = new List<IFCoutCommon.PointXYZ>();
                    foreach (var pt in group)
                    {
                        IFCoutCommon.PointXYZ lpt = new IFCoutCommon.PointXYZ(pt.X, pt.Y, pt.Z);
                        points.Add(lpt);
                    }
                    _AllPoints.Add(points);
                }
                tess._AllPoints = _AllPoints;
                _tesselates.Add(tess);
            }
            ret._tesselates = _tesselates;
        }
        /// <summary>
        /// Copies each plane's index list and point list into new lists, keeping the index values
        /// unchanged.
        /// </summary>
        private static void CvtPlanes(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _planes = new List<IFCoutCommon.IFCFlatPlane>();
            foreach (var item in brep._planes)
            {
                var pl = new IFCoutCommon.IFCFlatPlane();
                var _indexes = new List<int>();
                foreach (var idx in item._indexes)
                {
                    _indexes.Add(idx);
                }
                var _points = new List<IFCoutCommon.PointXYZ>();
                foreach (var ipt in item._points)
                {
                    _points.Add(new IFCoutCommon.PointXYZ(ipt.x, ipt.y, ipt.z));
                }
                pl._points = _points;
                pl._indexes = _indexes;
                _planes.Add(pl);
            }
            ret._planes = _planes;
        }
        /// <summary>
        /// Copies the index and point lists of each plane.
        /// </summary>
        private static void CvtMultiplanes(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _Multiplanes = new List<List<IFCoutCommon.IFCFlatPlane>>();
            foreach (var item in brep._Multiplanes)
            {
                var _planes = new List<IFCoutCommon.IFCFlatPlane>();

                foreach (var item1 in item)
                {
                    var pl = new IFCoutCommon.IFCFlatPlane();
                    var _indexes = new List<int>();
                    foreach (var idx in item1._indexes)
                    {
                        _indexes.Add(idx);
                    }
                    pl._indexes = _indexes;
                    pl._points = item1._points.ConvertAll(p => new IFCoutCommon.PointXYZ(p.x, p.y, p.z));
                    _planes.Add(pl);
                }
                _Multiplanes.Add(_planes);
            }
            ret._Multiplanes = _Multiplanes;
        }
        /// <summary>
        /// Copies the void flag, radius, poles and centre, and adds sample points for each sphere.
        /// </summary>
        private static void CvtSphere(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _sp = new List<IFCoutCommon.IFCSphere>();
            foreach (var item in brep._spheres)
            {
                var _ff = new IFCoutCommon.IFCSphere
                {
                    bIsVoid = item.bIsVoid,
                    Radius = item.Radius,
                    northPole = new IFCoutCommon.PointXYZ(item.northPole.X, item.northPole.Y, item.northPole.Z),
                    southPole = new IFCoutCommon.PointXYZ(item.southPole.X, item.southPole.Y, item.southPole.Z),
                    Center = new IFCoutCommon.PointXYZ(item.Center.X, item.Center.Y, item.Center.Z),
                };
                List<IFCoutCommon.PointXYZ> _samplePoints = new List<IFCoutCommon.PointXYZ>();
                // The sample arc is a half circle of the sphere's radius, centred at the origin
                // rather than at the sphere centre, in the XY plane from angle 0 to π. For radius
                // 2 the samples run from (2,0,0) to (-2,0,0) through positive y.
                var floor_curv = new CircularArc3d(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, item.Radius, 0.0, Math.PI);
                var samplePts = floor_curv.GetSamplePoints(15);
                foreach (var ipt in samplePts)
                {
                    _samplePoints.Add(new IFCoutCommon.PointXYZ(ipt.Point.X, ipt.Point.Y, ipt.Point.Z));
                }
                _ff.SamplePoints = _samplePoints;
                _sp.Add(_ff);
            }
            ret._spheres = _sp;
        }
        /// <summary>
        /// Copies the radius, the void flag and the two axis end points; nothing is derived.
        /// </summary>
        private static void CvtCylinder(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _cy = new List<IFCoutCommon.IFCCylinder>();
            foreach (var item in brep._cylinders)
            {
                var _ff = new IFCoutCommon.IFCCylinder
                {
                    bIsVoid = item.bIsVoid,
                    Radius = item.Radius,
                    startPt = new IFCoutCommon.PointXYZ(item.startPt.X, item.startPt.Y, item.startPt.Z),
                    endPt = new IFCoutCommon.PointXYZ(item.endPt.X, item.endPt.Y, item.endPt.Z),

                };
                _cy.Add(_ff);
            }
            ret._cylinders = _cy;
        }
        /// <summary>
        /// Copies the scalar torus data and the centre, stores both axes normalized and sets the
        /// surface type to IFCToruse.
        /// </summary>
        private static void CvtToruse(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _tor = new List<IFCoutCommon.IFCTorus>();
            foreach (var item in brep._toruses)
            {
                var _ff = new IFCoutCommon.IFCTorus
                {
                    bIsVoid = item.bIsVoid,
                    MajorRadius = item.MajorRadius,
                    ds21 = item.ds21,
                    ds22 = item.ds22,
                    Angle = item.Angle,
                    MinorRadius = item.MinorRadius,
                    Center = new IFCoutCommon.PointXYZ(item.Center.X, item.Center.Y, item.Center.Z),
                    IsLemon = item.IsLemon,
                    FullTorus = item.FullTorus,
                    _surfaceType = IFCoutCommon.SurfaceType.IFCToruse
                };
                // Normalized, so a stored axis of (0,0,3) is handed on as (0,0,1).
                var tvec = item.AxisOfSymmetry.GetNormal();
                _ff.AxisOfSymmetry = new IFCoutCommon.VectorXYZ(tvec.X, tvec.Y, tvec.Z);
                tvec = item.ReferenceAxis.GetNormal();
                _ff.ReferenceAxis = new IFCoutCommon.VectorXYZ(tvec.X, tvec.Y, tvec.Z);
                _tor.Add(_ff);
            }
            ret._toruses = _tor;
        }
        /// <summary>
        /// Converts curves by runtime type, checked in the order line, polyline, arc, ellipse,
        /// circle; the first match wins and continue skips the rest. An item of none of these types
        /// is left out, so the result can be shorter than the source.
        /// </summary>
        private static void CvtCurve(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _curves = new List<IFCoutCommon.CECurve>();
            foreach (var item in brep._curves)
            {
                #region Line
                if (item is CELine)
                {
                    var zitem = item as CELine;
                    var __curv = new IFCoutCommon.CELine();
                    __curv.StartPt = new IFCoutCommon.PointXYZ(zitem.StartPt.x, zitem.StartPt.y, zitem.StartPt.z);
                    __curv.EndPt = new IFCoutCommon.PointXYZ(zitem.EndPt.x, zitem.EndPt.y, zitem.EndPt.z);
                    SetCurveData(__curv, item);
                    _curves.Add(__curv);
                    continue;
                }
                #endregion
                #region Polyline
                // A polyline is split into its parts and is not handed on itself. All its lines
                // are added first and then all its arcs, so lines and arcs no longer alternate in
                // one sequence.
                if (item is CEPolyline)
                {
                    var zitem = item as CEPolyline;
                    var arcs = zitem.Arcs;
                    var lines = zitem.Lines;
                    foreach (var itlines in lines)
                    {
                        var __curvl = new IFCoutCommon.CELine();
                        __curvl.StartPt
                        = new IFCoutCommon.PointXYZ(itlines.StartPt.x, itlines.StartPt.y, itlines.StartPt.z);
                        __curvl.EndPt
                        = new IFCoutCommon.PointXYZ(itlines.EndPt.x, itlines.EndPt.y, itlines.EndPt.z);
                        // Each segment takes its own normal and colour, not the polyline's.
                        SetCurveData(__curvl, itlines);
                        _curves.Add(__curvl);
                    }
                    foreach (var itarcs in arcs)
                    {
                        var __curv1 = new IFCoutCommon.CEArc();
                        __curv1.Angle1 = itarcs.Angle1;
                        __curv1.Angle2 = itarcs.Angle2;
                        __curv1.Pt1 = new IFCoutCommon.PointXYZ(itarcs.Pt1.x, itarcs.Pt1.y, itarcs.Pt1.z);
                        __curv1.Pt2 = new IFCoutCommon.PointXYZ(itarcs.Pt2.x, itarcs.Pt2.y, itarcs.Pt2.z);
                        __curv1.Pt3 = new IFCoutCommon.PointXYZ(itarcs.Pt3.x, itarcs.Pt3.y, itarcs.Pt3.z);
                        __curv1.CalculatedRadius = itarcs.CalculatedRadius;
                        SetCurveData(__curv1, itarcs);
                        _curves.Add(__curv1);
                    }
                    continue;
                }
                #endregion
                #region Arc
                if (item is CEArc)
                {
                    var zitem = item as CEArc;
                    var __curv1 = new IFCoutCommon.CEArc();
                    __curv1.Angle1 = zitem.Angle1;
                    __curv1.Angle2 = zitem.Angle2;
                    __curv1.Pt1 = new IFCoutCommon.PointXYZ(zitem.Pt1.x, zitem.Pt1.y, zitem.Pt1.z);
                    __curv1.Pt2 = new IFCoutCommon.PointXYZ(zitem.Pt2.x, zitem.Pt2.y, zitem.Pt2.z);
                    __curv1.Pt3 = new IFCoutCommon.PointXYZ(zitem.Pt3.x, zitem.Pt3.y, zitem.Pt3.z);
                    __curv1.CalculatedRadius = zitem.CalculatedRadius;
                    SetCurveData(__curv1, item);
                    _curves.Add(__curv1);
                    continue;
                }
                #endregion
                #region Ellipse
                if (item is CEEllipse)
                {
                    var zitem = item as CEEllipse;
                    var __curv = new IFCoutCommon.CEEllipse();
                    __curv.Center = new IFCoutCommon.PointXYZ(zitem.Center.x, zitem.Center.y, zitem.Center.z);
                    __curv.MajorAxis = new IFCoutCommon.PointXYZ(zitem.MajorAxis.x, zitem.MajorAxis.y, zitem.MajorAxis.z);
                    __curv.MinorAxis = new IFCoutCommon.PointXYZ(zitem.MinorAxis.x, zitem.MinorAxis.y, zitem.MinorAxis.z);
                    __curv.MajorRadius = zitem.MajorRadius;
                    __curv.MinorRadius = zitem.MinorRadius;
                    SetCurveData(__curv, item);
                    _curves.Add(__curv);
                    continue;
                }
                #endregion
                #region Circle
                if (item is CECircle)
                {
                    var zitem = item as CECircle;
                    var __curv = new IFCoutCommon.CECircle();
                    __curv.Radius = zitem.Radius;
                    __curv.Center = new IFCoutCommon.PointXYZ(zitem.Center.x, zitem.Center.y, zitem.Center.z);
                    SetCurveData(__curv, item);
                    _curves.Add(__curv);
                    continue;
                }
                #endregion
            }
            ret._curves = _curves;
        }
        /// <summary>
        /// Besides copying, derives a flat profile of the cone in the XY plane from the origin. pt1
        /// lies on the X axis at Length, pt3 sits above pt1 at the radius for totalLength, and pt4
        /// lies on the Y axis at the radius for apexLength.
        /// </summary>
        private static void CvtCone(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _co = new List<IFCoutCommon.IFCCone>();
            foreach (var item in brep._cones)
            {
                var _ff = new IFCoutCommon.IFCCone
                {
                    bIsVoid = item.bIsVoid,
                    Radius = item.Radius,
                    LowerBound = item.LowerBound,
                };
                var nor = item.AxisOfSymmetry.GetNormal();
                _ff.AxisOfSymmetry = new IFCoutCommon.VectorXYZ(nor.X, nor.Y, nor.Z);
                nor = item.ReferenceAxis.GetNormal();
                _ff.ReferenceAxis = new IFCoutCommon.VectorXYZ(nor.X, nor.Y, nor.Z);
                _ff.HalfAngle = item.HalfAngle;
                _ff.Apex = new IFCoutCommon.PointXYZ(item.Apex.X, item.Apex.Y, item.Apex.Z);
                _ff.Length = item.Length;
                _ff.BaseCenter = new IFCoutCommon.PointXYZ(item.BaseCenter.X, item.BaseCenter.Y, item.BaseCenter.Z);
                // cbase moves from BaseCenter by LowerBound along AxisOfSymmetry as stored, not
                // normalized, and up moves Length further. Example: Apex (0,0,0), BaseCenter
                // (0,0,1), axis (0,0,1), LowerBound 0, Length 2 and HalfAngle π/4 give cbase
                // (0,0,1), up (0,0,3), totalLength 3 and apexLength 1.
                var cbase = item.BaseCenter + item.AxisOfSymmetry * item.LowerBound;
                _ff.conebase = new IFCoutCommon.PointXYZ(cbase.X, cbase.Y, cbase.Z);
                var up = cbase + item.AxisOfSymmetry * item.Length;
                // Distances are unsigned, so a base on the other side of the apex gives the same
                // lengths.
                var totalLength = item.Apex.DistanceTo(up);
                var apexLength = item.Apex.DistanceTo(cbase);
                var XAxis = Vector3d.XAxis;
                var YAxis = Vector3d.YAxis;
                var bas = Point3d.Origin;
                bas += XAxis * item.Length;// base 
                // Each radius is a distance from the apex times tan(HalfAngle). In the example
                // above baserad is 3 and cbaserad is 1, giving pt1 (2,0,0), pt3 (2,3,0) and pt4
                // (0,1,0).
                var baserad = totalLength * Math.Tan(item.HalfAngle);
                var cbaserad = apexLength * Math.Tan(item.HalfAngle);
                var pt4 = Point3d.Origin + YAxis * cbaserad;
                var up3 = bas + YAxis * baserad;
                _ff.totalLength = totalLength;
                _ff.apexLength = apexLength;

                _ff.pt1 = new IFCoutCommon.PointXYZ(bas.X, bas.Y, bas.Z);
                _ff.pt3 = new IFCoutCommon.PointXYZ(up3.X, up3.Y, up3.Z);
                _ff.pt4 = new IFCoutCommon.PointXYZ(pt4.X, pt4.Y, pt4.Z);
                _co.Add(_ff);
            }
            ret._cones = _co;
        }
        /// <summary>
        /// Origin is always reset here and not copied from the source.
        /// PropNames and PropValues are passed as the same list instances.
        /// </summary>
        private static void CvtPlant3DPartData(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            // Carries over identity, colour, flags, names, property lists, role, type, insulation,
            // transparency and features. The normal is normalized and a perpendicular derived as
            // in SetCurveData. Members not set here, such as ObjectId, Mat or Mark, do not reach
            // the exchange object.
            var _ff = new IFCoutCommon.Plant3DPartData();
            _ff.PnPGuid = brep._plnt.PnPGuid;
            _ff.Red = brep._plnt.Red;
            _ff.Blue = brep._plnt.Blue;
            _ff.Green = brep._plnt.Green;
            var nor = new Vector3d(brep._plnt.Normal.x, brep._plnt.Normal.y, brep._plnt.Normal.z);
            var nor1 = nor.GetNormal();
            var perp = nor1.GetPerpendicularVector();
            _ff.Normal = new IFCoutCommon.VectorXYZ(nor1.X, nor1.Y, nor1.Z);
            _ff.Perp = new IFCoutCommon.VectorXYZ(perp.X, perp.Y, perp.Z);
            _ff.IsPlant3d = brep._plnt.IsPlant3d;
            _ff.StructuralName = brep._plnt.StructuralName;
            _ff.IsStructural = brep._plnt.IsStructural;
            _ff.PropNames = brep._plnt.PropNames;
            _ff.PropValues = brep._plnt.PropValues;
            _ff.IsBlock = brep._plnt.IsBlock;

            _ff.PnPClassName = brep._plnt.PnPClassName;
            _ff.Origin = new IFCoutCommon.PointXYZ(0, 0, 0);
            _ff.RoleDescription = brep._plnt.RoleDescription;
            _ff.ExtendedType = brep._plnt.ExtendedType;
            _ff.InsulationDiameter = brep._plnt.InsulationDiameter;
            _ff.Transparency = brep._plnt.Transparency;
            var lFeatures = new List<IFCoutCommon.Feature>();
            foreach (var item in brep._plnt.Features)
            {
                // Each feature is rebuilt with its two dimensions, tag, hole flag, centre and
                // vectors; its vectors are not normalized.
                var lfeat = new IFCoutCommon.Feature();

                lfeat.HoleDimOrXDist = item.HoleDimOrXDist;
                lfeat.HoleDepthOrYDist = item.HoleDepthOrYDist;

                lfeat.Center = new IFCoutCommon.PointXYZ(item.Center.x, item.Center.y, item.Center.z);

                lfeat.Normal = new IFCoutCommon.VectorXYZ(item.Normal.x, item.Normal.y, item.Normal.z);
                // The exchange field Perp receives PerpVector as given.
                lfeat.Perp = new IFCoutCommon.VectorXYZ(item.PerpVector.x, item.PerpVector.y, item.PerpVector.z);
                lfeat.Tag1 = item.Tag1;
                lfeat.IsHole = item.IsHole;
                lFeatures.Add(lfeat);
            }
            _ff.Features = lFeatures;
            ret._plnt = _ff;
        }
        /// <summary>
        /// A half cylinder becomes its axis from the centre of the first end arc to the second, at
        /// the first arc's radius, turning from that arc's start about its normal; a reducer also
        /// carries the second arc's radius. External surfaces (hatches) hand on their points; NURBS surfaces
        /// and texts carry nothing the exchange types hold: one empty record is handed on for each.
        /// </summary>
        private static void CvtOthers(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            // Each half cylinder must hold at least two curves, and the first two must be
            // CircularArc3d, or the cast throws. Results are appended to whatever
            // ret._halfCylinders already holds.
            foreach (var item in brep._halfCylinders)
            {
                var c1 = (CircularArc3d)item._curves[0];
                var c2 = (CircularArc3d)item._curves[1];
                // StartDir runs from the centre to the arc start, so its length equals the first
                // arc's radius: an arc of radius 0.5 gives a direction of length 0.5.
                var dir = c1.StartPoint - c1.Center;
                ret._halfCylinders.Add(new IFCoutCommon.IFCHalfCylinder
                {
                    bIsVoid = item.bIsVoid,
                    Radius = c1.Radius,
                    startPt = new IFCoutCommon.PointXYZ(c1.Center.X, c1.Center.Y, c1.Center.Z),
                    endPt = new IFCoutCommon.PointXYZ(c2.Center.X, c2.Center.Y, c2.Center.Z),
                    StartDir = new IFCoutCommon.VectorXYZ(dir.X, dir.Y, dir.Z),
                    Normal = new IFCoutCommon.VectorXYZ(c1.Normal.X, c1.Normal.Y, c1.Normal.Z),
                    Radius2 = c2.Radius,
                    IsReducer = item._isReducer
                });
            }
            // External surfaces, NURBS surfaces and texts are converted even when the source lists
            // are empty, which gives empty lists.
            ret._externalSurfaces = brep._externalSurfaces.ConvertAll(e => new IFCoutCommon.IFCExternalSurface { _AllPoints = e._AllPoints.ConvertAll(p => new IFCoutCommon.PointXYZ(p.x, p.y, p.z)) });
            ret._nurbSurfaces = brep._nurbSurfaces.ConvertAll(n => new IFCoutCommon.IFCNurbSurface());
            ret.Texts = brep.Texts.ConvertAll(t => new IFCoutCommon.CEText());
        }
        /// <summary>
        /// Copies each point group into a new list. A group whose copy throws is left out while the
        /// rest continue, so the result can hold fewer groups than the source.
        /// </summary>
        private static void CvtAllPoints(BrepSimpleClone brep, ref IFCoutCommon.BrepSimpleClone ret)
        {
            var _ApPoints = new List<List<IFCoutCommon.PointXYZ>>();
            foreach (var item in brep._AllPoints)
            {
                try
                {
                    var lpoints = new List<IFCoutCommon.PointXYZ>();
                    foreach (var ipt in item)
                    {
                        var lpt = new IFCoutCommon.PointXYZ(ipt.x, ipt.y, ipt.z);
                        lpoints.Add(lpt);
                    }
                    _ApPoints.Add(lpoints);
                }
                catch
                {

                }
            }
            ret._AllPoints = _ApPoints;
        }
        /// <summary>
        /// Builds the exchange object from names, ellipse flag, name, colours and face count, then
        /// fills in the geometry. The kinds guarded by a Count check keep whatever the exchange
        /// constructor gives them when the source list is empty. The last three conversions run
        /// every time.
        /// </summary>
        public static explicit operator IFCoutCommon.BrepSimpleClone(BrepSimpleClone brep)
        {
            IFCoutCommon.BrepSimpleClone ret = new IFCoutCommon.BrepSimpleClone(
                brep.entNames, brep.iEllipCylinder, brep.Name, brep.RED, brep.BLUE, brep.GREEN, brep._iFaceCount);
            ret._IsInsulation = brep._IsInsulation;
            if (brep._tesselates.Count > 0)
            {
                CvtTesselate(brep, ref ret);
            }
            if (brep._planes.Count > 0)
            {
                CvtPlanes(brep, ref ret);
            }
            if (brep._spheres.Count > 0)
            {
                CvtSphere(brep, ref ret);
            }
            if (brep._cylinders.Count > 0)
            {
                CvtCylinder(brep, ref ret);
            }
            if (brep._toruses.Count > 0)
            {
                CvtToruse(brep, ref ret);
            }
            if (brep._curves.Count > 0)
            {
                CvtCurve(brep, ref ret);
            }
            if (brep._cones.Count > 0)
            {
                CvtCone(brep, ref ret);
            }
            if (brep._Multiplanes.Count > 0)
            {
                CvtMultiplanes(brep, ref ret);
            }
            CvtOthers(brep, ref ret);
            // Reads _plnt, its Normal and its Features list, so none of them may be null.
            CvtPlant3DPartData(brep, ref ret);
            CvtAllPoints(brep, ref ret);
            return ret;
        }
    }
}
