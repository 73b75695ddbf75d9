// Stand-in for Autodesk.AdvanceSteel.ConstructionTypes and BuildingStructure (Advance Steel's element base classes and levels).
using System.Collections.Generic;
using Autodesk.AdvanceSteel.BuildingStructure;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modeler;
using AsObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public class ConstructionElement : FilerObject
    {
        public enum eApprovalStatus { eApprovalNone }
        public string PureRole { get; set; } = "";
        public string RoleDescription { get; set; } = "";
        public string Role { get; set; } = "";
        public LevelObject Level { get; set; }
        public LevelObject GetLevel() => Level;
    }

    public class AtomicElement : ConstructionElement
    {
        public string Assembly { get; set; } = "";
        public string MainPartPrefix { get; set; } = "";
        public string MainPartNumber { get; set; } = "";
        public string SinglePartPrefix { get; set; } = "";
        public string SinglePartNumber { get; set; } = "";
        public string PreliminaryPartPositionNumber { get; set; } = "";
        public string PreliminaryPartNumber { get; set; } = "";
        public string PreliminaryPartPrefix { get; set; } = "";
        public string ItemNumber { get; set; } = "";
        public string Note { get; set; } = "";
        public string Denotation { get; set; } = "";
        public string CoatingDescription { get; set; } = "";
        public string Coating { get; set; } = "";
        public string MaterialDescription { get; set; } = "";
        public string Material { get; set; } = "";
        public string Name { get; set; } = "";
        public string DSTVName { get; set; } = "";
        public double Volume { get; set; }
        public double SpecificGravity { get; set; }
        public double UnwindStartFactor { get; set; }
        public int NumberOfHoles { get; set; }
        public int ExplicitQuantity { get; set; }
        public bool StructuralMember { get; set; }
        public bool MainPartUsedForBOM { get; set; }
        public bool SinglePartUsedForBOM { get; set; }
        public bool HolesUsedForNumbering { get; set; }
        public bool MainPartUsedForCollisionCheck { get; set; }
        public bool SinglePartUsedForCollisionCheck { get; set; }
        public bool RoleUsedForNumbering { get; set; }
        public bool NoteUsedForNumbering { get; set; }
        public bool AssemblyUsedForNumbering { get; set; }
        public bool ItemNumberUsedForNumbering { get; set; }
        public bool DennotationUsedForNumbering { get; set; }
        public bool CoatingUsedForNumbering { get; set; }
        public bool MaterialUsedForNumbering { get; set; }
        public bool MainPartUsedForNumbering { get; set; }
        public bool SinglePartUsedForNumbering { get; set; }
        // The ten user attribute slots, blank until set.
        public string[] UserAttributes { get; } = { "", "", "", "", "", "", "", "", "", "" };
        public List<AsObjectId> Features { get; } = new List<AsObjectId>();
        public ModelerBody ModelerBody { get; set; } = new ModelerBody();
        /// <summary>
        /// The context is ignored here and the one stored body is returned, whereas Advance Steel
        /// builds the body for the context asked.
        /// </summary>
        public ModelerBody GetModelerBody(BodyContext.eBodyContext context) => ModelerBody;
        public string GetUserAttribute(int index) => UserAttributes[index];
        public IEnumerable<AsObjectId> GetFeatures(bool includeAll) => Features;
        public string GetName(out int kind) { kind = 0; return Name; }
        public string GetDSTVName(out int kind) { kind = 0; return DSTVName; }
    }

    public class CompoundConstructionObject : ConstructionElement
    {
    }

    public class UserAutoConstructionObject : ConstructionElement
    {
    }

    public class AreaObject : ConstructionElement
    {
    }
}

namespace Autodesk.AdvanceSteel.BuildingStructure
{
    public class LevelObject : FilerObject
    {
    }

    public class ModelViewObject : FilerObject
    {
    }
}
