/*
 * Flattens Advance Steel model objects into three parallel string lists of property keys, values
 * and readable labels. Each leaf constructor reads its own level of properties, appends them, and
 * then calls base.SetParentData, which resolves to the nearest ancestor overload that accepts the
 * object. That overload does the same and climbs further, ending with the handle, layer and unique
 * id. The lists are therefore ordered from the most specific level to the most generic, and index
 * i in every list refers to the same property. Each level wraps its reads in a try block that
 * swallows errors, so a level whose read fails adds nothing while the levels above it still run.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using Autodesk.AdvanceSteel.BuildingStructure;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.CADLink.Geometry;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DotNetRoots.Location;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Numerics;
using Point = Autodesk.AdvanceSteel.Geometry.Point;

namespace IFCout_Cloud_AS
{
    /// <summary>
    /// Holds a vertex count and a flat list of indices; Indices starts as an empty list, so callers
    /// can append to it without a null check.
    /// </summary>
    public class PolyFaces
    {
        public int NumVertices { get; set; }
        public List<int> Indices { get; set; } = new List<int>();

        public PolyFaces()
        { }
    }



    /// <summary>
    /// Root of the hierarchy and owner of the three lists every level appends to. They are kept in
    /// step: the n-th entry of propKeys, propValues and propDisplayKeys describes one property, so
    /// any code that adds to one list must add to all three in the same order.
    /// </summary>
    internal class RootADSObject
    {
        /// <summary>
        /// Readable label for each entry, such as "Unique Id" for the key "UniqueId"; the values
        /// beside them are strings already formatted by the level that added them.
        /// </summary>
        public List<string> propDisplayKeys;
        public List<string> propKeys;
        public List<string> propValues;

        /// <summary>
        /// The lists are created here, before any derived constructor body runs, so every
        /// SetParentData call can append without checks.
        /// </summary>
        internal RootADSObject()
        {
            propKeys = new List<string>();
            propValues = new List<string>();
            propDisplayKeys = new List<string>();
        }
    }

    /// <summary>
    /// Last level reached by every SetParentData chain, so its three entries always sit at the very
    /// end of the lists.
    /// </summary>
    internal class ADSObject : RootADSObject
    {
        protected FilerObject.eObjectType _ADSObjectType { get; set; }
        protected FilerObject.eContourTypes _ADSContourTypes { get; set; }
        protected string Handle { get; set; }
        protected string Layer { get; set; }
        protected string UniqueId { get; set; }

        /// <summary>
        /// All three values are read before anything is appended, so an exception from a read, for
        /// example from GetUniqueId, leaves the lists untouched rather than half filled. Handle and
        /// Layer may still hold whatever was read before the failure.
        /// </summary>
        internal void SetParentData(FilerObject filer)
        {
            try
            {
                Handle = filer.Handle;
                Layer = filer.Layer;
                UniqueId = filer.GetUniqueId().ToString();

                propKeys.Add("Handle");
                propKeys.Add("Layer");
                propKeys.Add("UniqueId");

                propValues.Add(Handle);
                propValues.Add(Layer);
                propValues.Add(UniqueId);

                propDisplayKeys.Add("Handle");
                propDisplayKeys.Add("Layer");
                propDisplayKeys.Add("Unique Id");
            }
            catch
            { }
        }

        /// <summary>
        /// Empty strings rather than null, so these fields have a defined value when SetParentData
        /// is never called or fails before assigning them.
        /// </summary>
        internal ADSObject()
        {
            Handle = "";
            Layer = "";
            UniqueId = "";
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSConstructionElement : ADSObject
    {
        protected string PureRole { get; set; }
        protected string RoleDescription { get; set; }
        protected string Role { get; set; }
        protected LevelObject _Level { get; set; }

        /// <summary>
        /// Adds the three role entries, then passes the same object on to ADSObject.SetParentData
        /// outside the try block.
        /// </summary>
        internal void SetParentData(ConstructionElement con)
        {
            try
            {
                PureRole = con.PureRole;
                RoleDescription = con.RoleDescription;
                Role = con.Role;
                // The level object is kept in a field only and gets no entry in the lists.
                _Level = con.GetLevel();

                propKeys.Add("PureRole");
                propKeys.Add("RoleDescription");
                propKeys.Add("Role");

                propValues.Add(PureRole);
                propValues.Add(RoleDescription);
                propValues.Add(Role);

                propDisplayKeys.Add("Pure Role");
                propDisplayKeys.Add("Role Description");
                propDisplayKeys.Add("Role");
            }
            catch
            { }
            // Called after the try block rather than inside it, so an error at this level does not
            // stop the handle, layer and unique id from being collected.
            base.SetParentData(con);
        }

        internal ADSConstructionElement()
        {
            PureRole = "";
            RoleDescription = "";
            Role = "";
            // Stays null when the GetLevel read in SetParentData throws or is never reached.
            _Level = null;
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSAtomicObject : ADSConstructionElement
    {
        protected double Volume { get; set; }
        protected string PreliminaryPartPositionNumber { get; set; }
        protected string PreliminaryPartNumber { get; set; }
        protected string PreliminaryPartPrefix { get; set; }
        protected string SinglePartNumber { get; set; }
        protected string MainPartNumber { get; set; }
        protected string SinglePartPrefix { get; set; }
        protected string MainPartPrefix { get; set; }
        protected string ItemNumber { get; set; }
        protected string Note { get; set; }
        protected string Assembly { get; set; }
        protected string Denotation { get; set; }
        protected string CoatingDescription { get; set; }
        protected string Coating { get; set; }
        protected string MaterialDescription { get; set; }
        protected string Material { get; set; }

        /// <summary>
        /// The key "RoleDescription" is added here a second time. Its value is read from the atom
        /// here, because the ConstructionElement level runs only after this one. A consumer that
        /// builds a dictionary from propKeys will therefore see that key twice.
        /// </summary>
        internal void SetParentData(AtomicElement atom)
        {
            try
            {
                Volume = atom.Volume;
                PreliminaryPartPositionNumber = atom.PreliminaryPartPositionNumber;
                PreliminaryPartNumber = atom.PreliminaryPartNumber;
                PreliminaryPartPrefix = atom.PreliminaryPartPrefix;
                SinglePartNumber = atom.SinglePartNumber;
                MainPartNumber = atom.MainPartNumber;
                RoleDescription = atom.RoleDescription;
                SinglePartPrefix = atom.SinglePartPrefix;
                MainPartPrefix = atom.MainPartPrefix;
                ItemNumber = atom.ItemNumber;
                Note = atom.Note;
                Assembly = atom.Assembly;
                Denotation = atom.Denotation;
                CoatingDescription = atom.CoatingDescription;
                Coating = atom.Coating;
                MaterialDescription = atom.MaterialDescription;
                Material = atom.Material;

                propKeys.Add("Volume");
                propKeys.Add("PreliminaryPartPositionNumber");
                propKeys.Add("PreliminaryPartNumber");
                propKeys.Add("PreliminaryPartPrefix");
                propKeys.Add("SinglePartNumber");
                propKeys.Add("MainPartNumber");
                propKeys.Add("RoleDescription");
                propKeys.Add("SinglePartPrefix");
                propKeys.Add("MainPartPrefix");
                propKeys.Add("ItemNumber");
                propKeys.Add("Note");
                propKeys.Add("Assembly");
                propKeys.Add("Denotation");
                propKeys.Add("CoatingDescription");
                propKeys.Add("Coating");
                propKeys.Add("MaterialDescription");
                propKeys.Add("Material");

                // double.ToString() uses the current culture, so a volume of 0.5 is written as
                // "0,5" on a machine whose decimal separator is a comma. The same holds for every
                // numeric value added to these lists.
                propValues.Add(Volume.ToString());
                propValues.Add(PreliminaryPartPositionNumber);
                propValues.Add(PreliminaryPartNumber);
                propValues.Add(PreliminaryPartPrefix);
                propValues.Add(SinglePartNumber);
                propValues.Add(MainPartNumber);
                propValues.Add(RoleDescription);
                propValues.Add(SinglePartPrefix);
                propValues.Add(MainPartPrefix);
                propValues.Add(ItemNumber);
                propValues.Add(Note);
                propValues.Add(Assembly);
                propValues.Add(Denotation);
                propValues.Add(CoatingDescription);
                propValues.Add(Coating);
                propValues.Add(MaterialDescription);
                propValues.Add(Material);

                propDisplayKeys.Add("Volume");
                propDisplayKeys.Add("Preliminary Part Position Number");
                propDisplayKeys.Add("Preliminary Part Number");
                propDisplayKeys.Add("Preliminary Part Prefix");
                propDisplayKeys.Add("Single Part Number");
                propDisplayKeys.Add("Main Part Number");
                propDisplayKeys.Add("Role Description");
                propDisplayKeys.Add("Single Part Prefix");
                propDisplayKeys.Add("Main Part Prefix");
                propDisplayKeys.Add("Item Number");
                propDisplayKeys.Add("Note");
                propDisplayKeys.Add("Assembly");
                propDisplayKeys.Add("Denotation");
                propDisplayKeys.Add("Coating Description");
                propDisplayKeys.Add("Coating");
                propDisplayKeys.Add("Material Description");
                propDisplayKeys.Add("Material");
            }
            catch
            { }
            // The next level up adds RoleDescription a second time and then the handle, layer and
            // unique id.
            base.SetParentData(atom);
        }

        /// <summary>
        /// Runs before the body of every subclass constructor, so all string fields at this level
        /// start out as empty strings.
        /// </summary>
        public ADSAtomicObject()
        {

            Volume = 0;
            PreliminaryPartPositionNumber = "";
            PreliminaryPartNumber = "";
            PreliminaryPartPrefix = "";
            SinglePartNumber = "";
            MainPartNumber = "";
            SinglePartPrefix = "";
            MainPartPrefix = "";
            ItemNumber = "";
            Note = "";
            Assembly = "";
            Denotation = "";
            CoatingDescription = "";
            Coating = "";
            MaterialDescription = "";
            Material = "";
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSMainAlias : ADSAtomicObject
    {
        protected string DeliveryDate { get; set; }
        protected string ShippedDate { get; set; }
        protected string HeatNumber { get; set; }

        protected string RequisitionNumber { get; set; }

        protected string PONumber { get; set; }
        protected string Supplier { get; set; }
        protected string FabricationStation { get; set; }
        protected string Carrier { get; set; }

        protected double Weight { get; set; }
        protected string LoadNumber { get; set; }
        protected string ApprovalComment { get; set; }
        protected string ApprovalStatusCode { get; set; }
        protected ConstructionElement.eApprovalStatus ApprovalStatus { get; set; }

        /// <summary>
        /// Weight comes from the GetStandardWeight call rather than a stored property. The fields
        /// are read in a different order from the one used by the three Add blocks. The reads can
        /// be reordered freely, but the three blocks must stay matched to each other.
        /// </summary>
        internal void SetParentData(MainAlias mal)
        {
            try
            {
                DeliveryDate = mal.DeliveryDate;
                ShippedDate = mal.ShippedDate;
                HeatNumber = mal.HeatNumber;
                RequisitionNumber = mal.RequisitionNumber;
                Weight = mal.GetStandardWeight();
                _ = mal.SpecificGravity;
                PONumber = mal.PONumber;
                Supplier = mal.Supplier;
                FabricationStation = mal.FabricationStation;
                Carrier = mal.Carrier;
                LoadNumber = mal.LoadNumber;
                ApprovalComment = mal.ApprovalComment;
                ApprovalStatusCode = mal.ApprovalStatusCode;
                // ToString on this enum later yields the member name, such as eApprovalNone, not
                // its number.
                ApprovalStatus = mal.ApprovalStatus;

                propKeys.Add("DeliveryDate");
                propKeys.Add("ShippedDate");
                propKeys.Add("HeatNumber");
                propKeys.Add("RequisitionNumber");
                propKeys.Add("PONumber");
                propKeys.Add("Supplier");
                propKeys.Add("FabricationStation");
                propKeys.Add("Carrier");
                propKeys.Add("Weight");
                propKeys.Add("LoadNumber");
                propKeys.Add("ApprovalComment");
                propKeys.Add("ApprovalStatusCode");
                propKeys.Add("ApprovalStatus");

                propValues.Add(DeliveryDate);
                propValues.Add(ShippedDate);
                propValues.Add(HeatNumber);
                propValues.Add(RequisitionNumber);
                propValues.Add(PONumber);
                propValues.Add(Supplier);
                propValues.Add(FabricationStation);
                propValues.Add(Carrier);
                propValues.Add(Weight.ToString());
                propValues.Add(LoadNumber);
                propValues.Add(ApprovalComment);
                propValues.Add(ApprovalStatusCode);
                propValues.Add(ApprovalStatus.ToString());

                propDisplayKeys.Add("Delivery Date");
                propDisplayKeys.Add("Shipped Date");
                propDisplayKeys.Add("Heat Number");
                propDisplayKeys.Add("Requisition Number");
                propDisplayKeys.Add("PONumber");
                propDisplayKeys.Add("Supplier");
                propDisplayKeys.Add("Fabrication Station");
                propDisplayKeys.Add("Carrier");
                propDisplayKeys.Add("Weight");
                propDisplayKeys.Add("Load Number");
                propDisplayKeys.Add("Approval Comment");
                propDisplayKeys.Add("Approval StatusCode");
                propDisplayKeys.Add("Approval Status");
            }
            catch
            { }
            // Main parts such as beams reach this overload first, so their lists carry these 13
            // entries directly after their own.
            base.SetParentData(mal);
        }

        internal ADSMainAlias()
        {
            DeliveryDate = "";
            ShippedDate = "";
            HeatNumber = "";
            RequisitionNumber = "";
            PONumber = "";
            Supplier = "";
            FabricationStation = "";
            Carrier = "";
            LoadNumber = "";
            ApprovalComment = "";
            ApprovalStatusCode = "";
            // eApprovalNone is the starting status and is kept if the read in SetParentData fails.
            ApprovalStatus = ConstructionElement.eApprovalStatus.eApprovalNone;
            Weight = 0;
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSBeam : ADSMainAlias
    {
        protected string ProfSectionName { get; set; }
        protected string ProfSectionType { get; set; }
        protected string ProfName { get; set; }
        protected string Runname { get; set; }
        protected double Angle { get; set; }
        protected double PaintArea { get; set; }
        protected double WeightPerM { get; set; }
        protected double SysLength { get; set; }
        protected double Deviation { get; set; }
        protected double ShrinkValue { get; set; }

        /// <summary>
        /// Worked example for a beam whose reads all succeed: 9 beam entries, then 13 from
        /// ADSMainAlias, 17 from ADSAtomicObject, 3 from ADSConstructionElement and 3 from
        /// ADSObject, 45 in all. "ProfSectionName" is at index 0 and "UniqueId" is at index 44. If
        /// a beam read throws, those 9 are missing and the lists start at "DeliveryDate". This
        /// constructor does not chain to the parameterless one, so a beam string field that is not
        /// yet assigned when a read throws stays null rather than empty.
        /// </summary>
        internal ADSBeam(Beam beam)
        {
            try
            {
                ProfSectionName = beam.ProfSectionName;
                ProfSectionType = beam.ProfSectionType;
                ProfName = beam.ProfName;
                Runname = beam.Runname;
                Angle = beam.Angle;
                // Paint area and weight per meter come from method calls, so a failure in either
                // one drops every beam entry at this level.
                PaintArea = beam.GetPaintArea();
                WeightPerM = beam.GetWeightPerMeter();
                SysLength = beam.SysLength;
                Deviation = beam.Deviation;

                propKeys.Add("ProfSectionName");
                propKeys.Add("ProfSectionType");
                propKeys.Add("ProfName");
                propKeys.Add("Runname");
                propKeys.Add("Angle");
                propKeys.Add("PaintArea");
                // The key is "WeightPerMeter", not the field name WeightPerM; code that looks
                // entries up by key must use this spelling.
                propKeys.Add("WeightPerMeter");
                propKeys.Add("SysLength");
                propKeys.Add("Deviation");

                propValues.Add(ProfSectionName);
                propValues.Add(ProfSectionType);
                propValues.Add(ProfName);
                propValues.Add(Runname);
                propValues.Add(Angle.ToString());
                propValues.Add(PaintArea.ToString());
                propValues.Add(WeightPerM.ToString());
                propValues.Add(SysLength.ToString());
                propValues.Add(Deviation.ToString());

                propDisplayKeys.Add("Profile Section Name");
                propDisplayKeys.Add("Profile Section Type");
                propDisplayKeys.Add("Profile Name");
                propDisplayKeys.Add("Run Name");
                propDisplayKeys.Add("Angle");
                propDisplayKeys.Add("Paint Area");
                propDisplayKeys.Add("Weight Per Meter");
                propDisplayKeys.Add("System Length");
                propDisplayKeys.Add("Deviation");
            }
            catch
            { }
            // Resolves to the nearest ancestor overload that accepts a Beam, which places the
            // inherited entries after the beam's own.
            base.SetParentData(beam);
        }

        internal ADSBeam()
        {
            ProfSectionName = "";
            ProfSectionType = "";
            ProfName = "";
            Runname = "";
            Angle = 0;
            PaintArea = 0;
            WeightPerM = 0;
            SysLength = 0;
            Deviation = 0;
            ShrinkValue = 0;
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSBAsePlate : ADSMainAlias
    {
        protected double Width { get; set; }
        protected double Radius { get; set; }
        protected double Length { get; set; }
        protected double Thickness { get; set; }
        protected double Area { get; set; }

        /// <summary>
        /// A null plate returns before anything is read or appended and also skips the parent
        /// levels, so all three lists stay empty.
        /// </summary>
        internal ADSBAsePlate(PlateBase plate)
        {
            if (plate == null) { return; }

            try
            {
                Width = plate.Width;
                Radius = plate.Radius;
                Length = plate.Length;
                Thickness = plate.Thickness;
                Area = plate.GetArea();

                propKeys.Add("Width");
                propKeys.Add("Radius");
                propKeys.Add("Length");
                propKeys.Add("Thickness");
                propKeys.Add("Area");

                propValues.Add(Width.ToString());
                propValues.Add(Radius.ToString());
                propValues.Add(Length.ToString());
                propValues.Add(Thickness.ToString());
                propValues.Add(Area.ToString());

                propDisplayKeys.Add("Width");
                propDisplayKeys.Add("Radius");
                propDisplayKeys.Add("Length");
                propDisplayKeys.Add("Thickness");
                propDisplayKeys.Add("Area");
            }
            catch
            { }
            // The plate-level entries come first and are followed by those of the ancestor
            // overload that accepts the plate.
            base.SetParentData(plate);
        }

        /// <summary>
        /// Also runs implicitly before the ADSWall constructor, which never calls the PlateBase
        /// constructor. For a wall, Width, Radius, Length, Thickness and Area therefore stay 0 and
        /// are not added to its lists.
        /// </summary>
        internal ADSBAsePlate()
        {
            Width = 0;
            Radius = 0;
            Length = 0;
            Thickness = 0;
            Area = 0;
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSWall : ADSBAsePlate
    {
        protected double Height { get; set; }

        /// <summary>
        /// Adds only the Height entry at this level. There is no null check: a null wall makes the
        /// Height read throw, and the catch swallows it. The null is then passed up the chain,
        /// where each level's try block catches the same failure, so the lists end up empty.
        /// </summary>
        internal ADSWall(Wall wall)
        {
            try
            {
                Height = wall.Height;

                propKeys.Add("Height");

                propValues.Add(Height.ToString());

                propDisplayKeys.Add("Height");
            }
            catch
            { }
            // ADSBAsePlate declares no SetParentData of its own, so this call goes past it to the
            // nearest ancestor overload that accepts a Wall.
            base.SetParentData(wall);
        }

        internal ADSWall()
        {
            Height = 0;
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSWeld : ADSAtomicObject
    {
        protected string Prefix { get; set; }
        protected string DoubleWeldText { get; set; }
        protected string MainWeldText { get; set; }
        protected string AdditionalData { get; set; }
        protected double Length { get; set; }
        protected double Thickness { get; set; }
        protected double Pitch { get; set; }

        /// <summary>
        /// Weld entries come first, followed by the atomic, construction-element and object levels.
        /// The chain never passes through ADSMainAlias, so weld lists carry no weight or approval
        /// entries. Length and Thickness here are the weld's own properties and are separate from
        /// the plate fields of the same name, because the two classes share no level below
        /// ADSAtomicObject.
        /// </summary>
        internal ADSWeld(WeldPoint wld)
        {
            try
            {
                Prefix = wld.Prefix;
                DoubleWeldText = wld.DoubleWeldText;
                MainWeldText = wld.MainWeldText;
                AdditionalData = wld.AdditionalData;
                Length = wld.Length;
                Thickness = wld.Thickness;
                Pitch = wld.Pitch;

                propKeys.Add("Prefix");
                propKeys.Add("DoubleWeldText");
                propKeys.Add("MainWeldText");
                propKeys.Add("AdditionalData");
                propKeys.Add("Length");
                propKeys.Add("Thickness");
                propKeys.Add("Pitch");

                propValues.Add(Prefix);
                propValues.Add(DoubleWeldText);
                propValues.Add(MainWeldText);
                propValues.Add(AdditionalData);
                propValues.Add(Length.ToString());
                propValues.Add(Thickness.ToString());
                propValues.Add(Pitch.ToString());

                propDisplayKeys.Add("Prefix");
                propDisplayKeys.Add("Double Weld Text");
                propDisplayKeys.Add("Main Weld Text");
                propDisplayKeys.Add("Additional Data");
                propDisplayKeys.Add("Length");
                propDisplayKeys.Add("Thickness");
                propDisplayKeys.Add("Pitch");
            }
            catch
            { }
            base.SetParentData(wld);
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSBoltPattern : ADSAtomicObject
    {
        internal int NumberOfScrews { get; set; }

        /// <summary>
        /// Adds the screw count, then passes the pattern to the nearest ancestor overload, which
        /// begins the atomic-level entries.
        /// </summary>
        internal void SetParentData(BoltPattern pattern)
        {
            try
            {
                NumberOfScrews = pattern.NumberOfScrews;

                propKeys.Add("NumberOfScrews");

                propValues.Add(NumberOfScrews.ToString());

                propDisplayKeys.Add("Number Of Screws");
            }
            catch
            { }
            base.SetParentData(pattern);
        }

        internal ADSBoltPattern()
        {

        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSScrewBoltPattern : ADSBoltPattern
    {
        protected string Annotation { get; set; }
        protected string BoltAssembly { get; set; }
        protected string Grade { get; set; }
        protected string Standard { get; set; }

        protected double ScrewDiameter { get; set; }
        protected double ScrewLength { get; set; }

        /// <summary>
        /// Calls ADSBoltPattern.SetParentData next, so a screw bolt pattern's lists hold the screw
        /// data, then the screw count, then the atomic, construction-element and object entries.
        /// </summary>
        internal void SetParentData(ScrewBoltPattern pattern)
        {
            try
            {
                Annotation = pattern.Annotation;
                BoltAssembly = pattern.BoltAssembly;
                Grade = pattern.Grade;
                Standard = pattern.Standard;
                ScrewDiameter = pattern.ScrewDiameter;
                ScrewLength = pattern.ScrewLength;

                propKeys.Add("Annotation");
                propKeys.Add("BoltAssembly");
                propKeys.Add("Grade");
                propKeys.Add("Standard");
                propKeys.Add("ScrewDiameter");
                propKeys.Add("ScrewLength");

                propValues.Add(Annotation);
                propValues.Add(BoltAssembly);
                propValues.Add(Grade);
                propValues.Add(Standard);
                propValues.Add(ScrewDiameter.ToString());
                propValues.Add(ScrewLength.ToString());

                propDisplayKeys.Add("Annotation");
                propDisplayKeys.Add("Bolt Assembly");
                propDisplayKeys.Add("Grade");
                propDisplayKeys.Add("Standard");
                propDisplayKeys.Add("Screw Diameter");
                propDisplayKeys.Add("Screw Length");
            }
            catch
            { }
            base.SetParentData(pattern);
        }

        internal ADSScrewBoltPattern()
        {

        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSAnchorPattern : ADSScrewBoltPattern
    {
        protected string AnchorPartName { get; set; }
        protected double Radius { get; set; }

        /// <summary>
        /// Worked example for an anchor pattern whose reads all succeed: 2 anchor entries, 6
        /// screw-bolt entries, 1 screw count, 17 atomic, 3 construction-element and 3 object
        /// entries, 32 in all, starting with "AnchorPartName".
        /// </summary>
        internal ADSAnchorPattern(AnchorPattern pattern)
        {
            try
            {
                AnchorPartName = pattern.AnchorPartName;
                Radius = pattern.Radius;

                propKeys.Add("AnchorPartName");
                propKeys.Add("Radius");

                propValues.Add(AnchorPartName);
                propValues.Add(Radius.ToString());

                propDisplayKeys.Add("Anchor Part Name");
                propDisplayKeys.Add("Radius");
            }
            catch
            { }
            base.SetParentData(pattern);
        }
    }

    //************************************************
    //------------------------------------------------
    //************************************************

    internal class ADSSpecialPart : ADSAtomicObject
    {
        protected string BlockName { get; set; }
        protected double Depth { get; set; }
        protected double Width { get; set; }
        protected double Length { get; set; }
        protected double PaintArea { get; set; }
        protected double Scale { get; set; }
        protected double Weight { get; set; }

        /// <summary>
        /// The seven values are copied into fields only and this level adds no entries. A special
        /// part's lists therefore begin with the atomic-level entries, 23 in all when every read
        /// succeeds. Weight here is the special part's own field, separate from
        /// ADSMainAlias.Weight, since this class does not derive from ADSMainAlias.
        /// </summary>
        internal ADSSpecialPart(SpecialPart sppart)
        {
            try
            {
                BlockName = sppart.BlockName;
                Depth = sppart.Depth;
                Width = sppart.Width;
                Length = sppart.Length;
                PaintArea = sppart.PaintArea;
                Scale = sppart.Scale;
                Weight = sppart.Weight;
            }
            catch
            { }
            // Resolves to the nearest ancestor overload that accepts a SpecialPart and runs even
            // when the reads above throw.
            base.SetParentData(sppart);
        }
        internal ADSSpecialPart()
        {

        }
    }
}
