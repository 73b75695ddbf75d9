// Stand-in for GeometryGym.Ifc products, spatial structure and property sets: only what IFCoutCommon calls.
using System.Collections.Generic;
using System.Linq;

namespace GeometryGym.Ifc
{
    public abstract class IfcObjectDefinition : BaseClassIfc
    {
        /// <summary>
        /// The GlobalId is made once at construction and cannot be read or set here, while
        /// GeometryGym's IfcRoot exposes GlobalId as a settable property.
        /// </summary>
        readonly string _globalId = DatabaseIfc.NewGlobalId();
        public string Name { get; set; }
        public string ObjectType { get; set; }
        protected IfcObjectDefinition(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Description is always written as unset because the stub has no Description property,
        /// which GeometryGym's IfcRoot provides.
        /// </summary>
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return new object[] { _globalId, Database.OwnerHistory, Name, null, ObjectType }; }
    }

    public class IfcBuilding : IfcObjectDefinition
    {
        internal readonly List<IfcObjectDefinition> Contained = new List<IfcObjectDefinition>();
        public IfcBuilding(DatabaseIfc db, string name) : base(db) { Name = name; }
        internal void Contain(IfcObjectDefinition product)
        {
            if (Contained.Count == 0)
                new IfcRelationship(Database, "IfcRelContainedInSpatialStructure", Contained, this);
            Contained.Add(product);
        }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return base.Args(release).Concat(new object[] { null, null, null, new Raw(".ELEMENT."), null, null, null }); }
    }

    public class IfcProject : IfcObjectDefinition
    {
        readonly IfcUnitAssignment _units;
        public IfcProject(IfcBuilding building, string name, IfcUnitAssignment.Length length) : base(building.Database)
        {
            Name = name;
            _units = new IfcUnitAssignment(Database, length);
            Database.GetContext();
            new IfcRelationship(Database, "IfcRelAggregates", this, new[] { building });
        }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return base.Args(release).Concat(new object[] { null, null, new[] { Database.GetContext() }, _units }); }
    }

    /// <summary>A relationship with a GlobalId, written as its two relating attributes.</summary>
    internal class IfcRelationship : BaseClassIfc
    {
        readonly string _name, _globalId = DatabaseIfc.NewGlobalId();
        readonly object _first, _second;
        internal IfcRelationship(DatabaseIfc db, string name, object first, object second) : base(db) { _name = name; _first = first; _second = second; }
        internal override string StepName(ReleaseVersion release) { return _name; }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return new object[] { _globalId, Database.OwnerHistory, null, null, _first, _second }; }
    }

    public class IfcPropertySet : BaseClassIfc
    {
        readonly string _globalId = DatabaseIfc.NewGlobalId(), _name;
        readonly List<IfcPropertySingleValue> _properties;
        public IfcPropertySet(IfcObjectDefinition related, string name, List<IfcPropertySingleValue> properties) : base(related.Database)
        {
            _name = name;
            _properties = properties;
            new IfcRelationship(Database, "IfcRelDefinesByProperties", new[] { related }, this);
        }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        { return new object[] { _globalId, Database.OwnerHistory, _name, null, _properties }; }
    }

    public sealed class IfcDistributionSystem
    {
        /// <summary>
        /// This class has only a private constructor, so no instance can be created here. The
        /// system parameter of the distribution elements below can therefore only receive null, and
        /// their constructors drop it. GeometryGym's own IfcDistributionSystem has public
        /// constructors.
        /// </summary>
        IfcDistributionSystem() { }
    }

    /// <summary>An element in its building (or an opening in its element). IFC2x3 names and attributes are written for that release.</summary>
    public abstract class IfcElement : IfcObjectDefinition
    {
        static readonly Dictionary<string, string> Names2x3 = new Dictionary<string, string>
        {
            { "IfcValve", "IfcFlowController" }, { "IfcBoiler", "IfcEnergyConversionDevice" }, { "IfcPipeFitting", "IfcFlowFitting" },
            { "IfcPipeSegment", "IfcFlowSegment" }, { "IfcPump", "IfcFlowMovingDevice" }, { "IfcHeatExchanger", "IfcEnergyConversionDevice" },
            { "IfcFlowInstrument", "IfcDistributionControlElement" }, { "IfcTank", "IfcFlowStorageDevice" },
            { "IfcElectricMotor", "IfcEnergyConversionDevice" }, { "IfcCompressor", "IfcFlowMovingDevice" }, { "IfcUnitaryEquipment", "IfcEnergyConversionDevice" },
        };
        static readonly string[] Typed2x3 = { "IfcRailing", "IfcSlab", "IfcStair", "IfcFooting", "IfcCovering" };
        // Predefined types that the schemas before this one do not hold (where they have the attribute).
        static readonly Dictionary<object, ReleaseVersion> Since = new Dictionary<object, ReleaseVersion>
        {
            { IfcStairTypeEnum.LADDER, ReleaseVersion.IFC4X3 }, { IfcPlateTypeEnum.WEB_PLATE, ReleaseVersion.IFC4X3 },
            { IfcHeatExchangerTypeEnum.TURNOUTHEATING, ReleaseVersion.IFC4X3 },
        };
        readonly IfcObjectPlacement _placement;
        readonly IfcProductDefinitionShape _representation;

        protected IfcElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host.Database)
        {
            _placement = placement;
            _representation = representation;
            if (host is IfcBuilding building)
                building.Contain(this);
            else
                new IfcRelationship(Database, "IfcRelVoidsElement", host, this);
        }
        internal virtual object Type { get { return null; } }
        internal override string StepName(ReleaseVersion release)
        {
            string name = GetType().Name;
            return release == ReleaseVersion.IFC2x3 && Names2x3.ContainsKey(name) ? Names2x3[name] : name;
        }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        {
            // The third appended value is Tag, always written as unset, while GeometryGym's
            // IfcElement has a settable Tag.
            List<object> args = base.Args(release).Concat(new object[] { _placement, _representation, null }).ToList();
            string name = StepName(release);
            object type = Type;
            ReleaseVersion since;
            if (type != null && Since.TryGetValue(type, out since) && release < since && (release != ReleaseVersion.IFC2x3 || Typed2x3.Contains(name)))
            {
                args[4] = type.ToString();
                type = new Raw(".USERDEFINED.");
            }
            if (name == "IfcMechanicalFastener")
                args.AddRange(new object[] { null, null });
            if (release != ReleaseVersion.IFC2x3)
            {
                if (!(this is IfcVirtualElement) || release == ReleaseVersion.IFC4X3)
                    args.Add(type);
            }
            else if (Typed2x3.Contains(name))
                args.Add(type);
            else if (name == "IfcBuildingElementProxy" || name == "IfcDistributionControlElement")
                args.Add(null);
            return args;
        }
    }

    public class IfcGridAxis : BaseClassIfc
    {
        readonly string _tag;
        readonly IfcCurve _curve;
        readonly bool _sameSense;
        public IfcGridAxis(string tag, IfcCurve curve, bool sameSense) : base(curve.Database) { _tag = tag; _curve = curve; _sameSense = sameSense; }
        internal override IEnumerable<object> Args(ReleaseVersion release) { return new object[] { _tag, _curve, _sameSense }; }
    }

    /// <summary>A grid in its building; PredefinedType (from IFC4) is left unset.</summary>
    public class IfcGrid : IfcObjectDefinition
    {
        readonly IfcObjectPlacement _placement;
        readonly List<IfcGridAxis> _uAxes, _vAxes;
        public IfcGrid(IfcBuilding host, IfcObjectPlacement placement, List<IfcGridAxis> uAxes, List<IfcGridAxis> vAxes) : base(host.Database)
        {
            _placement = placement;
            _uAxes = uAxes;
            _vAxes = vAxes;
            host.Contain(this);
        }
        internal override IEnumerable<object> Args(ReleaseVersion release)
        {
            return base.Args(release).Concat(new object[] { _placement, null, _uAxes, _vAxes, null }).Concat(release == ReleaseVersion.IFC2x3 ? new object[0] : new object[] { null });
        }
    }

    public abstract class IfcElement<T> : IfcElement where T : struct
    {
        public T? PredefinedType { get; set; }
        protected IfcElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal override object Type { get { return PredefinedType; } }
    }

    public class IfcVirtualElement : IfcElement
    {
        public IfcVirtualElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    /// <summary>
    /// Each type enum in this stub holds a few members and lacks at least one of USERDEFINED and
    /// NOTDEFINED. The IFC schema's predefined-type enumerations, and GeometryGym's copies of them,
    /// include both.
    /// </summary>
    public enum IfcBuildingElementProxyTypeEnum { ELEMENT }
    public class IfcBuildingElementProxy : IfcElement<IfcBuildingElementProxyTypeEnum>
    {
        public IfcBuildingElementProxy(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcColumnTypeEnum { COLUMN }
    public class IfcColumn : IfcElement<IfcColumnTypeEnum>
    {
        public IfcColumn(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcBeamTypeEnum { BEAM, T_BEAM, SPANDREL, NOTDEFINED }
    public class IfcBeam : IfcElement<IfcBeamTypeEnum>
    {
        public IfcBeam(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcMemberTypeEnum { STRINGER, BRACE, RAFTER, MEMBER, NOTDEFINED, PLATE, CHORD }
    public class IfcMember : IfcElement<IfcMemberTypeEnum>
    {
        public IfcMember(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcRailingTypeEnum { HANDRAIL }
    public class IfcRailing : IfcElement<IfcRailingTypeEnum>
    {
        public IfcRailing(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcSlabTypeEnum { FLOOR, LANDING }
    public class IfcSlab : IfcElement<IfcSlabTypeEnum>
    {
        public IfcSlab(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcStairTypeEnum { STRAIGHT_RUN_STAIR, LADDER }
    public class IfcStair : IfcElement<IfcStairTypeEnum>
    {
        public IfcStair(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcPlateTypeEnum { WEB_PLATE }
    public class IfcPlate : IfcElement<IfcPlateTypeEnum>
    {
        public IfcPlate(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcFootingTypeEnum { FOOTING_BEAM, PAD_FOOTING }
    public class IfcFooting : IfcElement<IfcFootingTypeEnum>
    {
        public IfcFooting(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcFastenerTypeEnum { WELD }
    public class IfcFastener : IfcElement<IfcFastenerTypeEnum>
    {
        public IfcFastener(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcMechanicalFastenerTypeEnum { BOLT, ANCHORBOLT }
    public class IfcMechanicalFastener : IfcElement<IfcMechanicalFastenerTypeEnum>
    {
        public IfcMechanicalFastener(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcWallTypeEnum { SOLIDWALL }
    public class IfcWall : IfcElement<IfcWallTypeEnum>
    {
        public IfcWall(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcCoveringTypeEnum { CLADDING }
    public class IfcCovering : IfcElement<IfcCoveringTypeEnum>
    {
        public IfcCovering(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcOpeningElementTypeEnum { OPENING }
    public class IfcOpeningElement : IfcElement<IfcOpeningElementTypeEnum>
    {
        public IfcOpeningElement(IfcElement host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public enum IfcValveTypeEnum { CHECK }
    public class IfcValve : IfcElement<IfcValveTypeEnum>
    {
        public IfcValve(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcBoilerTypeEnum { STEAM }
    public class IfcBoiler : IfcElement<IfcBoilerTypeEnum>
    {
        public IfcBoiler(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcPipeFittingTypeEnum { CONNECTOR, BEND, TRANSITION, JUNCTION, OBSTRUCTION }
    public class IfcPipeFitting : IfcElement<IfcPipeFittingTypeEnum>
    {
        public IfcPipeFitting(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcPipeSegmentTypeEnum { RIGIDSEGMENT }
    public class IfcPipeSegment : IfcElement<IfcPipeSegmentTypeEnum>
    {
        public IfcPipeSegment(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcPumpTypeEnum { CIRCULATOR }
    public class IfcPump : IfcElement<IfcPumpTypeEnum>
    {
        public IfcPump(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcHeatExchangerTypeEnum { TURNOUTHEATING, SHELLANDTUBE }
    public class IfcHeatExchanger : IfcElement<IfcHeatExchangerTypeEnum>
    {
        public IfcHeatExchanger(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcFlowInstrumentTypeEnum { PRESSUREGAUGE, USERDEFINED }
    public class IfcFlowInstrument : IfcElement<IfcFlowInstrumentTypeEnum>
    {
        public IfcFlowInstrument(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcTankTypeEnum { VESSEL }
    public class IfcTank : IfcElement<IfcTankTypeEnum>
    {
        public IfcTank(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcElectricMotorTypeEnum { USERDEFINED }
    public class IfcElectricMotor : IfcElement<IfcElectricMotorTypeEnum>
    {
        public IfcElectricMotor(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcCompressorTypeEnum { USERDEFINED }
    public class IfcCompressor : IfcElement<IfcCompressorTypeEnum>
    {
        public IfcCompressor(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }

    public enum IfcUnitaryEquipmentTypeEnum { USERDEFINED }
    public class IfcUnitaryEquipment : IfcElement<IfcUnitaryEquipmentTypeEnum>
    {
        public IfcUnitaryEquipment(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation, IfcDistributionSystem system) : base(host, placement, representation) { }
    }
}
