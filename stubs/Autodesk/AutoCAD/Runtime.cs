// Stand-in for Autodesk.AutoCAD.Runtime (AutoCAD's plug-in entry points and runtime classes).
using System;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public string GlobalName { get; }
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    // The runtime class of an object: the type's name with the host's prefix (AcDb, Ast...Repr, AcPp)
    // and its DXF name in capitals.
    public class RXClass
    {
        public string Name { get; }
        public string DxfName { get; }
        internal RXClass(Type t)
        {
            string ns = t.Namespace ?? "";
            if (ns.StartsWith("Autodesk.AdvanceSteel"))
            {
                Name = "Ast" + t.Name + "Repr";
                // A grid's DXF name is ASTGRID, the name the plug-in looks for.
                DxfName = "AST" + (t.Name == "Grid1D" ? "GRID" : t.Name.ToUpperInvariant());
            }
            else if (ns.StartsWith("Autodesk.ProcessPower"))
            {
                Name = "AcPp" + t.Name;
                DxfName = "ACPP" + t.Name.ToUpperInvariant();
            }
            else
            {
                Name = "AcDb" + t.Name;
                DxfName = t.Name.ToUpperInvariant();
            }
        }
    }

    // Base of the host's objects. Each object gets a pointer (a GC handle) on first request, by
    // which other APIs (Advance Steel ids, RXObject.Create) reach it.
    public abstract class RXObject
    {
        private IntPtr ptr;
        internal IntPtr Pointer
        {
            get
            {
                if (ptr == IntPtr.Zero)
                    ptr = GCHandle.ToIntPtr(GCHandle.Alloc(this));
                return ptr;
            }
        }
        internal static RXObject FromPointer(IntPtr p) => p == IntPtr.Zero ? null : (RXObject)GCHandle.FromIntPtr(p).Target;
        public static RXClass GetClass(Type t) => new RXClass(t);
        public static RXObject Create(IntPtr unmanagedPointer, bool autoDelete) => FromPointer(unmanagedPointer);
    }
}
