using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modeler;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AutoCAD.DatabaseServices;

namespace IFCout_Cloud_AS
{
    public partial class FileProcessorViewAs
    {
        /// <summary>
        /// Takes the entity's colour, or its layer's when the colour is ByLayer and the layer opens.
        /// </summary>
        private void SetColor(Entity acEnt, ref Plant3DPartData plnt, Transaction acTrans) {
            Autodesk.AutoCAD.Colors.Color col = acEnt.Color;
            if (col.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer) {
                try {
                    col = ((LayerTableRecord)acTrans.GetObject(acEnt.LayerId, OpenMode.ForRead, false, true)).Color;
                } catch {
                }
            }
            plnt.Red = col.ColorValue.R;
            plnt.Green = col.ColorValue.G;
            plnt.Blue = col.ColorValue.B;
        }

        /// <summary>
        /// Fills plnt from the Advance Steel object behind acEnt: DXF class, role, the properties
        /// picked in the configuration (SavedCategories), its body and its holes. Returns false for
        /// anything that is not an atomic element or a grid, which the caller then treats as a plain
        /// AutoCAD entity. A grid gives one feature per axis (ends, label in Tag1) and its axes in
        /// grid, X-parallel ones as U.
        /// </summary>
        private bool GetASData(Entity acEnt, ref Plant3DPartData plnt, Transaction acTrans, ref IFCoutGrid grid, MDCIFCoutDBX.ExplodedSolids.MgExplodedSolids mgExplode, ref List<BrepSimpleClone> _AllBreps) {
            FilerObject obj = DatabaseManager.Open(DatabaseManager.GetFilerObjectId(new Autodesk.AdvanceSteel.CADLink.Database.ObjectId(acEnt.ObjectId.OldIdPtr), false));
            if (obj is Grid1D) {
                plnt.PnPClassName = acEnt.ObjectId.ObjectClass.DxfName;
                foreach (var axis in ((Grid1D)obj).Axes) {
                    plnt.Features.Add(new Feature { StartPt = axis.Line.StartPoint, EndPt = axis.Line.EndPoint, Tag1 = axis.Label });
                    bool u = (axis.Line.EndPoint - axis.Line.StartPoint).GetNormal().IsParallelTo(Autodesk.AdvanceSteel.Geometry.Vector3d.kXAxis);
                    (u ? grid.uAxes : grid.vAxes).Add(axis.Line);
                    (u ? grid.TagsU : grid.TagsV).Add(axis.Label);
                }
                return true;
            }
            Plant3DPartData all = new Plant3DPartData();
            if (!new ADSEntity(acEnt.ObjectId).SetEntityProps(acTrans, ref all))
                return false;
            AtomicElement atom = obj as AtomicElement;
            if (atom == null)
                return false;
            plnt.ObjectId = acEnt.ObjectId;
            // The full DXF name (ASTBEAM, ASTPLATE...) picks the IFC element in IFCoutCommon.
            plnt.PnPClassName = acEnt.ObjectId.ObjectClass.DxfName;
            plnt.StructuralName = atom.GetType().Name;
            plnt.RoleDescription = atom.RoleDescription;
            plnt.Mark = all.Mark;
            // The .prts file lists each class's display keys under the class name without "AST".
            List<string> keys = new List<string>(), values = new List<string>();
            for (int i = 0; i < all.propDisplayKeys.Count; i++)
                GeneralUtils.SetCheckedProp(ref keys, ref values, all.PnPClassName, all.propDisplayKeys[i], all.PropValues[i]);
            GeneralUtils.SetAttribs(ref keys, ref values, atom);
            plnt.PropNames = keys;
            plnt.PropValues = values;
            Autodesk.AdvanceSteel.Geometry.Point3d[] vertices;
            ModelerBody.FaceInfo[] faces;
            atom.GetModelerBody(BodyContext.eBodyContext.kDetailed).getBrepInfo(out vertices, out faces);
            plnt.modelbodies.Add(new ModelBody { vertices = vertices, faces = faces });
            SetHoles(atom, ref plnt);
            return true;
        }
    }
}
