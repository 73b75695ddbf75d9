// Stand-in for Autodesk.AdvanceSteel.Connection, ConstructionHelper and Modeler (Advance Steel's hole features, cameras and body faces).
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Connection
{
    public class Hole
    {
        public string Name { get; set; } = "";
        public double Diameter { get; set; }
    }

    public class ConnectionHoleFeature : ConstructionElement
    {
        public Hole Hole { get; set; } = new Hole();
        public double Depth { get; set; }
        public Point3d PatternCenter { get; set; } = new Point3d();
        public Point3d CenterPoint { get; set; } = new Point3d();
        public Vector3d TopDirection { get; set; } = Vector3d.kZAxis;
        public Point3d[] ElementOrigins { get; set; } = new Point3d[0];
        public Point3d[] DefinitionPoints { get; set; } = new Point3d[0];
        public Point3d GetPatternCenter() => PatternCenter;
        public Point3d GetCenterPoint() => CenterPoint;
        public Vector3d GetTopDirection() => TopDirection;
        public void GetElementOrigins(out Point3d[] origins) { origins = ElementOrigins; }
        public void GetDefinitionPoints(out Point3d[] points) { points = DefinitionPoints; }
    }
}

namespace Autodesk.AdvanceSteel.ConstructionHelper
{
    public class Camera : ConstructionElement
    {
    }
}

namespace Autodesk.AdvanceSteel.Modeler
{
    public class BodyContext
    {
        public enum eBodyContext { kDetailed }
    }

    // A body given by its vertices and its faces (outlines of indices into the vertices).
    public class ModelerBody
    {
        public Point3d[] Vertices { get; set; } = new Point3d[0];
        public FaceInfo[] Faces { get; set; } = new FaceInfo[0];
        public void getBrepInfo(out Point3d[] vertices, out FaceInfo[] faces) { vertices = Vertices; faces = Faces; }
        // One face: indices into the body's vertices for its outer and inner outlines.
        public class FaceInfo
        {
            public int[] OuterContour { get; set; } = new int[0];
            public int[][] InnerContours { get; set; } = new int[0][];
        }
    }
}
