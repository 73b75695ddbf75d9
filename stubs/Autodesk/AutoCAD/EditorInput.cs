// Stand-in for Autodesk.AutoCAD.EditorInput (AutoCAD's command line and selection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK
    }

    public class SelectedObject
    {
        public ObjectId ObjectId { get; }
        internal SelectedObject(ObjectId id) { ObjectId = id; }
    }

    public class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly List<SelectedObject> items;
        internal SelectionSet(IEnumerable<ObjectId> ids) { items = ids.Select(id => new SelectedObject(id)).ToList(); }
        public IEnumerator<SelectedObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PromptSelectionResult
    {
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
        /// <summary>
        /// Status stays OK even when the set is empty. AutoCAD's SelectAll gives an error status
        /// and a null Value when it finds nothing.
        /// </summary>
        internal PromptSelectionResult(SelectionSet value) { Value = value; }
    }

    public class Editor
    {
        private readonly Document doc;
        internal Editor(Document document) { doc = document; }
        public void WriteMessage(string message) { Console.Write(message); }
        // Selects every entity in the model space of the document's database.
        public PromptSelectionResult SelectAll() => new PromptSelectionResult(new SelectionSet(doc.Database.ModelSpace));
    }
}
