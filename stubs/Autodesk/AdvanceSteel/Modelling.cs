// Stand-in for Autodesk.AdvanceSteel.Modelling (Advance Steel's beams, plates, welds, bolts, special parts and features).
using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class MainAlias : AtomicElement
    {
        public string DeliveryDate { get; set; } = "";
        public string ShippedDate { get; set; } = "";
        public string HeatNumber { get; set; } = "";
        public string RequisitionNumber { get; set; } = "";
        public string PONumber { get; set; } = "";
        public string Supplier { get; set; } = "";
        public string FabricationStation { get; set; } = "";
        public string Carrier { get; set; } = "";
        public string LoadNumber { get; set; } = "";
        public string ApprovalComment { get; set; } = "";
        public string ApprovalStatusCode { get; set; } = "";
        public eApprovalStatus ApprovalStatus { get; set; }
        public double StandardWeight { get; set; }
        public double GetStandardWeight() => StandardWeight;
    }

    public class Beam : MainAlias
    {
        public string ProfSectionName { get; set; } = "";
        public string ProfSectionType { get; set; } = "";
        public string ProfName { get; set; } = "";
        public string Runname { get; set; } = "";
        public double Angle { get; set; }
        public double SysLength { get; set; }
        public double Deviation { get; set; }
        public double PaintArea { get; set; }
        public double WeightPerMeter { get; set; }
        public double GetPaintArea() => PaintArea;
        public double GetWeightPerMeter() => WeightPerMeter;
    }

    public class PlateBase : MainAlias
    {
        public double Width { get; set; }
        public double Radius { get; set; }
        public double Length { get; set; }
        public double Thickness { get; set; }
        public double Area { get; set; }
        public double GetArea() => Area;
    }

    public class Plate : PlateBase
    {
    }

    public class Slab : PlateBase
    {
    }

    public class FootingIsolated : PlateBase
    {
    }

    public class Wall : MainAlias
    {
        public double Height { get; set; }
    }

    public class WeldPattern : AtomicElement
    {
        public enum eSeamPosition { kMainSeam, kDoubleSeam }
    }

    public class WeldPoint : WeldPattern
    {
        public string Prefix { get; set; } = "";
        public string DoubleWeldText { get; set; } = "";
        public string MainWeldText { get; set; } = "";
        public string AdditionalData { get; set; } = "";
        public double Length { get; set; }
        public double Thickness { get; set; }
        public double Pitch { get; set; }
        public double MainPreparationDepth { get; set; }
        public double DoublePreparationDepth { get; set; }
        public double MainEffectiveThroat { get; set; }
        public double DoubleEffectiveThroat { get; set; }
        public double MainRootOpening { get; set; }
        public double DoubleRootOpening { get; set; }
        public double SingleSeamLength { get; set; }
        public double SeamDistance { get; set; }
        public Point3d CenterPoint { get; set; } = new Point3d();
        public int MainWeldType { get; set; }
        public int DoubleWeldType { get; set; }
        public int MainFaceShape { get; set; }
        public int DoubleFaceShape { get; set; }
        public Point3d GetCenterPoint() => CenterPoint;
        public int GetWeldType(eSeamPosition pos) => pos == eSeamPosition.kMainSeam ? MainWeldType : DoubleWeldType;
        public int GetFaceShape(eSeamPosition pos) => pos == eSeamPosition.kMainSeam ? MainFaceShape : DoubleFaceShape;
    }

    public class BoltPattern : AtomicElement
    {
        public int NumberOfScrews { get; set; }
    }

    public class ScrewBoltPattern : BoltPattern
    {
        public string Annotation { get; set; } = "";
        public string BoltAssembly { get; set; } = "";
        public string Grade { get; set; } = "";
        public string Standard { get; set; } = "";
        public double ScrewDiameter { get; set; }
        public double ScrewLength { get; set; }
    }

    public class AnchorPattern : ScrewBoltPattern
    {
        public string AnchorPartName { get; set; } = "";
        public double Radius { get; set; }
        public double MaxBottomDiameter { get; set; }
        public double MaxTopDiameter { get; set; }
        public double Wx { get; set; }
        public double Wy { get; set; }
        public double Dx { get; set; }
        public double Dy { get; set; }
        public int Nx { get; set; }
        public int Ny { get; set; }
        public double AnchorUnfoldedLength { get; set; }
        public double ThreadLength { get; set; }
        public double Height { get; set; }
        public double Length { get; set; }
        public double Weight { get; set; }
        public double GetWeight() => Weight;
    }

    public class SpecialPart : AtomicElement
    {
        public string BlockName { get; set; } = "";
        public double Depth { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }
        public double PaintArea { get; set; }
        public double Scale { get; set; }
        public double Weight { get; set; }
    }

    public class PlateFeatWeldFillet : ConstructionElement
    {
        public double DistanceOnX { get; set; }
        public double DistanceOnY { get; set; }
        public FilerObject.eFilletTypes FilletType { get; set; }
        public Polyline3d ContextPolygon { get; set; } = new Polyline3d();
    }

    public class PlateContourNotch : ConstructionElement { }
    public class PlateFeatVertFillet : ConstructionElement { }
    public class PlateFeatShortening : ConstructionElement { }
    public class PlateFoldRelation : ConstructionElement { }
    public class BeamMultiContourNotch : ConstructionElement { }
    public class ConnectionHoleBeam : ConstructionElement { }
    public class ConnectionHolePlate : ConstructionElement { }
    public class BeamShortening : ConstructionElement { }
    public class UserDefinedPoint : ConstructionElement { }
    // A grid: its axes, each a line and its label, as code or a test puts them in.
    public class Grid1D : ConstructionElement
    {
        public List<(LineSeg3d Line, string Label)> Axes { get; } = new List<(LineSeg3d Line, string Label)>();
    }
}
