// Stand-in for Autodesk.AutoCAD.ApplicationServices (AutoCAD's application, documents and system variables).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public string Name { get; set; } = "Drawing1.dwg";
        public Database Database { get; set; } = new Database(true, false);
        public Editor Editor { get; }
        public Document() { Editor = new Editor(this); }
        public DocumentLock LockDocument() => new DocumentLock();
    }

    // The host's hold on a document, released on Dispose; nothing here needs to wait on it.
    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        // An unset variable reads as null.
        public static object GetSystemVariable(string name) => Variables.TryGetValue(name, out object v) ? v : null;
        public static void SetSystemVariable(string name, object value) { Variables[name] = value; }
    }
}
