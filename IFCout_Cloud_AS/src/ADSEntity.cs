/*
 * Reads one Advance Steel model object, found through its AutoCAD object id, and copies its export
 * data into a Plant3DPartData record. ADSEntity holds the AutoCAD id from construction.
 * SetEntityProps maps that id to the Advance Steel id and opens the object. Based on the object's
 * runtime type, it hands the object to a matching wrapper (ADSBeam, ADSWeld, ADSBAsePlate, ADSWall
 * and others), copies that wrapper's key, value and display-key lists onto the record, and builds
 * a mark from the assembly and main-part numbering. Any atomic element then gets its non-blank
 * user attributes appended. TreeItemEx is a separate named tree node with a parent link and a
 * child list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

using ACAD = Autodesk.AutoCAD;
using ASCAD = Autodesk.AdvanceSteel.CADAccess;
using AcDbEnts = Autodesk.AutoCAD.DatabaseServices;
using AsDbEnts = Autodesk.AdvanceSteel.CADLink.Database;
using AcGeom = Autodesk.AutoCAD.Geometry;
using AsGeom = Autodesk.AdvanceSteel.Geometry;

using Autodesk.AdvanceSteel.CADLink;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;


using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.UI;
using Autodesk.AdvanceSteel.DotNetRuntime;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.ModelAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.ProfilesAccess;
using Autodesk.AdvanceSteel.FabricationDataAccess;
using System.Windows.Media.Media3D;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.ConstructionTypes;
using IFCout_Cloud_AS;
using Autodesk.AdvanceSteel.Constructions;
using Autodesk.AutoCAD.EditorInput;

namespace IFCout_Cloud_AS
{
    /// <summary>
    /// Wraps a single drawing entity. The constructor only stores the AutoCAD id and all lookup
    /// work happens in SetEntityProps, so an id that no longer maps to an Advance Steel object
    /// fails only there, by returning false.
    /// </summary>
    class ADSEntity : RootADSObject
    {
        #region Properties

        /// <summary>
        /// The AutoCAD id given at construction is the source for the Advance Steel id lookup and
        /// is copied into the record's ObjectId.
        /// </summary>
        ObjectId _acadID = ObjectId.Null;
        /// <summary>
        /// Stays kNull until SetEntityProps runs, and is overwritten on each call with the id
        /// resolved from _acadID.
        /// </summary>
        AsDbEnts.ObjectId _asId = AsDbEnts.ObjectId.kNull;


        #endregion //Properties

        #region Constructors

        internal ADSEntity(ObjectId acadID)
        {
            _acadID = acadID;
        }

        #endregion //Constructors


        #region Methods
        /// <summary>
        /// Fills plnt from the Advance Steel object behind _acadID and returns true, or false when
        /// the object cannot be opened or any step throws. plnt is passed by ref so the assignments
        /// reach the caller's variable even if Plant3DPartData is a value type. Fields are assigned
        /// as the code goes, so a false return after the object opened can leave plnt partly
        /// filled.
        /// </summary>
        internal bool SetEntityProps(AcDbEnts.Transaction acTrans, ref Plant3DPartData plnt)
        {
            // Every exception below, including cast and null errors, is swallowed and reported
            // only as a false result.
            try
            {
                // Bridges the two APIs: the AutoCAD id's OldIdPtr is wrapped in an Advance Steel
                // ObjectId, which is then mapped to the id of the filer object.
                _asId = DatabaseManager.GetFilerObjectId( new AsDbEnts.ObjectId(_acadID.OldIdPtr), false);
                FilerObject dbObj = DatabaseManager.Open(_asId);
                // A null open result returns before plnt is touched, so the caller's record keeps
                // its earlier values.
                if (dbObj == null)
                {
                    return false;
                }
                plnt.IsStructural = false;
                plnt.ObjectId = _acadID;
                // Replace strips every occurrence of "AST" from the DXF name, not just a leading
                // one; for example "ASTBEAM" becomes "BEAM".
                plnt.PnPClassName = _acadID.ObjectClass.DxfName.Replace("AST","");

                // The type tests run top to bottom and only the first match executes, so a derived
                // type must be tested before any base type it shares with a later branch.
                if (dbObj is Autodesk.AdvanceSteel.Modelling.WeldPoint)
                {
                    Autodesk.AdvanceSteel.Modelling.WeldPoint weldPoint = (dbObj as Autodesk.AdvanceSteel.Modelling.WeldPoint);


                    ADSWeld w = new ADSWeld(weldPoint);
                    plnt.PropNames = w.propKeys;
                    plnt.PropValues = w.propValues;
                    plnt.propDisplayKeys = w.propDisplayKeys;
                    // The mark joins assembly, main-part prefix and main-part number with no
                    // separator. For atomic elements, the block after this chain computes it again
                    // the same way.
                    plnt.Mark = (weldPoint.Assembly + weldPoint.MainPartPrefix + weldPoint.MainPartNumber);


                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.Beam)
                {
                    Autodesk.AdvanceSteel.Modelling.Beam beam = (dbObj as Autodesk.AdvanceSteel.Modelling.Beam);
                    ADSBeam b=new ADSBeam(beam);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (beam.Assembly + beam.MainPartPrefix + beam.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.Plate)
                {
                    Autodesk.AdvanceSteel.Modelling.Plate plate = (dbObj as Autodesk.AdvanceSteel.Modelling.Plate);
                    // Plate, Slab and FootingIsolated all go through ADSBAsePlate, and only that
                    // wrapper's three lists are read back here.
                    ADSBAsePlate b = new ADSBAsePlate(plate);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (plate.Assembly + plate.MainPartPrefix + plate.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.Slab)
                {
                    Autodesk.AdvanceSteel.Modelling.Slab plate = (dbObj as Autodesk.AdvanceSteel.Modelling.Slab);
                    ADSBAsePlate b = new ADSBAsePlate(plate);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (plate.Assembly + plate.MainPartPrefix + plate.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.Wall)
                {
                    Autodesk.AdvanceSteel.Modelling.Wall plate = (dbObj as Autodesk.AdvanceSteel.Modelling.Wall);
                    // Walls use their own ADSWall wrapper rather than ADSBAsePlate.
                    ADSWall b = new ADSWall(plate);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (plate.Assembly + plate.MainPartPrefix + plate.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.AnchorPattern)
                {
                    Autodesk.AdvanceSteel.Modelling.AnchorPattern bPattern = (dbObj as Autodesk.AdvanceSteel.Modelling.AnchorPattern);

                    ADSAnchorPattern b=new ADSAnchorPattern(bPattern);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (bPattern.Assembly + bPattern.MainPartPrefix + bPattern.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.SpecialPart)
                {
                    Autodesk.AdvanceSteel.Modelling.SpecialPart sPart = (dbObj as Autodesk.AdvanceSteel.Modelling.SpecialPart);

                    ADSSpecialPart b=new ADSSpecialPart(sPart);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (sPart.Assembly + sPart.MainPartPrefix + sPart.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.BoltPattern)
                {
                    Autodesk.AdvanceSteel.Modelling.BoltPattern boltPattern = (dbObj as Autodesk.AdvanceSteel.Modelling.BoltPattern);
                    // Unlike the wrappers above, this one is built empty and gets its source
                    // object through SetParentData.
                    ADSScrewBoltPattern b = new ADSScrewBoltPattern();
                    // The bolt pattern is cast to ScrewBoltPattern. This throws
                    // InvalidCastException unless the runtime type is a ScrewBoltPattern, and the
                    // catch then turns that into false.
                    b.SetParentData((Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern)boltPattern);

                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (boltPattern.Assembly + boltPattern.MainPartPrefix + boltPattern.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.PlateContourNotch)
                {

                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet)
                {
                    Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet plFeatFill = dbObj as Autodesk.AdvanceSteel.Modelling.PlateFeatVertFillet;
                    // In this branch and the other ADSConstructionElement branches, the object is
                    // only handed to the wrapper. plnt gets only the shared fields set before the
                    // chain, plus the atomic-element block below when it applies.
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(plFeatFill);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.PlateFeatShortening)
                {
                    Autodesk.AdvanceSteel.Modelling.PlateFeatShortening plFeatShort = dbObj as Autodesk.AdvanceSteel.Modelling.PlateFeatShortening;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(plFeatShort);
                }
                else if (dbObj is Autodesk.AdvanceSteel.ConstructionTypes.CompoundConstructionObject)
                {
                    Autodesk.AdvanceSteel.ConstructionTypes.CompoundConstructionObject compoundConstruction = dbObj as Autodesk.AdvanceSteel.ConstructionTypes.CompoundConstructionObject;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(compoundConstruction);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.PlateFoldRelation)
                {
                    Autodesk.AdvanceSteel.Modelling.PlateFoldRelation plFoldRel = dbObj as Autodesk.AdvanceSteel.Modelling.PlateFoldRelation;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(plFoldRel);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch)
                {
                    Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch beamMulti = dbObj as Autodesk.AdvanceSteel.Modelling.BeamMultiContourNotch;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(beamMulti);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.ConnectionHoleBeam)
                {
                    Autodesk.AdvanceSteel.Modelling.ConnectionHoleBeam connHoleBeam = dbObj as Autodesk.AdvanceSteel.Modelling.ConnectionHoleBeam;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(connHoleBeam);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.UserDefinedPoint)
                {

                }
                else if (dbObj is Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject)
                {
                    Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject uAutoConstruction = dbObj as Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(uAutoConstruction);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.ConnectionHolePlate)
                {
                    Autodesk.AdvanceSteel.Modelling.ConnectionHolePlate conHole = dbObj as Autodesk.AdvanceSteel.Modelling.ConnectionHolePlate;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(conHole);
                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.BeamShortening)
                {
                    Autodesk.AdvanceSteel.Modelling.BeamShortening bShort = dbObj as Autodesk.AdvanceSteel.Modelling.BeamShortening;
                    ADSConstructionElement a = new ADSConstructionElement();
                    a.SetParentData(bShort);
                }
                else if (dbObj is Autodesk.AdvanceSteel.ConstructionHelper.Camera)
                {

                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.Grid1D)
                {

                }
                else if (dbObj is Autodesk.AdvanceSteel.BuildingStructure.ModelViewObject)
                {

                }
                else if (dbObj is Autodesk.AdvanceSteel.Modelling.FootingIsolated)
                {
                    Autodesk.AdvanceSteel.Modelling.FootingIsolated fIso = dbObj as Autodesk.AdvanceSteel.Modelling.FootingIsolated;
                    ADSBAsePlate b = new ADSBAsePlate(fIso);
                    plnt.PropNames = b.propKeys;
                    plnt.PropValues = b.propValues;
                    plnt.propDisplayKeys = b.propDisplayKeys;
                    plnt.Mark = (fIso.Assembly + fIso.MainPartPrefix + fIso.MainPartNumber);
                }
                else if (dbObj is Autodesk.AdvanceSteel.ConstructionTypes.AreaObject)
                {

                }

                // Runs after the type chain for any atomic element, whichever branch matched, and
                // appends to the lists assigned there. If a list on plnt is null, Add throws and
                // the catch returns false.
                if (dbObj is Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement)
                {
                    Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement atomicEle = (Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement)dbObj;
                    plnt.Mark = (atomicEle.Assembly + atomicEle.MainPartPrefix + atomicEle.MainPartNumber);
                    // Attributes are read by index 0 to 9. Blank or whitespace-only ones are
                    // skipped, and a null one would throw in Trim and make the call return false.
                    for (int i = 0; i < 10; i++)
                    {
                        if (atomicEle.GetUserAttribute(i).Trim().Length > 0)
                        {
                            // Keeps two-digit numbering: index 0 becomes "User Attribute 01" and
                            // index 8 becomes "User Attribute 09", while index 9 becomes "User
                            // Attribute 10" rather than "User Attribute 010".
                            if (i != 9)
                            {
                                plnt.PropNames.Add("User Attribute 0" + (i + 1));
                                plnt.propDisplayKeys.Add("User Attribute 0" + (i + 1));
                                // The value is stored untrimmed; only the trimmed copy decides
                                // whether it is included.
                                plnt.PropValues.Add(atomicEle.GetUserAttribute(i));
                            }
                            else
                            {
                                plnt.PropNames.Add("User Attribute " + (i + 1));
                                plnt.propDisplayKeys.Add("User Attribute " + (i + 1));
                                plnt.PropValues.Add(atomicEle.GetUserAttribute(i));
                            }
                        }

                    }
                }
              
                // True also covers the types with empty branches and types matched by no branch,
                // which keep only the shared fields and any user attributes.
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        #endregion //Methods
    }

    /// <summary>
    /// Named tree node. The constructor records the parent but does not add the node to the
    /// parent's Children, so callers must link both directions themselves.
    /// </summary>
    public class TreeItemEx
    {
        public string Name { get; set; }
        public TreeItemEx _parent = null;
        public List<TreeItemEx> Children { get; set; } = new List<TreeItemEx>();
        /// <summary>
        /// Nodes start selected, and nothing in this class clears the flag.
        /// </summary>
        public bool IsSelected = true;
        /// <summary>
        /// Leaves Name and _parent null, while Children is still initialized to an empty list.
        /// </summary>
        public TreeItemEx() { }
        public TreeItemEx(string name, TreeItemEx parent = null)
        {
            Name = name;
            _parent = parent;
        }
    }
}
