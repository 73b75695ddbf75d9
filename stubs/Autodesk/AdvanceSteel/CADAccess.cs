// Stand-in for Autodesk.AdvanceSteel.CADAccess (Advance Steel's base object and its database access).
using System;
using Autodesk.AutoCAD.Runtime;
using AsObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Autodesk.AdvanceSteel.CADAccess
{
    // Advance Steel objects sit in the AutoCAD drawing as entities, so code or a test appends them
    // to a model space like any other entity.
    public class FilerObject : Autodesk.AutoCAD.DatabaseServices.Entity
    {
        public enum eObjectType { }
        public enum eContourTypes { }
        public enum eFilletTypes { kFilletStraight, kFilletConcav, kFilletConvex }
        public string Handle { get; set; } = "";
        public Guid UniqueId { get; set; } = Guid.NewGuid();
        public Guid GetUniqueId() => UniqueId;
    }

    public static class DatabaseManager
    {
        // The id of the Advance Steel object at the same pointer, or kNull if there is none.
        public static AsObjectId GetFilerObjectId(AsObjectId id, bool createIfMissing) => Open(id) == null ? AsObjectId.kNull : id;
        public static FilerObject Open(AsObjectId id) => RXObject.FromPointer(id.Pointer) as FilerObject;
    }
}
