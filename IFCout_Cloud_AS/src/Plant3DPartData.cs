/*
 * Holds the data gathered about one exported part. XDATAList keeps named extended-data values per
 * application. Plant3DPartData keeps the part's identity, role, display properties, features,
 * bodies and transform alongside the curve data it inherits. Its lists and most strings start
 * empty rather than null.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;


namespace IFCout_Cloud_AS
{
    public class XDATAList
    {
        public string AppName { get; set; } = "";
        public List<string> PropValues { get; set; } = new List<string>();
        public string BlockName { get; set; } = "";
        public XDATAList()
        {
        }
    }
    /// <summary>
    /// Inherits from CECurve, which supplies the Normal and colour values that CvtPlant3DPartData
    /// reads. ObjectId, Mat, Mark, Category, PreRole, PureRole, ShortDescription, propDisplayKeys,
    /// modelbodies and XDATAListCol are not carried into the exchange type by that conversion.
    /// </summary>
    [Serializable]
    public class Plant3DPartData : CECurve
    {
        public ObjectId ObjectId { get; set; } = ObjectId.Null;
        public Autodesk.AdvanceSteel.Geometry.Point3d Origin { get; set; }
        public bool IsStructural { get; set; }
        public double InsulationDiameter { get; set; }
        public double Transparency { get; set; } = 0.0;
        public bool IsPlant3d { get; set; }
        public bool IsBlock { get; set; }
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public List<string> propDisplayKeys { get; set; } = new List<string>();
        public string Mark { get; set; } = "";
        public List<ModelBody> modelbodies = new List<ModelBody>();
        public List<Feature> Features { get; set; } = new List<Feature>();
        public string PnPClassName { get; set; } = "";
        public string ShortDescription { get; set; } = "";
        public string StructuralName { get; set; } = "";
        /// <summary>
        /// Starts as the identity transform, so a part never given a matrix keeps its coordinates
        /// unchanged.
        /// </summary>
        public Matrix3d Mat { get; set; } = Matrix3d.Identity;
        public string Category { get; set; } = "";
        public string PreRole { get; set; } = "";
        public string PureRole { get; set; } = "";
        public string RoleDescription { get; set; } = "";
        public string ExtendedType { get; set; } = "";
        public string PnPGuid { get; set; } = "";
        public List<XDATAList> XDATAListCol = new List<XDATAList>();
        public Plant3DPartData()
        {
        }
    }
}
