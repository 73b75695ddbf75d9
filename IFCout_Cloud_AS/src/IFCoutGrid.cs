/*
 * Holds one grid for export: an Advance Steel origin point, the u and v axis curves, and the tag
 * texts for each direction kept in separate lists.
 */
using Autodesk.AdvanceSteel.Geometry;
using System.Collections.Generic;

namespace IFCout_Cloud_AS
{
    public class IFCoutGrid
    {
        public Autodesk.AdvanceSteel.Geometry.Point3d Origin { get; set; }
        public List<string> TagsU { get; set; } = new List<string>();
        public List<string> TagsV { get; set; } = new List<string>();
        public List<Curve3d> uAxes = new List<Curve3d>();
        public List<Curve3d> vAxes = new List<Curve3d>();
        public IFCoutGrid()
        {
        }
    }
}
