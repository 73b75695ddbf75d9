/*
 * Turns one structural part at a time into IFC entities inside a single DatabaseIfc, which is
 * written to disk at the end. Each part arrives as a BrepSimpleClone holding planes, curves,
 * primitives, tesselations and NURBS surfaces. GenerateIFCModel copies the part's data into shared
 * fields. DoOneEntity and its helpers then build geometry items and pass each one to AddShape.
 * CreateFromRepresentation wraps ShapeArray into one product shape and creates the element chosen
 * from the part's class name or role description. The constructor sets up the project and
 * building, and CreateTheIFCFile saves them, so it must be called after all parts are generated.
 */
using System;
using System.Collections.Generic;
using GeometryGym.Ifc;
using System.Linq;


namespace IFCoutCommon
{
    /// <summary>
    /// Per-part state lives in inherited fields (_currentPart, _brepSimpleClone, ShapeArray, _rep,
    /// cartpts, AllPoints, AllPointsIndexes). Each GenerateIFCModel call overwrites them, so one
    /// instance handles parts strictly one after another and calls must not overlap.
    /// </summary>
    class IfcUtils_ADVS : IFCGenerator
    {
		/// <summary>
		/// Holes gathered by SetOpenings1 and read by AddOpening1. The list is null until
		/// SetOpenings1 first sees a part with features, and it is kept unchanged across later
		/// parts that have none.
		/// </summary>
		List<CEOpening> openings = null;
        IfcBooleanResult boolean = null;
        double gridfact = 1.0;
       
        /// <summary>
        /// Builds the database, the building and the project once for the whole export. The length
        /// unit comes from _IFCUnits as it is at this moment, so changing _IFCUnits later does not
        /// affect the project already created. _sFile is stored as the target path for
        /// CreateTheIFCFile.
        /// </summary>
        internal IfcUtils_ADVS(ReleaseVersion release, string _sFile, bool bShowColor)
        {
            m_bShowColor = bShowColor;
            _ReleaseVersion = release;
            _iCounter = 0;
            // Every entity made by this class is added to this database, and the database is
            // created for the requested IFC release.
            _db = new DatabaseIfc(true, release);
            // RoundVal becomes the model tolerance used by the geometry library for this database.
            _db.Tolerance = RoundVal;
            // Building and project are both named after the output file without folder or
            // extension. For example, out/HallA.ifc gives HallA.
            string construct = System.IO.Path.GetFileNameWithoutExtension(_sFile);
            _building = new IfcBuilding(_db, construct);

            _db.Factory.ApplicationVersion = CurrentVersion;
            _db.Factory.ApplicationFullName = "IFCoutCommon";

            _db.Factory.Organization = new IfcOrganization(_db, "Northwind Structural Ltd");
            // The chain picks the project's length unit. Millimetre is used both for
            // IFCUnits.Millimetre and for any value that matches none of the listed units.
            if (_IFCUnits == IFCUnits.Millimetre)
            {
                _project = new IfcProject(_building, construct, IfcUnitAssignment.Length.Millimetre);
            }
            else if (_IFCUnits == IFCUnits.Centimetre)
            {
                _project = new IfcProject(_building, construct, IfcUnitAssignment.Length.Centimetre);
            }
            else if (_IFCUnits == IFCUnits.Foot)
            {
                _project = new IfcProject(_building, construct, IfcUnitAssignment.Length.Foot);
            }
            else if (_IFCUnits == IFCUnits.Inch)
            {
                _project = new IfcProject(_building, construct, IfcUnitAssignment.Length.Inch);
            }
            else if (_IFCUnits == IFCUnits.Meter)
            {
                _project = new IfcProject(_building, construct, IfcUnitAssignment.Length.Metre);
            }
            else
            {
                _project = new IfcProject(_building, construct, IfcUnitAssignment.Length.Millimetre);
            }
            // Kept so that CreateTheIFCFile writes to the same path that gave the building and
            // project their names.
            sFile = _sFile;
        }

        /// <summary>
        /// Creates a database point from pt. If the constructor throws, the exception is swallowed
        /// and cpt keeps the value it was passed with, which is null in every caller here. Callers
        /// therefore can receive a null point instead of an exception.
        /// </summary>
        void GetPointFromList(ref IfcCartesianPoint cpt, PointXYZ pt)
        {
            try
            {
                cpt = new IfcCartesianPoint(_db, pt.x, pt.y, pt.z);
            }
            catch (Exception )
            {

            }
        }
        /// <summary>
        /// Unlike GetPointFromList, this has no catch. A failure here goes up to the caller's
        /// handler, and in DoOneEntity that ends the rest of the curve loop for the part.
        /// </summary>
        void GetDirectionFromList(ref IfcDirection cpt, VectorXYZ pt)
        {
            cpt = new IfcDirection(_db, pt.x, pt.y, pt.z);
        }

        /// <summary>
        /// Builds one closed shell from a list of flat planes. Each plane adds at most one face
        /// through ExportPlane. A plane that throws is skipped, and the remaining planes still
        /// contribute, so a partly broken plane list still yields a shell.
        /// </summary>
        void DoOneShell(List<IFCFlatPlane> planes, ref IfcClosedShell shell)
        {

            List<IfcFace> _pFaces = new List<IfcFace>();
            foreach (var pl in planes)
            {
                try
                {
                    ExportPlane(pl, ref _pFaces);
                }
                catch
                {

                }
            }
            // The shell is built from whatever faces were produced, including an empty list when
            // every plane was skipped.
            shell = new IfcClosedShell(_pFaces);
        }

        /// <summary>
        /// Subtracts every hole feature of the current part from the faceted brep and adds the
        /// result as a "Brep" shape. The subtractions are chained left to right, so three holes
        /// give ((model − h1) − h2) − h3. Non-hole features are ignored. If an exception occurs,
        /// the handler swallows it and nothing is added for this model.
        /// </summary>
        void SetOpenings(IfcFacetedBrep model)
        {
            try
            {
                // DoOneEntity calls this only when features exist. With an empty feature list
                // nothing at all would be added, not even the plain model.
                if (_currentPart.Features.Count > 0)
                {

                    IfcBooleanResult boolean = null;
                    int iCount = 0;
                    foreach (Feature fea in _currentPart.Features)
                    {
                        if (fea.IsHole)
                        {
                            double depth = fea.HoleDepthOrYDist;
                       
                            // The hole profile is a circle at the origin, with its axis along the
                            // feature normal and a radius of half HoleDimOrXDist. For example, a
                            // value of 22 gives a radius of 11.
                            IfcCircle cir = new IfcCircle(new IfcAxis2Placement3D(new IfcCartesianPoint(_db, 0,0,0))
                            {
                                Axis = new IfcDirection(_db,fea.Normal.x, fea.Normal.y, fea.Normal.z)
                            }
                            , fea.HoleDimOrXDist * 0.5);
                            IfcArbitraryClosedProfileDef prof = new IfcArbitraryClosedProfileDef("Default", cir);
                            // The profile is placed at the feature centre and extruded along the
                            // normal by HoleDepthOrYDist, giving the cylinder that is cut away.
                            IfcAxis2Placement3D position = new IfcAxis2Placement3D(new IfcCartesianPoint(_db, fea.Center.x, fea.Center.y, fea.Center.z));
                            IfcExtrudedAreaSolid space = new IfcExtrudedAreaSolid(prof,
                               position,
                               new IfcDirection(_db, fea.Normal.x, fea.Normal.y, fea.Normal.z), depth);
                            // The first hole subtracts from the model itself, and each later hole
                            // subtracts from the previous boolean result, so the final boolean
                            // holds every cut.
                            if (iCount == 0)
                            {
                                boolean =
                                new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, model, space);
                            }
                            else
                            {
                                boolean =
                           new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, boolean, space);
                            }
                            iCount++;
                        }
                    }
                    // If the features include no holes, no boolean exists and the untouched model
                    // is added instead.
                    if (iCount > 0 && boolean !=null)
                    {
                        AddShape(boolean, "Brep");
                    }
                    else
                    {
                        AddShape(model, "Brep");
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Exports the primitive and surface groups of the current clone in a fixed order: half
        /// cylinders, toruses, spheres, cones, external surfaces, cylinders, then NURBS surfaces.
        /// Each group has its own try block, so an exception ends only that group and the later
        /// groups still run. DoOneEntity calls this only when the part has no curves.
        /// </summary>
        void DoOtherShapes()
        {

            try
            {
                // Items flagged bIsVoid are skipped in every primitive group. External surfaces
                // and NURBS surfaces are not filtered this way.
                if (_brepSimpleClone._halfCylinders.Count > 0)
                {
                    foreach (var cy in _brepSimpleClone._halfCylinders)
                    {
                        if(!cy.bIsVoid)
                            ExportHalfCylinder(cy);
                    }
                }
            }
            catch
            {

            }

            try

            {
                if (_brepSimpleClone._toruses.Count > 0)
                {
                    foreach (var tor in _brepSimpleClone._toruses)
                    {
                        if (!tor.bIsVoid)
                        {
                            // A builder that returns null skips only that torus. The same pattern
                            // is used for spheres, cones and cylinders below.
                            IfcSolidModel tos = DoSingleTorus(tor);
                            if (tos != null)
                               this.AddShape(tos, SolidModel);
                        }
                    }
                }
            }
            catch
            {

            }


            try
            {
                if (_brepSimpleClone._spheres.Count > 0)
                {
                    foreach (var sp in _brepSimpleClone._spheres)
                    {
                        if (!sp.bIsVoid)
                        {
                            IfcSolidModel itm = DoSingleSphere(sp);
                            if (itm != null)
                               this.AddShape(itm, SolidModel);
                        }
                      
                    }
                }
            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._cones.Count > 0)
                {
                    foreach (var cn in _brepSimpleClone._cones)
                    {
                        if (!cn.bIsVoid)
                        {
                            IfcSolidModel tcn = DoSingleCone(cn);
                            if (tcn != null)
                               this.AddShape(tcn, SolidModel);
                        }
                    }
                }
            }
            catch
            {

            }

            try
            {
                // Every external surface is exported, with no void check. ExportExternalSurface is
                // responsible for adding its own shapes.
                if (_brepSimpleClone._externalSurfaces.Count > 0)
                {
                    foreach (var ex in _brepSimpleClone._externalSurfaces)
                        ExportExternalSurface(ex);
                }
            }
            catch
            {

            }
                    

            try
            {
                if (_brepSimpleClone._cylinders.Count > 0)
                {
                    // Collects cylinders that must be merged. The list stays empty unless the
                    // clone is named Tee or Cross, and in that case none of the union branches
                    // below runs.
                    List<IfcSolidModel> cyls = new List<IfcSolidModel>();

                    foreach (var cy in _brepSimpleClone._cylinders)
                    {
                        if (!cy.bIsVoid)
                        {
                            IfcSolidModel cs = DoSingleCylinder(cy);
                            // For a clone named "Tee" or "Cross", compared ignoring case, the
                            // cylinders are held back and unioned into one solid. For any other
                            // name, each cylinder becomes its own SolidModel shape.
                            if (_brepSimpleClone.Name.Equals("Tee", StringComparison.CurrentCultureIgnoreCase) ||
                                _brepSimpleClone.Name.Equals("Cross", StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (cs != null)
                                    cyls.Add(cs);
                            }
                            else
                            {
                                if (cs != null)
                                    this.AddShape(cs, SolidModel);
                            }
                        }
                    }

              
                        // With one cylinder there is nothing to merge. With two or more, the
                        // unions are chained left to right, so four cylinders give ((c0 ∪ c1) ∪
                        // c2) ∪ c3. That result is added as a single shape.
                        if (cyls.Count == 1)
                            this.AddShape(cyls[0], SolidModel);
                        else if (cyls.Count == 2)
                        {
                            IfcBooleanResult so = new IfcBooleanResult(
                                                                     IfcBooleanOperator.UNION,
                                                                     cyls[0],
                                                                  cyls[1]);
                            this.AddShape(so, SolidModel);
                              
                        }
                        else
                        if (cyls.Count >2)
                        {
                            IfcBooleanResult so = new IfcBooleanResult(
                                                                     IfcBooleanOperator.UNION,
                                                                     cyls[0],
                                                                  cyls[1]);
                            for(int i = 2; i < cyls.Count; i++)
                            {
                                so = new IfcBooleanResult(
                                                                     IfcBooleanOperator.UNION,
                                                                     so,
                                                                  cyls[i]);
                            }
                            this.AddShape(so, SolidModel);
                        }
                }
              
            }
            catch
            {

            }

            try
            {
                // Every face from every NURBS surface goes into one shared list, so all of them
                // form a single advanced brep. No brep is added when no faces are produced.
                if (_brepSimpleClone._nurbSurfaces.Count > 0)
                {
                    // The faces built from NURBS surfaces become one advanced brep.
                    List<IfcAdvancedFace> faces = new List<IfcAdvancedFace>();
                    foreach (var ns in _brepSimpleClone._nurbSurfaces)
                    {
						SetFacesFromNurbSurface(ns, ref faces);
                    }
                    if (faces.Count > 0)
                        this.AddShape(new IfcAdvancedBrep(faces), "AdvancedBrep");
                }
            }
            catch
            {

            }

        }
        
        /// <summary>
        /// Builds all geometry of one part and hands each item to AddShape. Faceted geometry comes
        /// either from _Multiplanes or from _planes, never both, with _Multiplanes taking
        /// precedence. Tesselations are then added independently. After that, the part's curves are
        /// exported when it has any, and DoOtherShapes runs only when it has none. Any exception
        /// ends the remaining steps for this part.
        /// </summary>
        private void DoOneEntity(BrepSimpleClone brepSimpleClone)
        {
            try
            {
                if (brepSimpleClone._plnt!=null && 
                     brepSimpleClone._plnt.PnPClassName.Equals("ASTGRID", StringComparison.CurrentCultureIgnoreCase))
                {


                }

                // Each entry of _Multiplanes is one shell. All shells together form one
                // shell-based surface model instead of a closed faceted brep, and no openings are
                // cut into them.
                if (brepSimpleClone._Multiplanes.Count > 0)
                {
                    int ix = 0;
                    List<IfcShell> _shells = new List<IfcShell>();
                    try
                    {
                        foreach (var shellPlanes in brepSimpleClone._Multiplanes)
                        {
                            try
                            {
                                // The shared point lists are reset and refilled before every
                                // shell, so each shell sees only the points of its own AllPoints
                                // entry.
                                cartpts = new List<IfcCartesianPoint>();
                                AllPointsIndexes = new List<int>();
                                // The shell's position in _Multiplanes selects its entry in
                                // AllPoints. Shell 2, for example, loads AllPoints[2].
                                CreateAllPoints(ix);
                                IfcClosedShell shell = null;
                                DoOneShell(shellPlanes, ref shell);
                                if (shell != null)
                                {
                                    _shells.Add(shell);
                                }

                            }
                            catch (Exception)
                            {

                            }
                          // The index advances even when a shell fails, so later shells stay
                          // matched to their own AllPoints entries.
                          ix++;

                        }   
                        if(_shells.Count > 0)
                        {
                            // Added only when at least one shell was built, so a part whose shells
                            // all failed adds no Brep shape.
                            IfcShellBasedSurfaceModel bRep = new IfcShellBasedSurfaceModel(_shells);
                            this.AddShape(bRep, "Brep");
                        }
                    }
                    catch
                    {

                    }
                }
                else
                if (brepSimpleClone._planes.Count > 0)
                {
                    try
                    {
                        // The single-plane case always uses AllPoints entry 0.
                        cartpts = new List<IfcCartesianPoint>();
                        AllPointsIndexes = new List<int>();
                        CreateAllPoints(0);
                        IfcClosedShell shell = null;
                        DoOneShell(brepSimpleClone._planes, ref shell);
                        if (shell != null)
                        {
                            // A faceted brep is built here, and holes are cut from it through
                            // SetOpenings when the part has features. Without features it is added
                            // as it is.
                            IfcFacetedBrep bRep = new IfcFacetedBrep(shell);
                            if(_currentPart.Features.Count >0)
                            {
                                this.SetOpenings(bRep);

                            }
                            else
                                this.AddShape(bRep, "Brep");
                        }
                    }
                    catch
                    {

                    }
                }

                if (brepSimpleClone._tesselates.Count > 0)
                {
                    List<IfcFace> faces = new List<IfcFace>();
                    // Iterates the field rather than the parameter. GenerateIFCModel sets the
                    // field to the same object before calling, so both refer to the same clone.
                    foreach (var tsel in _brepSimpleClone._tesselates)
                    {
                        DoTesselate(tsel, ref faces);
                    }
                    if (faces.Count > 0)
                    {
                        // All tesselated faces from every tesselate go into one closed shell and
                        // one faceted brep.
                        IfcFacetedBrep bRep = new IfcFacetedBrep(new IfcClosedShell(faces));
                        this.AddShape(bRep, "Brep");
                    }
                }

                if(brepSimpleClone._curves.Count > 0)
                {
                    // Every curve becomes its own "Curve3D" shape, in list order. An exception in
                    // one curve ends the loop for the remaining curves of this part.
                    try
                    {
                        // Each curve becomes its own "Curve3D" shape. Polylines are exported segment
                        // by segment, their lines and then their arcs.
                        foreach (var crv in brepSimpleClone._curves)
                        {
                            if (crv is CELine)
                            {
                                CELine cl = crv as CELine;
                                if (cl != null)
                                {
                                    IfcCartesianPoint start = null;
                                    // The line's end points are copied into new PointXYZ values
                                    // and passed to GetPointFromList. The two points make a
                                    // two-vertex polyline.
                                    GetPointFromList(ref start, new PointXYZ(cl.StartPt.x, cl.StartPt.y, cl.StartPt.z));
                                    IfcCartesianPoint end = null;
                                    GetPointFromList(ref end, new PointXYZ(cl.EndPt.x, cl.EndPt.y, cl.EndPt.z));
                                    IfcPolyline ln = new IfcPolyline(start, end);
                                    this.AddShape(ln, "Curve3D");
                                }
                            }
                            else
                            if (crv is CECircle)
                            {
                                CECircle cl = crv as CECircle;
                                if (cl != null)
                                {
                                    IfcDirection  nm = null;
                                    GetDirectionFromList(ref nm, cl.Normal);
                                    IfcDirection pr = null;
                                    GetDirectionFromList(ref pr, cl.Perp);
                                    IfcCartesianPoint cen = null;
                                    GetPointFromList(ref cen, new PointXYZ(cl.Center.x, cl.Center.y, cl.Center.z));
                            
                                    // The placement uses the circle centre as its origin, Normal
                                    // as its axis and Perp as its reference direction, so Perp
                                    // fixes where the circle's parameter starts.
                                    IfcCircle circle = new IfcCircle(new IfcAxis2Placement3D(cen, nm,pr), cl.Radius);
                                    this.AddShape(circle, "Curve3D");
                                }
                            }
                            else
                            if (crv is CEEllipse)
                            {
                                CEEllipse cl = crv as CEEllipse;
                                if (cl != null)
                                {
                                    IfcDirection nm = null;
                                    GetDirectionFromList(ref nm, cl.Normal);
                                    IfcDirection pr = null;
                                    GetDirectionFromList(ref pr, cl.Perp);
                                    IfcCartesianPoint cen = null;
                                    GetPointFromList(ref cen, new PointXYZ(cl.Center.x, cl.Center.y, cl.Center.z));

                                    // The ellipse uses the same placement as the circle. The major
                                    // radius lies along Perp and the minor radius across it.
                                    IfcEllipse ellipse = new IfcEllipse(new IfcAxis2Placement3D(cen, nm, pr), cl.MajorRadius,cl.MinorRadius);
                                    this.AddShape(ellipse, "Curve3D");
                                }
                            }
                            else
                            if (crv is CEPolyline)
                            {
                                CEPolyline cl = crv as CEPolyline;
                                if(cl !=null)
                                {
                                    // All straight segments are emitted first, then all arcs, as
                                    // separate shapes. The output therefore follows that grouping,
                                    // not the polyline's vertex order.
                                    List<CEArc> _arcs = cl.Arcs;
                                    foreach (var lns in cl.Lines)
                                    {
                                        IfcCartesianPoint start = null;
                                        GetPointFromList(ref start, 
                                            new PointXYZ(lns.StartPt.x, lns.StartPt.y, lns.StartPt.z));
                                        IfcCartesianPoint end = null;
                                        GetPointFromList(ref end,
                                            new PointXYZ(lns.EndPt.x, lns.EndPt.y, lns.EndPt.z));
                                        IfcPolyline ln = new IfcPolyline(start, end);
                                        this.AddShape(ln, "Curve3D");
                                    }
                                    foreach (var arc in _arcs)
                                    {
                                        IfcTrimmedCurve aCr = null;
                                        SetArc(ref aCr, arc);
                                        this.AddShape(aCr, "Curve3D");
                                    }
                                }
                            }
                            else
                            if(crv is CEArc)
                            {
                                // A three-point arc becomes a circle trimmed between two cartesian
                                // points.
                                CEArc cl = crv as CEArc;
                                if(cl != null)
                                {
                                    IfcCartesianPoint pt1 = null;
                                    GetPointFromList(ref pt1, new PointXYZ(cl.Pt1.x, cl.Pt1.y, cl.Pt1.z));
                                    IfcCartesianPoint pt2 = null;
                                    GetPointFromList(ref pt2, new PointXYZ(cl.Pt2.x, cl.Pt2.y, cl.Pt2.z));
                                    IfcCartesianPoint pt3 = null;
                                    GetPointFromList(ref pt3, new PointXYZ(cl.Pt3.x, cl.Pt3.y, cl.Pt3.z));
                                    IfcDirection axs = null;
                                    GetDirectionFromList(ref axs, cl.Normal);
                      
                                    // The circle is centred on Pt1, with the axis along Normal and
                                    // the radius from CalculatedRadius. Pt2 and Pt3 are the trim
                                    // start and end on that circle.
                                    IfcAxis2Placement3D position =
                                        new IfcAxis2Placement3D(pt1);
                                     position.Axis = axs;

                                      IfcCircle circle = new IfcCircle(
                                       position,
                                         cl.CalculatedRadius);
                                    // directed wrt position3d
                                     circle.Position = position;
                                      // The curve is first built with sense true, running from Pt2
                                      // to Pt3 in the positive direction about the axis.
                                      bool bSense = true;
                                      IfcTrimmingSelect ifc1 
                                          = new IfcTrimmingSelect(pt2);
                                    IfcTrimmingSelect ifc2
                                        = new IfcTrimmingSelect(pt3);
                                       IfcTrimmedCurve curve
                                           = new IfcTrimmedCurve(circle, ifc1,ifc2, bSense,IfcTrimmingPreference.CARTESIAN);
                                    // If the built curve reports no sense agreement, it is rebuilt
                                    // with the opposite sense.
                                    if (!curve.SenseAgreement)
                                    {
                                        curve = new IfcTrimmedCurve(circle, ifc1, ifc2, (!bSense), IfcTrimmingPreference.CARTESIAN);
                                    }

                                    this.AddShape(curve, "Curve3D");
                                }
                            }
                        }

                        if(brepSimpleClone._plnt !=null)
                        {
                            if (brepSimpleClone._plnt.Features != null)
                            {
                                if (brepSimpleClone._plnt.Features.Count > 0)
                                {
                                    foreach (var ff in brepSimpleClone._plnt.Features)
                                    {

                                    }
                                }
                            }
                        }

                    }
                    catch
                    {

                    }
                }
                else
                    DoOtherShapes();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Adds at most one face, bounded by a single outer loop, to faces. When _indexes holds
        /// three or more entries, those entries are the loop vertices. Only when _indexes exists
        /// but has fewer than three entries are _points used instead, and they also need at least
        /// three. A null _indexes adds nothing, even if _points is filled.
        /// </summary>
        void ExportPlane(IFCFlatPlane pl, ref List<IfcFace> faces)
        {
            List<IfcCartesianPoint> _pnts = new List<IfcCartesianPoint>();
            if (pl._indexes != null)
            {
                if (pl._indexes.Count >= 3)
                {
                    foreach (var p in pl._indexes)
                    {
                        IfcCartesianPoint ip = null;
                        // A point that fails to build arrives here as null and is still added to
                        // the list.
                        GetPointFromList(ref ip,p);
                        _pnts.Add(ip);
                    }

                    if (pl._indexes.Count == _pnts.Count)
                    {
                        IfcFace face = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(_pnts), true));
                        faces.Add(face);
                    }
                }
                else
                if (pl._points != null && pl._points.Count > 2)
                {
                    // These vertices are created directly in the database. Any failure leaves
                    // GetPointFromList's handler out of play and goes up to DoOneShell, which
                    // skips the plane.
                    for (int i = 0; i < pl._points.Count; i++)
                    {

                        IfcCartesianPoint ip = new IfcCartesianPoint(_db, pl._points[i].x, pl._points[i].y, pl._points[i].z);
                        _pnts.Add(ip);
                    }

                    IfcFace face = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(_pnts), true));
                    faces.Add(face);
                }
            }
        }

        /// <summary>
        /// Creates a plate from the _rep already built by CreateFromRepresentation. It sets only
        /// the object type text, not a predefined type enum, and counts one element.
        /// </summary>
        void DoPlates()
        {
            IfcPlate eplate = new IfcPlate(_building, null, _rep);
            eplate.ObjectType = "PLATE";
            SetProperties(eplate, "PLATE");

            _iCounter++;
        }

        void DoLevel()
        {

        }

        /// <summary>
        /// Collects each hole as a circular extrusion with its centre, normal and Perp direction,
        /// so that AddOpening1 can later place it. Earlier openings are replaced only when the part
        /// has features. Otherwise the previous list stays as it was.
        /// </summary>
        void SetOpenings1(IfcFacetedBrep model)
        {
            if (_currentPart.Features.Count > 0)
            {
                openings = new List<CEOpening>();
                foreach (Feature fea in _currentPart.Features)
                {
                    if (fea.IsHole)
                    {
                        double depth = fea.HoleDepthOrYDist;
                        // The extrusion is given only a profile and a depth. Its position and
                        // orientation are stored in the CEOpening and applied later by AddOpening1
                        // through a local placement.
                        IfcExtrudedAreaSolid space = new IfcExtrudedAreaSolid(new IfcCircleProfileDef(_db, "Default", fea.HoleDimOrXDist * 0.5), depth);
                        CEOpening op = new CEOpening();
                        op.OpenSol = space;
                        op.Normal = fea.Normal;
                        op.Center = fea.Center;
                        op.Perp = fea.Perp;
                        openings.Add(op);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one opening element per stored hole on the given element. Each opening is placed
        /// at the hole centre, with its axis along the normal and its reference direction along
        /// Perp, and uses the extrusion as a swept-solid shape. Every call creates new opening
        /// elements, so calling it twice for the same element makes each hole twice.
        /// </summary>
        void AddOpening1(IfcElement wall)
        {
            if (openings != null)
            {
                if (openings.Count > 0)
                {
                    foreach (var opening in openings)
                    {
                        IfcProductDefinitionShape rep = new IfcProductDefinitionShape(
                            new IfcShapeRepresentation(opening.OpenSol, ShapeRepresentationType.SweptSolid));
                        IfcCartesianPoint cp = new IfcCartesianPoint(_db, opening.Center.x, opening.Center.y, opening.Center.z);
                        IfcDirection ncp = new IfcDirection(_db, opening.Normal.x, opening.Normal.y, opening.Normal.z);
                        IfcDirection nperp = new IfcDirection(_db, opening.Perp.x, opening.Perp.y, opening.Perp.z);
                        // This local placement carries the hole's position and orientation,
                        // because the extrusion itself was built without them.
                        IfcLocalPlacement lpl = new IfcLocalPlacement(new IfcAxis2Placement3D(cp, ncp, nperp));
                        IfcOpeningElement openingElement = new IfcOpeningElement(wall, lpl, rep);
                        openingElement.ObjectType = "Hole";
                        openingElement.PredefinedType = IfcOpeningElementTypeEnum.OPENING;
                    }
                }
            }
        }

        void AddOpening(IfcElement wall)
        {

        }

        /// <summary>
        /// Turns the collected shapes into one product shape and creates a single IFC element for
        /// the current part. The order of checks decides the type. Working planes and grids create
        /// nothing. A weld is created even with no shapes. Any other part needs at least one shape.
        /// After that, class-name checks come first, then role-description checks, then three exact
        /// class names, and finally a virtual element for anything unmatched.
        /// </summary>
        private void CreateFromRepresentation()
        {

            if (ShapeArray == null)
                return;
            // The class name is uppercased and then compared ignoring case, so ASTXWorkingPlane in
            // any casing ends the method here without creating an element.
            if (_currentPart.PnPClassName.ToUpper().Equals("ASTXWORKINGPLANE", StringComparison.CurrentCultureIgnoreCase))
            {
                 DoLevel();
                return;
            }

            if (_currentPart.PnPClassName.ToUpper().Equals("ASTGRID", StringComparison.CurrentCultureIgnoreCase))
            {

                return;
            }
            
            // A weld builds its own _rep from ShapeArray (none when it has no shapes) and is created
            // even without shapes.
            if (_currentPart.PnPClassName.ToUpper().Equals("ASTWELD", StringComparison.CurrentCultureIgnoreCase))
            {        
                // With no shapes the weld gets a null representation but is still created and
                // counted.
                _rep = ShapeArray.Count > 0 ? new IfcProductDefinitionShape(ShapeArray) : null;
                IfcFastener fast = new IfcFastener(_building, null, _rep);
                fast.PredefinedType = IfcFastenerTypeEnum.WELD;
                SetProperties(fast, "WELD");
                _iCounter++;
                return;
            }

            // Any part other than a weld with an empty ShapeArray stops here, and no element is
            // created for it.
            if (ShapeArray.Count > 0)
                _rep = new IfcProductDefinitionShape(ShapeArray);
            else
                return;
            if (_rep != null)
            {
                if (_currentPart != null)
                {
                    // ASTPLATE and ASTSLAB are matched after uppercasing, so their casing does not
                    // matter.
                    if (_currentPart.PnPClassName.ToUpper().Equals("ASTPLATE"))
                    {

                        DoPlates();

                        return;
                    }

                    if (_currentPart.PnPClassName.ToUpper().Equals("ASTSLAB"))
                    {
                        IfcSlab slab = new IfcSlab(_building, null, _rep);
                        AddOpening(slab);
                        slab.PredefinedType = IfcSlabTypeEnum.FLOOR;
                        SetProperties(slab, "SLAB");
                        _iCounter++;
                        return;
                    }
                    
                    // A part counts as a special part either by its class name or by a
                    // StructuralName of SpecialPart, both compared ignoring case.
                    if (_currentPart.PnPClassName.Equals("ASTSPECIALPART", StringComparison.CurrentCultureIgnoreCase) 
                        || _currentPart.StructuralName.Equals("SpecialPart", StringComparison.CurrentCultureIgnoreCase))
                    {

                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);
                       
                        SetProperties(proxy, "SpecialPart");

                        _iCounter++;
                        return;
                    }

                    if (_currentPart.PnPClassName.Equals("ASTISOLATEDFOOTING", StringComparison.CurrentCultureIgnoreCase))
                    {
                        IfcFooting footing = new IfcFooting(_building, null, _rep);
                        AddOpening(footing);
                        footing.PredefinedType = IfcFootingTypeEnum.PAD_FOOTING;
                        SetProperties(footing, "ISOLATEDFOOTING");

                        _iCounter++;

                        return;
                    }

                    if (_currentPart.PnPClassName.Equals("ASTCONCRETEBEAM", StringComparison.CurrentCultureIgnoreCase))
                    {
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        AddOpening(bem);
                        bem.PredefinedType = IfcBeamTypeEnum.T_BEAM;
                        SetProperties(bem, "CONCRETEBEAM");

                        _iCounter++;

                        return;
                    }

                    if (_currentPart.PnPClassName.Equals("ASTBENTBEAM", StringComparison.CurrentCultureIgnoreCase))
                    {
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        AddOpening(bem);
                        bem.PredefinedType = IfcBeamTypeEnum.SPANDREL; 
                        SetProperties(bem, "BENTBEAM");

                        _iCounter++;

                        return;
                    }

                    // Any class name beginning with ASTBOLT, in any casing, becomes a bolt
                    // fastener.
                    if (_currentPart.PnPClassName.ToUpper().StartsWith("ASTBOLT"))
                    {
                        IfcMechanicalFastener fastener = new IfcMechanicalFastener(_building, null, _rep);
                        fastener.PredefinedType = IfcMechanicalFastenerTypeEnum.BOLT;
                        SetProperties(fastener, "BOLT");

                        _iCounter++;
                        return;
                    }

                    if (_currentPart.PnPClassName.ToUpper().Equals("ASTANCHOR"))
                    {
                        // Anchors are written as BOLT for an IFC2x3 export and as ANCHORBOLT for
                        // any other release.
                        if(_ReleaseVersion == ReleaseVersion.IFC2x3)
                        {
                            IfcMechanicalFastener fastener = new IfcMechanicalFastener(_building, null, _rep);
                            fastener.PredefinedType = IfcMechanicalFastenerTypeEnum.BOLT;
                            SetProperties(fastener, "BOLT");
                        }
                        else
                        {
                            IfcMechanicalFastener fastener = new IfcMechanicalFastener(_building, null, _rep);
                            fastener.PredefinedType = IfcMechanicalFastenerTypeEnum.ANCHORBOLT;
                            SetProperties(fastener, "ANCHORBOLT");
                        }

                        _iCounter++;

                        return;
                    }

                    // From here the element type follows the uppercased role description, and the
                    // first matching branch wins. The string passed to SetProperties is the label
                    // that each branch chooses for that role.
                    if (_currentPart.RoleDescription.ToUpper().Equals("BEAM"))
                    {
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        AddOpening(bem);
                        bem.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bem, "BEAM");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("COLUMN"))
                    {
                        IfcColumn col = new IfcColumn(_building, null, _rep);
                        AddOpening(col);
                        col.PredefinedType = IfcColumnTypeEnum.COLUMN;
                        SetProperties(col, "COLUMN");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("BRACE"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.BRACE;
                        SetProperties(member, "BRACE");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAFTER") || _currentPart.RoleDescription.ToUpper().Equals("HIP RAFTER") ||
                        _currentPart.RoleDescription.ToUpper().Equals("CRANKED RAFTER"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.RAFTER;
                        SetProperties(member, "RAFTER");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("VERTICAL BRACING") || _currentPart.RoleDescription.ToUpper().Equals("ROOF BRACING"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.BRACE;
                        SetProperties(member, "BRACE");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TIE BEAM"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "TIE_BEAM");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Contains("FOUNDATION"))
                    {

                        // Any role containing FOUNDATION, for example STRIP FOUNDATION, becomes a
                        // footing beam. This happens only if no exact role checked above matched
                        // first.
                        IfcFooting footing = new IfcFooting(_building, null, _rep);
                        footing.PredefinedType = IfcFootingTypeEnum.FOOTING_BEAM;
                        SetProperties(footing, "CONCRETEBEAM");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("FRAME"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.NOTDEFINED;
                        SetProperties(member, "FRAME");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("STEP"))
                    {
                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.NOTDEFINED;
                        SetProperties(member, "STEP");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("STRINGER"))
                    {
                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.STRINGER;
                        SetProperties(member, "STRINGER");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TOP LANDING"))
                    {
                        // Top and bottom landings both become members with predefined type PLATE
                        // and the label LANDING.
                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.PLATE;
                        SetProperties(member, "LANDING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("BOTTOM LANDING"))
                    {
                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.PLATE;
                        SetProperties(member, "LANDING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING HANDRAIL STAIR"))
                    {
                        // Every stair and landing railing role becomes a HANDRAIL railing. Only
                        // the label passed to SetProperties tells handrail, post, kneerail and
                        // kickprofile apart.
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "HANDRAIL");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING POST STAIR"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "POST");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING KNEERAIL STAIR"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "KNEERAIL");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING KICKPROFILE STAIR"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "KICKPROFILE");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("CURVED BEAM"))
                    {
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        AddOpening(bem);
                        bem.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bem, "CURVED");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TRUSS CHORD"))
                    {
                        // All truss roles share the CHORD predefined type. The labels CHORD,
                        // BOTTOM_CHORD, TOP_CHORD and WEB carry the distinction.
                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(member, "CHORD");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TRUSS BOTTOM CHORD"))
                    {
                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(member, "BOTTOM_CHORD");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TRUSS TOP CHORD"))
                    {
                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(member, "TOP_CHORD");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TRUSS DIAGONAL ELEMENT"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(member, "WEB");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TRUSS VERTICAL ELEMENT"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);   
                        member.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(member, "WEB");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("TURNBUCKLE BRACING"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.BRACE;
                        SetProperties(member, "BRACE");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("GRATING"))
                    {

                        // A GRATING role becomes a LANDING slab. The grate cover roles further
                        // down become FLOOR slabs with the same GRATING label.
                        IfcSlab slab = new IfcSlab(_building, null, _rep);
                        slab.PredefinedType = IfcSlabTypeEnum.LANDING;
                        SetProperties(slab, "GRATING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("CLADDING PROFILE"))
                    {

                        // The three cladding roles (profile, sheet and flashing) all produce the
                        // same CLADDING covering.
                        IfcCovering covering = new IfcCovering(_building, null, _rep);
                        covering.PredefinedType = IfcCoveringTypeEnum.CLADDING;
                        SetProperties(covering, "CLADDING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("CLADDING SHEET"))
                    {

                        IfcCovering covering = new IfcCovering(_building, null, _rep);
                        covering.PredefinedType = IfcCoveringTypeEnum.CLADDING;
                        SetProperties(covering, "CLADDING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("CLADDING FLASHING"))
                    {

                        IfcCovering covering = new IfcCovering(_building, null, _rep);
                        covering.PredefinedType = IfcCoveringTypeEnum.CLADDING;
                        SetProperties(covering, "CLADDING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("ACIS OBJECTS"))
                    {

                        // ACIS OBJECTS become a generic proxy element with an empty label.
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);
                        proxy.PredefinedType = IfcBuildingElementProxyTypeEnum.ELEMENT;
                        SetProperties(proxy, "");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET - STOOL"))
                    {

                        // The five eaves bracket roles all become plain members labelled BRACKET.
                        // Each role string must match exactly, character for character, after
                        // uppercasing.
                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "BRACKET");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET – CLEAT"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "BRACKET");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET – ENDPLATE"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "BRACKET");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET - END PLATE"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "BRACKET");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET - CLIP"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "BRACKET");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING POST LANDING"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "POST");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING KICKPROFILE LANDING"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        AddOpening(rail);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "KICKPROFILE");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("HAND RAIL"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        AddOpening(rail);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "HANDRAIL");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING HANDRAIL LANDING"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "HANDRAIL");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED C SECTION"))
                    {

                        // Cold rolled sections become members of type MEMBER, distinguished only
                        // by their labels: COLD_ROLLED, EAVES_BEAM, JOIST and SIDE_RAIL.
                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "COLD_ROLLED");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED EAVES BEAM"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "EAVES_BEAM");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED FLOOR BEAM"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "JOIST");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED SIDE RAIL"))
                    {

                        IfcMember member = new IfcMember(_building, null, _rep);
                        AddOpening(member);
                        member.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(member, "SIDE_RAIL");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("RAILING KNEERAIL LANDING"))
                    {
                        IfcRailing rail = new IfcRailing(_building, null, _rep);
                        rail.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(rail, "KNEERAIL");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("GRATE COVER - TOP"))
                    {
                        IfcSlab slab = new IfcSlab(_building, null, _rep);
                        slab.PredefinedType = IfcSlabTypeEnum.FLOOR ;
                        SetProperties(slab, "GRATING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("GRATE COVER - BOTTOM"))
                    {
                        IfcSlab slab = new IfcSlab(_building, null, _rep);
                        slab.PredefinedType = IfcSlabTypeEnum.FLOOR;
                        SetProperties(slab, "GRATING");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("HAUNCH BEAM"))
                    {
                        // A haunch beam is a BEAM but is labelled NOT_DEFINED. A purlin gets the
                        // same type with the label PURLIN.
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        bem.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bem, "NOT_DEFINED");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("PURLIN"))
                    {
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        bem.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bem, "PURLIN");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("SOLID OBJECTS"))
                    {
                        // Solid objects, nuts, pads and groups all become building element proxies
                        // that differ only in their label.
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);
                      
                        SetProperties(proxy,"ACIS");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("NUT"))
                    {
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);

                        SetProperties(proxy, "NUT");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("PAD"))
                    {
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);

                        SetProperties(proxy, "PAD");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("GROUP"))
                    {
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);

                        SetProperties(proxy, "BLOCK");
                    }
                    else
                    if (_currentPart.RoleDescription.ToUpper().Equals("FLAT"))
                    {

                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        bem.PredefinedType = IfcBeamTypeEnum.NOTDEFINED;
                        SetProperties(bem,"NOT_DEFINED");

                    }
                    else
                    if (_currentPart.PnPClassName.Equals("ASTBEAM" ))
                    {
                        // These three class checks run only after every role check has failed.
                        // They compare case-sensitively, so the class name must be exactly
                        // ASTBEAM, ASTWALL or ASTBLOCKREFERENCEEX.
                        IfcBeam bem = new IfcBeam(_building, null, _rep);
                        AddOpening(bem);
                        bem.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bem,"BEAM");
                    }
                    else
                    if (_currentPart.PnPClassName.Equals("ASTWALL"))
                    {
                        IfcWall wall = new IfcWall(_building, null, _rep);
                        AddOpening(wall);
                        wall.PredefinedType = IfcWallTypeEnum.SOLIDWALL;
                        SetProperties(wall,"WALL");

                    }
                    else
                    if (_currentPart.PnPClassName.Equals("ASTBLOCKREFERENCEEX"))
                    {
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);

                        SetProperties(proxy,"BLOCK REFERENCE ");

                    }
                    else
                    {

                        // Any part that matches nothing above is still exported, as a virtual
                        // element labelled NotSupported, so its geometry is kept.
                        IfcVirtualElement virtualElement =
                            new IfcVirtualElement(_building, null, _rep);
                        SetProperties(virtualElement,"NotSupported");
                    }
                    // Every branch of the role and class chain reaches this single increment, so
                    // each element created there is counted exactly once.
                    _iCounter++;
                }
            }
        }

        /// <summary>
        /// Loads the vertices of AllPoints[index] into the shared cartpts list as database points,
        /// and records the local indexes 0, 1, 2 … in AllPointsIndexes. An entry with four
        /// vertices, for example, adds indexes 0 to 3. An index past the end of AllPoints leaves
        /// both lists empty.
        /// </summary>
        void CreateAllPoints(int index)
        {
            if (AllPoints.Count > index)
            {
                var apt = AllPoints[index];
                int ii = 0;
                foreach (var p in apt)
                {
                    IfcCartesianPoint cart = new IfcCartesianPoint(_db, p.x, p.y, p.z);
                    cartpts.Add(cart);
                    AllPointsIndexes.Add(ii);
                    ii++;
                }
            }
        }
       
      
        /// <summary>
        /// Entry point for one part. It returns at once when the clone or its _plnt is null.
        /// Otherwise it loads the shared fields, builds the geometry and creates the element.
        /// Exceptions are swallowed, so a failing part adds nothing further and the export
        /// continues with the next part.
        /// </summary>
        internal void GenerateIFCModel(BrepSimpleClone brepSimpleClone)
        {
            try
            {
                if (brepSimpleClone == null)
                    return;
                if (brepSimpleClone._plnt == null)
                    return;
                // These assignments must happen before DoOneEntity, because it and its helpers
                // read _brepSimpleClone, _currentPart and AllPoints from the fields. ShapeArray,
                // which CreateFromRepresentation wraps into the product shape, is reset so each
                // part starts with an empty list.
                _brepSimpleClone = brepSimpleClone;
                entNames = _brepSimpleClone.entNames;
                ShapeArray = new List<IfcShapeRepresentation>();
                _currentPart = _brepSimpleClone._plnt;
                AllPoints = _brepSimpleClone._AllPoints;
                DoOneEntity(_brepSimpleClone);
                try
                {
                    // Grids only get geometry and no element. This check is exact and
                    // case-sensitive, while CreateFromRepresentation checks for a grid again
                    // ignoring case.
                    if (!_brepSimpleClone._plnt.PnPClassName.Equals("ASTGRID"))
                    {
                        CreateFromRepresentation();
                    }
                }
                catch
                {

                }
            }

            catch
            {

            }

        }
          

        /// <summary>
        /// Writes the whole database to the path given to the constructor and returns whether that
        /// succeeded. csMessage is cleared first, then holds either the fixed failure text or the
        /// exception message when false is returned.
        /// </summary>
        internal bool CreateTheIFCFile()
        {
            try
            {
                csMessage = "";
                if (_db == null)
                    return false;

                if (_db.WriteFile(sFile))
                {
                    return true;
                }
                else
                {
                    csMessage = "Could not save file. Permission id denied at distenation folder.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                csMessage = ex.Message;
                return false;
            }
        }
    }
}
