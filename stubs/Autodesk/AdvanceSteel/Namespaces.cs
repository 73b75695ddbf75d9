// Stand-in for Advance Steel namespaces the plug-in imports but takes no type from.
namespace Autodesk.AdvanceSteel.CADLink.UI { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.CADLink.Geometry { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.DotNetRuntime { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.DotNetRuntime.Geometry { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.DotNetRoots.Location { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.ModelAccess { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.ProfilesAccess { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.FabricationDataAccess { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.Constructions { internal static class Empty { } }
namespace Autodesk.AdvanceSteel.Numerics { internal static class Empty { } }
