// Stand-in for Autodesk.AdvanceSteel.DocumentManagement (Advance Steel's documents and their locks).
using Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public class Document
    {
        public Database CurrentDatabase { get; private set; }
        public void registerDatabase(Database db) { CurrentDatabase = db; }
        public void deregisterDatabase(Database db) { if (CurrentDatabase == db) CurrentDatabase = null; }
    }

    public static class DocumentManager
    {
        public static void LockDocument(Document doc) { }
        public static void UnlockDocument(Document doc) { }
    }
}
