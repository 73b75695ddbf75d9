/*
 * Converts the primitive lists of the current record in _brepSimpleClone into shape
 * representations on ShapeArray, one kind of primitive after another. A pipe record with cylinders
 * takes a shortcut and is written as its first cylinder alone. Otherwise half cylinders, tori,
 * spheres, cones, external surfaces, cylinders, flat planes, NURBS surfaces, tessellations and
 * curves follow in that order. Each kind has its own try block, so a failure in one kind leaves
 * the shapes of the others in place. Void primitives are skipped, and GenerateIFCModel must set
 * the record fields before DoOneEntity runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using GeometryGym.Ifc;

namespace IFCoutCommon
{
    partial class IfcUtils : IFCGenerator
    {
        protected void ExportPlane(IFCFlatPlane pl ,
            ref List<IfcFace> faces)
        {
            List<IfcCartesianPoint> iFCPts = new List<IfcCartesianPoint>();
            // A plane needs at least three points; unlike AddFace, this keeps repeated points.
            if (pl._points == null || pl._points.Count <= 2)
            {
                return;
            }
            foreach (PointXYZ pnt in pl._points)
            {
                IfcCartesianPoint ifcPt = null;
                GetPointFromList(ref ifcPt, new PointXYZ(pnt.x, pnt.y, pnt.z));
                iFCPts.Add(ifcPt);
            }

            // The face goes into the caller's list so that all planes of a record share one closed
            // shell.
            IfcFace ifcFace =
                new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(iFCPts), true));
            faces.Add(ifcFace);
        }

        /// <summary>
        /// Each block appends through AddShape, so the order of the blocks is the order of
        /// representations in the record's product shape.
        /// </summary>
        private void DoOneEntity()
        {
            try
            {
                if (_brepSimpleClone != null && _brepSimpleClone._plnt != null)
                {

                    // For a pipe only the first cylinder is written, without the void test, and
                    // the return skips every other primitive of the record; a pipe without
                    // cylinders, a null solid or an error here goes on to the general path.
                    if (_brepSimpleClone._plnt.ExtendedType.Equals("PIPE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (_brepSimpleClone._cylinders.Count > 0)
                        {
                            IFCCylinder cy = _brepSimpleClone._cylinders[0];
                            // DoSingleCylinder revolves a full turn, giving a closed 24-sided body
                            // with triangle-fan ends.
                            IfcSolidModel ifcSolidModel = DoSingleCylinder(cy);
                            if (ifcSolidModel != null)
                            {
                                AddShape(ifcSolidModel, SolidModel);
                                return;
                            }
                        }

                    }
                }

            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._halfCylinders.Count > 0)
                {
                    foreach (IFCHalfCylinder cyl in _brepSimpleClone._halfCylinders)
                    {
                        // ExportHalfCylinder adds its own shape, unlike the solids below, whose
                        // results are added here.
                        if (!cyl.bIsVoid)
                        {
                            ExportHalfCylinder(cyl);
                        }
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
                    foreach (IFCTorus tor in _brepSimpleClone._toruses)
                    {
                        if (!tor.bIsVoid)
                        {
                            IfcSolidModel ifcSolidModel = DoSingleTorus(tor);
                            if (ifcSolidModel != null)
                            {
                                AddShape(ifcSolidModel, SolidModel);
                            }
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
                    foreach (IFCSphere sp in _brepSimpleClone._spheres)
                    {
                        if (!sp.bIsVoid)
                        {
                            IfcSolidModel ifcSolidModel = DoSingleSphere(sp);
                            if (ifcSolidModel != null)
                            {
                                AddShape(ifcSolidModel, SolidModel);
                            }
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
                    foreach (IFCCone cn in _brepSimpleClone._cones)
                    {
                        if (!cn.bIsVoid)
                        {
                            IfcSolidModel ifcSolidModel = DoSingleCone(cn);
                            if (ifcSolidModel != null)
                            {
                                AddShape(ifcSolidModel, SolidModel);
                            }
                        }
                    }

                }

            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._externalSurfaces.Count > 0)
                {
                    foreach (IFCExternalSurface ex in _brepSimpleClone._externalSurfaces)
                    {
                        ExportExternalSurface(ex);
                    }

                }

            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._cylinders.Count > 0)
                {
                    List<IfcSolidModel> cyls = new List<IfcSolidModel>();
                    foreach (IFCCylinder cy in _brepSimpleClone._cylinders)
                    {
                        if (!cy.bIsVoid)
                        {
                            IfcSolidModel ifcSolidModel = DoSingleCylinder(cy);
                            // Cylinders of a Tee or Cross record are held back to be joined; for
                            // any other record each cylinder is its own shape.
                            if (_brepSimpleClone.Name.Equals("Tee", StringComparison.CurrentCultureIgnoreCase) || _brepSimpleClone.Name.Equals("Cross", StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (ifcSolidModel != null) cyls.Add(ifcSolidModel);
                            }
                            else
                            { if (ifcSolidModel != null) AddShape(ifcSolidModel, SolidModel); }
                        }
                    }

                    // A single collected cylinder needs no union.
                    if (cyls.Count == 1)
                    {
                        AddShape(cyls[0], SolidModel);
                    }
                    else if (cyls.Count == 2)
                    {
                        // Two cylinders become one union, which AddShape writes as a CSG
                        // representation.
                        IfcBooleanResult fusion = new IfcBooleanResult(IfcBooleanOperator.UNION, cyls[0], cyls[1]);
                        AddShape(fusion, SolidModel);
                    }
                    else if (cyls.Count > 2)
                    {
                        // Further cylinders nest left to right: three give ((c0 ∪ c1) ∪ c2), and
                        // each further one adds a level.
                        IfcBooleanResult fusion = new IfcBooleanResult(IfcBooleanOperator.UNION, cyls[0], cyls[1]);
                        for (int i = 2; i < cyls.Count; i++)
                        {
                            fusion = new IfcBooleanResult(IfcBooleanOperator.UNION, fusion, cyls[i]);
                        }

                        AddShape(fusion, SolidModel);
                    }
                }

            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._planes.Count > 0)
                {
                    // All plane faces of the record form one closed shell and one brep.
                    List<IfcFace> faces = new List<IfcFace>();
                    foreach (IFCFlatPlane pl in _brepSimpleClone._planes)
                    {
                        ExportPlane(pl, ref faces);
                    }
                    // If every plane had fewer than three points, the record gets no plane shape.
                    if (faces.Count > 0)
                    {
                        IfcFacetedBrep fc = new IfcFacetedBrep( new IfcClosedShell(faces) );
                        AddShape(fc, "Brep");
                    }

                }


            }
            catch
            {

            }

            try
            {
                // The advanced faces built from NURBS surfaces become one advanced brep.
                if (_brepSimpleClone._nurbSurfaces.Count > 0)
                {
                    List<IfcAdvancedFace> faces = new List<IfcAdvancedFace>();
                    foreach (IFCNurbSurface pl in _brepSimpleClone._nurbSurfaces)
                    {
                        SetFacesFromNurbSurface(pl, ref faces);
                    }
                    if (faces.Count > 0)
                    {
                        AddShape(new IfcAdvancedBrep(faces), "AdvancedBrep");
                    }

                }


            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._tesselates.Count > 0)
                {
                    // DoTesselate appends through the shared point cache, so the polygons of every
                    // tessellation form one closed shell with shared vertices.
                    List<IfcFace> faces = new List<IfcFace>();
                    foreach (IFCTessellate pl in _brepSimpleClone._tesselates)
                    {
                        DoTesselate(pl, ref faces);
                    }
                    if (faces.Count > 0)
                    {
                        IfcFacetedBrep fc = new IfcFacetedBrep(new IfcClosedShell(faces));
                        AddShape(fc, "Brep");
                    }

                }


            }
            catch
            {

            }

            try
            {
                // Lines, arcs, circles and ellipses each add one curve; a polyline adds all its
                // lines and then all its arcs, so its segments are not in drawing order.
                if (_brepSimpleClone._curves.Count > 0)
                {
                    List<IfcGeometricSetSelect> myCurves = new List<IfcGeometricSetSelect>();

                    foreach (CECurve ce in _brepSimpleClone._curves)
                    {
                        if (ce is CELine)
                        {
                            IfcPolyline myLine = null;
                            SetLine(ref myLine, ce);
                            if (myLine != null) myCurves.Add(myLine);
                            continue;
                        }
                        else if (ce is CEArc)
                        {
                            IfcTrimmedCurve arc = null;
                            SetArc(ref arc, ce);
                            if (arc != null) myCurves.Add(arc);
                            continue;
                        }
                        else if (ce is CECircle)
                        {
                            IfcCircle circ = null;
                            SetCircle(ref circ, ce);
                            if (circ != null) myCurves.Add(circ);
                            continue;
                        }
                        else if (ce is CEEllipse)
                        {
                            IfcEllipse el = null;
                            SetEllipse(ref el, ce);
                            if (el != null) myCurves.Add(el);
                            continue;
                        }
                        else if (ce is CEPolyline)
                        {
                            CEPolyline polyline = ce as CEPolyline;
                            if (polyline != null)
                            {
                                List<CEArc> arcs = polyline.Arcs;

                                foreach (CELine lin in polyline.Lines)
                                {
                                    IfcPolyline myLine = null;
                                    SetLine(ref myLine, lin);
                                    if (myLine != null) myCurves.Add(myLine);
                                }

                                foreach (CEArc arc in arcs)
                                {
                                    IfcTrimmedCurve aCr = null;
                                    SetArc(ref aCr, arc);
                                    if (aCr != null) myCurves.Add(aCr);
                                }

                            }
                            continue;
                        }

                    }

                    if (myCurves.Count > 0)
                    {
                        IfcGeometricSet geometricSet = new IfcGeometricSet(myCurves);
                        // shaprep must be set before AddShape, which takes a geometric set's type
                        // from it; the value stays for every later record.
                        shaprep = ShapeRepresentationType.GeometricCurveSet;
                        AddShape(geometricSet, "Curve3D");
                    }

                    // Texts are visited only when the record has no curves.
                    return;
                }
                else if (_brepSimpleClone.Texts.Count > 0)
                {
                    foreach (CEText tx in _brepSimpleClone.Texts)
                    {

                    }

                    return;
                }

            }
            catch
            {

            }


        }
    }
}
