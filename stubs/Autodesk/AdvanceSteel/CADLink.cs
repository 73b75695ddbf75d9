// Stand-in for Autodesk.AdvanceSteel.CADLink (Advance Steel's ids and drawing databases over AutoCAD's).
using System;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    // Refers to an Advance Steel object by the AutoCAD object pointer it lives at.
    public struct ObjectId
    {
        internal readonly IntPtr Pointer;
        public ObjectId(IntPtr pointer) { Pointer = pointer; }
        public static ObjectId kNull => new ObjectId(IntPtr.Zero);
    }

    // An Advance Steel drawing, backed by an AutoCAD database that Internal points at.
    public class Database
    {
        private readonly Autodesk.AutoCAD.DatabaseServices.Database acad = new Autodesk.AutoCAD.DatabaseServices.Database(true, true);
        public static Database CreateDatabase() => new Database();
        public void Open(string fileName) { acad.ReadDwgFile(fileName, Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, true, ""); }
        public IntPtr Internal => acad.Pointer;
        public void ReleaseDatabase() { }
    }
}
