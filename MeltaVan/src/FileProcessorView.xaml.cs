/*
 * Drives a WPF progress window that exports AutoCAD or Plant 3D drawings to IFC files on a
 * BackgroundWorker. The constructor lists the drawings and sizes the progress bar from a count of
 * model-space entities. Once the window has rendered, the worker runs ProgressAllObjectIds, which
 * does four things for each drawing: it collects the entities as Plant3DPartData, explodes each
 * one through a single shared MgExplodedSolids into string records, parses those records into
 * BrepSimpleClone shapes in _AllBreps, and passes the breps to IFCoutCommon.EntryPoint in
 * GenerateIFC. Each record is a string collection whose first token names a shape and whose later
 * tokens hold comma-separated points, vectors, numbers and flags, which the Get helpers read. The
 * worker and the UI thread share fields such as _filename, _name, PnPClassName and bIFCCreation,
 * and ProgressChanged reads them to update the label and the results list.
 */
using ADAI = Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ADB = Autodesk.AutoCAD.DatabaseServices;
using ADG = Autodesk.AutoCAD.Geometry;
using ADR = Autodesk.AutoCAD.Runtime;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using Autodesk.ProcessPower.PnP3dObjects;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using System.Collections.Specialized;
using IFCout_Cloud_AS;
using MDCIFCoutDBX.ExplodedSolids;
using System.Runtime.InteropServices;

namespace MeltaVan
{
    /// <summary>
    /// Interaction logic for FileProcessorView.xaml
    /// </summary>
    public partial class FileProcessorView : Window
    {
        /// <summary>
        /// Created in the constructor but wired and started only in Window_ContentRendered, so
        /// WorkerReportsProgress is already true by the time the worker body first calls
        /// ReportProgress.
        /// </summary>
        private BackgroundWorker worker = null;

        /// <summary>
        /// Output IFC path for the drawing being processed, set per drawing in
        /// ProgressAllObjectIds; when files are combined, the path set for the last drawing names
        /// the single output.
        /// </summary>
        private string FilePath = "";

        /// <summary>
        /// Shapes gathered for the next IFC file. It is recreated at the start of a run and after
        /// each per-drawing file, and cleared on cancellation. Every path that finishes an entity
        /// appends its breps here.
        /// </summary>
        private List<BrepSimpleClone> _AllBreps;
        /// <summary>
        /// Copied onto every brep built in this class before its records are parsed; nothing shown
        /// here assigns it.
        /// </summary>
        int iEllipCylinder;

        public bool OK;
        /// <summary>
        /// Passed unchanged as the isQuazi flag to both IFC generation calls in GenerateIFC.
        /// </summary>
        bool _isquazi;

        List<ResultData> _ResultDataCol = new List<ResultData>();

        /// <summary>
        /// One entry per export file, built in the constructor and bound to DrawingBox.
        /// </summary>
        List<DrawingPath> DrawingList = null;


        /// <summary>
        /// Settings for the whole run: the source program, the combine flag, the property list, the
        /// log folder and the config name all come from here.
        /// </summary>
        IFCCloudSettings _CloudSettings;

        /// <summary>
        /// Chosen once from MDCIFCoutGV.IFCVer compared in upper case: a value containing "2X3"
        /// gives IFC2x3_TC1, one containing "2X2" gives IFC2x2, and anything else gives IFC4. For
        /// example "ifc2x3" becomes "IFC2X3" and takes the first branch. GenerateIFC maps the
        /// result to the writer's version enum.
        /// </summary>
        ReleaseVersion _releaseVersion = MDCIFCoutGV.IFCVer.ToUpper().Contains("2X3") ? ReleaseVersion.IFC2x3_TC1
            : MDCIFCoutGV.IFCVer.ToUpper().Contains("2X2") ? ReleaseVersion.IFC2x2 : ReleaseVersion.IFC4;

        /// <summary>
        /// Started in the constructor, so the elapsed time shown at the end includes the entity
        /// count and the wait before the window rendered.
        /// </summary>
        private Stopwatch watch;

        /// <summary>
        /// Label text for the last processed entity, made of its DXF name and record count, for
        /// example "3DSOLID # Faces= 12". The worker writes it and ProgressChanged reads it.
        /// </summary>
        string _name = "";
        /// <summary>
        /// Name without extension of the drawing being processed, shown in the progress label.
        /// </summary>
        string _filename = "";

        /// <summary>
        /// Total of non-erased model-space entities in all open drawings, used as the progress bar
        /// maximum and in the label. The initial 100 is replaced in the constructor before it is
        /// used.
        /// </summary>
        int _iCount = 100;

        public string csMessage = "";

        /// <summary>
        /// Copied from the global setting when the window is created and passed to every
        /// ExplodeSolid call.
        /// </summary>
        private bool _bIncludeAcadEntities = MDCIFCoutGV._bIncludeAcadEntities;

        StringCollection entNames = new StringCollection();

        StringCollection entNamesSub = new StringCollection();

        int jCnt;

        /// <summary>
        /// Becomes true only when GenerateIFC reaches its end without an exception. Only then does
        /// Worker_RunWorkerCompleted write the log and close the window.
        /// </summary>
        bool bAllDone = false;
        /// <summary>
        /// Set by GenerateIFC once the first brep has been sent, so ProgressChanged switches to the
        /// shorter "Exporting file" label. It is reset after each file.
        /// </summary>
        bool bIFCCreation = false;
        /// <summary>
        /// Class name of the last processed part. ProgressChanged appends it to the results list
        /// and to the log on every report, so reports made during IFC creation repeat the last
        /// entity's name.
        /// </summary>
        string PnPClassName = "";

        /// <summary>
        /// Record counter for the current entity. ProgressAllObjectIds zeroes it per entity,
        /// AddOneEnt and AddCombinedEnts add the number of records they parse, and the label shows
        /// it as "Faces=".
        /// </summary>
        int icount;
        /// <summary>
        /// When true and m_entityfilter is non-empty, only parts whose class name appears in
        /// m_entityfilter are exploded.
        /// </summary>
        private bool m_bManual;
        private List<string> m_entityfilter;

        /// <summary>
        /// Indices, within one part's exploded groups, that the exploder marks as insulation.
        /// ExplodeInDBX creates a new list before each explode, and AddToShapesACAD passes the
        /// current list through as it is.
        /// </summary>
        List<int> _insulationIndices;

        /// <summary>
        /// Checked between drawings, entities and breps; when true the worker returns early. In the
        /// entity and IFC loops it also clears the shared database list.
        /// </summary>
        bool CancellationPending = false;

        /// <summary>
        /// Running progress value across all drawings. It grows by one per processed entity and is
        /// never reset, matching the constructor's total count.
        /// </summary>
        int iCounter = 0;

        /// <summary>
        /// Sets up the window from the global export list and the count of open drawings. Each
        /// export entry is listed, then the live model-space entities of every non-null database
        /// are summed to give the progress maximum. For example, two drawings with 120 and 80 live
        /// entities give a maximum of 200. The worker is created here but started only after the
        /// window renders.
        /// </summary>
        public FileProcessorView(IFCCloudSettings CloudSettings, bool isquazi)
        {
            InitializeComponent();
            this.DataContext = _ResultDataCol;

            this.Icon = GeneralUtils.GetEmbeddedImage("MeltaVan.ifcoutcld.ico");

            DrawingBox.ItemsSource = null;

            DrawingList = new List<DrawingPath>();
            this._CloudSettings = CloudSettings;
            _isquazi = isquazi;

            // Each export entry becomes a DrawingPath named after its file without the extension,
            // so "DrawingA.dwg" is listed as "DrawingA".
            foreach (ExportFileData efd in MDCIFCoutGV.FileExportDataCol)
            {
                string name = Path.GetFileNameWithoutExtension(efd.FullPath);
                DrawingPath dp = new DrawingPath();
                dp.Path = efd.FullPath;
                dp.Name = name;
                DrawingList.Add(dp);
            }

            DrawingBox.ItemsSource = DrawingList;

            watch = Stopwatch.StartNew();

            // Replaces the field's initial 100 so the sum starts from zero; a null database adds
            // nothing, the same rule ProgressAllObjectIds uses.
            _iCount = 0;
            foreach (DatabaseIds ids in MDCIFCoutGV._databaseIds)
            {
                if (ids.db != null)
                {
                    _iCount+=  GetAllEntCnt(ids.db);
                }
            }

            this.ProgressBar.Maximum = _iCount;

            this.worker = new BackgroundWorker();
        }

        /// <summary>
        /// The handlers are attached here rather than in the constructor, so the export starts only
        /// after the window content has first been drawn and the progress controls can be seen.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.worker.WorkerReportsProgress = true;
            this.worker.DoWork += worker_DoWork;
            this.worker.ProgressChanged += worker_ProgressChanged;
            this.worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            this.worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread; the whole export happens inside this one call, and its
        /// return triggers Worker_RunWorkerCompleted.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ProgressAllObjectIds();
        }

        /// <summary>
        /// Runs on the UI thread once for each ReportProgress call. ProgressPercentage is not a
        /// percentage here: while exploding it is the running entity counter out of _iCount, and
        /// during IFC creation it is the number of breps sent so far for the current file.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ProgressBar.Value = e.ProgressPercentage;
            string s = "Processing file: ";
            // During IFC creation the label shows only the file name, because the entity counter
            // and _name do not apply.
            if (bIFCCreation)
            {
                s = "Exporting file: ";
                TextLabel.Text = s + _filename + "...  ";
            }
            else
            {
                // While exploding, the label reads for example "Processing file: DrawingA...  57 /
                // 200 Aprox. [ 3DSOLID # Faces= 12 ]".
                TextLabel.Text = s + _filename + "...  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString() + " Aprox. [ " + this._name + " ]";
            }
            
            // Added on every report, including one per brep during IFC creation, so the list grows
            // with both the entity count and the brep count.
            ResultsBox.Items.Add(PnPClassName);
            MDCIFCoutGV.LogFileLines.Add("\n" + "Exporting : " + PnPClassName);
        }

        /// <summary>
        /// Copies the shared log lines into an array and writes them to a new text file in the
        /// configured log folder. It does nothing when there are no lines, the folder setting is
        /// empty or the folder does not exist. The file name joins the config name with the year,
        /// month, day, hour and minute, unpadded, so a run in the same minute writes over the same
        /// file. Any exception is swallowed.
        /// </summary>
        private void WriteLogFile(IFCCloudSettings CloudSettings)
        {

            try
            {
                if (MDCIFCoutGV.LogFileLines.Count == 0)
                {
                    return;
                }

                var i = 0;
                string[] Lines = new string[MDCIFCoutGV.LogFileLines.Count];
                foreach (var line in MDCIFCoutGV.LogFileLines)
                {
                    Lines[i] = line;
                    i++;
                }

                if (CloudSettings.LogFilesFolder.Length > 0 && System.IO.Directory.Exists(CloudSettings.LogFilesFolder))
                {
                    // Path.Combine with a single argument returns that argument unchanged; the
                    // separator comes only from the backslash literal added after the folder.
                    System.IO.File.WriteAllLines(Path.Combine(CloudSettings.LogFilesFolder + "\\" + "LogFile_" + CloudSettings.ConfigFileName + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + ".txt"), Lines);
                }
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Called only from the completion handler. It reports the log line count to the command
        /// line, writes the log file and then closes the window.
        /// </summary>
        private void CloseApp()
        {
            MDCIFCoutGV.WriteToCommand("Finished Processing All Files "+ MDCIFCoutGV.LogFileLines.Count.ToString()+" lines");

            WriteLogFile(this._CloudSettings);

            MDCIFCoutGV.WriteToCommand("Finished Writing Log File:  ");

            this.Close();
        }
        /// <summary>
        /// Runs on the UI thread when ProgressAllObjectIds returns, whether normally, through an
        /// early return or after a swallowed exception. The elapsed time is shown in whole seconds
        /// by integer division, so 65400 ms is shown as 65.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            this.watch.Stop();
            long elapsedMs = this.watch.ElapsedMilliseconds;
            this.CancelButton.Content = "Close";
            this.CancelButton.Foreground = System.Windows.Media.Brushes.Black;
            this.ProgressBar.Value = 0;
            this.TextLabel.Text = "Done Processing " + this._iCount.ToString() + " components in " + (elapsedMs / 1000).ToString() + " seconds";
            this.TextLabel.Foreground = System.Windows.Media.Brushes.Green;

            // When no IFC step completed, the window stays open and the user closes it with the
            // button, which now reads Close.
            if (bAllDone)
            {
                CloseApp();
            }
        }
        /// <summary>
        /// Asks for confirmation and closes the window on Yes. After completion the button reads
        /// Close but still asks the same question.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Are you sure you want to end export now?", "Close Confirmation",
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                this.Close();
        }

        /// <summary>
        /// Counts model-space object ids that are neither erased nor effectively erased, inside a
        /// read-only transaction that is disposed without a commit. Any exception returns 0, so a
        /// drawing that cannot be read adds nothing to the progress maximum.
        /// </summary>
        private int GetAllEntCnt(Database acCurDb)
        {
            try
            {
                int iEntCount = 0;
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                              OpenMode.ForRead);
                    // Enumerating the model-space record yields ids without opening each entity,
                    // so the count does not load any geometry.
                    foreach (ADB.ObjectId acObjId in (ADB.BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                    {
                        if (!acObjId.IsErased && !acObjId.IsEffectivelyErased)
                        {
                            iEntCount++;
                        }
                    }
                }
                return iEntCount;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Parses "x,y" or "x,y,z" into pt, passing each coordinate through GeneralUtils.MultBy
        /// and, when bMoveToOrigin is set, transforming the point by MDCIFCoutGV.Mat. Fewer than
        /// two parts, or any exception, returns false. Every part count other than three, including
        /// four or more, is read as two-dimensional with z set to 0, so "1,2,3,4" becomes (1,2,0)
        /// before MultBy and Mat are applied.
        /// </summary>
        private bool GetPoint(string s, ref Autodesk.AutoCAD.Geometry.Point3d pt)
        {
            try
            {
                string[] strArr = s.Split(',');
                if (strArr.Length >= 2)
                {
                    double x = GeneralUtils.ConvertToDouble(strArr[0]);
                    double y = GeneralUtils.ConvertToDouble(strArr[1]);
                    if (strArr.Length == 3)
                    {
                        double z = GeneralUtils.ConvertToDouble(strArr[2]);
                        pt = new Autodesk.AutoCAD.Geometry.Point3d(GeneralUtils.MultBy(x), GeneralUtils.MultBy(y), GeneralUtils.MultBy(z));
                        if (MDCIFCoutGV.bMoveToOrigin == true)
                        {
                            pt = pt.TransformBy(MDCIFCoutGV.Mat);
                        }
                        return true;
                    }
                    else
                    {
                        pt = new Autodesk.AutoCAD.Geometry.Point3d(GeneralUtils.MultBy(x), GeneralUtils.MultBy(y), 0);
                        if (MDCIFCoutGV.bMoveToOrigin == true)
                        {
                            pt = pt.TransformBy(MDCIFCoutGV.Mat);
                        }
                        return true;
                    }
                }
                else return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts exactly three comma-separated parts and stores the unit vector in their
        /// direction, so "0,0,5" gives (0,0,1). Unlike GetPoint, neither MultBy scaling nor the Mat
        /// transform is applied. Any other part count, or an exception, returns false and leaves pt
        /// unchanged.
        /// </summary>
        private bool GetVector(string s, ref Autodesk.AutoCAD.Geometry.Vector3d pt)
        {
            try
            {
                string[] strArr = s.Split(',');
                if (strArr.Length == 3)
                {
                    double x = GeneralUtils.ConvertToDouble(strArr[0]);
                    double y = GeneralUtils.ConvertToDouble(strArr[1]);
                    double z = GeneralUtils.ConvertToDouble(strArr[2]);
                    pt = (new Autodesk.AutoCAD.Geometry.Vector3d(x, y, z)).GetNormal();
                    return true;
                }
                else return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads a length: the parsed number goes through GeneralUtils.MultBy in the same way as
        /// point coordinates. Any exception returns false. Radii, offsets and text heights are read
        /// this way.
        /// </summary>
        private bool GetDouble(string s, ref double d)
        {
            try
            {
                d = GeneralUtils.MultBy(GeneralUtils.ConvertToDouble(s));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a value that must not be scaled and rounds it to MDCIFCoutGV.RoundVal decimals. It
        /// is used for the cone half-angle and for the torus start and end angles.
        /// </summary>
        private bool GetDoubleNoScale(string s, ref double d)
        {
            try
            {
                d =Math.Round(GeneralUtils.ConvertToDouble(s), MDCIFCoutGV.RoundVal);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps int.TryParse, so d changes only on success and the caller's preset 0 remains on
        /// failure. Surrounding spaces are accepted, but text such as "1.0" returns false.
        /// </summary>
        private bool GetInt(string s, ref int d)
        {
            try
            {
                int x;
                if (int.TryParse(s, out x))
                {
                    d = x;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads every token after the keyword as a point and adds the parsed ones to a single flat
        /// plane, skipping tokens that do not parse. The plane is added even when no token parsed;
        /// an exception discards it silently.
        /// </summary>
        private void AddPlane(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCFlatPlane plane = new IFCFlatPlane();
                for (int i = 1; i < obj.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                    if (GetPoint(obj[i], ref pt))
                    {
                        plane._points.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                    }
                }
                plane._surfaceType = SurfaceType.Plane;
                brep.AddToPlanes(plane);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Record layout: [1] center, [2] radius, [3] void flag. The sphere is added only when all
        /// three parse. A flag of 1 marks it as a void and any other integer as solid.
        /// AddToAllBreps ensures the record has at least four tokens.
        /// </summary>
        private void AddSphere(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCSphere sph = new IFCSphere();
                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref pt))
                {
                    sph.Center = pt;
                    double r = 0.0;
                    if (GetDouble(obj[2], ref r))
                    {
                        sph.Radius = r;
                        int iVoid = 0;
                        if (GetInt(obj[3], ref iVoid))
                        {
                            sph.bIsVoid = iVoid == 1;
                            sph._surfaceType = SurfaceType.Sphere;
                            sph.Radius = r;
                            sph.Center = pt;
                            brep.AddToSpheres(sph);
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Record layout: [1] base point, [2] start offset, [3] end offset, [4] radius, [5] axis,
        /// [6] void flag. The ends are placed along the normalized axis from the base point: with
        /// base (0,0,0), axis "0,0,3" and offsets that GetDouble returns as 2 and 10, the ends are
        /// (0,0,2) and (0,0,10). A token that fails to parse drops the cylinder. AddPipe also uses
        /// this method for pipe walls and insulation.
        /// </summary>
        private void AddCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCCylinder cyl = new IFCCylinder();
                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref pt))
                {
                    double s = 0.0;
                    if (GetDouble(obj[2], ref s))
                    {
                        double e = 0.0;
                        if (GetDouble(obj[3], ref e))
                        {
                            double r = 0.0;
                            if (GetDouble(obj[4], ref r))
                            {
                                Autodesk.AutoCAD.Geometry.Vector3d v = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                                if (GetVector(obj[5], ref v))
                                {
                                    int iVoid = 0;
                                    if (GetInt(obj[6], ref iVoid))
                                    {
                                        cyl.startPt = pt + v * s;
                                        cyl.endPt = pt + v * e;
                                        cyl.Radius = r;
                                        cyl.bIsVoid = iVoid == 1;
                                        cyl._surfaceType = SurfaceType.Cylinder;
                                       
                                        brep.AddToCylinders(cyl);
                                    }
                                    else return;
                                }
                                else return;
                            }
                            else return;
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Record layout: [1] to [3] are three points on the first arc, [4] to [6] three points on
        /// the second, and [7] is the void flag. Each arc is built through its three points and the
        /// pair is stored as a HalfCylinder. Only a flag of 0 adds the shape, so a record flagged
        /// as void adds nothing. AddToAllBreps sends only records of exactly eight tokens.
        /// </summary>
        private void AddHalfCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder cyl = new IFCHalfCylinder();

                Autodesk.AutoCAD.Geometry.Point3d c1_p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d c1_p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d c1_p3 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d c2_p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d c2_p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d c2_p3 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref c1_p1) &&
                    GetPoint(obj[2], ref c1_p2) &&
                    GetPoint(obj[3], ref c1_p3) &&
                    GetPoint(obj[4], ref c2_p1) &&
                    GetPoint(obj[5], ref c2_p2) &&
                    GetPoint(obj[6], ref c2_p3))
                {
                    int iVoid = 0;
                    if (GetInt(obj[7], ref iVoid))
                    {
                        if (iVoid == 0)
                        {

                            Autodesk.AutoCAD.Geometry.CircularArc3d arc1 = new Autodesk.AutoCAD.Geometry.CircularArc3d(c1_p1, c1_p2, c1_p3);
                            Autodesk.AutoCAD.Geometry.CircularArc3d arc2 = new Autodesk.AutoCAD.Geometry.CircularArc3d(c2_p1, c2_p2, c2_p3);
                            cyl._curves.Add(arc1);
                            cyl._curves.Add(arc2);
                            cyl._surfaceType = SurfaceType.HalfCylinder;
                           
                            brep.AddToHalfCylinders(cyl);
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Record layout: [1] base center, [2] apex, [3] half-angle (unscaled and rounded), [4]
        /// lower bound, [5] axis of symmetry, [6] reference axis, [7] length, [8] radius, [9] void
        /// flag. Fields are set as each token parses, but the cone reaches the brep only when all
        /// nine parse.
        /// </summary>
        private void AddCone(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCCone cone = new IFCCone();
                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref pt))
                {
                    cone.BaseCenter = pt;
                    Autodesk.AutoCAD.Geometry.Point3d p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                    if (GetPoint(obj[2], ref p1))
                    {
                        cone.Apex = p1;
                        double ha = 0.0;
                        if(GetDoubleNoScale(obj[3], ref ha))
                        {
                            cone.HalfAngle = ha;
                            double lb = 0.0;
                            if (GetDouble(obj[4], ref lb))
                            {
                                cone.LowerBound = lb;
                                Autodesk.AutoCAD.Geometry.Vector3d v1 = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                                if (GetVector(obj[5], ref v1))
                                {
                                    cone.AxisOfSymmetry = v1;
                                    Autodesk.AutoCAD.Geometry.Vector3d v2 = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                                    if (GetVector(obj[6], ref v2))
                                    {
                                        cone.ReferenceAxis = v2;
                                        double l = 0.0;
                                        if (GetDouble(obj[7], ref l))
                                        {
                                            double r = 0.0;
                                            if (GetDouble(obj[8], ref r))
                                            {
                                                int iVoid = 0;
                                                if (GetInt(obj[9], ref iVoid))
                                                {
                                                    cone.bIsVoid = iVoid == 1;
                                                    cone.Radius = r;
                                                    cone.Length = l;
                                                    cone._surfaceType = SurfaceType.Cone;

                                                    brep.AddToCones(cone);

                                                }
                                                else return;
                                            }
                                            else return;
                                        }
                                        else return;
                                    }
                                    else return;
                                }
                                else return;
                            }
                            else return;
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Record layout: [1] center, [2] start angle and [3] end angle (both unscaled and
        /// rounded), [4] major radius, [5] minor radius, [6] axis of symmetry, [7] reference axis,
        /// [8] lemon flag, [9] void flag. The torus is added only when all nine parse. A nonzero
        /// lemon flag sets IsLemon, while only a flag of 1 marks a void. It reads
        /// brep._plnt.ExtendedType, so _plnt must be set before parsing, as every caller here does.
        /// </summary>
        private void AddTorus(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCTorus torus = new IFCTorus();
                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref pt))
                {
                    torus.Center = pt;
                    double ds21 = 0.0;
                    if (GetDoubleNoScale(obj[2], ref ds21))
                    {
                        torus.ds21 = ds21;
                        double ds22 = 0.0;
                        if (GetDoubleNoScale(obj[3], ref ds22))
                        {
                            torus.ds22 = ds22;
                            double r1 = 0.0;
                            if (GetDouble(obj[4], ref r1))
                            {
                                torus.MajorRadius = r1;
                                double r2 = 0.0;
                                if (GetDouble(obj[5], ref r2))
                                {
                                    torus.MinorRadius = r2;
                                    Autodesk.AutoCAD.Geometry.Vector3d v1 = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                                    if (GetVector(obj[6], ref v1))
                                    {
                                        torus.AxisOfSymmetry = v1;
                                        Autodesk.AutoCAD.Geometry.Vector3d v2 = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                                        if (GetVector(obj[7], ref v2))
                                        {
                                            int iLemon = 0;
                                            if (GetInt(obj[8], ref iLemon))
                                            {
                                                int iVoid = 0;
                                                if (GetInt(obj[9], ref iVoid))
                                                {
                                                    torus.bIsVoid = iVoid == 1;
                                                    torus.IsLemon = iLemon != 0;
                                                    torus.ReferenceAxis = v2;
                                                    // Only parts whose ExtendedType is exactly ELBOW get
                                                    // a partial torus; every other part is exported as a
                                                    // full torus.
                                                    torus.FullTorus = true;
                                                    if (brep._plnt.ExtendedType.Equals("ELBOW"))
                                                    {
                                                        torus.FullTorus = false;
                                                    }
                                                    torus._surfaceType = SurfaceType.Torus;
                                                    // Calculate Points:
                                                    ADG.Vector3d dir = torus.ReferenceAxis;
                                                    ADG.Vector3d norm = torus.AxisOfSymmetry;
                                                    ADG.CircularArc3d arc = new ADG.CircularArc3d(torus.Center, norm, dir, torus.MajorRadius, torus.ds21, torus.ds22);
                                                    ADG.Point3d spt = arc.StartPoint;
                                                    ADG.Point3d ept = arc.EndPoint;
                                                    ADG.Vector3d d1 = (spt - torus.Center).GetNormal();
                                                    ADG.Vector3d d2 = (ept - torus.Center).GetNormal();
                                                    torus.Angle = ds21;

                                                    brep.AddToToruses(torus);

                                                }
                                                else return;
                                            }
                                            else return;
                                        }
                                        else return;
                                    }
                                    else return;
                                }
                                else return;
                            }
                            else return;
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }


        /// <summary>
        /// Record layout: [1] and [2] end centers, [3] and [4] end normals, [5] and [6] end radii,
        /// [7] void flag. Each end becomes a full circle from its center, normal and radius. The
        /// pair is stored as a half-cylinder shape with _isReducer set, and only a flag of 0 adds
        /// it.
        /// </summary>
        private void AddEccReducer(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder cyl = new IFCHalfCylinder();
                cyl._isReducer = true;

                Autodesk.AutoCAD.Geometry.Point3d cen1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d cen2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref cen1) && GetPoint(obj[2], ref cen2))
                {
                    Autodesk.AutoCAD.Geometry.Vector3d norm1 = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                    Autodesk.AutoCAD.Geometry.Vector3d norm2 = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                    if (GetVector(obj[3], ref norm1) && GetVector(obj[4], ref norm2))
                    {
                        double r1 = 0.0;
                        double r2 = 0.0;
                        if (GetDouble(obj[5], ref r1) && GetDouble(obj[6], ref r2))
                        {
                            int iVoid = 0;
                            if (GetInt(obj[7], ref iVoid))
                            {
                                if (iVoid == 0)
                                {

                                    Autodesk.AutoCAD.Geometry.CircularArc3d arc1 = new Autodesk.AutoCAD.Geometry.CircularArc3d(cen1, norm1, r1);
                                    Autodesk.AutoCAD.Geometry.CircularArc3d arc2 = new Autodesk.AutoCAD.Geometry.CircularArc3d(cen2, norm2, r2);
                                    cyl._curves.Add(arc1);
                                    cyl._curves.Add(arc2);
                                    cyl._surfaceType = SurfaceType.HalfCylinder;
                                    
                                    brep.AddToHalfCylinders(cyl);
                                    
                                }
                                else return;
                            }
                            else return;
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Record layout: [1] center, [2] normal, [3] radius. The circle goes to the brep's curve
        /// list only when all three parse.
        /// </summary>
        private void AddCircle(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CECircle circle = new CECircle();
                Autodesk.AutoCAD.Geometry.Point3d cen = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref cen))
                {
                    Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                    if (GetVector(obj[2], ref norm))
                    {
                        double r1 = 0.0;
                        if (GetDouble(obj[3], ref r1))
                        {
                            circle.Center = new PointXYZ(cen.X,cen.Y,cen.Z);
                            circle.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                            circle.Radius = r1;
                            brep._curves.Add(circle);
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Record layout: [1] start point, [2] end point. The segment is added only when both
        /// points parse.
        /// </summary>
        private void AddLine(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CELine lin = new CELine();
                Autodesk.AutoCAD.Geometry.Point3d p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                Autodesk.AutoCAD.Geometry.Point3d p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref p1) && GetPoint(obj[2], ref p2))
                {
                    lin.StartPt = new PointXYZ(p1.X, p1.Y, p1.Z);
                    lin.EndPt = new PointXYZ(p2.X, p2.Y, p2.Z);
                    brep._curves.Add(lin);
                }
                else return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Record layout: [1] first point, [2] normal, [3] radius, [4] second point, [5] third
        /// point. The radius is stored as given rather than computed from the points, and nothing
        /// is added unless all five parse.
        /// </summary>
        private void AddArc(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CEArc arc = new CEArc();
                Autodesk.AutoCAD.Geometry.Point3d p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref p1))
                {
                    arc.Pt1 = new PointXYZ(p1.X, p1.Y, p1.Z);
                    Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                    if (GetVector(obj[2], ref norm))
                    {
                        arc.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                        double radius = 0.0;
                        if (GetDouble(obj[3], ref radius))
                        {
                            Autodesk.AutoCAD.Geometry.Point3d p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                            Autodesk.AutoCAD.Geometry.Point3d p3 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                            if (GetPoint(obj[4], ref p2) && GetPoint(obj[5], ref p3))
                            {
                                arc.Pt2 = new PointXYZ(p2.X, p2.Y, p2.Z);
                                arc.Pt3 = new PointXYZ(p3.X, p3.Y, p3.Z);
                                arc.CalculatedRadius = radius;
                                brep._curves.Add(arc);
                            }
                            else return;
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Walks a mixed list of segments after the keyword. "LINE" is followed by two points, and
        /// "ARC" by a point, a normal, a radius and two more points, matching AddLine and AddArc.
        /// Other tokens are skipped one at a time. A segment whose tokens would run past the end
        /// stops the walk. A segment that fails to parse is skipped, but its tokens are still
        /// consumed. Example: [POLYLINE, LINE, a, b, ARC, p, n, r, q, s] gives one line and one
        /// arc.
        /// </summary>
        private void AddPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                for (int i = 1; i < obj.Count; i++)
                {
                    if (obj.Count <= i)
                    {
                        break;
                    }
                    string str = obj[i];
                    if (str.Equals("LINE"))
                    {
                        if (obj.Count <= i + 2)
                        {
                            break;
                        }
                        CELine lin = new CELine();
                        Autodesk.AutoCAD.Geometry.Point3d p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        Autodesk.AutoCAD.Geometry.Point3d p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        if (GetPoint(obj[i + 1], ref p1) && GetPoint(obj[i + 2], ref p2))
                        {
                            lin.StartPt = new PointXYZ(p1.X, p1.Y, p1.Z);
                            lin.EndPt = new PointXYZ(p2.X, p2.Y, p2.Z);
                            brep._curves.Add(lin);
                        }
                        // Together with the loop's own increment, this moves past the keyword and
                        // both points to the next keyword.
                        i += 2;
                    }
                    else if (str.Equals("ARC"))
                    {
                        if (obj.Count <= i + 5)
                        {
                            break;
                        }
                        CEArc arc = new CEArc();
                        Autodesk.AutoCAD.Geometry.Point3d p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        if (GetPoint(obj[i + 1], ref p1))
                        {
                            arc.Pt1 = new PointXYZ(p1.X, p1.Y, p1.Z);
                            Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                            if (GetVector(obj[i + 2], ref norm))
                            {
                                arc.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                                double radius = 0.0;
                                if (GetDouble(obj[i + 3], ref radius))
                                {
                                    Autodesk.AutoCAD.Geometry.Point3d p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                                    Autodesk.AutoCAD.Geometry.Point3d p3 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                                    if (GetPoint(obj[i + 4], ref p2) && GetPoint(obj[i + 5], ref p3))
                                    {
                                        arc.Pt2 = new PointXYZ(p2.X, p2.Y, p2.Z);
                                        arc.Pt3 = new PointXYZ(p3.X, p3.Y, p3.Z);
                                        arc.CalculatedRadius = radius;
                                        brep._curves.Add(arc);
                                    }
                                }
                            }
                        }
                        // Together with the loop increment, this skips the keyword and its five
                        // tokens.
                        i += 4;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Joins each point token to the next one, so four points give three segments. A token that
        /// does not parse drops the two segments on either side of it, and the rest of the chain is
        /// still added.
        /// </summary>
        private void Add3dPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                for (int i = 1; i < obj.Count - 1; i++)
                {
                    string str1 = obj[i];
                    string str2 = obj[i + 1];
                    CELine lin = new CELine();
                    Autodesk.AutoCAD.Geometry.Point3d p1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                    Autodesk.AutoCAD.Geometry.Point3d p2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                    if (GetPoint(str1, ref p1) && GetPoint(str2, ref p2))
                    {
                        lin.StartPt = new PointXYZ(p1.X, p1.Y, p1.Z);
                        lin.EndPt = new PointXYZ(p2.X, p2.Y, p2.Z);
                        brep._curves.Add(lin);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Record layout: [1] center, [2] normal, [3] major radius, [4] minor radius, [5] major
        /// axis direction, [6] minor axis direction. The axis directions are unit vectors from
        /// GetVector, stored as PointXYZ values. The ellipse is added only when all six parse.
        /// </summary>
        private void AddEllipse(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CEEllipse ellipse = new CEEllipse();
                Autodesk.AutoCAD.Geometry.Point3d cen = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                if (GetPoint(obj[1], ref cen))
                {
                    Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                    if (GetVector(obj[2], ref norm))
                    {
                        double major = 0.0;
                        double minor = 0.0;
                        if (GetDouble(obj[3], ref major) && GetDouble(obj[4], ref minor))
                        {
                            ellipse.Center = new PointXYZ(cen.X, cen.Y, cen.Z);
                            ellipse.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                            Autodesk.AutoCAD.Geometry.Vector3d majorAxis = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                            if (GetVector(obj[5], ref majorAxis))
                            {
                                Autodesk.AutoCAD.Geometry.Vector3d minorAxis = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
                                if (GetVector(obj[6], ref minorAxis))
                                {
                                    ellipse.MajorAxis = new PointXYZ(majorAxis.X, majorAxis.Y, majorAxis.Z);
                                    ellipse.MinorAxis = new PointXYZ(minorAxis.X, minorAxis.Y, minorAxis.Z);
                                    ellipse.MajorRadius = major;
                                    ellipse.MinorRadius = minor;
                                    brep._curves.Add(ellipse);
                                }
                                else return;
                            }
                            else return;
                        }
                        else return;
                    }
                    else return;
                }
                else return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a NURBS surface record as a flat stream of tokens. "key=value" tokens set the
        /// surface's degrees, control point counts, control points, knots and weights, in the order
        /// they appear. Boundary curves sit between marker tokens such as "CrvTypeLINE" and
        /// "CrvTypeLINE_END"; the tokens between the markers are collected and parsed when the end
        /// marker arrives. Unlike the other Add methods there is no catch here, so an exception
        /// skips the rest of the entity in ProgressAllObjectIds.
        /// </summary>
        private void AddNurbSurface(StringCollection obj, ref BrepSimpleClone brep)
        {
            IFCNurbSurface nurb = new IFCNurbSurface();

            IFCNurbCurve curve = null;
            CELine l = null;
            CEArc a = null;
            CEEllipse d = null;
            CECircle c = null;

            List<string> ellipseTokens = new List<string>();
            List<string> nurbTokens = new List<string>();
            List<string> lineTokens = new List<string>();
            List<string> arcTokens = new List<string>();
            bool bNurbs = false;
            bool bArc = false;
            bool bLine = false;
            bool bEllipse = false;
            for (int i = 1; i < obj.Count; i++)
            {
                string str = obj[i];
                // Keys are matched by case-sensitive substring, and every token is tested against
                // every key, so a token that contains several keys feeds each of them.
                if (str.Contains("degreeInU"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        int d1 = 0;
                        if (GetInt(nmArr[1], ref d1))
                        {
                            nurb.degreeInU = d1;
                        }
                    }
                }
                if (str.Contains("degreeInV"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        int d1 = 0;
                        if (GetInt(nmArr[1], ref d1))
                        {
                            nurb.degreeInV = d1;
                        }
                    }
                }
                if (str.Contains("numControlPointsInU"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        int d1 = 0;
                        if (GetInt(nmArr[1], ref d1))
                        {
                            nurb.numControlPointsInU = d1;
                        }
                    }
                }
                if (str.Contains("numControlPointsInV"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        int d1 = 0;
                        if (GetInt(nmArr[1], ref d1))
                        {
                            nurb.numControlPointsInV = d1;
                        }
                    }
                }
                // Control points are appended in stream order. The U and V counts are stored
                // separately and are not compared with the length of this list.
                if (str.Contains("controlPoint"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        if (GetPoint(nmArr[1], ref pt))
                        {
                            nurb.ControlPoints.Add(pt);
                        }
                    }
                }
                if (str.Contains("uKnot"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        double d1 = 0.0;
                        if (GetDouble(nmArr[1], ref d1))
                        {
                            nurb.uKnots.Add(d1);
                        }
                    }
                }
                if (str.Contains("vKnot"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        double d1 = 0.0;
                        if (GetDouble(nmArr[1], ref d1))
                        {
                            nurb.vKnots.Add(d1);
                        }
                    }
                }
                if (str.Contains("weight"))
                {
                    string[] nmArr = str.Split('=');
                    if (nmArr.Length == 2)
                    {
                        double d1 = 0.0;
                        if (GetDouble(nmArr[1], ref d1))
                        {
                            nurb.weights.Add(d1);
                        }
                    }
                }
                // The flag is tested before this token's own marker checks. As a result the start
                // marker is never collected but the end marker is, so lineTokens ends with
                // "CrvTypeLINE_END". That is why more than two tokens are needed to hold two
                // points.
                if (bLine)
                {
                    lineTokens.Add(str);
                }
                if (str.Equals("CrvTypeLINE"))
                {
                    bLine = true;

                    l = new CELine();
                }
                if (str.Equals("CrvTypeLINE_END"))
                {
                    bLine = false;
                    if (lineTokens.Count > 2)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        Autodesk.AutoCAD.Geometry.Point3d pt2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;

                        if (GetPoint(lineTokens[0], ref pt) && GetPoint(lineTokens[1], ref pt2))
                        {
                            l.StartPt = new PointXYZ(pt.X, pt.Y, pt.Z);
                            l.EndPt = new PointXYZ(pt2.X, pt2.Y, pt2.Z);
                            nurb.lineCurves.Add(l);
                        }
                    }
                    // Reset after every end marker so the next line block starts empty.
                    lineTokens = new List<string>();
                }
                // As with lines, the end marker is collected too. Seven tokens therefore mean six
                // data tokens: three points, a normal, a radius and a kind token.
                if (bArc)
                {
                    arcTokens.Add(str);
                }
                if (str.Equals("CrvTypeARC"))
                {
                    bArc = true;

                    a = new CEArc();
                    c = new CECircle();


                }
                if (str.Equals("CrvTypeARC_END"))
                {
                    bArc = false;
                    if (arcTokens.Count == 7)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d pt1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        Autodesk.AutoCAD.Geometry.Point3d pt2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        Autodesk.AutoCAD.Geometry.Point3d pt3 = Autodesk.AutoCAD.Geometry.Point3d.Origin;

                        Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
                        double radius = 0;
                        if (GetPoint(arcTokens[0], ref pt1) && GetPoint(arcTokens[1], ref pt2) && GetPoint(arcTokens[2], ref pt3) && GetVector(arcTokens[3], ref norm) && GetDouble(arcTokens[4], ref radius))
                        {
                            // A kind token of "Circle" stores a circle centered on the first
                            // point, using the given normal and radius; any other kind stores a
                            // three-point arc.
                            if (arcTokens[5].Equals("Circle"))
                            {
                                c.Center = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                                c.Radius = radius;
                                c.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                                nurb.circleCurves.Add(c);
                            }
                            else
                            {

                                a.Pt1 = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                                a.CalculatedRadius = radius;
                                a.Pt2 = new PointXYZ(pt2.X, pt2.Y, pt2.Z);
                                a.Pt3 = new PointXYZ(pt3.X, pt3.Y, pt3.Z);
                                a.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                                nurb.arcleCurves.Add(a);
                            }

                        }
                    }
                    arcTokens = new List<string>();
                }
                // Five collected tokens are four data tokens (center, major radius, minor radius,
                // normal) plus the end marker; any other count drops the ellipse.
                if (bEllipse)
                {
                    ellipseTokens.Add(str);
                }
                if (str.Equals("CrvTypeELLIPSE"))
                {
                    bEllipse = true;

                    d = new CEEllipse();

                }
                if (str.Equals("CrvTypeELLIPSE_END"))
                {
                    bEllipse = false;
                    if (ellipseTokens.Count == 5)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d cenPt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        double major = 0;
                        double minor = 0;
                        Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
                        if (GetPoint(ellipseTokens[0], ref cenPt) && GetDouble(ellipseTokens[1], ref major) && GetDouble(ellipseTokens[2], ref minor) && GetVector(ellipseTokens[3], ref norm))
                        {
                            d.Center = new PointXYZ(cenPt.X, cenPt.Y, cenPt.Z);
                            d.MajorRadius = major;
                            d.MinorRadius = minor;
                            d.Normal = new VectorXYZ(norm.X, norm.Y, norm.Z);
                            nurb.ellipsCurves.Add(d);
                        }
                    }
                    ellipseTokens = new List<string>();
                }
                // As with the other blocks, the end marker is collected too; it contains none of
                // the curve keys and adds nothing.
                if (bNurbs)
                {
                    nurbTokens.Add(str);
                }
                if (str.Equals("CrvTypeNURB"))
                {
                    bNurbs = true;
                    
                    curve = new IFCNurbCurve();
                }
                // Each collected token is read by the first key it contains: GCrv sets the degree,
                // CTRLCrv adds a control point, KnCrv a knot and WCrv a weight, while
                // StartPointCrv and EndPointCrv set the end points. The curve is added with
                // whatever was found.
                if (str.Equals("CrvTypeNURB_END"))
                {
                    bNurbs = false;
                    foreach (var str2 in nurbTokens)
                    {
                        if (str2.Contains("GCrv"))
                        {
                            string[] nmArr = str2.Split('=');
                            if (nmArr.Length == 2)
                            {
                                int d1 = 0;
                                if (GetInt(nmArr[1], ref d1))
                                {
                                    curve.degree = d1;
                                }
                            }
                        }
                        else if (str2.Contains("CTRLCrv"))
                        {
                            string[] nmArr = str2.Split('=');
                            if (nmArr.Length == 2)
                            {
                                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                                if (GetPoint(nmArr[1], ref pt))
                                {
                                    curve.ControlPoints.Add(pt);
                                }
                            }
                        }
                        else if (str2.Contains("KnCrv"))
                        {
                            string[] nmArr = str2.Split('=');
                            if (nmArr.Length == 2)
                            {
                                double d1 = 0.0;
                                if (GetDouble(nmArr[1], ref d1))
                                {
                                    curve.uKnots.Add(d1);
                                }
                            }
                        }
                        else if (str2.Contains("WCrv"))
                        {
                            string[] nmArr = str2.Split('=');
                            if (nmArr.Length == 2)
                            {
                                double d1 = 0.0;
                                if (GetDouble(nmArr[1], ref d1))
                                {
                                    curve.weights.Add(d1);
                                }
                            }
                        }
                        else if (str2.Contains("StartPointCrv"))
                        {
                            string[] nmArr = str2.Split('=');
                            if (nmArr.Length == 2)
                            {
                                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                                if (GetPoint(nmArr[1], ref pt))
                                {
                                    curve.StartPt = pt;
                                }
                            }
                        }
                        else if (str2.Contains("EndPointCrv"))
                        {
                            string[] nmArr = str2.Split('=');
                            if (nmArr.Length == 2)
                            {
                                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                                if (GetPoint(nmArr[1], ref pt))
                                {
                                    curve.EndPt = pt;
                                }
                            }
                        }
                    }
                    nurb.nurbCurves.Add(curve);
                    nurbTokens = new List<string>();
                }
                // A surface is added at each end marker; if the stream has no end marker, the
                // parsed surface is dropped.
                if (str.Equals("NURBSURFACE_END"))
                {
                    brep._nurbSurfaces.Add(nurb);
                }
            }
        }

        /// <summary>
        /// Dispatches each record by its first token to the matching parser and adds everything to
        /// the single brep passed in. Each keyword also needs a token count: an exact count for
        /// HALFCYLINDER, ECCREDUCER, CIRCLE, LINE, ARC and ELLIPSE, and a minimum for the others.
        /// Records with an unknown keyword or a wrong count are skipped without notice. HATCH,
        /// TESSELLATE and TEXT records are parsed inline.
        /// </summary>
        private void AddToAllBreps(List<StringCollection> objData, ref BrepSimpleClone brep)
        {
            for (int j = 0; j < objData.Count; j++)
            {

                StringCollection obj = objData[j];
                // An empty record has no keyword and is skipped.
                if (obj.Count > 0)
                {
                    if (obj[0].Equals("PLANE"))
                    {
                        AddPlane(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("HATCH") && obj.Count > 3)
                    {
                        // A hatch becomes an external surface built from every token with exactly
                        // three comma parts. The surface is added even when no point parsed.
                        IFCExternalSurface plane = new IFCExternalSurface();
                        for (int i = 1; i < obj.Count; i++)
                        {
                            string str = obj[i];
                            if (str.Split(',').Length == 3)
                            {
                                Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                                if (GetPoint(str, ref pt))
                                {
                                    plane._AllPoints.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                                }
                            }
                        }
                        brep._externalSurfaces.Add(plane);

                    }
                    else
                    if (obj[0].Equals("SPHERE") && obj.Count > 3)
                    {
                        AddSphere(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("CYLINDER") && obj.Count > 6)
                    {
                        AddCylinder(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("HALFCYLINDER") && obj.Count == 8)
                    {
                        AddHalfCylinder(obj, ref brep);
                    }
                    else if (obj[0].Equals("CONE") && obj.Count > 9)
                    {
                        AddCone(obj, ref brep);
                    }
                    else if (obj[0].Equals("TORUS") && obj.Count > 9)
                    {
                        AddTorus(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("ECCREDUCER") && obj.Count == 8)
                    {
                        AddEccReducer(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("CIRCLE") && obj.Count == 4)
                    {
                        AddCircle(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("LINE") && obj.Count == 3)
                    {
                        AddLine(obj, ref brep);
                    }
                    else if (obj[0].Equals("ARC") && obj.Count == 6)
                    {
                        AddArc(obj, ref brep);
                    }
                    else if (obj[0].Equals("POLYLINE") && obj.Count >= 4)
                    {
                        AddPolyline(obj, ref brep);
                    }
                    else if (obj[0].Equals("3DPOLYLINE") && obj.Count >= 3)
                    {
                        Add3dPolyline(obj, ref brep);
                    }
                    else if (obj[0].Equals("ELLIPSE") && obj.Count == 7)
                    {
                        AddEllipse(obj, ref brep);
                    }
                    else
                    if (obj[0].Equals("NURBSURFACE") && obj.Count >= 12)
                    {
                        AddNurbSurface(obj, ref brep);
                    }
                    else if (obj[0].Contains("TESSELLATE"))
                    {
                        try
                        {
                            // Any keyword containing TESSELLATE comes here. Point tokens
                            // accumulate into the current face, and a token with exactly one '='
                            // closes that face and starts a new one. Example: [TESSELLATE, a, b,
                            // c, F=1, d, e, f, F=2] gives two faces of three points each. Points
                            // after the last '=' token are not added, and the shape is kept only
                            // when at least one face was closed.
                            IFCTessellate tessellate = new IFCTessellate();
                            Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                            List<Autodesk.AutoCAD.Geometry.Point3d> points = new List<Autodesk.AutoCAD.Geometry.Point3d>();
                            for (int i = 1; i < obj.Count; i++)
                            {
                                string str = obj[i];
                                if (str.Split('=').Length == 2)
                                {
                                    tessellate._AllPoints.Add(points);
                                    points = new List<Autodesk.AutoCAD.Geometry.Point3d>();
                                }
                                else
                                {
                                    string[] strArr = str.Split(',');
                                    if (strArr != null)
                                    {
                                        if (strArr.Length == 3)
                                        {
                                            if (GetPoint(str, ref pt))
                                            {
                                                points.Add(pt);
                                            }
                                        }
                                    }
                                }
                            }
                            if (tessellate._AllPoints.Count > 0)
                            {
                                brep._tesselates.Add(tessellate);
                            }
                        }
                        catch { }
                    }
                    else if (obj[0].Equals("TEXT") && obj.Count >= 6)
                    {

                        try
                        {
                            // Record layout: [1] insertion point, [2] normal, [3] rotation read by
                            // GetAngle without scaling, [4] text, [5] height. Text that is empty
                            // or only whitespace is dropped.
                            CEText text = new CEText();
                            Autodesk.AutoCAD.Geometry.Point3d pt = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                            Autodesk.AutoCAD.Geometry.Vector3d norm = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
                            if (GetPoint(obj[1], ref pt) && GetVector(obj[2], ref norm))
                            {
                                text.Point = new PointXYZ(pt.X, pt.Y, pt.Z);
                                double rot = 0;
                                if (GetAngle(obj[3], ref rot))
                                {
                                    double height = 0;
                                    if (GetDouble(obj[5], ref height))
                                    {
                                        text.rotation = rot;
                                        text.Text = obj[4];
                                        if (GetDouble(obj[5], ref height))
                                        {
                                            text.height = height;
                                            // The stored Normal is the Y axis turned by the
                                            // rotation, in radians, about the parsed normal. A
                                            // rotation of 0 gives (0,1,0), and a rotation of π/2
                                            // about the Z axis gives (-1,0,0).
                                            Autodesk.AutoCAD.Geometry.Vector3d normy = Autodesk.AutoCAD.Geometry.Vector3d.YAxis.RotateBy(rot, new Autodesk.AutoCAD.Geometry.Vector3d(norm.X, norm.Y, norm.Z));

                                            text.Normal = new VectorXYZ(normy.X, normy.Y, normy.Z);
                                            if (text.Text.Trim().Length > 0)
                                            {
                                                brep.Texts.Add(text);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// Reads a value with neither scaling nor rounding, unlike GetDouble and GetDoubleNoScale;
        /// it is used only for text rotation.
        /// </summary>
        private bool GetAngle(string s, ref double d)
        {
            try
            {
                d = GeneralUtils.ConvertToDouble(s);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Fills the brep's shared fields, then parses the record only when it is a CYLINDER with
        /// at least seven tokens. Only in that case is the brep added to _AllBreps; any other
        /// record leaves it out. Exceptions drop the record silently.
        /// </summary>
        private void AddPipe(
            ref BrepSimpleClone brep,
            StringCollection col,
            bool isInsulation,
            StringCollection entNames,
            Plant3DPartData plnt)

        {
            try
            {
                brep.iEllipCylinder = this.iEllipCylinder;
                brep.entNames = entNames;
                brep._plnt = plnt;
                if (col.Count > 6)
                {
                    if (col[0].Equals("CYLINDER"))
                    {
                        brep._IsInsulation = isInsulation;
                        AddCylinder(col, ref brep);
                        _AllBreps.Add(brep);
                    }
                }

            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Adds one record as a plain pipe wall, not insulation, with the part's own color.
        /// </summary>
        private void DoJustPipe(StringCollection cols, StringCollection entNames, Plant3DPartData plnt)
        {
            try
            {
                BrepSimpleClone brep2 = new BrepSimpleClone();
                AddPipe(ref brep2, cols, false, entNames, plnt);
                brep2.RED = plnt.Red;
                brep2.GREEN = plnt.Green;
                brep2.BLUE = plnt.Blue;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Splits a pipe's exploded records into wall and insulation. With exactly two records, a
        /// positive insulation diameter and insulation export turned on, the record with the larger
        /// radius token becomes the insulation and the other becomes the wall. Otherwise only the
        /// first record is added, as the wall, and any further records are ignored.
        /// </summary>
        private void DoPipe(List<StringCollection> cols1, StringCollection entNames, Plant3DPartData plnt)
        {
            try
            {
                if (cols1.Count == 2 && plnt.InsulationDiameter > 0 && MDCIFCoutGV.AddInsulation)
                {
                    var col1 = cols1[0];
                    var col2 = cols1[1];
                    double radius1, radius2;
                    // Radii are compared as written, before GetDouble scaling, using
                    // double.TryParse with the current culture. If either record is short or does
                    // not parse, neither record is added. Example: radius tokens "60" and "50"
                    // make the first record the insulation; equal radii fall to the else branch
                    // and make the second record the insulation.
                    if (col1.Count > 6 && col2.Count > 6 && double.TryParse(col1[4], out radius1) && double.TryParse(col2[4], out radius2))
                    {
                        if (radius1 > radius2)
                        {
                            BrepSimpleClone brep = new BrepSimpleClone();
                            AddPipe(ref brep, col1, true, entNames, plnt);

                            // Insulation takes the global insulation color unless UsePipeColor
                            // asks for the part's own color.
                            if (MDCIFCoutGV.UsePipeColor == false)
                            {
                                brep.RED = MDCIFCoutGV.R;
                                brep.GREEN = MDCIFCoutGV.G;
                                brep.BLUE = MDCIFCoutGV.B;
                            }
                            else
                            {
                                brep.RED = plnt.Red;
                                brep.GREEN = plnt.Green;
                                brep.BLUE = plnt.Blue;
                            }

                            DoJustPipe(col2, entNames, plnt);
                        }
                        else
                        {
                            BrepSimpleClone brep = new BrepSimpleClone();
                            AddPipe(ref brep, col2, true, entNames, plnt);

                            if (MDCIFCoutGV.UsePipeColor == false)
                            {
                                brep.RED = MDCIFCoutGV.R;
                                brep.GREEN = MDCIFCoutGV.G;
                                brep.BLUE = MDCIFCoutGV.B;
                            }
                            else
                            {
                                brep.RED = plnt.Red;
                                brep.GREEN = plnt.Green;
                                brep.BLUE = plnt.Blue;
                            }

                            DoJustPipe(col1, entNames, plnt);
                        }
                    }
                }
                else
                {
                    if (cols1.Count > 0)
                    {
                        DoJustPipe(cols1[0], entNames, plnt);
                    }
                }
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Builds a sub-part from XDATA. The app name becomes the class name and each "name=value"
        /// entry becomes a property; entries without exactly one '=' are skipped. The color is
        /// copied from the parent part.
        /// </summary>
        private void SetNewPart(XDATAList sup, ref Plant3DPartData subpart, Plant3DPartData plnt)
        {
            subpart.PnPClassName = sup.AppName;
            foreach (string str in sup.PropValues)
            {
                string[] pairs = str.Split('=');
                if (pairs.Length == 2)
                {
                    subpart.PropNames.Add(pairs[0]);
                    subpart.PropValues.Add(pairs[1]);
                }
            }

            subpart.Red = plnt.Red;
            subpart.Green = plnt.Green;
            subpart.Blue = plnt.Blue;
            subpart.IsPlant3d = true;

        }

        /// <summary>
        /// Keeps the names that do not start with '*', the prefix AutoCAD gives anonymous blocks.
        /// The kept names stay in their original order, which AddToShapesACAD relies on when it
        /// pairs names with groups by position.
        /// </summary>
        private StringCollection RemoveAnonymousBlocks(StringCollection entNamesSub)
        {
            StringCollection names = new StringCollection();
            foreach (string name in entNamesSub)
            {
                if (!name.StartsWith("*"))
                {
                    names.Add(name);
                }
            }
            return names;
        }
        /// <summary>
        /// Turns one group of records into its own brep, colored from plnt, and appends it to
        /// _AllBreps. The caller's counters grow: iadded by one and icount by the number of
        /// records. plnt.StructuralName is then overwritten with the entity's DXF class name.
        /// </summary>
        private void AddOneEnt(List<StringCollection> objData1, StringCollection entNames, Plant3DPartData plnt, ref int icount, ADB.ObjectId id, ref int iadded)
        {
            BrepSimpleClone brep = new BrepSimpleClone();
            // plnt is attached before parsing because AddTorus reads its ExtendedType.
            brep._plnt = plnt;
            brep.iEllipCylinder = this.iEllipCylinder;
            brep.entNames = entNames;
            AddToAllBreps(objData1, ref brep);
            iadded++;
            icount = icount + objData1.Count;

            brep.RED = plnt.Red;
            brep.GREEN = plnt.Green;
            brep.BLUE = plnt.Blue;
            plnt.StructuralName = id.ObjectClass.DxfName;
            _AllBreps.Add(brep);
        }

        /// <summary>
        /// Describes one Plant 3D model-space entity as a part. Linked entities then take their
        /// class name, description, extended type and mapped properties from the data links. Color
        /// and the LAYER property are added to every part.
        /// </summary>
        private void AddToPlantParts(DataLinksManager dbm, ADB.ObjectId id, ref List<Plant3DPartData> _AllPlant3DPartEnts, Transaction acTrans, Entity acEnt)
        {
            Plant3DPartData newPart = new Plant3DPartData();
            // Add Special Elements here
            if (acEnt is Pipe)
            {
                Pipe acPipe = acEnt as Pipe;

                Autodesk.AutoCAD.Geometry.Point3d pt = acPipe.StartPoint;
                Autodesk.AutoCAD.Geometry.Point3d pt2 = acPipe.EndPoint;
                double radius = acPipe.OuterDiameter;

                newPart.ExtendedType = "PIPE";
                newPart.StructuralName = radius.ToString();
                // For pipes, Normal and Perp carry the start and end points rather than
                // directions, and StructuralName holds the outer diameter as text.
                newPart.Normal = new VectorXYZ(pt.X, pt.Y, pt.Z);
                newPart.Perp = new VectorXYZ(pt2.X, pt2.Y, pt2.Z);
                newPart.Transparency = MDCIFCoutGV.InsulationTranceperancy;
                // A pipe keeps its insulation diameter whatever AddInsulation says; DoPipe checks
                // that setting later.
                newPart.InsulationDiameter = acPipe.InsulationDiameter;
            }
            else if (acEnt is PipeInlineAsset)
            {
                Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset acAsset = acEnt as Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset;

                // Inline assets keep their default insulation diameter unless insulation export is
                // turned on.
                if (MDCIFCoutGV.AddInsulation)
                {
                    newPart.InsulationDiameter = acAsset.InsulationDiameter;
                    newPart.Transparency = MDCIFCoutGV.InsulationTranceperancy;
                }
            }
            newPart.ObjectId = id;
            newPart.PnPClassName = id.ObjectClass.DxfName;
            newPart.IsPlant3d = false;
            newPart.IsStructural = false;
            // Entities without data links keep the DXF class name set above.
            if (dbm.HasLinks(id))
            {
                List<KeyValuePair<string, string>> allProps = dbm.GetAllProperties(id, true);
                SetBasicProps(allProps, ref newPart);
            }
            int red1 = 255;
            int green1 = 255;
            int blue1 = 255;
            // The ref arguments are passed as red, blue, green, matching the order of AddColor's
            // parameters rather than RGB order.
            AddColor(acTrans, acEnt, ref red1, ref blue1, ref green1);
            newPart.Red = red1;
            newPart.Blue = blue1;
            newPart.Green = green1;
            newPart.PropNames.Add("LAYER");
            newPart.PropValues.Add(acEnt.Layer);
            _AllPlant3DPartEnts.Add(newPart);
        }

        /// <summary>
        /// Reads data-link properties into a part. Non-empty PnPClassName and ShortDescription
        /// values replace the defaults, and START Z together with END Z classify the part. The
        /// class-name test at the end needs ent.PnPClassName already set, which AddToPlantParts
        /// does before calling.
        /// </summary>
        private void SetBasicProps(List<KeyValuePair<string, string>> AllProps, ref Plant3DPartData ent)
        {

            int count = 0;
            double startz = 0;
            double endz = 0;
            foreach (var prop in AllProps)
            {
                if (prop.Key.Equals("PnPClassName")  && prop.Value.Length > 0)
                {
                    ent.PnPClassName = prop.Value;
                }
                if (prop.Key.Equals("ShortDescription") && prop.Value.Length > 0)
                {
                    ent.ShortDescription = prop.Value;
                }

                // Each START Z or END Z key counts once whether or not its value parses; a value
                // that does not parse reads as 0.
                if (prop.Key.ToUpper().Equals("START Z"))
                {
                    try
                    {
                        count++;
                        double.TryParse(prop.Value.ToString(), out startz);
                    }
                    catch
                    {

                    }
                }
                if (prop.Key.ToUpper().Equals("END Z"))
                {
                    try
                    {
                        count++;
                        double.TryParse(prop.Value.ToString(), out endz);
                    }
                    catch
                    {

                    }
                }


                foreach (var key in MDCIFCoutGV.PropKeys)
                {

                    // Keys have the form "source=x=target". The first part is matched to the
                    // property name ignoring case, and the third part becomes the exported name.
                    string[] keyValue = key.Split('=');
                    if (keyValue.Length == 3 && keyValue[0].Equals(prop.Key, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ent.PropNames.Add(keyValue[2]);
                        ent.PropValues.Add(prop.Value);



                    }



                }

            }

            // Elbow, in any letter case, marks the part for the partial torus in AddTorus.
            if (ent.PnPClassName.Equals("Elbow", StringComparison.InvariantCultureIgnoreCase))
            {
                ent.ExtendedType = "ELBOW";
            }


            // A part with both heights becomes a BEAM, or a COLUMN when the heights differ by more
            // than 1. Because this runs after the elbow test, it takes precedence. Example:
            // heights of 0 and 3000 give COLUMN, while 100 and 100.5 give BEAM.
            if (count == 2)
            {
                double diff = Math.Abs(startz - endz);
                ent.ExtendedType = "BEAM";
                if (diff > 1)
                {
                    ent.ExtendedType = "COLUMN";
                }

            }
        }



        /// <summary>
        /// Walks nested block references depth first and adds their other entities as parts, as
        /// ProcessACAD does one level down. Blocks from external references are not descended
        /// into. Any failure ends the walk silently.
        /// </summary>
        private void GetBlockrefEntities(BlockReference blRef, Transaction acTrans, ref List<Plant3DPartData> _AllPlant3DPartEnts)
        {
            try
            {
                // Block references inside a block that comes from an external reference are
                // neither walked nor added, because the else branch excludes block references.
                BlockTableRecord btr = acTrans.GetObject(blRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                
                foreach (ADB.ObjectId id in btr)
                {
                    if (!id.IsErased && !id.IsEffectivelyErased)
                    {
                        // Opened for read with erased objects excluded and locked layers allowed;
                        // an object that is not an entity comes back null and is skipped.
                        Entity ent = acTrans.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                        if (ent is BlockReference && !btr.IsFromExternalReference)
                        {
                            BlockReference bl = ent as BlockReference;

                            GetBlockrefEntities(bl, acTrans, ref _AllPlant3DPartEnts);
                        }
                        else if (ent != null && !(ent is BlockReference))
                        {
                            AddCADEnt(id, acTrans, ref _AllPlant3DPartEnts, ent);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads the color of the layer with the given id into ec and returns true; any failure
        /// returns false and leaves ec as it was.
        /// </summary>
        private bool GetLayerColor(Transaction acTrans, ref Autodesk.AutoCAD.Colors.Color ec, ADB.ObjectId layerId)
        {
            try
            {
                Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)acTrans.GetObject(layerId, ADB.OpenMode.ForRead, false, true);

                // Get the layer color.
                ec = ltr.Color;

                return true;

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Works out the entity's display color. A ByLayer color is replaced by its layer's color;
        /// any other color method is read from the entity's own color value. If the layer cannot be
        /// read, the value of the ByLayer color itself is used.
        /// </summary>
        private void AddColor(Transaction acTrans, Entity acEnt, ref int red, ref int blue, ref int green)
        {
            Autodesk.AutoCAD.Colors.Color col = acEnt.Color;
            if (col.ColorMethod == Autodesk.AutoCAD.Colors.ColorMethod.ByLayer)
            {
                GetLayerColor(acTrans, ref col, acEnt.LayerId);
            }
            blue = col.ColorValue.B;
            red = col.ColorValue.R;
            green = col.ColorValue.G;
        }

        /// <summary>
        /// Describes one plain AutoCAD entity as a part, holding its DXF class name, resolved
        /// color, selected properties and layer. Each three-part key becomes a topic, checked only
        /// when the settings list has a checked entry of the same name.
        /// </summary>
        private void AddCADEnt(ADB.ObjectId id, Transaction acTrans, ref List<Plant3DPartData> _AllPlant3DPartEnts, Entity acEnt)
        {
            Plant3DPartData newPart = new Plant3DPartData();
            newPart.ObjectId = id;
            newPart.PnPClassName = id.ObjectClass.DxfName;
            newPart.IsPlant3d = false;
            newPart.IsStructural = false;
            int red1 = 255;
            int green1 = 255;
            int blue1 = 255;
            AddColor(acTrans, acEnt, ref red1, ref blue1, ref green1);
            newPart.Red = red1;
            newPart.Blue = blue1;
            newPart.Green = green1;

            List<Topic> propCol = new List<Topic>();
            foreach (var key in MDCIFCoutGV.PropKeys)
            {
                string[] keyValue = key.Split('=');
                // The same "name=value=parent" keys name plain AutoCAD properties. A topic is
                // checked only when a checked entry with the same name exists in the settings'
                // property list.
                if (keyValue.Length == 3)
                {
                    Topic topic = new Topic();
                    topic.Name = keyValue[0];
                    topic.Value = keyValue[1];
                    topic.IsChecked = false;
                    foreach(var p in this._CloudSettings.PropertyList)
                    {
                        if(topic.Name.Equals(p.Name) && p.IsChecked)
                        {
                            topic.IsChecked = true;
                            break;
                        }
                    }
                    propCol.Add(topic);
                }
            }


            // With an empty settings property list no entity properties are read, and only LAYER
            // is added below.
            if (this._CloudSettings.PropertyList.Count > 0)
            {
                GeneralUtils.SetAcadProp(ref newPart, acEnt, propCol);
            }




            newPart.PropNames.Add("LAYER");
            newPart.PropValues.Add(acEnt.Layer);


            _AllPlant3DPartEnts.Add(newPart);
        }


        /// <summary>
        /// Collects parts from the model space of a plain AutoCAD drawing. A top-level block
        /// reference is not itself a part: the entities of its definition are added instead, and
        /// block references nested inside it are walked by GetBlockrefEntities. Any other entity is
        /// added through AddCADEnt. Exceptions are not caught here, so they end the collection in
        /// SetAllEntIds.
        /// </summary>
        private void ProcessACAD(Transaction acTrans,  Database acCurDb, ref List<Plant3DPartData> _AllPlant3DPartEnts)
        {
            BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

            //Open the Block table record Model space for read
            BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                            OpenMode.ForRead) as BlockTableRecord;

            foreach (ADB.ObjectId id in acBlkTblRec)
            {

                if (!id.IsErased && !id.IsEffectivelyErased)
                {
                    Entity acEnt = acTrans.GetObject(id, OpenMode.ForRead, false, true) as Entity;

                    // The class is compared by its runtime class name, so only exact
                    // BlockReference objects take this branch; subclasses of BlockReference have
                    // other class names and go on to AddCADEnt.
                    if (id.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name)
                    {
                        BlockReference bl = acEnt as BlockReference;

                        BlockTableRecord acBlkTblRec2 = acTrans.GetObject(bl.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

                        

                        foreach (ADB.ObjectId subId in acBlkTblRec2)
                        {
                            // Unlike the top level, only effectively-erased children are skipped
                            // here.
                            if (subId.IsEffectivelyErased)
                            {
                                continue;
                            }
                            Entity subEnt = acTrans.GetObject(subId, OpenMode.ForRead, false, true) as Entity;
                            if (subEnt == null)
                            {
                                continue;
                            }
                            if (subId.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name)
                            {

                                BlockReference bl2 = subEnt as BlockReference;
                               GetBlockrefEntities(bl2, acTrans, ref _AllPlant3DPartEnts);
                                continue;
                            }
                            AddCADEnt(subId, acTrans, ref _AllPlant3DPartEnts, subEnt);
                        }
                        continue;
                    }
                    AddCADEnt(id, acTrans, ref _AllPlant3DPartEnts, acEnt);
                }
            }
        }

        /// <summary>
        /// Fills the part list for one drawing inside a single transaction that is only read from
        /// and is disposed without a commit. Plant 3D sources go through AddToPlantParts using the
        /// drawing's data links. If that fails at any point, the drawing is processed again as
        /// plain AutoCAD in the same transaction, and the parts added before the failure remain in
        /// the list. Any other exception is reported to the command line and leaves the list as far
        /// as it had got.
        /// </summary>
        private void SetAllEntIds(Database acCurDb, ref List<Plant3DPartData> _AllPlant3DPartEnts)
        {
            try
            {
                using (Transaction transaction1 = acCurDb.TransactionManager.StartTransaction())
                {
                    // Try processing the file as a Plant 3D file
                    if (_CloudSettings.m_SourceProgram == ProgramNames.PLANT3D)
                    {
                        try
                        {
                            DataLinksManager dbm = DataLinksManager.GetManager(acCurDb);

                            BlockTable acBlkTbl = (BlockTable)transaction1.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                            foreach (ObjectId id in (BlockTableRecord)transaction1.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                            {
                                if (!id.IsErased && !id.IsEffectivelyErased)
                                {
                                    Entity acEnt = transaction1.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                                    AddToPlantParts(dbm, id, ref _AllPlant3DPartEnts, transaction1, acEnt);

                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // The message is written before reprocessing, so the command line
                            // shows which path was taken for this drawing.
                            MDCIFCoutGV.WriteToCommand("\nProcessing NON-PLANT3D Drawing.... ");
                            this.ProcessACAD(transaction1, acCurDb, ref _AllPlant3DPartEnts);
                        }
                    }
                    else // Process as a regular AutoCAD file
                    {
                        this.ProcessACAD(transaction1, acCurDb, ref _AllPlant3DPartEnts);
                    }
                }
            }
            catch (System.Exception exf)
            {
                MDCIFCoutGV.WriteToCommand("\nError-2 " + exf.Message);
            }
        }


        /// <summary>
        /// Plant 3D parts are all exploded in the same way, whether or not they are pipes. mgExplode
        /// is shared by every part and is disposed by ProgressAllObjectIds.
        /// </summary>
        private void AddToShapes(
            MgExplodedSolids mgExplode,
            Plant3DPartData plnt,
            ADB.ObjectId id
            )
        {
            {
              
                if (plnt.ExtendedType.ToUpper().Equals("PIPE"))
                {
                    this.ExplodeInDBX(mgExplode, plnt, id);
                }
                else
                {
                        this.ExplodeInDBX(mgExplode, plnt, id);
                }
                return;

            }


        }

        
        /// <summary>
        /// Merges all non-empty groups into one brep colored from plnt and adds it once. iadded is
        /// reset to 0 and then counts the groups used, and the brep is added only when that count
        /// is above 0, so an entity with no records adds nothing. The record count is added to the
        /// icount field rather than to a parameter.
        /// </summary>
        private void AddCombinedEnts(ref int iadded, StringCollection entNames, Plant3DPartData plnt,
            List<List<StringCollection>> objData5, ADB.ObjectId id)
        {
            iadded = 0;
            BrepSimpleClone brep = new BrepSimpleClone();
            foreach (List<StringCollection> objData1 in objData5)
            {
                if (objData1.Count == 0)
                {
                    continue;
                }
                brep.iEllipCylinder = this.iEllipCylinder;
                brep.entNames = entNames;
                brep._plnt = plnt;
                AddToAllBreps(objData1, ref brep);
                iadded++;

                icount +=  objData1.Count;

            }
            if (iadded > 0)
            {
                brep.RED = plnt.Red;
                brep.GREEN = plnt.Green;
                brep.BLUE = plnt.Blue;

                plnt.StructuralName = id.ObjectClass.DxfName;
                _AllBreps.Add(brep);
                
            }
        }

       

        /// <summary>
        /// Gives each non-empty group its own brep through AddOneEnt. All of those breps share
        /// plnt, and the icount field is passed along to collect the record count.
        /// </summary>
        private void AddMultipleEnts(List<List<StringCollection>> objData5,
            StringCollection entNames, Plant3DPartData plnt, ADB.ObjectId id, ref int iadded)
        {
            foreach (List<StringCollection> objData1 in objData5)
            {
                if (objData1.Count == 0)
                {
                    continue;
                }

                AddOneEnt(objData1, entNames, plnt, ref icount, id, ref iadded);
                continue;
            }
        }

        /// <summary>
        /// Parses one insulation group into a separate brep flagged as insulation. It takes the
        /// global insulation color unless UsePipeColor is set, and the brep is added even when no
        /// record parsed.
        /// </summary>
        private void AddInsulation(Plant3DPartData plnt, List<StringCollection> objData1)
        {
            BrepSimpleClone brep = new BrepSimpleClone();
            // plnt is attached before parsing because AddTorus reads its ExtendedType.
            brep._plnt = plnt;
            brep._IsInsulation = true;

            if (MDCIFCoutGV.UsePipeColor == false)
            {
                brep.RED = MDCIFCoutGV.R;
                brep.GREEN = MDCIFCoutGV.G;
                brep.BLUE = MDCIFCoutGV.B;
            }
            else
            {
                brep.RED = plnt.Red;
                brep.GREEN = plnt.Green;
                brep.BLUE = plnt.Blue;
            }


            AddToAllBreps(objData1, ref brep);

            _AllBreps.Add(brep);
        }

        /// <summary>
        /// Explodes one Plant 3D part. A pipe's records are its wall and insulation cylinders and
        /// go to DoPipe. For other parts the groups the exploder lists in _insulationIndices become
        /// insulation breps (when insulation export is on), and the rest form one brep.
        /// </summary>
        private void ExplodeInDBX(MgExplodedSolids mgExplode, Plant3DPartData plnt, ADB.ObjectId id)
        {
            // These locals hide the fields of the same names; they receive ExplodeSolid's output
            // by ref for this part only.
            StringCollection entNames = new StringCollection();
            StringCollection entNamesSub = new StringCollection();
            // A fresh list for each part, so indices from an earlier part cannot carry over into
            // this one.
            _insulationIndices = new List<int>();
            mgExplode.ExplodeSolid(id, MDCIFCoutGV.UnitMultiplier, plnt.PnPClassName,
                    MDCIFCoutGV.MaxNumber, MDCIFCoutGV._MinArea, ref entNames, MDCIFCoutGV.m_bExportMesh, _bIncludeAcadEntities, MDCIFCoutGV.ImportingProgram, MDCIFCoutGV._ExplodeBlocksCheck, plnt.IsBlock, plnt.Mat.Translation, ref entNamesSub, MDCIFCoutGV.ExportNestedEntities, MDCIFCoutGV._HatchPatternOptions,
                    plnt.InsulationDiameter,
                    ref _insulationIndices);

            List<List<StringCollection>> objData5 = new List<List<StringCollection>>();
            // Each inner list is one exploded group of records, and _insulationIndices refer to
            // positions in this outer list.
            mgExplode.ConvertFromMgdClass5(ref objData5);

            if (plnt.ExtendedType.ToUpper().Equals("PIPE"))
            {
                // Groups are flattened into a single list of records, so a pipe exploded into two
                // single-record groups reaches DoPipe as two records.
                this.DoPipe(objData5.SelectMany(o => o).ToList(), entNames, plnt);
                return;
            }

            List<List<StringCollection>> objData7 = new List<List<StringCollection>>();
            // Example: three groups with _insulationIndices of {1} and insulation export on give
            // one insulation brep from group 1 and one combined brep from groups 0 and 2. With
            // insulation export off, group 1 is dropped.
            for (int i = 0; i < objData5.Count; i++)
            {
                if (!_insulationIndices.Contains(i))
                    objData7.Add(objData5[i]);
                else if (MDCIFCoutGV.AddInsulation)
                    this.AddInsulation(plnt, objData5[i]);
            }
            var iadded = 0;
            this.AddCombinedEnts(ref iadded, entNames, plnt, objData7, id);
        }

        /// <summary>
        /// Explodes one plain AutoCAD part and decides how its groups become breps. With nested
        /// export on and one name per group, named sub-blocks that match an XDATA entry each become
        /// their own part and brep, and the remaining groups are merged into one brep. If the names
        /// and the XDATA do not line up that way, each group gets its own brep. If nested export is
        /// off or the counts differ, all groups are merged into one.
        /// </summary>
        private void AddToShapesACAD(MgExplodedSolids mgExplode, Plant3DPartData plnt,
            ADB.ObjectId id
            )
        {
            {
                //explode a block into objects and push the created objects to an array of strings
                bool m_bExportMesh = MDCIFCoutGV.m_bExportMesh;
                StringCollection entNames = new StringCollection();
                StringCollection entNamesSub = new StringCollection();

                mgExplode.ExplodeSolid(id, MDCIFCoutGV.UnitMultiplier, plnt.PnPClassName,
                        MDCIFCoutGV.MaxNumber, MDCIFCoutGV._MinArea, ref entNames, m_bExportMesh, _bIncludeAcadEntities, MDCIFCoutGV.ImportingProgram, MDCIFCoutGV._ExplodeBlocksCheck, plnt.IsBlock, plnt.Mat.Translation, ref entNamesSub, MDCIFCoutGV.ExportNestedEntities, MDCIFCoutGV._HatchPatternOptions,
                        plnt.InsulationDiameter,
                        ref _insulationIndices);

                List<List<StringCollection>> objData5 = new List<List<StringCollection>>();
                mgExplode.ConvertFromMgdClass5(ref objData5);


                var iadded = 0;
                bool ok = false;
                // Names can be paired with groups only when entNames holds exactly one name per
                // group.
                if (objData5.Count == entNames.Count && MDCIFCoutGV.ExportNestedEntities == true)
                {
                    StringCollection names = this.RemoveAnonymousBlocks(entNamesSub);
                        if (names.Count > 0 && plnt.XDATAListCol.Count > 0)
                    {
                            // Names are paired with groups by position, so this count check keeps
                            // icnt a valid index into objData5.
                            if (names.Count == objData5.Count) // Does it have attributes with subblocks?
                        {
                                List<int> indices = new List<int>();
                           
                            List<int> indices2 = new List<int>();

                            ok = false;
                            List<XDATAList> cols = new List<XDATAList>();

                            var icnt = 0;
                            foreach (string name in names)
                            {
                                ok = false;
                                // The first XDATA entry whose BlockName equals the name is used.
                                // Example: names [A, B, C] with XDATA only for B give B its own
                                // part, while A and C go into the merged brep.
                                foreach (XDATAList sup in plnt.XDATAListCol)
                                {
                                    if(name.Equals(sup.BlockName))
                                    {
                                        ok = true;
                                        cols.Add(sup);
                                            indices.Add(icnt);
                                        break;
                                    }
                                   
                                }
                                if (!ok)
                                {
                                    indices2.Add(icnt);
                                    
                                }
                                icnt++;
                            }

                            for (int i = 0; i < indices.Count; i++)
                            {
                                Plant3DPartData newPart = new Plant3DPartData();
                                // SetNewPart names the sub-part from its XDATA and copies the
                                // parent's color.
                                this.SetNewPart(cols[i], ref newPart, plnt);
                                this.AddOneEnt(objData5[indices[i]], entNames, newPart, ref icount, id, ref iadded);


                            }
                            Plant3DPartData newPart2 = new Plant3DPartData();
                            List<List<StringCollection>> objData7 = new List<List<StringCollection>>();
                            for (int i = 0; i < indices2.Count; i++)
                            {

                                objData7.Add(objData5[indices2[i]]);
                                // Set on every pass with the same result: the DXF class name,
                                // replaced by the parent's PnPClassName property when the parent
                                // has one.
                                newPart2.PnPClassName = id.ObjectClass.DxfName;
                                for (int j = 0; j < plnt.PropNames.Count; j++)
                                {
                                    if (plnt.PropNames[j].Equals("PnPClassName"))
                                    {
                                        newPart2.PnPClassName = plnt.PropValues[j];
                                        break;
                                    }
                                }
                                // The merged part takes the parent's property name and value
                                // collections.
                                newPart2.PropNames = plnt.PropNames;
                                newPart2.PropValues = plnt.PropValues;

                            }
                            if (objData7.Count > 0)
                            {
                                // The merged groups also count into iadded, which AddCombinedEnts
                                // resets first.
                                this.AddCombinedEnts(ref iadded, entNames, newPart2, objData7,id);
                            }
                            return;

                            
                        }
                        else
                            {
                                // The names and groups do not pair up, so each group becomes its
                                // own brep under the parent part.
                                this.AddMultipleEnts(objData5, entNames, plnt, id, ref iadded);
                                return;
                        }
                    }
                    else
                    {
                        // There are no named sub-blocks or no XDATA, so each group becomes its own
                        // brep under the parent part.
                        this.AddMultipleEnts(objData5, entNames, plnt, id, ref iadded);
                            return;

                        }

                        

                }
                else
                {
                    // The counts differ or nested export is off, so every group is merged into one
                    // brep.
                    this.AddCombinedEnts(ref iadded, entNames, plnt, objData5, id);
                }

                

            }




        }

        
        /// <summary>
        /// Runs the whole export on the worker thread. For each non-null drawing it collects the
        /// parts, skips erased, invalid and non-geometric ones, explodes each remaining part into
        /// breps and reports progress. It writes one IFC file per drawing or, when CombineFiles is
        /// set, a single file after all drawings. An exception in one entity only skips that
        /// entity; any other exception ends the run silently and leaves bAllDone as it was.
        /// </summary>
        private void ProgressAllObjectIds()
        {
           
            
            try
            {
                
                // One exploder instance serves every drawing and entity. The document lock taken
                // below is released by UnlockDocument at the end of a normal run, and otherwise
                // when the using block disposes the exploder.
                using (MgExplodedSolids mgExplode = new MgExplodedSolids())
                {
                    // Created once per run; when files are combined, the breps from every drawing
                    // accumulate here.
                    this._AllBreps = new List<BrepSimpleClone>();
                    //Lock the current drawing
                    mgExplode.LockDocument();

                    icount = 0;
                    // Drawings run in list order, and the label, file name and output path follow
                    // the drawing being processed.
                    foreach (DatabaseIds ids in MDCIFCoutGV._databaseIds)
                    {
                        // A null database adds nothing, as in the constructor's count.
                        if (ids.db == null)
                        {
                            continue;
                        }
                        this._filename = Path.GetFileNameWithoutExtension(ids.db.Filename);

                        var name = Path.GetFileNameWithoutExtension(ids.FileExport.FullPath) + ".ifc";
                        // The output is named after the export entry's file, with ".ifc" added,
                        // inside the entry's IFC folder (the drawing's own or the configured one).
                        // An existing file of that name is the target again on every run.
                        this.FilePath = Path.Combine(ids.FileExport.IFCoutFilePath, name);
                        List<Plant3DPartData> _AllPlant3DPartEnts = new List<Plant3DPartData>();
                        this.SetAllEntIds(ids.db, ref _AllPlant3DPartEnts);
                        // The collected parts are also kept on the DatabaseIds entry.
                        ids._AllPlant3DPartEnts = _AllPlant3DPartEnts;
                        // A cancellation seen here returns before any exploding, so no file is
                        // written for this drawing.
                        if (this.CancellationPending)
                        {
                            return;
                        }
                        foreach (Plant3DPartData entData in ids._AllPlant3DPartEnts)
                        {

                            try
                            {
                                ADB.ObjectId id = entData.ObjectId;
                                // Erased or null ids are still processed when IsWellBehaved is
                                // true; the next check then requires the id to be valid and
                                // resident.
                                if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
                                {
                                    if (!id.IsWellBehaved)
                                        continue;
                                }
                                if (!id.IsValid || !id.IsResident)
                                {
                                    continue;
                                }

                                // Viewports, points, dimensions, helixes, attribute definitions
                                // and leaders are never exported. Dimension, AcDbHelix and
                                // AcDbAttributeDefinition are matched by substring and the others
                                // exactly.
                                if (id.ObjectClass.Name.Equals("AcDbViewport")
                                    || entData.PnPClassName.Equals("POINT")
                                    || id.ObjectClass.Name.Equals("AcDbPoint")
                                    || id.ObjectClass.Name.Contains("Dimension")
                                    || id.ObjectClass.Name.Contains("AcDbHelix")
                                    || id.ObjectClass.Name.Contains("AcDbAttributeDefinition")
                                    || id.ObjectClass.Name.Equals("AcDbLeader"))
                                {
                                    continue;
                                }

                                if (this.CancellationPending)
                                {
                                    // A cancellation in the middle of a drawing discards the breps
                                    // gathered so far and empties the shared database list.
                                    this._AllBreps.Clear();
                                    MDCIFCoutGV._databaseIds.Clear();
                                    return;
                                }

                                bool bFilterOK = true;
                                // The filter compares class names exactly; when it is off or its
                                // list is empty, every remaining part passes.
                                if (m_bManual && m_entityfilter.Count > 0)
                                {
                                    bFilterOK = false;
                                    foreach (string ename in m_entityfilter)
                                    {
                                        if (ename.Equals(entData.PnPClassName))
                                        {
                                            bFilterOK = true;
                                            break;
                                        }
                                    }
                                }

                                if (!bFilterOK)
                                {
                                    continue;
                                }

                                // Zeroed for each entity so the label shows only this entity's
                                // record count.
                                icount = 0;
                                // The source program in the settings, not the content of the
                                // drawing, chooses between the Plant 3D path and the AutoCAD path.
                                if (this._CloudSettings.m_SourceProgram == ProgramNames.PLANT3D)
                                    this.AddToShapes(mgExplode, entData, id);
                                else
                                {
                                    if (id.ObjectClass.Name.Equals("AcDbHatch"))
                                    {
                                        entData.ExtendedType = "HATCH";
                                    }
                                    this.AddToShapesACAD(mgExplode, entData, id);
                                }

                                this._name = id.ObjectClass.DxfName + " # " + "Faces= " + this.icount.ToString();
                                this.PnPClassName = entData.PnPClassName;

                                // Reported after each processed entity; entities that are skipped
                                // or fail do not advance the bar.
                                worker.ReportProgress(iCounter);
                                iCounter++;
                            }
                            catch (System.Exception)
                            {
                                continue;
                            }
                        }

                        // Per-drawing output: this drawing's file is written and the brep list
                        // starts empty for the next drawing. A blank FilePath skips writing.
                        if (!_CloudSettings.CombineFiles && this.FilePath.Trim().Length > 0)
                        {
                            

                            GenerateIFC(_isquazi);
                            this._AllBreps = new List<BrepSimpleClone>();
                            this.bIFCCreation = false;
                        }
                    }
                    // Combined output: one file holding every drawing's breps, written at the path
                    // set for the last drawing processed.
                    if (_CloudSettings.CombineFiles && this.FilePath.Trim().Length > 0)
                    {
                        GenerateIFC(_isquazi);
                        
                        this.bIFCCreation = false;
                    }

                    //Unlock the current drawing
                    mgExplode.UnlockDocument();

                }
            }
            catch
            {
                return;
            }

        }

        private double RoundCoord(double d)
        {
            // Rounds to RoundVal (five) decimals. For example, 12.3456789 becomes 12.34568.
            return Math.Round(d, MDCIFCoutGV.RoundVal);
        }


        /// <summary>
        /// Append to the allPoints
        /// </summary>
        private void AppendToAllPoints(ref List<Autodesk.AutoCAD.Geometry.Point3d> raw)
        {
            // Collects rounded points from the tessellated faces, line curves, plane outlines and
            // cylinder ends of every brep, in that order for each brep. Other curve and surface
            // kinds add nothing, and duplicate points are kept.
            foreach (BrepSimpleClone brep in this._AllBreps)
            {
                foreach (IFCTessellate tessellate in brep._tesselates)
                {
                    foreach (List<Autodesk.AutoCAD.Geometry.Point3d> coll in tessellate._AllPoints)
                    {
                        foreach (Autodesk.AutoCAD.Geometry.Point3d pt in coll)
                        {
                            raw.Add(new Autodesk.AutoCAD.Geometry.Point3d(RoundCoord(pt.X), RoundCoord(pt.Y), RoundCoord(pt.Z)));
                        }
                    }
                }
                foreach (var c in brep._curves)
                {
                    if (c is CELine)
                    {
                        CELine ln = (CELine)c;
                        Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d(ln.StartPt.x, ln.StartPt.y, ln.StartPt.z);
                        raw.Add(new Autodesk.AutoCAD.Geometry.Point3d(RoundCoord(pt.X), RoundCoord(pt.Y), RoundCoord(pt.Z)));

                        pt = new Autodesk.AutoCAD.Geometry.Point3d(ln.EndPt.x, ln.EndPt.y, ln.EndPt.z);
                        raw.Add(new Autodesk.AutoCAD.Geometry.Point3d(RoundCoord(pt.X), RoundCoord(pt.Y), RoundCoord(pt.Z)));
                    }
                }
                foreach (var plane in brep._planes)
                {
                    foreach (var pxyz in plane._points)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d(pxyz.x, pxyz.y, pxyz.z);
                        raw.Add(new Autodesk.AutoCAD.Geometry.Point3d(RoundCoord(pt.X), RoundCoord(pt.Y), RoundCoord(pt.Z)));
                    }
                }
                foreach (var cyl in brep._cylinders)
                {
                    Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d(cyl.startPt.X, cyl.startPt.Y, cyl.startPt.Z);
                    raw.Add(new Autodesk.AutoCAD.Geometry.Point3d(RoundCoord(pt.X), RoundCoord(pt.Y), RoundCoord(pt.Z)));
                    pt = new Autodesk.AutoCAD.Geometry.Point3d(cyl.endPt.X, cyl.endPt.Y, cyl.endPt.Z);
                    raw.Add(new Autodesk.AutoCAD.Geometry.Point3d(RoundCoord(pt.X), RoundCoord(pt.Y), RoundCoord(pt.Z)));
                }
            }
        }
        /// <summary>
        /// Writes _AllBreps to FilePath through an IFCoutCommon.EntryPoint. The writer is first
        /// given the brep count and export options. It then receives every rounded point from
        /// AppendToAllPoints in one call, before each brep is sent on its own. A brep that throws
        /// is skipped so the rest still export.
        /// </summary>
        private void GenerateIFC(bool isQuazi)
        {
            try
            {
                // IFC4 is used unless _releaseVersion names one of the two older releases.
                IFCoutCommon.IFCVersion version = IFCoutCommon.IFCVersion.IFC4;
                if (_releaseVersion == ReleaseVersion.IFC2x3_TC1)
                {
                    version = IFCoutCommon.IFCVersion.IFC2x3;
                }
                else if (_releaseVersion == ReleaseVersion.IFC2x2)
                {
                    version = IFCoutCommon.IFCVersion.IFC2x2;
                }
                // FilePath here is this drawing's output or, when files are combined, the output
                // set for the last drawing.
                IFCoutCommon.EntryPoint p = new IFCoutCommon.EntryPoint(0, this.FilePath, version, MDCIFCoutGV.m_bShowColor);
                int icnt = 0;
                p.SetNumOFEntities(this._AllBreps.Count);
                p.SetExportLayer(MDCIFCoutGV.ExportLayer);
                p.SetExportedPropertyMode(IFCoutCommon.ExportedPropertyMode.PSET_WITH_REVITALISTID);
                p.SetExportWithValueOnly(MDCIFCoutGV._bExportWithValueOnly);
                List<Autodesk.AutoCAD.Geometry.Point3d> raw = new List<Autodesk.AutoCAD.Geometry.Point3d>();
                this.AppendToAllPoints(ref raw);
                List<IFCoutCommon.Point3D> outs = new List<IFCoutCommon.Point3D>();
                foreach (var pt in raw)
                {
                    outs.Add(new IFCoutCommon.Point3D(pt.X, pt.Y, pt.Z));
                }
                p.GenerateIFCModelAll(outs, isQuazi);
                foreach (BrepSimpleClone brep in this._AllBreps)
                {
                    // Cancelling here returns before the file is created, so nothing is written
                    // and bAllDone stays false.
                    if (this.CancellationPending)
                    {
                        MDCIFCoutGV._databaseIds.Clear();
                        return;
                    }
                    try
                    {
                        p.GenerateIFCModel((IFCoutCommon.BrepSimpleClone)brep, isQuazi);
                    }
                    catch
                    {

                    }

                    icnt++;
                    this.bIFCCreation = true;
                    // From the first brep on, progress reports switch to the export label and
                    // count the breps sent for this file.
                    worker.ReportProgress(icnt);
                }

                // A false result is reported to the command line with the writer's message, and
                // the method still goes on to mark the run done.
                if (!p.CreateTheIFCFile())
                {
                    MDCIFCoutGV.WriteToCommand("Failed to create IFC File : " + this.FilePath + " ERROR: " + p.csMessage);
                }

                // Set once the file was written or its failure reported. Worker_RunWorkerCompleted
                // closes the window and writes the log only when this is true.
                this.bAllDone = true;
            }
            catch (System.Exception e)
            {
                // An exception here leaves bAllDone unchanged, so the window stays open unless an
                // earlier file completed.
                MDCIFCoutGV.WriteToCommand("Failed to create IFC File : " + this.FilePath + " ERROR: " + e.Message);
            }
        }
    }
}
