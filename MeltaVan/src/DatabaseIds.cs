using System.Collections.Generic;

namespace MeltaVan
{
    /// <summary>
    /// A drawing read for export, kept in MDCIFCoutGV._databaseIds; here db is an AutoCAD side
    /// database and the parts collected from it are kept beside it.
    /// </summary>
    public class DatabaseIds : IFCout_Cloud_AS.DatabaseIds
    {
        public new Autodesk.AutoCAD.DatabaseServices.Database db;
        public List<IFCout_Cloud_AS.Plant3DPartData> _AllPlant3DPartEnts = new List<IFCout_Cloud_AS.Plant3DPartData>();
    }
}
