// Stand-in for Autodesk.ProcessPower.DataLinks, DataObjects, ProjectManager and PlantInstance (Plant 3D's project, its data links and property tables).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.DataObjects
{
    public class PnPColumn
    {
        public string Name { get; set; } = "";
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();
    }

    public class PnPTable
    {
        public StringCollection DerivedTables { get; } = new StringCollection();
        public List<PnPColumn> AllColumns { get; } = new List<PnPColumn>();
        public string GetColumnAttribute(string columnName, string attributeName) => AllColumns.First(c => c.Name == columnName).Attributes[attributeName];
    }

    // Tables by name; a name with no table gives null.
    public class PnPTables : Dictionary<string, PnPTable>
    {
        public new PnPTable this[string name] => TryGetValue(name, out PnPTable t) ? t : null;
    }

    public class PnPDatabase
    {
        public PnPTables Tables { get; } = new PnPTables();
    }
}

namespace Autodesk.ProcessPower.DataLinks
{
    // The Plant 3D properties linked to the objects of one drawing.
    public class DataLinksManager
    {
        private static readonly Dictionary<Database, DataLinksManager> Managers = new Dictionary<Database, DataLinksManager>();
        public static DataLinksManager GetManager(Database db)
        {
            if (!Managers.TryGetValue(db, out DataLinksManager m))
                Managers[db] = m = new DataLinksManager();
            return m;
        }
        public PnPDatabase PnPDatabase { get; set; } = new PnPDatabase();
        public Dictionary<ObjectId, List<KeyValuePair<string, string>>> Properties { get; } = new Dictionary<ObjectId, List<KeyValuePair<string, string>>>();
        public PnPDatabase GetPnPDatabase() => PnPDatabase;
        public bool HasLinks(ObjectId id) => Properties.ContainsKey(id);
        public List<KeyValuePair<string, string>> GetAllProperties(ObjectId id, bool includeAll) => Properties[id];
    }
}

namespace Autodesk.ProcessPower.ProjectManager
{
    public class Project
    {
        public Dictionary<string, Project> ProjectParts { get; } = new Dictionary<string, Project>();
        public DataLinksManager DataLinksManager { get; set; }
    }
}

namespace Autodesk.ProcessPower.PlantInstance
{
    public static class PlantApplication
    {
        // The open project; null when none is open.
        public static Project CurrentProject { get; set; }
        public static Project ProjectPart(string name) => CurrentProject.ProjectParts[name];
    }
}
