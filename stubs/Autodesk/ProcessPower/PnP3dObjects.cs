// Stand-in for Autodesk.ProcessPower.PnP3dObjects (Plant 3D's pipe and inline asset entities).
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    public class Pipe : Entity
    {
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public double OuterDiameter { get; set; }
        public double InsulationDiameter { get; set; }
    }

    public class PipeInlineAsset : Entity
    {
        public double InsulationDiameter { get; set; }
    }
}
