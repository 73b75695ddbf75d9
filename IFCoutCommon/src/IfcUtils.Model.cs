/*
 * Builds the IFC model held in _db for one output file and turns each exported record into a typed
 * element. The constructor creates the database, a building named after the file, and a project
 * with a length unit. GenerateIFCModel handles one record at a time: it stores the record and its
 * part data in the shared fields and lets DoOneEntity fill ShapeArray with geometry.
 * CreateFromRepresentation then wraps those shapes in one product shape and picks an element class
 * through SetEntProp, falling back to the record's entNames and then to a generic proxy.
 * CreateTheIFCFile writes the whole model once all records are added and reports any failure
 * through csMessage.
 */
using System;
using System.Collections.Generic;
using GeometryGym.Ifc;
using System.IO;

namespace IFCoutCommon
{
    partial class IfcUtils : IFCGenerator
    {
        internal IfcUtils(ReleaseVersion release,
            string _sFile, bool bShowColor)
        {
            m_bShowColor = bShowColor;
            _ReleaseVersion = release;
            _iCounter = 0;


            // The database uses the given release, and its tolerance is set to RoundVal.
            _db = new DatabaseIfc(true, _ReleaseVersion);
            _db.Tolerance = RoundVal;
            string stepFileName = Path.GetFileNameWithoutExtension(_sFile);
            // The building takes its name from the output file without folder or extension, e.g.
            // "plant" for a path ending in "plant.ifc".
            _building = new IfcBuilding(_db, stepFileName);
            _db.Factory.ApplicationVersion = CurrentVersion;
            _db.Factory.ApplicationFullName = "IFCoutCommon";
            _db.Factory.Organization = new IfcOrganization(_db,
                "VELRENIA Software Solutions LLC");
            // _IFCUnits still holds its initializer, Millimetre, when this runs, because nothing
            // before the body sets it; any value outside the listed ones also falls back to
            // millimetres.
            if (_IFCUnits == IFCUnits.Millimetre)
            {
                _project = new IfcProject(_building,
                    stepFileName,
                    IfcUnitAssignment.Length.Millimetre);
            }
            else if (_IFCUnits == IFCUnits.Centimetre)
            {
                _project = new IfcProject(_building,
                   stepFileName,
                   IfcUnitAssignment.Length.Centimetre);
            }
            else if (_IFCUnits == IFCUnits.Foot)
            {
                _project = new IfcProject(_building,
                  stepFileName,
                  IfcUnitAssignment.Length.Foot);
            }
            else if (_IFCUnits == IFCUnits.Inch)
            {
                _project = new IfcProject(_building,
                  stepFileName,
                  IfcUnitAssignment.Length.Inch);
            }
            else if (_IFCUnits == IFCUnits.Meter)
            {
                _project = new IfcProject(_building,
                 stepFileName,
                 IfcUnitAssignment.Length.Metre);
            }
            else
            {
                _project = new IfcProject(_building,
                 stepFileName,
                 IfcUnitAssignment.Length.Millimetre);
            }
            // sFile is the full path that CreateTheIFCFile writes to; only the file's base name
            // goes into the model.
            sFile = _sFile;
        }

        public void GenerateIFCModel(BrepSimpleClone brepSimpleClone)
        {
            try
            {
                // A null record, or one without part data, adds nothing to the model.
                if (brepSimpleClone == null)
                {
                    return;
                }
                if (brepSimpleClone._plnt == null) return;
                _brepSimpleClone = brepSimpleClone;
                entNames = _brepSimpleClone.entNames;
                // A fresh ShapeArray for each record keeps one record's shapes out of the next
                // element.
                ShapeArray = new List<IfcShapeRepresentation>();
                _currentPart = _brepSimpleClone._plnt;
                // The clone's Name becomes the part's class name, which both DoOneEntity's Tee and
                // Cross test and SetProperties' default element name read.
                _brepSimpleClone.Name = brepSimpleClone._plnt.PnPClassName;
                AllPoints = _brepSimpleClone._AllPoints;
                // DoOneEntity must run first, because CreateFromRepresentation reads the
                // ShapeArray it fills.
                DoOneEntity();
                try
                {
                    // Errors while building the element are swallowed here, and errors anywhere
                    // else in the record by the outer catch, so a failing record is skipped and
                    // the next one can still be added.
                    CreateFromRepresentation(brepSimpleClone._plnt);
                }
                catch { }
            }
            catch
            {
            }
        }

        public void GenerateIFCModel()
        {

        }

        private bool PrimitiveEnt(string StructuralName, Plant3DPartData plnt)
        {

            // ToUpper makes these tests case-insensitive: drawing primitives such as "Line" or
            // "MText" become virtual elements typed with their class name.
            if (plnt.PnPClassName.ToUpper().Equals("LINE") ||
                plnt.PnPClassName.ToUpper().Equals("ARC") ||
                plnt.PnPClassName.ToUpper().Equals("CIRCLE") ||
                plnt.PnPClassName.ToUpper().Equals("TEXT") ||
                plnt.PnPClassName.ToUpper().Equals("LWPOLYLINE") ||
                plnt.PnPClassName.ToUpper().Equals("ACPPSTRUCTUREGRID") ||
                plnt.PnPClassName.ToUpper().Equals("ELLIPSE") ||
                plnt.PnPClassName.ToUpper().Equals("HATCH") ||
                plnt.PnPClassName.ToUpper().Equals("MTEXT"))
            {
                IfcVirtualElement vitRep = new IfcVirtualElement(_building,
                    null, _rep);
                vitRep.Name = plnt.PnPClassName;
                SetProperties(vitRep, plnt.PnPClassName);
                return true;
            }
            else if (plnt.PnPClassName.ToUpper().Equals("3DSOLID") ||
                plnt.PnPClassName.ToUpper().Equals("PLANESURFACE") ||
                plnt.PnPClassName.ToUpper().Equals("MESH") ||
                plnt.PnPClassName.ToUpper().Equals("REGION") ||
                plnt.PnPClassName.ToUpper().Equals("3DFACE"))
            {

                IfcBuildingElementProxy proxRepr = new IfcBuildingElementProxy(_building,
                    null, _rep);
                proxRepr.Name = plnt.PnPClassName;
                SetProperties(proxRepr, plnt.PnPClassName);
                return true;


            }


            // False lets SetEntProp go on to its own tests.
            return false;
        }

        private bool SetEntProp(string StructuralName,
            Plant3DPartData plnt)
        {
            // Tests run in order and the first match wins: primitive class names first, then
            // "Valve" and "Furnace" by class name whatever the structural name, then the
            // structural name, with an ExtendedType of "PIPE" also giving a pipe segment.
            if (PrimitiveEnt(StructuralName, plnt))
            {
                return true;
            }
            else if (plnt.PnPClassName.Equals("Valve", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcValve iValve = new IfcValve(_building,
                    null, _rep, null);
                iValve.PredefinedType = IfcValveTypeEnum.CHECK;
                iValve.Name = plnt.PnPClassName;
                SetProperties(iValve, plnt.PnPClassName);
                return true;

            }
            else if (plnt.PnPClassName.Equals("Furnace", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcBoiler iBoiler = new IfcBoiler(_building,
                    null, _rep, null);
                iBoiler.PredefinedType = IfcBoilerTypeEnum.STEAM;
                iBoiler.Name = plnt.PnPClassName;
                SetProperties(iBoiler, plnt.PnPClassName);
                return true;

            }
            else if (StructuralName.Equals("AcPpDb3dStructureMember", StringComparison.CurrentCultureIgnoreCase))
            {

                // Unlike the other tests, ExtendedType is compared exactly here, so "Column" in
                // another case becomes a beam.
                if (plnt.ExtendedType.Equals("COLUMN"))
                {
                    IfcColumn iColumn = new IfcColumn(_building, null, _rep);
                    iColumn.PredefinedType = IfcColumnTypeEnum.COLUMN;
                    iColumn.Name = plnt.PnPClassName;
                    SetProperties(iColumn, "Column");
                    return true;

                }
                else
                {
                    IfcBeam iBeam = new IfcBeam(_building, null, _rep);
                    iBeam.PredefinedType = IfcBeamTypeEnum.BEAM;
                    iBeam.Name = plnt.PnPClassName;
                    SetProperties(iBeam, "Beam");
                    return true;

                }

            }
            else if (StructuralName.Equals("AcPpDb3dConnector", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcPipeFitting iPipeFit = new IfcPipeFitting(_building, null, _rep, null);
                iPipeFit.PredefinedType = IfcPipeFittingTypeEnum.CONNECTOR;
                iPipeFit.Name = plnt.PnPClassName;
                SetProperties(iPipeFit, "Connector");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dPipe", StringComparison.CurrentCultureIgnoreCase) || plnt.ExtendedType.Equals("PIPE", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcPipeSegment pipeSegment = new IfcPipeSegment(_building, null, _rep, null);
                pipeSegment.PredefinedType = IfcPipeSegmentTypeEnum.RIGIDSEGMENT;
                pipeSegment.Name = "Pipe";
                SetProperties(pipeSegment, "Pipe");
                return true;

            }
            else if (StructuralName.Equals("AcPpDb3dSupport", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcMember member = new IfcMember(_building, null, _rep);
                member.PredefinedType = IfcMemberTypeEnum.STRINGER;
                member.Name = plnt.PnPClassName;
                SetProperties(member, "Pipe Support");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dStructureRailing", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcRailing railing = new IfcRailing(_building, null, _rep);
                railing.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                railing.Name = plnt.PnPClassName;
                SetProperties(railing, "Structure Railing");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dStructureGrating", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcSlab slab = new IfcSlab(_building, null, _rep);
                slab.PredefinedType = IfcSlabTypeEnum.FLOOR;
                slab.Name = plnt.PnPClassName;
                SetProperties(slab, "Structure Grating");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dStructureStair", StringComparison.CurrentCultureIgnoreCase))
            {


                IfcStair stair = new IfcStair(_building, null, _rep);
                stair.PredefinedType = IfcStairTypeEnum.STRAIGHT_RUN_STAIR;
                stair.Name = plnt.PnPClassName;
                SetProperties(stair, "Structure Stair");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dStructureLadder",
                StringComparison.CurrentCultureIgnoreCase))
            {


                // A ladder is the IFC stair class with the LADDER type, and its object type is its
                // class name rather than a fixed label.
                IfcStair stair = new IfcStair(_building, null, _rep);
                stair.PredefinedType = IfcStairTypeEnum.LADDER;
                stair.Name = plnt.PnPClassName;
                SetProperties(stair, plnt.PnPClassName);

                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dStructurePlate", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcPlate plate = new IfcPlate(_building, null, _rep);
                plate.PredefinedType = IfcPlateTypeEnum.WEB_PLATE;
                plate.Name = plnt.PnPClassName;
                SetProperties(plate, "Structure Plate");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dStructureAnchorage", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcFooting footing = new IfcFooting(_building, null, _rep);
                footing.PredefinedType = IfcFootingTypeEnum.FOOTING_BEAM;
                footing.Name = plnt.PnPClassName;
                SetProperties(footing, "Structure Anchorage");
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dPipeInlineAsset", StringComparison.CurrentCultureIgnoreCase))
            {

                // The pipe fitting is created before the class name is tested, except for a Valve,
                // which becomes a valve alone; the connector branch types this same fitting.
                IfcPipeFitting pipeFit = plnt.PnPClassName.Equals("Valve", StringComparison.CurrentCultureIgnoreCase) ? null : new IfcPipeFitting(_building, null, _rep, null);
                // These class-name tests are ordinal and case-sensitive, except those for "Valve"
                // and "ACPPCONNECTOR": "elbow" in lower case falls through to JUNCTION, and
                // "Flange" matches anywhere in the name, so "WeldNeckFlange" is a junction.
                if (plnt.PnPClassName.Equals("Elbow"))
                {
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.BEND;
                }
                else if (plnt.PnPClassName.Equals("Reducer"))
                {
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;
                }
                else if (plnt.PnPClassName.Contains("Flange") || plnt.PnPClassName.Equals("Tee"))
                {
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.JUNCTION;
                }
                else if (plnt.PnPClassName.Equals("Cap"))
                {
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.OBSTRUCTION;
                }
                else if (plnt.PnPClassName.Equals("Olet") || plnt.PnPClassName.Equals("Plug") || plnt.PnPClassName.Equals("Nipple"))
                {
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.JUNCTION;
                }
                else if (plnt.PnPClassName.Equals("Valve", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcValve iValve = new IfcValve(_building,
                        null, _rep, null);
                    iValve.PredefinedType = IfcValveTypeEnum.CHECK;
                    iValve.Name = plnt.PnPClassName;
                    SetProperties(iValve, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("ACPPCONNECTOR", StringComparison.CurrentCultureIgnoreCase))
                {
                    // A connector class keeps the fixed object type "Connector" and returns before
                    // the shared naming below.
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.CONNECTOR;
                    pipeFit.Name = plnt.PnPClassName;
                    SetProperties(pipeFit, "Connector");
                    return true;
                }
                else
                {
                    // Any other class name is typed as a junction.
                    pipeFit.PredefinedType = IfcPipeFittingTypeEnum.JUNCTION;
                }
                pipeFit.Name = plnt.PnPClassName;
                SetProperties(pipeFit, plnt.PnPClassName);
                return true;
            }
            else if (StructuralName.Equals("AcPpDb3dEquipment", StringComparison.CurrentCultureIgnoreCase))
            {

                // Equipment is matched first by whole name in any case, then by case-sensitive
                // substring in order, so a name containing both "Equipment" and "Motor" becomes a
                // flow instrument; anything left is unitary equipment, so this branch always
                // returns true.
                if (plnt.PnPClassName.Equals("Pump", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcPump pump = new IfcPump(_building, null, _rep, null);
                    pump.PredefinedType = IfcPumpTypeEnum.CIRCULATOR;
                    pump.Name = plnt.PnPClassName;
                    SetProperties(pump, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("HeatExchanger", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcHeatExchanger heatX = new IfcHeatExchanger(_building, null, _rep, null);
                    heatX.PredefinedType = IfcHeatExchangerTypeEnum.TURNOUTHEATING;
                    heatX.Name = plnt.PnPClassName;
                    SetProperties(heatX, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("Vessel", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcHeatExchanger heatX = new IfcHeatExchanger(_building, null, _rep, null);
                    heatX.PredefinedType = IfcHeatExchangerTypeEnum.SHELLANDTUBE;
                    heatX.Name = plnt.PnPClassName;
                    SetProperties(heatX, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("InlineInstrument",
                  StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcFlowInstrument instrument = new IfcFlowInstrument(_building,
                        null, _rep, null);
                    instrument.PredefinedType = IfcFlowInstrumentTypeEnum.PRESSUREGAUGE;
                    instrument.Name = plnt.PnPClassName;
                    SetProperties(instrument, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("Tank", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcTank tank = new IfcTank(_building, null, _rep, null);
                    tank.PredefinedType = IfcTankTypeEnum.VESSEL;
                    tank.Name = plnt.PnPClassName;
                    SetProperties(tank, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Contains("Equipment"))
                {
                    IfcFlowInstrument instrument = new IfcFlowInstrument(_building, null, _rep, null);
                    instrument.PredefinedType = IfcFlowInstrumentTypeEnum.USERDEFINED;
                    instrument.Name = plnt.PnPClassName;
                    SetProperties(instrument, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Contains("Motor"))
                {
                    IfcElectricMotor motor = new IfcElectricMotor(_building, null,
                        _rep, null);
                    motor.PredefinedType = IfcElectricMotorTypeEnum.USERDEFINED;
                    motor.Name = plnt.PnPClassName;
                    SetProperties(motor, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Contains("Compressor"))
                {
                    IfcCompressor compressor = new IfcCompressor(_building, null, _rep, null);
                    compressor.PredefinedType = IfcCompressorTypeEnum.USERDEFINED;
                    compressor.Name = plnt.PnPClassName;
                    SetProperties(compressor, plnt.PnPClassName);
                    return true;
                }
                else
                {
                    IfcUnitaryEquipment equipment = new IfcUnitaryEquipment(_building, null,
                        _rep, null);
                    equipment.PredefinedType = IfcUnitaryEquipmentTypeEnum.USERDEFINED;
                    equipment.Name = plnt.PnPClassName;
                    SetProperties(equipment, plnt.PnPClassName);
                    return true;
                }
            }

            // False tells CreateFromRepresentation to try entNames or fall back to a proxy.
            return false;
        }

        private void CreateFromRepresentation(Plant3DPartData plnt)
        {
            try
            {
                if (ShapeArray == null || plnt == null)
                {
                    return;
                }


                if (ShapeArray.Count >= 1)
                {
                    // All shapes of the record share one product definition shape, stored in _rep
                    // because PrimitiveEnt and SetEntProp build their elements from that field, so
                    // it must be set before they run.
                    _rep = new IfcProductDefinitionShape(ShapeArray);
                }
                else
                {
                    return;
                }

                // The counter rises for every record with geometry, including records that end up
                // with no element.
                _iCounter++;
                if (!SetEntProp(plnt.StructuralName, plnt))
                {
                    if (entNames != null)
                    {
                        if (entNames.Count > 0)
                        {
                            // Entries are read in order: null ones are skipped, each empty one
                            // adds a proxy and the loop goes on, and the first non-empty one is
                            // retried as the structural name before the loop stops, with its
                            // result ignored. For entries "" and "AcPpDb3dPipe" the record gets
                            // both a proxy and a pipe segment.
                            foreach (string ent in entNames)
                            {
                                if (ent == null)
                                {
                                    continue;
                                }
                                if (ent.Length == 0)
                                {
                                    // A class name containing "POINT" in any case gets no element,
                                    // although the record was already counted.
                                    if (!plnt.PnPClassName.ToUpper().Contains("POINT"))
                                    {
                                        IfcBuildingElementProxy proxRepr = new IfcBuildingElementProxy(_building, null, _rep);
                                        proxRepr.Name = plnt.PnPClassName;
                                        SetProperties(proxRepr);
                                    }
                                }
                                else
                                {
                                    SetEntProp(ent, plnt);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no names to try, a proxy is added and given no object type.
                            if (!plnt.PnPClassName.ToUpper().Contains("POINT"))
                            {
                                IfcBuildingElementProxy proxRepr = new IfcBuildingElementProxy(_building, null, _rep);
                                proxRepr.Name = plnt.PnPClassName;
                                SetProperties(proxRepr);
                            }
                        }
                    }
                    else
                    {
                        if (!plnt.PnPClassName.ToUpper().Contains("POINT"))
                        {
                            IfcBuildingElementProxy proxRepr = new IfcBuildingElementProxy(_building, null, _rep);
                            proxRepr.Name = plnt.PnPClassName;
                            SetProperties(proxRepr);
                        }
                    }

                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Create an IFC file from the instance build
        /// </summary>
        /// <returns>true if save is successful</returns>
        internal bool CreateTheIFCFile()
        {
            try
            {
                // Without a model no file is written, and csMessage keeps its earlier value.
                if (_db == null)
                {
                    return false;
                }
                csMessage = "";
                // WriteFile writes the whole model to sFile; a false result is reported to the
                // caller with a fixed message.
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
                // Any exception's message is kept in csMessage for the caller, and false is
                // returned.
                csMessage = ex.Message;
                return false;
            }
        }

    }
}
