/*
 * Declares the data carried through an IFC export of Advance Steel and AutoCAD drawings: a
 * serializable settings bag, geometry and feature records, the Topic item used to select
 * properties, and records that pair a steel database or an export file with its paths. Two static
 * classes hold shared state. MDCIFCoutGV keeps process-wide options and lists read by
 * GeneralUtils. MDCIFCoutCurrentGlobalVars keeps the unit conversion factor and a per-document
 * state chosen by Update. Static fields carry no locking, and values set for one export remain
 * until overwritten.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using System.Reflection;
using IFCoutCommon;
using System.Linq.Expressions;


namespace IFCout_Cloud_AS
{
    /// <summary>
    /// Settings bag marked for serialization, mixing public fields with auto-properties. Several
    /// members share names and defaults with statics in MDCIFCoutGV, such as ExportWeld,
    /// AddInsulation, R, G, B and InsulationTranceperancy.
    /// </summary>
    [Serializable()]
    public class IFCCloudSettings
    {
        public bool ExportWeld;
        public SourceProgram m_SourceProgram;
        public bool PlaceIFCFileInSameFolder { get; set; }
        public bool ExportLayer { get; set; }
        public bool ExportAllinFolder { get; set; }
        public bool CombineFiles { get; set; }
        public string IFCoutAppToLoad { get; set; } = "";
        public SourceType _SourceType;
        public string _sLastLaunchedLanguage { get; set; } = "";
        public string IFCoutAppToLoadDBX { get; set; } = "";
        /// <summary>
        /// Each entry pairs a drawing path with its source type; the list starts empty rather than
        /// null.
        /// </summary>
        public List<DrawingData> _DrawingDataCol = new List<DrawingData>();
        public string LogFilesFolder { get; set; } = "";
        public string AutoCADLocation { get; set; } = "";
        public string IFCFolderLocation { get; set; } = "";
        public string ConfigFilePath { get; set; } = "";
        public string ConfigFileName { get; set; } = "";
        /// <summary>
        /// Defaults to 1, meaning lengths pass through unscaled until a real factor is stored.
        /// </summary>
        public double UnitMultiplier { get; set; } = 1;
        public bool ShowColor { get; set; } = true;
        public bool UseMeshing { get; set; } = true;
        public bool IncludeAcadEntities { get; set; } = true;
        public bool DeleteDownloads { get; set; } = true;
        /// <summary>
        /// Topic items of the kind GeneralUtils.SetAcadProp filters on: only checked topics whose
        /// names match an entity property get exported.
        /// </summary>
        public List<Topic> PropertyList = new List<Topic>();
        public string IFCVer { get; set; } = "";
        public bool AddInsulation;
        public double InsulationTranceperancy = 0.4;
        public int R;
        /// <summary>
        /// With R and B left at 0 and G at 255, the default colour is pure green; no 0 to 255 range
        /// is enforced on these ints.
        /// </summary>
        public int G = 255;
        public int B;
        public bool UsePipeColor;
        /// <summary>
        /// Defaults to 100.
        /// </summary>
        public int MaxNumFaces = 100;
        public bool ExportNestedEntities;
        public bool _bExportWithValueOnly;
        public bool bReduceFileSize;
    }

    /// <summary>
    /// Serializable record of an RGB colour with two vectors; both vectors are created at
    /// construction, so they start non-null.
    /// </summary>
    [Serializable()]
    public class CECurve
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public VectorXYZ Normal { get; set; } = new VectorXYZ();
        public VectorXYZ Perp { get; set; } = new VectorXYZ();
    }

    [Serializable()]
    public class DrawingData
    {
        public SourceType _SourceType;
        public string DWGPath { get; set; } = "";
    }
    
    /// <summary>
    /// Holds a body in two shapes: vertex and face arrays built from Advance Steel geometry types,
    /// and PolyFaces, a list of point lists that uses the AutoCAD Point3d imported at the top of
    /// this file. UsePolyFaces is a flag between the two forms. None of these properties has an
    /// initializer.
    /// </summary>
    public class ModelBody
    {
        public Autodesk.AdvanceSteel.Geometry.Point3d[] vertices { get; set; }
        public Autodesk.AdvanceSteel.Modeler.ModelerBody.FaceInfo[] faces { get; set; }
        public bool UsePolyFaces { get; set; }
        public List<List<Point3d>> PolyFaces { get; set; }
    }

    /// <summary>
    /// Feature record built on Advance Steel geometry types. Normal defaults to the X axis, and the
    /// other points and vectors are created at construction. HoleOrigin and FeaturesPts have no
    /// initializer, and FeaturesPts stays null until assigned.
    /// </summary>
    public class Feature
    {
        public eFilletTypes type { set; get; }
        public string Tag1 { set; get; } = "";
        public Autodesk.AdvanceSteel.Geometry.Point3d StartPt { set; get; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
        public Autodesk.AdvanceSteel.Geometry.Point3d EndPt { set; get; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
        public Autodesk.AdvanceSteel.Geometry.Vector3d Normal { set; get; } = Autodesk.AdvanceSteel.Geometry.Vector3d.kXAxis;
        public Autodesk.AdvanceSteel.Geometry.Vector3d PerpVector { set; get; } = new Autodesk.AdvanceSteel.Geometry.Vector3d();
        public bool IsHole { set; get; }
        public Autodesk.AdvanceSteel.Geometry.Point3d Center { get; set; } = new Autodesk.AdvanceSteel.Geometry.Point3d();
        public Autodesk.AdvanceSteel.Geometry.Point3d HoleOrigin { get; set; }
        public double HoleDimOrXDist { set; get; }
        public double HoleDepthOrYDist { set; get; }
        public List<Autodesk.AdvanceSteel.Geometry.Point3d> FeaturesPts { set; get; }
    }

    /// <summary>
    /// Bindable item for property selection. Each setter assigns and raises a change notification
    /// only when the new value differs, so setting the same value twice notifies once. ID, RED,
    /// BLUE and GREEN are plain fields and raise no notification.
    /// </summary>
    public class Topic : ViewModelBase
    {
        private string _Name = "";
        private string _Parent = "";
        private bool _IsChecked = false;
        private string _Value = "";
        public ObjectId ID = ObjectId.Null;
        public int RED, BLUE, GREEN;
        public Topic()
        {
            _Name = "";
            _IsChecked = false;
            _Value = "";
            _Parent = "";
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // String inequality here is ordinal, so a change of case alone still counts as a
                // change and notifies.
                if (_Name != value)
                {
                    _Name = value;
                    // Passes the property as an expression rather than as a string literal, so the
                    // notified name follows the property.
                    base.RaisePropertyChanged(() => Name);
                }
            }
        }
        public string Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                if (_Parent != value)
                {
                    _Parent = value;
                    base.RaisePropertyChanged(() => Parent);
                }
            }
        }
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    base.RaisePropertyChanged(() => IsChecked);
                }
            }
        }
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    base.RaisePropertyChanged(() => Value);
                }
            }
        }
    }

    /// <summary>
    /// Groups an Advance Steel database with its file name, the part data gathered from it, and its
    /// export file record. Instances are kept in MDCIFCoutGV._databaseIds.
    /// </summary>
    public class DatabaseIds
    {
        internal List<Plant3DPartData> _Plants = new List<Plant3DPartData>();
        public Autodesk.AdvanceSteel.CADLink.Database.Database db;
        public string FileName { get; set; } = "";
        internal ExportFileData FileExport { get; set; }
    }

    /// <summary>
    /// Process-wide static state shared by the plug-in, with one copy for all documents, unlike the
    /// per-document states in MDCIFCoutCurrentGlobalVars.SavedStates.
    /// </summary>
    public static class MDCIFCoutGV
    {
        internal static bool bAdeskAppVersion = false;
        internal static bool ExportLayer = false;
        internal static bool ExportWeld = false;
        /// <summary>
        /// Read by GeneralUtils.SetCheckedProp; while this list is empty, no weld or user attribute
        /// properties are written.
        /// </summary>
        public static List<TreeItemExport> SavedCategories = new List<TreeItemExport>();
        public static Autodesk.AutoCAD.ApplicationServices.Document Doc = null;
        internal static bool _isquazi = false;
        internal static bool isquazi = false;//quazi is the same piece of steel
        /// <summary>
        /// Separate from MDCIFCoutCurrentGlobalVars._IFCUnits; that other field, not this one,
        /// feeds SetUnitMultiplier.
        /// </summary>
        internal static IFCUnits _IFCUnits = IFCUnits.Millimetre;
        public static List<string> _DWGNames = new List<string>();
        public static List<Autodesk.AutoCAD.DatabaseServices.Database> _DWGDBs = new List<Autodesk.AutoCAD.DatabaseServices.Database>();
        public static List<BrepSimpleClone> combinedbreps = null;
        public static ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        internal static List<DatabaseIds> _databaseIds = new List<DatabaseIds>();

        internal static string ConfigFileName { get; set; } = "";

        public static bool _ShowColor = true;
        public static bool _ShowSolid = true;
        public static List<Topic> PropertyList = new List<Topic>();
        public static bool bUseBooleanOperator = false;
        public static double _MinArea = 5;
        /// <summary>
        /// Number of decimals GeneralUtils.MultBy keeps.
        /// </summary>
        public static int RoundVal = 5;
        public static Matrix3d Mat = Matrix3d.Identity;
        public static bool _bWithKnots = false;
        public static string sFile = "IFCout_ADVS_Props.xml";
        public static string sFullPath = "";
        public static bool bCadTypeSet = false;
        public static bool TransformCheck = false;
        internal static string _LanguageFile = "\\Language.txt";
        internal static string FilePath = "";

        internal static string TempMessage = "TEMPORARILY AVAILABLE";
        internal static string _UserId = "";
        internal static string _ProductName = "IFCout-Cloud";
        internal static bool AcadPlant = false;
        internal static string AcadVer = "";
        internal static bool bLineWasMoved = false;
        internal static string EntryDate = "";
        internal static System.DateTime StartTime = DateTime.Now;
        internal static System.DateTime EndTime = DateTime.Now;
        internal static string Email = "";
        internal static string Password = "";
        internal static string _AreaId = "XXX";
        internal static bool _bExportWithValueOnly = false;
        internal static bool m_bSignedIn = false;
        internal static string Key = "";
        internal static string IV = "";
        internal static int _activeMode = -1;//val = 0 is license and val = 1 is offtocken and -1 is none
        internal static bool bNetworkLicense = false;
        internal static string key = "YOUR_KEY_HERE";
        internal static string _VELRENIAEmail = "support@northwind.example";
        internal static string pingMessage = " ";
        internal static int Timeout = 30000;
        internal static bool CalledFromSignInForm = false;
        internal static string _IsPointInBoundary = "";
        internal static string sLastMessage = "";
        internal static int Revmo8CommandsIssued = 0;
        internal static bool IncludeXref = false;


        public static string _sky = "";
        internal static string LogFileLocation = "";
        internal static bool m_bCombineFiles = false;
        internal static bool m_bExportMesh = true;
        internal static List<string> LogFileLines = new List<string>();
        public static bool _bIncludeAcadEntities = false;
        // Set and read by the Plant 3D plug-in (MeltaVan).
        internal static bool m_bShowColor = true;
        /// <summary>
        /// All of these start false.
        /// </summary>
        internal static bool AddInsulation, UsePipeColor, ExportNestedEntities, bReduceFileSize, bMoveToOrigin, _ExplodeBlocksCheck;
        /// <summary>
        /// An initializer applies only to its own declarator, so G starts at 255 while R and B
        /// start at 0, alongside MaxNumber 1000, ImportingProgram 1 and _HatchPatternOptions -1.
        /// </summary>
        internal static int R, G = 255, B, MaxNumber = 1000, ImportingProgram = 1, _HatchPatternOptions = -1;
        internal static double InsulationTranceperancy = 0.4;
        internal static List<string> PropKeys = new List<string>();
        internal static string IFCFolderLocation { get; set; } = "";
        /// <summary>
        /// Used by GeneralUtils.MultBy. It is a separate value from the factor set by
        /// MDCIFCoutCurrentGlobalVars.SetUnitMultiplier, and nothing in this class links the two.
        /// </summary>
        internal static double UnitMultiplier = 1.0;
        internal static List<ExportFileData> FileExportDataCol = new List<ExportFileData>();
        internal static int TotalNumber = 5;
        internal static string WorkingFolder_Location = "";
        internal static string IFCVer = "";
        public static string CurrentVersion = "IFCout Cloud ADS version 2025.04.07";

        /// <summary>
        /// Requires an active document, because MdiActiveDocument is null when none is open. The
        /// editor is written first, so if that call throws, the line is not logged. Each message
        /// gets a leading newline in both places.
        /// </summary>
        internal static void WriteToCommand(string s)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + s);
            MDCIFCoutGV.LogFileLines.Add("\n" + s);
        }

        /// <summary>
        /// GetExecutingAssembly always names this plug-in's assembly, so this version reads this
        /// assembly's resources whoever calls it, unlike GeneralUtils.GetEmbeddedImage.
        /// </summary>
        internal static System.Windows.Media.Imaging.BitmapSource GetEmbeddedImage(String name)
        {
            try
            {
                return BitmapFrame.Create(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
            }
            catch { return null; }
        }
    }

    /// <summary>
    /// Paths and a download flag for one produced IFC file; the members are internal, so only this
    /// assembly can read or set them.
    /// </summary>
    public class ExportFileData
    {
        internal string IFCoutFilePath { get; set; } = "";
        internal string FullPath { get; set; } = "";
        internal bool IsDownloaded { get; set; } = false;
    }

    public class DrawingPath
    {
        public string Path { get; set; } = "";
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// Holds the unit conversion factor and the state kept for each open document.
    /// </summary>
    public static class MDCIFCoutCurrentGlobalVars
    {
        /// <summary>
        /// Null until the first Update call; keyed by Document.Name.
        /// </summary>
        public static Dictionary<string, MDCIFCoutGlobalVars> SavedStates = null;

        public static bool _bUnitsSet = false;
        /// <summary>
        /// SetUnitMultiplier reads this value, so it must be set before that call; changing it
        /// later does not recompute the factor.
        /// </summary>
        public static IFCUnits _IFCUnits = IFCUnits.Millimetre;
        /// <summary>
        /// gets the units input as general information and not the IFC permitted units {mm, m, ft, in}
        /// </summary>
        public static double UnitMultiplier()
        {
            return _dUnitMultiplier;
        }

        /// <summary>
        /// The index starts at 1 while the factor starts at -1, so the two disagree until
        /// SetUnitMultiplier runs.
        /// </summary>
        private static int _iMultiplierIndex = 1;
        private static double _dUnitMultiplier = -1;

        public static int MultiplierIndex()
        {
            return _iMultiplierIndex;
        }

        /// <summary>
        /// The index names the source unit (0 metre, 1 centimetre, 2 millimetre, 3 foot, 4 inch),
        /// and the factor converts it into _IFCUnits. For example, index 3 with Millimetre gives
        /// 304.8, so 2 ft becomes 609.6. A negative index changes nothing. An index above 4 is
        /// stored but leaves the factor unchanged, as does an _IFCUnits value that no branch names.
        /// </summary>
        public static void SetUnitMultiplier(int index)
        {
            if (index < 0) return;

            _iMultiplierIndex = index;

            if (index == 0)//meter
            {
                if (_IFCUnits == IFCUnits.Meter)
                    _dUnitMultiplier = 1.00;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitMultiplier = 100.00;
                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitMultiplier = 1000.00;
                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitMultiplier = 3.280840;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitMultiplier = 39.3701;
            }
            else if (index == 1)//centimeter
            {
                if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitMultiplier = 1.00;
                else if (_IFCUnits == IFCUnits.Meter)
                    _dUnitMultiplier = 1 / 100.00;
                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitMultiplier = 10.00;
                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitMultiplier = 0.0328084;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitMultiplier = 0.393701;
            }
            else if (index == 2)//millimeter
            {
                if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitMultiplier = 1.00;
                else if (_IFCUnits == IFCUnits.Meter)
                    _dUnitMultiplier = 1 / 1000.00;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitMultiplier = 1 / 10.00;
                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitMultiplier = 0.00328084;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitMultiplier = 0.0393701;
            }
            else if (index == 3)//foot
            {
                // Foot-to-metric and inch-to-metric factors are exact (0.3048, 25.4), while the
                // metric-to-imperial ones are rounded, such as 3.280840 and 39.3701.
                if (_IFCUnits == IFCUnits.Foot)
                    _dUnitMultiplier = 1.00;
                else if (_IFCUnits == IFCUnits.Meter)
                    _dUnitMultiplier = 0.3048;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitMultiplier = 30.48;
                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitMultiplier = 304.8;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitMultiplier = 12;
            }
            else if (index == 4) //inches
            {
                if (_IFCUnits == IFCUnits.Inch)
                    _dUnitMultiplier = 1.00;
                else if (_IFCUnits == IFCUnits.Meter)
                    _dUnitMultiplier = 0.0254;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitMultiplier = 2.54;
                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitMultiplier = 25.4;
                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitMultiplier = 0.0833333;
            }

        }

        /// <summary>
        /// Selects the stored state for the document, creating and registering one on the first
        /// sight of its name. It also makes the document current in MDCIFCoutGV.Doc. Documents that
        /// share a Name share one state object.
        /// </summary>
        public static void Update(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            if (SavedStates == null)
            {
                // Created lazily on the first call, which also registers this document.
                SavedStates = new Dictionary<string, MDCIFCoutGlobalVars>();

                _savedState = new MDCIFCoutGlobalVars();
                SavedStates.Add(doc.Name, _savedState);
            }
            else if (SavedStates.ContainsKey(doc.Name))
            {
                _savedState = SavedStates[doc.Name];
            }
            else
            {
                _savedState = new MDCIFCoutGlobalVars();
                SavedStates.Add(doc.Name, _savedState);
            }
            MDCIFCoutGV.Doc = doc;
        }

        public static bool DonotaskAgain = false;

        public static MDCIFCoutGlobalVars _savedState = null;
        /// <summary>
        /// A separate instance that is not in SavedStates, so Update never returns or replaces it.
        /// </summary>
        public static MDCIFCoutGlobalVars _savedStateBackup = new MDCIFCoutGlobalVars();
    }

    /// <summary>
    /// Per-document state object stored in SavedStates; Update creates instances without assigning
    /// Doc.
    /// </summary>
    public class MDCIFCoutGlobalVars
    {
        public Autodesk.AutoCAD.ApplicationServices.Document Doc;
    }

}
