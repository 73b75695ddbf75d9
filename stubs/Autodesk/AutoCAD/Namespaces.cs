// Stand-in for AutoCAD namespaces the plug-ins import but take no type from.
namespace Autodesk.AutoCAD.Internal { internal static class Empty { } }
namespace Autodesk.AutoCAD.GraphicsInterface { internal static class Empty { } }
