/*
 * Exports the drawings listed in MDCIFCoutGV to IFC files from a progress window, with the work
 * done on a BackgroundWorker. The constructor opens each drawing once to total its approximate
 * object count for the progress bar. Once the window renders, the worker runs
 * ProcessAllFilesWithColor, which opens each drawing and walks model space through SetAllEntIds
 * and ProcessEntity, turning entities into BrepSimpleClone objects. Structural entities take
 * geometry from model bodies via AddOneModelBody; others are exploded into keyword records that
 * AddToAllBreps parses. GenerateIFC writes one file per drawing or one combined file, while worker
 * and UI share counters, the current file name and a cancellation flag.
 */
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.Modeler;
using Autodesk.AdvanceSteel.CADAccess;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ASGeometry=Autodesk.AdvanceSteel.Geometry;
using IFCoutCommon;
using Autodesk.AdvanceSteel.DocumentManagement;
using System.Windows.Documents;
using Autodesk.AutoCAD.Colors;

namespace IFCout_Cloud_AS
{
    /// <summary>
    /// Interaction logic for FileProcessorViewAs.xaml
    /// </summary>
    public partial class FileProcessorViewAs : Window
    {
        /// <summary>
        /// Created in the constructor, but its handlers are attached and it is started only in
        /// Window_ContentRendered.
        /// </summary>
        BackgroundWorker worker;
        /// <summary>
        /// Approximate object total. The constructor sums ApproxNumObjects over all drawings and
        /// sets the progress bar maximum from it. ProcessAllFilesWithColor later overwrites it per
        /// drawing, which changes only the label's denominator, not the bar maximum.
        /// </summary>
        int _iCount = 0;
        /// <summary>
        /// Started in the constructor, so the time shown at the end includes the counting pass that
        /// opens every drawing before the export begins.
        /// </summary>
        Stopwatch watch;
        /// <summary>
        /// Bound as the window's DataContext.
        /// </summary>
        private List<ResultData> _ResultDataCol = new List<ResultData>();
        /// <summary>
        /// One entry per export file, shown in DrawingBox with the full path and the file name
        /// without extension.
        /// </summary>
        List<DrawingPath> DrawingList;
        /// <summary>
        /// Output IFC file name of the drawing being processed. It is written on the worker thread
        /// and read by worker_ProgressChanged on the UI thread for the progress label.
        /// </summary>
        string _name = "";
        /// <summary>
        /// Label of the last structural entity, built from jcnt, a dash and the class name with
        /// "AST" removed, and passed as UserState to ReportProgress.
        /// </summary>
        string PnPClassName = "";
        /// <summary>
        /// Set by the Cancel button after confirmation. The worker reads it before each drawing and
        /// before processing each model-space entity, and stops at the next such check.
        /// </summary>
        bool CancellationPending;
        /// <summary>
        /// Set when the worker stops on cancellation, and again in the completion handler.
        /// </summary>
        bool _bDone;
        /// <summary>
        /// Set once ProcessAllFilesWithColor leaves its drawing loop, whether cancelled or not. The
        /// completion handler then closes the window by itself.
        /// </summary>
        bool bAllDone = false;
        bool TesselateHoles = true;
        /// <summary>
        /// Reset to zero at the start of each drawing and shown as the component count in the
        /// completion label.
        /// </summary>
        int j;
        bool HolesWasTesselated = false;
        /// <summary>
        /// Running count of structural entities across all drawings, starting at 1. It is the value
        /// passed to ReportProgress and the number prefixed to each result label.
        /// </summary>
        int jcnt = 1;
        /// <summary>
        /// Receives, through GenerateIFC, the entity count reported by the IFC writer after a file
        /// is written.
        /// </summary>
        int iCount = 0;
        public FileProcessorViewAs() {
            InitializeComponent();
            // The window binds to the result collection; the drawing list box gets its own
            // ItemsSource below.
            this.DataContext = this._ResultDataCol;
            Icon = MDCIFCoutGV.GetEmbeddedImage("IFCout_Cloud_AS.ifcoutcld.ico");
            DrawingBox.ItemsSource = null;
            DrawingList = new List<DrawingPath>();
            // Example: an entry whose FullPath ends in Tower.dwg becomes a DrawingPath with Name
            // "Tower" and the full path kept in Path.
            foreach (ExportFileData fileData in MDCIFCoutGV.FileExportDataCol) {
                string pathString = Path.GetFileNameWithoutExtension(fileData.FullPath);
                DrawingPath path = new DrawingPath();
                path.Path = fileData.FullPath;
                path.Name = pathString;
                DrawingList.Add(path);
            }
            DrawingBox.ItemsSource = DrawingList;
            watch = System.Diagnostics.Stopwatch.StartNew();
            // Counting pass. Each drawing is opened, registered with a document and locked only
            // long enough to read ApproxNumObjects, and the total becomes the progress bar
            // maximum. ProcessAllFilesWithColor repeats the same open, lock and release sequence
            // when exporting.
            foreach (DatabaseIds dbIds in MDCIFCoutGV._databaseIds)
            {
                Autodesk.AdvanceSteel.CADLink.Database.Database _db = null;
                try {
                    _db = Autodesk.AdvanceSteel.CADLink.Database.Database.CreateDatabase();
                    _db.Open(dbIds.FileName);
                    Autodesk.AdvanceSteel.DocumentManagement.Document acDoc = new Autodesk.AdvanceSteel.DocumentManagement.Document();
                    acDoc.registerDatabase(_db);
                    if (_db != null && acDoc != null) {
                        DocumentManager.LockDocument(acDoc);
                        // RXObject.Create wraps the native database pointer as an AutoCAD
                        // Database. The false argument means the wrapper does not delete the
                        // native object, which stays owned by _db and is freed by ReleaseDatabase
                        // below.
                        Autodesk.AutoCAD.DatabaseServices.Database acCurDb = (Autodesk.AutoCAD.DatabaseServices.Database) Autodesk.AutoCAD.Runtime.RXObject.Create(_db.Internal, false);
                        _iCount += (int)acCurDb.ApproxNumObjects;
                        DocumentManager.UnlockDocument(acDoc);
                        // Teardown runs in reverse order of setup: unlock, deregister, then
                        // release.
                        acDoc.deregisterDatabase(acDoc.CurrentDatabase);
                        _db.ReleaseDatabase();
                    }
                } catch (Exception exc) {
                    MDCIFCoutGV.WriteToCommand("Error reading drawing File: " + dbIds.FileName + " Error is " + exc.Message);
                    if (_db != null)
                        _db.ReleaseDatabase();
                }
            }
            // Example: three drawings of roughly 400, 250 and 350 objects give a maximum of 1000.
            // The progress value is jcnt, a count of exported structural entities, so the bar only
            // fills as far as that count reaches the total.
            ProgressBar.Maximum = _iCount;
            worker = new BackgroundWorker();
        }
       
        /// <summary>
        /// Runs on a thread-pool thread, and all reading and exporting happens inside this call.
        /// The UI is touched only through ReportProgress and the completion handler.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e) {
            ProcessAllFilesWithColor();
            return;
        }
        /// <summary>
        /// Starting the worker here, after the window has rendered, lets the progress controls
        /// appear before the export begins. WorkerReportsProgress is set first because
        /// ReportProgress throws when it is false.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e) {
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
   
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread, and ProgressPercentage carries jcnt rather than a percentage.
        /// Example: jcnt 57, _iCount 1200 and _name Tower.ifc give "Processing...  57 / 1200 Aprox.
        /// [ Tower.ifc ]". The UserState label, such as "57-PLATE", is added to ResultsBox and to
        /// the log lines.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            this.ProgressBar.Value = e.ProgressPercentage;
            this.TextLabel.Text = "Processing...  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString() + " Aprox. [ " + _name + " ]";
            this.ResultsBox.Items.Add(e.UserState);
            MDCIFCoutGV.LogFileLines.Add("\nExporting : " + e.UserState);
        }

        /// <summary>
        /// Runs on the UI thread when DoWork returns or throws. Elapsed time is shown in whole
        /// seconds by integer division, so 12,345 ms prints 12. The Cancel button becomes Close,
        /// and when bAllDone is set the window closes itself.
        /// </summary>
        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            watch.Stop();
            var elapsedMs = watch.ElapsedMilliseconds;

            this.CancelButton.Content = "Close";
            CancelButton.Foreground = Brushes.Black;
            this.ProgressBar.Value = 0;
            _bDone = true;
            this.TextLabel.Text = "Done Processing " + j.ToString() + " components in " + (elapsedMs/1000).ToString() + " seconds";
            this.TextLabel.Foreground = Brushes.Green;
            if(bAllDone)
                this.Close();
        }
        /// <summary>
        /// Serves as both Cancel and Close. Answering Yes sets the flag the worker polls and closes
        /// the window at once. Closing does not stop the BackgroundWorker, which ends at its next
        /// check of CancellationPending.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            MessageBoxResult dialogResult = MessageBox.Show("Are you sure you want to end export now?", "Close Confirmation", System.Windows.MessageBoxButton.YesNo);
            if (dialogResult == MessageBoxResult.Yes) {
                CancellationPending = true;
                this.Close();
            }
        }
        /// <summary>
        /// Converts one Advance Steel model body into flat planes. Exceptions are not caught here:
        /// the try around this call in ProcessEntity drops the whole brep if one occurs.
        /// </summary>
        private void AddOneModelBody(ModelBody modelbody, ref System.Collections.Generic.List<IFCFlatPlane> ifcPlanes, ref BrepSimpleClone brep) {
            // Poly-face bodies keep only the first three points of each face. All faces go into
            // one IFCFlatPlane, which is returned through ifcPlanes.
            if (modelbody.UsePolyFaces) {
                List<List<Autodesk.AutoCAD.Geometry.Point3d>> polyFaces = modelbody.PolyFaces;
                IFCFlatPlane pln = new IFCFlatPlane();
                // Each poly face must hold at least three points, or the indexing throws. Points
                // past the third are ignored, so a four-point face contributes only its first
                // three.
                for (int i = 0; i < polyFaces.Count; i++) {
                    for (int z = 0; z < 3; z++) {
                        Autodesk.AutoCAD.Geometry.Point3d lp = polyFaces[i][z];
                        // Coordinates are copied without scaling, unlike the record parsers, which
                        // pass values through GeneralUtils.MultBy.
                        Autodesk.AutoCAD.Geometry.Point3d p = new Autodesk.AutoCAD.Geometry.Point3d(lp.X, lp.Y, lp.Z);
                        pln._points.Add(new PointXYZ(p.X, p.Y, p.Z));
                    }
                    pln._surfaceType = SurfaceType.Plane;
                }
                // The single plane holds the points of all faces back to back, three per face, so
                // 10 faces give 30 points.
                ifcPlanes.Add(pln);
            } else {
                // Indexed branch: faces hold their contours as indices into the vertices array. A
                // null faces array adds nothing.
                ModelerBody.FaceInfo[] ainfo = modelbody.faces;
                Autodesk.AdvanceSteel.Geometry.Point3d[] _vertex = modelbody.vertices;
                if (ainfo != null) {
                    for (int i = 0; i < ainfo.Length; i++) {
                        IFCFlatPlane pln = new IFCFlatPlane();
                        ModelerBody.FaceInfo info = ainfo[i];
                        int[] outCntr = info.OuterContour;
                        // The inner scan resolves each contour index to its vertex and keeps
                        // contour order. An index outside the vertex array matches nothing and is
                        // dropped. Example: OuterContour [2,0,1] adds vertices[2], vertices[0] and
                        // vertices[1].
                        for (int j = 0; j < outCntr.Length; j++) {
                            for (int k = 0; k < _vertex.Length; k++) {
                                if (outCntr[j] == k) {
                                    Autodesk.AutoCAD.Geometry.Point3d p = new Autodesk.AutoCAD.Geometry.Point3d(_vertex[k].x, _vertex[k].y, _vertex[k].z);
                                    pln._points.Add(new PointXYZ(p.X, p.Y, p.Z));
                                }
                            }
                        }
                        pln._surfaceType = SurfaceType.Plane;
                        // Each inner contour becomes one hole list in _innerpoints, resolved the
                        // same way. A contour whose indices all miss yields an empty list, which
                        // is not added.
                        var sInn = info.InnerContours;
                        if (sInn != null) {
                            for (int m = 0; m < sInn.Length; m++) {
                                System.Collections.Generic.List<PointXYZ> lst = new System.Collections.Generic.List<PointXYZ>();
                                int[] inn = sInn[m];
                                for (int j = 0; j < inn.Length; j++) {
                                    for (int k = 0; k < _vertex.Length; k++) {
                                        if (inn[j] == k) {
                                            Autodesk.AutoCAD.Geometry.Point3d p = new Autodesk.AutoCAD.Geometry.Point3d(_vertex[k].x, _vertex[k].y, _vertex[k].z);
                                            lst.Add(new PointXYZ(p.X, p.Y, p.Z));
                                        }
                                    }
                                }
                                if (lst.Count > 0)
                                    pln._innerpoints.Add(lst);
                            }
                        }
                        // Faces in this branch go straight into brep. ifcPlanes stays empty, so for
                        // this body the caller leaves _planes and _Multiplanes as they are.
                        brep.AddToPlanes(pln);
                    }
                }
            }
        }
        /// <summary>
        /// Parses a comma-separated point and passes each coordinate through GeneralUtils.MultBy.
        /// "1,2,3" gives (MultBy(1), MultBy(2), MultBy(3)) and "4,5" gives (MultBy(4), MultBy(5),
        /// 0). "7" returns false and leaves pt unchanged. Four or more parts are read as a 2D point
        /// from the first two. Conversion errors are logged as Error-3 and return false.
        /// </summary>
        private bool GetPoint(string s, ref Autodesk.AutoCAD.Geometry.Point3d pt) {
            try {
                string[] ss = s.Split(',');
                if (ss.Length >= 2) {
                    double x = GeneralUtils.ConvertToDouble(ss[0]);
                    double y = GeneralUtils.ConvertToDouble(ss[1]);
                    if (ss.Length == 3) {
                        double z = GeneralUtils.ConvertToDouble(ss[2]);
                        pt = new Autodesk.AutoCAD.Geometry.Point3d(GeneralUtils.MultBy(x), GeneralUtils.MultBy(y), GeneralUtils.MultBy(z));
                        return true;
                    } else {
                        pt = new Autodesk.AutoCAD.Geometry.Point3d(GeneralUtils.MultBy(x), GeneralUtils.MultBy(y), 0);
                        return true;
                    }
                } else {
                    return false;
                }
            } catch (Exception exc) {
                MDCIFCoutGV.WriteToCommand("\nError-3 " + exc.Message);
                return false;
            }
        }
        /// <summary>
        /// Parses exactly three comma-separated components, without MultBy scaling, and normalizes
        /// the result, so "0,0,5" gives (0,0,1). Any other count, or a conversion error, returns
        /// false.
        /// </summary>
        private bool GetVector(string s, ref Autodesk.AutoCAD.Geometry.Vector3d pt) {
            try {
                string[] ss = s.Split(',');
                if (ss.Length == 3) {
                    double x = GeneralUtils.ConvertToDouble(ss[0]);
                    double y = GeneralUtils.ConvertToDouble(ss[1]);
                    double z = GeneralUtils.ConvertToDouble(ss[2]);
                    pt = new Autodesk.AutoCAD.Geometry.Vector3d(x, y, z);
                    pt = pt.GetNormal();
                    return true;
                } else
                    return false;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Parses a length-like value and scales it with GeneralUtils.MultBy; it is used for radii,
        /// offsets and heights. Any conversion error returns false.
        /// </summary>
        private bool GetDouble(string s, ref double d) {
            try {
                double dVal = GeneralUtils.ConvertToDouble(s);
                d = GeneralUtils.MultBy(dVal);
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// CIRCLE record: [1] center, [2] normal, [3] radius. Nothing is added unless all three
        /// parse.
        /// </summary>
        private void AddCircle(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                CECircle crcl = new CECircle();
                Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref ptCntr)) {
                    Autodesk.AutoCAD.Geometry.Vector3d ptNorm = new Autodesk.AutoCAD.Geometry.Vector3d();
                    if (GetVector(obj[2], ref ptNorm)) {
                        double radius = 0;
                        if (GetDouble(obj[3], ref radius)) {
                            crcl.Center = new PointXYZ(ptCntr.X, ptCntr.Y, ptCntr.Z);
                            crcl.Normal = new VectorXYZ(ptNorm.X, ptNorm.Y, ptNorm.Z);
                            crcl.Radius = radius;
                            brep._curves.Add(crcl);
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// LINE record: [1] start, [2] end, and both must parse.
        /// </summary>
        private void AddLine(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                CELine lin = new CELine();
                Autodesk.AutoCAD.Geometry.Point3d start = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d end = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref start) && GetPoint(obj[2], ref end)) {
                    lin.StartPt = new PointXYZ(start.X, start.Y, start.Z);
                    lin.EndPt = new PointXYZ(end.X, end.Y, end.Z);
                    brep._curves.Add(lin);
                }
            } catch {
            }
        }
        /// <summary>
        /// ARC record: [1] center stored as Pt1, [2] normal, [3] radius, [4] start point as Pt2,
        /// [5] end point as Pt3. The arc is added only when every field parses, and partly filled
        /// arcs are discarded.
        /// </summary>
        private void AddArc(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                CEArc arc3d = new CEArc();
                Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref ptCntr)) {
                    arc3d.Pt1 = new PointXYZ(ptCntr.X, ptCntr.Y, ptCntr.Z);
                    Autodesk.AutoCAD.Geometry.Vector3d ptNorm = new Autodesk.AutoCAD.Geometry.Vector3d();
                    if (GetVector(obj[2], ref ptNorm)) {
                        arc3d.Normal = new VectorXYZ(ptNorm.X, ptNorm.Y, ptNorm.Z);
                        double radius = 0;
                        if (GetDouble(obj[3], ref radius)) {
                            Autodesk.AutoCAD.Geometry.Point3d ptSt = new Autodesk.AutoCAD.Geometry.Point3d();
                            Autodesk.AutoCAD.Geometry.Point3d ptE = new Autodesk.AutoCAD.Geometry.Point3d();
                            if (GetPoint(obj[4], ref ptSt) && GetPoint(obj[5], ref ptE)) {
                                arc3d.Pt2 = new PointXYZ(ptSt.X, ptSt.Y, ptSt.Z);
                                arc3d.Pt3 = new PointXYZ(ptE.X, ptE.Y, ptE.Z);
                                arc3d.CalculatedRadius = radius;
                                brep._curves.Add(arc3d);
                            }
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// POLYLINE record: a run of segment groups after the keyword. A group is either LINE
        /// followed by two points, or ARC followed by center, normal, radius, start and end. Fields
        /// that start no group are stepped over one at a time, and a group too short for the
        /// remaining fields ends the loop.
        /// </summary>
        private void AddPolyline(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                for (int i = 1; i < obj.Count; i++) {
                    if (obj.Count <= i)
                        break;
                    string s = obj[i];
                    if (s.Equals("LINE")) {
                        if (obj.Count <= i + 2)
                            break;
                        CELine lin = new CELine();
                        Autodesk.AutoCAD.Geometry.Point3d start = new Autodesk.AutoCAD.Geometry.Point3d();
                        Autodesk.AutoCAD.Geometry.Point3d end = new Autodesk.AutoCAD.Geometry.Point3d();
                        if (GetPoint(obj[i + 1], ref start) && GetPoint(obj[i + 2], ref end)) {
                            lin.StartPt = new PointXYZ(start.X, start.Y, start.Z);
                            lin.EndPt = new PointXYZ(end.X, end.Y, end.Z);
                            brep._curves.Add(lin);
                        }
                        // Skips the two point fields; the loop increment then moves to the next
                        // keyword. Example: for [POLYLINE, LINE, p, p, ARC, c, n, r, s, e], i is 1
                        // for LINE, then 4 for ARC, then 10, which ends the loop.
                        i += 2;
                    } else if (s.Equals("ARC")) {
                        // An ARC group needs five fields after its keyword, so with i at 4 the
                        // record must hold at least 10 fields.
                        if (obj.Count <= i + 5)
                            break;
                        CEArc arc3d = new CEArc();

                        Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                        if (GetPoint(obj[i + 1], ref ptCntr)) {
                            arc3d.Pt1 = new PointXYZ(ptCntr.X, ptCntr.Y, ptCntr.Z);
                            Autodesk.AutoCAD.Geometry.Vector3d ptNorm = new Autodesk.AutoCAD.Geometry.Vector3d();
                            if (GetVector(obj[i + 2], ref ptNorm)) {
                                arc3d.Normal = new VectorXYZ(ptNorm.X, ptNorm.Y, ptNorm.Z);
                                double radius = 0;
                                if (GetDouble(obj[i + 3], ref radius)) {
                                    Autodesk.AutoCAD.Geometry.Point3d ptSt = new Autodesk.AutoCAD.Geometry.Point3d();
                                    Autodesk.AutoCAD.Geometry.Point3d ptE = new Autodesk.AutoCAD.Geometry.Point3d();
                                    if (GetPoint(obj[i + 4], ref ptSt) && GetPoint(obj[i + 5], ref ptE)) {
                                        arc3d.Pt2 = new PointXYZ(ptSt.X, ptSt.Y, ptSt.Z);
                                        arc3d.Pt3 = new PointXYZ(ptE.X, ptE.Y, ptE.Z);
                                        arc3d.CalculatedRadius = radius;
                                        brep._curves.Add(arc3d);
                                    }
                                }
                            }
                        }
                        i += 5;
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// 3DPOLYLINE record: every field after the keyword is a vertex, and each consecutive pair
        /// becomes a line. So n vertices give n-1 lines, with no closing segment. A pair with an
        /// unparsable vertex is skipped, which leaves a gap.
        /// </summary>
        private void Add3dPolyline(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                for (int i = 1; i < obj.Count - 1; i++) {
                    string st = obj[i];
                    string end = obj[i + 1];
                    CELine lin = new CELine();
                    Autodesk.AutoCAD.Geometry.Point3d start = new Autodesk.AutoCAD.Geometry.Point3d();
                    Autodesk.AutoCAD.Geometry.Point3d endpt = new Autodesk.AutoCAD.Geometry.Point3d();
                    if (GetPoint(st, ref start) && GetPoint(end, ref endpt)) {
                        lin.StartPt = new PointXYZ(start.X, start.Y, start.Z);
                        lin.EndPt = new PointXYZ(endpt.X, endpt.Y, endpt.Z);
                        brep._curves.Add(lin);
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// ELLIPSE record: [1] center, [2] normal, [3] major radius, [4] minor radius, [5] major
        /// axis direction, [6] minor axis direction. The axis directions are normalized by
        /// GetVector and stored as PointXYZ, while the radii are scaled.
        /// </summary>
        private void AddEllipse(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                CEEllipse elp = new CEEllipse();
                Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref ptCntr)) {
                    Autodesk.AutoCAD.Geometry.Vector3d ptNorm = new Autodesk.AutoCAD.Geometry.Vector3d();
                    if (GetVector(obj[2], ref ptNorm)) {
                        double major = 0;
                        double minor = 0;
                        if (GetDouble(obj[3], ref major) && GetDouble(obj[4], ref minor)) {
                            elp.Center = new PointXYZ(ptCntr.X, ptCntr.Y, ptCntr.Z);
                            elp.Normal = new VectorXYZ(ptNorm.X, ptNorm.Y, ptNorm.Z);
                            Autodesk.AutoCAD.Geometry.Vector3d maj = new Autodesk.AutoCAD.Geometry.Vector3d();
                            if (GetVector(obj[5], ref maj)) {
                                Autodesk.AutoCAD.Geometry.Vector3d min = new Autodesk.AutoCAD.Geometry.Vector3d();
                                if (GetVector(obj[6], ref min)) {
                                    elp.MajorAxis = new PointXYZ(maj.X, maj.Y, maj.Z);
                                    elp.MinorAxis = new PointXYZ(min.X, min.Y, min.Z);
                                    elp.MajorRadius = major;
                                    elp.MinorRadius = minor;
                                    brep._curves.Add(elp);
                                }
                            }
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// PLANE record: every field after the keyword is a boundary point, and unparsable fields
        /// are skipped. The plane is added even if no point parses, since only an exception keeps
        /// it from AddToPlanes.
        /// </summary>
        private void AddPlane(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCFlatPlane plane = new IFCFlatPlane();
                for (int i = 1; i < obj.Count; i++) {
                    Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d();
                    if (GetPoint(obj[i], ref pt)) {
                        plane._points.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                    }
                }
                plane._surfaceType = SurfaceType.Plane;
                brep.AddToPlanes(plane);
            } catch {
            }
        }
        /// <summary>
        /// Parses with Int32.TryParse under the current culture, so a value such as "1.0" fails.
        /// </summary>
        private bool GetInt(string s, ref int d) {
            try {
                int dVal;
                if (Int32.TryParse(s, out dVal)) {
                    d = dVal;
                    return true;
                } else
                    return false;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// SPHERE record: [1] center, [2] radius, [3] void flag, where 1 marks a void and any other
        /// integer a solid.
        /// </summary>
        private void AddSphere(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCSphere sp = new IFCSphere();
                Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref ptCntr)) {
                    sp.Center = ptCntr;
                    double rad = 0;
                    if (GetDouble(obj[2], ref rad)) {
                        sp.Radius = rad;
                        int bisVoid = 0;
                        if (GetInt(obj[3], ref bisVoid)) {
                            sp.bIsVoid = bisVoid == 1 ? true : false;
                            sp._surfaceType = SurfaceType.Sphere;
                            sp.Radius = rad;
                            sp.Center = ptCntr;
                            brep.AddToSpheres(sp);
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// CYLINDER record: [1] base point, [2] start offset, [3] end offset, [4] radius, [5] axis,
        /// [6] void flag (1 marks a void). Both ends lie along the unit axis measured from the base
        /// point.
        /// </summary>
        private void AddCylinder(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCCylinder cyl = new IFCCylinder();
                Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref ptCntr)) {
                    double sLen = 0;
                    if (GetDouble(obj[2], ref sLen)) {
                        double eLen = 0;
                        if (GetDouble(obj[3], ref eLen)) {
                            double rad = 0;
                            if (GetDouble(obj[4], ref rad)) {
                                Autodesk.AutoCAD.Geometry.Vector3d vec = new Autodesk.AutoCAD.Geometry.Vector3d();
                                if (GetVector(obj[5], ref vec)) {
                                    int bisVoid = 0;
                                    if (GetInt(obj[6], ref bisVoid)) {
                                        // Example: base (0,0,0), axis "0,0,10" normalized to
                                        // (0,0,1), and offsets that scale to 2 and 8 give startPt
                                        // (0,0,2) and endPt (0,0,8).
                                        cyl.startPt = ptCntr + (vec * sLen);
                                        cyl.endPt = ptCntr + (vec * eLen);
                                        cyl.Radius = rad;
                                        cyl.bIsVoid = bisVoid == 1 ? true : false;
                                        cyl._surfaceType = SurfaceType.Cylinder;
                                        brep.AddToCylinders(cyl);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// HALFCYLINDER record: [1]-[3] and [4]-[6] are two groups of three points, and [7] is the
        /// void flag. Only records whose flag is 0 are added; void half-cylinders are dropped.
        /// </summary>
        private void AddHalfCylinder(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCHalfCylinder hc = new IFCHalfCylinder();
                List<Autodesk.AutoCAD.Geometry.Curve3d> crvs = new System.Collections.Generic.List<Autodesk.AutoCAD.Geometry.Curve3d>();
                Autodesk.AutoCAD.Geometry.Point3d p1Cntr = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d p1St = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d p1End = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d p2Cntr = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d p2St = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d p2End = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref p1Cntr) && GetPoint(obj[2], ref p1St) && GetPoint(obj[3], ref p1End) && GetPoint(obj[4], ref p2Cntr) && GetPoint(obj[5], ref p2St) && GetPoint(obj[6], ref p2End)) {
                    int bisVoid = 0;
                    if (GetInt(obj[7], ref bisVoid)) {
                        if (bisVoid == 0) {
                            // The three-point CircularArc3d constructor builds the arc that passes
                            // through its arguments in order, from the first point to the third by
                            // way of the second.
                            Autodesk.AutoCAD.Geometry.CircularArc3d c3d1 = new Autodesk.AutoCAD.Geometry.CircularArc3d(p1Cntr, p1St, p1End);
                            Autodesk.AutoCAD.Geometry.CircularArc3d c3d2 = new Autodesk.AutoCAD.Geometry.CircularArc3d(p2Cntr, p2St, p2End);
                            hc._curves.Add(c3d1);
                            hc._curves.Add(c3d2);
                            hc._surfaceType = SurfaceType.HalfCylinder;
                            brep.AddToHalfCylinders(hc);
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// CONE record: [1] base center, [2] apex, [3] half angle (rounded, not scaled), [4] lower
        /// bound, [5] axis of symmetry, [6] reference axis, [7] length, [8] radius, [9] void flag
        /// where 1 marks a void. Fields are assigned as they parse, but the cone reaches brep only
        /// if all of them parse.
        /// </summary>
        private void AddCone(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCCone co = new IFCCone();
                Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref pt)) {
                    co.BaseCenter = pt;
                    Autodesk.AutoCAD.Geometry.Point3d apx = new Autodesk.AutoCAD.Geometry.Point3d();
                    if (GetPoint(obj[2], ref apx)) {
                        co.Apex = apx;
                        double halfAngle = 0;
                        if (GetDoubleNoScale(obj[3], ref halfAngle)) {
                            co.HalfAngle = halfAngle;
                            double ll = 0;
                            if (GetDouble(obj[4], ref ll)) {
                                co.LowerBound = ll;
                                Autodesk.AutoCAD.Geometry.Vector3d axSym = new Autodesk.AutoCAD.Geometry.Vector3d();
                                if (GetVector(obj[5], ref axSym)) {
                                    co.AxisOfSymmetry = axSym;
                                    Autodesk.AutoCAD.Geometry.Vector3d refaxSym = new Autodesk.AutoCAD.Geometry.Vector3d();
                                    if (GetVector(obj[6], ref refaxSym)) {
                                        co.ReferenceAxis = refaxSym;
                                        double len = 0;
                                        if (GetDouble(obj[7], ref len)) {
                                            double rad = 0;
                                            if (GetDouble(obj[8], ref rad)) {
                                                int bisVoid = 0;
                                                if (GetInt(obj[9], ref bisVoid)) {
                                                    co.bIsVoid = bisVoid==1 ? true : false;
                                                    co.Radius = rad;
                                                    co.Length = len;
                                                    double hgt = co.Apex.DistanceTo(co.BaseCenter);
                                                    co._surfaceType = SurfaceType.Cone;
                                                    brep.AddToCones(co);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// Like GetDouble but without MultBy: the value is rounded to MDCIFCoutGV.RoundVal decimals
        /// and used for angles. Example: with RoundVal 3, "0.785398" becomes 0.785.
        /// </summary>
        private bool GetDoubleNoScale(string s, ref double d) {
            try {
                double dVal = GeneralUtils.ConvertToDouble(s);
                d = Math.Round(dVal, MDCIFCoutGV.RoundVal);
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// TORUS record: [1] center, [2] start angle and [3] end angle (both rounded, not scaled),
        /// [4] major radius, [5] minor radius, [6] axis of symmetry, [7] reference axis, [8] lemon
        /// flag where any nonzero value sets IsLemon, [9] void flag.
        /// </summary>
        private void AddTorus(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCTorus to = new IFCTorus();
                Autodesk.AutoCAD.Geometry.Point3d ptCntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref ptCntr)) {
                    to.Center = ptCntr;
                    double startAngle = 0;
                    if (GetDoubleNoScale(obj[2], ref startAngle)) {
                        to.ds21 = startAngle;
                        double endAngle = 0;
                        if (GetDoubleNoScale(obj[3], ref endAngle)) {
                            to.ds22 = endAngle;
                            double major = 0;
                            if (GetDouble(obj[4], ref major)) {
                                to.MajorRadius = major;
                                double minor = 0;
                                if (GetDouble(obj[5], ref minor)) {
                                    to.MinorRadius = minor;
                                    Autodesk.AutoCAD.Geometry.Vector3d axofsym = new Autodesk.AutoCAD.Geometry.Vector3d();
                                    if (GetVector(obj[6], ref axofsym)) {
                                        to.AxisOfSymmetry = axofsym;
                                        Autodesk.AutoCAD.Geometry.Vector3d axofref = new Autodesk.AutoCAD.Geometry.Vector3d();
                                        if (GetVector(obj[7], ref axofref)) {
                                            int ilem = 0;
                                            if (GetInt(obj[8], ref ilem)) {
                                                int bisVoid = 0;
                                                if (GetInt(obj[9], ref bisVoid)) {
                                                    to.bIsVoid = bisVoid == 1 ? true : false;
                                                    to.IsLemon = ilem == 0 ? false : true;
                                                    to.ReferenceAxis = axofref;
                                                    to.FullTorus = true;
                                                    // FullTorus is cleared when the owning part's
                                                    // ExtendedType is ELBOW. This reads brep._plnt, so
                                                    // the part data must already be on the brep.
                                                    if (brep._plnt.ExtendedType.Equals("ELBOW")) {
                                                        to.FullTorus = false;
                                                    }
                                                    to._surfaceType = SurfaceType.Torus;
                                                    Autodesk.AutoCAD.Geometry.Vector3d curNorm = to.ReferenceAxis;
                                                    Autodesk.AutoCAD.Geometry.Vector3d symAxis = to.AxisOfSymmetry;
                                                    // Builds the major circle as an arc in the plane
                                                    // normal to the symmetry axis. It starts from the
                                                    // reference axis and runs between the two angles;
                                                    // its end points give the radial directions uvec and
                                                    // vvec.
                                                    Autodesk.AutoCAD.Geometry.CircularArc3d circ = new Autodesk.AutoCAD.Geometry.CircularArc3d(to.Center, symAxis, curNorm, to.MajorRadius, to.ds21, to.ds22);
                                                    Autodesk.AutoCAD.Geometry.Point3d pnt1 = circ.StartPoint;
                                                    Autodesk.AutoCAD.Geometry.Point3d pnt2 = circ.EndPoint;
                                                    Autodesk.AutoCAD.Geometry.Vector3d uvec = (pnt1 - to.Center).GetNormal();
                                                    Autodesk.AutoCAD.Geometry.Vector3d vvec = (pnt2 - to.Center).GetNormal();
                                                    // Angle takes the value read from obj[2], the same
                                                    // one stored in ds21.
                                                    to.Angle = startAngle;
                                                    brep.AddToToruses(to);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// ECCREDUCER record: [1] and [2] end centers, [3] and [4] their normals, [5] and [6]
        /// sizes, [7] void flag. It is stored as a half-cylinder marked _isReducer, and only
        /// records with flag 0 are added.
        /// </summary>
        private void AddEccReducer(StringCollection obj, ref BrepSimpleClone brep) {
            try {
                IFCHalfCylinder hc = new IFCHalfCylinder();
                hc._isReducer = true;
                List<Autodesk.AutoCAD.Geometry.Curve3d> crvs = new System.Collections.Generic.List<Autodesk.AutoCAD.Geometry.Curve3d>();
                Autodesk.AutoCAD.Geometry.Point3d p1Cntr = new Autodesk.AutoCAD.Geometry.Point3d();
                Autodesk.AutoCAD.Geometry.Point3d p2Cntr = new Autodesk.AutoCAD.Geometry.Point3d();
                if (GetPoint(obj[1], ref p1Cntr) && GetPoint(obj[2], ref p2Cntr)) {
                    Autodesk.AutoCAD.Geometry.Vector3d p1vec1 = new Autodesk.AutoCAD.Geometry.Vector3d();
                    Autodesk.AutoCAD.Geometry.Vector3d p2vec1 = new Autodesk.AutoCAD.Geometry.Vector3d();
                    if (GetVector(obj[3], ref p1vec1) && GetVector(obj[4], ref p2vec1)) {
                        double dia1 = 0;
                        double dia2 = 0;
                        if (GetDouble(obj[5], ref dia1) && GetDouble(obj[6], ref dia2)) {
                            int bisVoid = 0;
                            if (GetInt(obj[7], ref bisVoid)) {
                                if (bisVoid == 0) {
                                    // The normal-and-radius CircularArc3d constructor makes a full
                                    // circle, so the values read from [5] and [6] are used as
                                    // radii.
                                    Autodesk.AutoCAD.Geometry.CircularArc3d c3d1 = new Autodesk.AutoCAD.Geometry.CircularArc3d(p1Cntr, p1vec1, dia1);
                                    Autodesk.AutoCAD.Geometry.CircularArc3d c3d2 = new Autodesk.AutoCAD.Geometry.CircularArc3d(p2Cntr, p2vec1, dia2);
                                    hc._curves.Add(c3d1);
                                    hc._curves.Add(c3d2);
                                    hc._surfaceType = SurfaceType.HalfCylinder;
                                    brep.AddToHalfCylinders(hc);
                                }
                            }
                        }
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// Dispatches each record of one exploded entity by the keyword in field 0. Most keywords
        /// need a field count, either exact or minimum, and a record that fails the count, or whose
        /// keyword is unknown, is ignored. The helpers swallow their own exceptions, so one bad
        /// record does not stop the rest.
        /// </summary>
        private void AddToAllBreps(System.Collections.Generic.List<StringCollection> objData, ref BrepSimpleClone brep) {
            for (int i = 0; i < objData.Count; i++) {
                StringCollection obj = objData[i];
                if (obj.Count > 0) {
                    // PLANE has no count check, so a record holding only the keyword still yields
                    // an empty plane.
                    if (obj[0].Equals("PLANE"))
                        AddPlane(obj, ref brep);
                    else if (obj[0].Equals("SPHERE") && obj.Count > 3)
                        AddSphere(obj, ref brep);
                    else if (obj[0].Equals("CYLINDER") && obj.Count > 6)
                        AddCylinder(obj, ref brep);
                    else if (obj[0].Equals("HALFCYLINDER") && obj.Count == 8)
                        AddHalfCylinder(obj, ref brep);
                    else if (obj[0].Equals("CONE") && obj.Count > 9)
                        AddCone(obj, ref brep);
                    else if (obj[0].Equals("TORUS") && obj.Count > 9)
                        AddTorus(obj, ref brep);
                    else if (obj[0].Equals("ECCREDUCER") && obj.Count == 8)
                        AddEccReducer(obj, ref brep);
                    else if (obj[0].Equals("CIRCLE") && obj.Count == 4)
                        AddCircle(obj, ref brep);
                    else if (obj[0].Equals("LINE") && obj.Count == 3)
                        AddLine(obj, ref brep);
                    else if (obj[0].Equals("ARC") && obj.Count == 6)
                        AddArc(obj, ref brep);
                    else if (obj[0].Equals("POLYLINE") && obj.Count >= 4)
                        AddPolyline(obj, ref brep);
                    else if (obj[0].Equals("3DPOLYLINE") && obj.Count >= 3)
                        Add3dPolyline(obj, ref brep);
                    else if (obj[0].Equals("ELLIPSE") && obj.Count == 7)
                        AddEllipse(obj, ref brep);
                    else if (obj[0].Equals("TEXT") && obj.Count >= 6) {
                        // TEXT record: [1] insertion point, [2] normal, [3] rotation in radians
                        // parsed unscaled by GetAngle, [4] text, [5] height, which is scaled. The
                        // normal defaults to the Z axis only until GetVector overwrites it; if it
                        // fails, nothing is added.
                        try {
                            CEText txt = new CEText();
                            Autodesk.AutoCAD.Geometry.Point3d insPt = new Autodesk.AutoCAD.Geometry.Point3d();
                            Autodesk.AutoCAD.Geometry.Vector3d insNorm = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
                            if (GetPoint(obj[1], ref insPt) && GetVector(obj[2], ref insNorm)) {
                                txt.Point = new PointXYZ(insPt.X, insPt.Y, insPt.Z);
                                double rot = 0;
                                if (GetAngle(obj[3], ref rot)) {
                                    double height = 0;
                                    if (GetDouble(obj[5], ref height)) {
                                        txt.rotation = rot;
                                        txt.Text = obj[4];
                                        if (GetDouble(obj[5], ref height)) {
                                            txt.height = height;
                                            // The text direction is the Y axis turned by rot about
                                            // the insertion normal. Example: rot 1.5708 about
                                            // (0,0,1) turns (0,1,0) into about (-1,0,0).
                                            Autodesk.AutoCAD.Geometry.Vector3d nvec = Autodesk.AutoCAD.Geometry.Vector3d.YAxis.RotateBy(rot, new Autodesk.AutoCAD.Geometry.Vector3d(insNorm.X, insNorm.Y, insNorm.Z));
                                            txt.Normal = new VectorXYZ(nvec.X, nvec.Y, nvec.Z);
                                            // Text that is empty or only whitespace is dropped.
                                            if (txt.Text.Trim().Length > 0)
                                                brep.Texts.Add(txt);
                                        }
                                    }
                                }
                            }
                        } catch {
                        }
                    } else if (obj[0].Contains("TESSELLATE")) {
                        // Matched with Contains, so any keyword that includes TESSELLATE lands
                        // here. It is tested last, after the exact keywords.
                        try {
                            IFCTessellate tessel = new IFCTessellate();
                            Autodesk.AutoCAD.Geometry.Point3d pt = new Autodesk.AutoCAD.Geometry.Point3d();
                            List<Autodesk.AutoCAD.Geometry.Point3d> lpts = new List<Autodesk.AutoCAD.Geometry.Point3d>();
                            // A field with exactly one '=' closes the current point list and
                            // starts a new one. Fields with three comma parts are scaled points,
                            // and other fields are ignored. Points after the last separator are
                            // never added. Example: [TESSELLATE, p, p, p, a=b] yields one list of
                            // three points, and a leading separator adds an empty list.
                            for (int j = 1; j < obj.Count; j++) {
                                string aa = obj[j];
                                if (aa.Split('=').Length == 2) {
                                    tessel._AllPoints.Add(lpts);
                                    lpts = new List<Autodesk.AutoCAD.Geometry.Point3d>();
                                } else {
                                    string[] lls = aa.Split(',');
                                    if (lls != null && lls.Length == 3) {
                                        if (GetPoint(aa, ref pt))
                                            lpts.Add(pt);
                                    }
                                }
                            }
                            // A tessellation is kept only if at least one separator was seen.
                            if (tessel._AllPoints.Count > 0)
                                brep._tesselates.Add(tessel);
                        } catch {

                        }
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Parses with Double.TryParse under the current culture, unlike GetDoubleNoScale, and
        /// neither scales nor rounds. A parse failure returns false instead of throwing.
        /// </summary>
        private bool GetAngle(string s, ref double d) {
            double dVal;
            if (Double.TryParse(s, out dVal)) {
                d = dVal;
                return true;
            }

            else
                return false;
        }
        /// <summary>
        /// Reports whether another process holds the file, by trying to open it for exclusive
        /// read-write; if the open succeeds the file is not locked. An IOException counts as locked
        /// only for the Win32 sharing-violation (32) or lock-violation (33) codes in the low 16
        /// bits of its HRESULT. Any other exception counts as locked, and s receives the message.
        /// </summary>
        private bool IsFileLocked(string path, ref string s) {
            try {
                using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
                    return false;
                }
            } catch (IOException ex) {
                // Example: HRESULT 0x80070020 masked with 0xFFFF gives 0x20, which is 32.
                int errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                s = ex.Message + "IsFileLocked Checking";
                return errorCode == 32 || errorCode == 33;
            } catch (Exception exc) {
                s = exc.Message + "IsFileLocked Checking";
                return true;
            }
        }
        /// <summary>
        /// Copies the drawing to TempCpy.dwg in a fixed folder under the roaming application data,
        /// creating the folder if needed. Any earlier copy is deleted first, so every locked
        /// drawing reuses the same file. Returns true only when the copy exists, and any exception
        /// returns false.
        /// </summary>
        private bool TempFileCreated(string dwg, ref string newdwg) {
            try {
                string fPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CyleNor\IFCoutCloud\TempDWGs");
                if (!Directory.Exists(fPath)) {
                    Directory.CreateDirectory(fPath);
                }
                string newFile = string.Format("TempCpy.dwg");
                newdwg = Path.Combine(fPath, newFile);
                if (File.Exists(newdwg))
                    File.Delete(newdwg);
                File.Copy(dwg, newdwg);
                if (File.Exists(newdwg))
                    return true;
                else
                    return false;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Sets nothing on e, so closing is never cancelled here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {

        }

        /// <summary>
        /// Collects hole and weld-fillet features of a plate or beam into plnt.Features. For
        /// connection holes named Hole or Slotted it adds one Feature per element origin. For weld
        /// fillets it copies the context polygon and derives a normal from it. Any exception ends
        /// the scan, and features already added are kept.
        /// </summary>
        private static void SetHoles(Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement beam, ref Plant3DPartData plnt) {
            try {
                if (beam is PlateBase || beam is Beam) {
                    double plateThickness = 0;
                    if (beam is PlateBase)
                        plateThickness = (beam as PlateBase).Thickness;
                    IEnumerable<Autodesk.AdvanceSteel.CADLink.Database.ObjectId> idh = beam.GetFeatures(true);
                    if (idh != null) {
                        int numOfHoles = beam.NumberOfHoles;
                        foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId ids in idh) {
                            FilerObject obj = DatabaseManager.Open(ids);
                            if (obj is Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature) {
                                Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature chf = (Autodesk.AdvanceSteel.Connection.ConnectionHoleFeature)obj;
                                Autodesk.AdvanceSteel.Geometry.Point3d patcenter = chf.GetPatternCenter();
                                Autodesk.AdvanceSteel.Geometry.Point3d cr = chf.GetCenterPoint();
                                double diameter = chf.Hole.Diameter;
                                double depth = chf.Depth;
                                if (chf.Hole.Name.Equals("Hole") || chf.Hole.Name.Equals("Slotted")) { 
                                    Autodesk.AdvanceSteel.Geometry.Point3d[] elemorgs;
                                    Autodesk.AdvanceSteel.Geometry.Point3d[] defpts;
                                    chf.GetElementOrigins(out elemorgs);
                                    chf.GetDefinitionPoints(out defpts);
                                    // Each hole is a segment through the element origin along the
                                    // top direction, extending depth on each side. Example: origin
                                    // (0,0,0), top direction (0,0,1) and depth 10 give StartPt
                                    // (0,0,10) and EndPt (0,0,-10). PerpVector is the unit vector
                                    // from the origin toward the pattern center.
                                    for (int j = 0; j < elemorgs.Length; j++) {
                                        Feature f = new Feature();
                                        f.IsHole = true;
                                        f.Center = elemorgs[j];
                                        f.HoleDepthOrYDist = depth;
                                        f.HoleDimOrXDist = diameter;
                                        f.Normal = chf.GetTopDirection();
                                        bool ie = f.Normal.IsParallelTo(Autodesk.AdvanceSteel.Geometry.Vector3d.kZAxis);
                                        Autodesk.AdvanceSteel.Geometry.Vector3d perpvec = (patcenter - elemorgs[j]).GetNormal();
                                        f.StartPt = f.Center + (f.Normal * depth);
                                        f.EndPt = f.Center - (f.Normal * depth);
                                        f.PerpVector = perpvec;
                                        plnt.Features.Add(f);
                                    }
                                }
                            } else if (!(obj is PlateContourNotch) && obj is PlateFeatWeldFillet) {
                                PlateFeatWeldFillet pcn = (PlateFeatWeldFillet)obj;
                                Feature f = new Feature();
                                f.IsHole = false;
                                f.HoleDepthOrYDist = pcn.DistanceOnY;
                                f.HoleDimOrXDist = pcn.DistanceOnX;
                                if (pcn.FilletType == FilerObject.eFilletTypes.kFilletStraight) {
                                    f.type = eFilletTypes.kFilletStraight;
                                } else if (pcn.FilletType == FilerObject.eFilletTypes.kFilletConcav) {
                                    f.type = eFilletTypes.kFilletConcav;
                                } else if (pcn.FilletType == FilerObject.eFilletTypes.kFilletConvex) {
                                    f.type = eFilletTypes.kFilletConvex;
                                }
                                f.FeaturesPts = new List<Autodesk.AdvanceSteel.Geometry.Point3d>();
                                foreach (Autodesk.AdvanceSteel.Geometry.Point3d cp in pcn.ContextPolygon.Vertices) {
                                    Autodesk.AdvanceSteel.Geometry.Point3d pp = new Autodesk.AdvanceSteel.Geometry.Point3d(cp.x, cp.y, cp.z);
                                    f.FeaturesPts.Add(pp);
                                }
                                // With at least three vertices, the normal comes from the plane
                                // through the first three; with fewer, Normal keeps its default.
                                if (f.FeaturesPts.Count > 2) {
                                    Autodesk.AutoCAD.Geometry.Point3d p1 = new Autodesk.AutoCAD.Geometry.Point3d(f.FeaturesPts[0].x, f.FeaturesPts[0].y, f.FeaturesPts[0].z);
                                    Autodesk.AutoCAD.Geometry.Point3d p2 = new Autodesk.AutoCAD.Geometry.Point3d(f.FeaturesPts[1].x, f.FeaturesPts[1].y, f.FeaturesPts[1].z);
                                    Autodesk.AutoCAD.Geometry.Point3d p3 = new Autodesk.AutoCAD.Geometry.Point3d(f.FeaturesPts[2].x, f.FeaturesPts[2].y, f.FeaturesPts[2].z);
                                    Autodesk.AutoCAD.Geometry.Plane pln = new Autodesk.AutoCAD.Geometry.Plane(p1, p2, p3);
                                    f.Normal = new Autodesk.AdvanceSteel.Geometry.Vector3d(pln.Normal.X, pln.Normal.Y, pln.Normal.Z);
                                }
                                plnt.Features.Add(f);
                            }
                        }
                    }
                }
            } catch {
            }

        }

        /// <summary>
        /// Converts one model-space entity into BrepSimpleClone objects appended to _AllBreps. It
        /// returns that list, or null when the entity is rejected or an exception occurs, and
        /// SetAllEntIds ignores the return value. GetASData fills plnt and decides the path: true
        /// takes the model-body path, and false the tessellation path, which runs only when
        /// MDCIFCoutGV._bIncludeAcadEntities is set.
        /// </summary>
        private List<BrepSimpleClone> ProcessEntity(Entity acEnt, ref List<BrepSimpleClone> _AllBreps, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, MDCIFCoutDBX.ExplodedSolids.MgExplodedSolids mgExplode) {
            IFCoutGrid iFCoutGrid = new IFCoutGrid();
            try {
                Autodesk.AutoCAD.DatabaseServices.ObjectId obid = acEnt.ObjectId;
                bool isSpecialtyPart = false;
                Plant3DPartData plnt = new Plant3DPartData();
                if (acEnt.Color != null)
                    SetColor(acEnt, ref plnt, acTrans);
                // Example: a DXF name ASTPLATE gives ExtendedType PLATE. Replace is case
                // sensitive, so a prefix in other letter case stays.
                plnt.ExtendedType = obid.ObjectClass.DxfName.Replace("AST", "");
                bool bISStruct = GetASData(acEnt, ref plnt, acTrans, ref iFCoutGrid, mgExplode, ref _AllBreps);
                if (bISStruct) {
                    // Erased or null ids are rejected only when they are also not well behaved,
                    // and invalid or non-resident ids are always rejected. These checks apply only
                    // on the structural path.
                    if (obid.IsErased || obid.IsEffectivelyErased || obid.IsNull) {
                        if (!obid.IsWellBehaved)
                            return null;
                    }
                    if (!obid.IsValid || !obid.IsResident)
                        return null;

                    plnt.IsPlant3d = false;
                    plnt.IsStructural = false;
                    string curName = obid.ObjectClass.Name;
                    plnt.IsStructural = true;
                    // Working plane representations yield no brep. isSpecialtyPart stays false, so
                    // every other structural entity continues.
                    if (!curName.ToUpper().Equals("ASTWORKINGPLANEREPR")) {
                        if (!isSpecialtyPart) {
                            BrepSimpleClone brep = new BrepSimpleClone();
                            try {
                                if (plnt.modelbodies != null) {
                                    // One body fills _planes directly. With several bodies, each
                                    // adds its own plane list to _Multiplanes, and empty lists are
                                    // skipped.
                                    if (plnt.modelbodies.Count == 1) {
                                        // only one modelbody
                                        System.Collections.Generic.List<IFCFlatPlane> ifcPlanes = new System.Collections.Generic.List<IFCFlatPlane>();
                                        AddOneModelBody(plnt.modelbodies[0], ref ifcPlanes, ref brep);
                                        if (ifcPlanes.Count > 0) {
                                            brep._planes = ifcPlanes;
                                        }
                                    } else if (plnt.modelbodies.Count > 1) {
                                        for (int i = 0; i < plnt.modelbodies.Count; i++) {
                                            System.Collections.Generic.List<IFCFlatPlane> ifcPlanes = new System.Collections.Generic.List<IFCFlatPlane>();
                                            AddOneModelBody(plnt.modelbodies[i], ref ifcPlanes, ref brep);
                                            if(ifcPlanes.Count > 0) {
                                                brep._Multiplanes.Add(ifcPlanes);
                                            }
                                        }
                                    }
                                }
                                brep._plnt = plnt;
                                // Example: jcnt 12 and PnPClassName ASTPLATE give the label
                                // 12-PLATE.
                                PnPClassName = jcnt.ToString() + "-" + plnt.PnPClassName.Replace("AST", "");
                                // ReportProgress posts to the UI thread with this member's name,
                                // and the handler reads _name there to label the entry.
                                worker.ReportProgress(jcnt, PnPClassName);
                                jcnt++;
                                // The brep is added even when no body produced geometry.
                                _AllBreps.Add(brep);
                            } catch {
                            }
                        }
                    }
                } else {
                    // Non-structural entities are exported only when AutoCAD entities are
                    // included. The mesh flag passed here is also forced to true inside Tesselate.
                    if (MDCIFCoutGV._bIncludeAcadEntities) {
                        bool bExportMesh = true;
                        Tesselate(mgExplode, acTrans, ref plnt, obid, ref _AllBreps, bExportMesh);
                    }
                }
                return _AllBreps;
            } catch (Exception) {
                return null;
            }
        }
        /// <summary>
        /// Explodes one entity with the MgExplodedSolids helper, then reads the result back through
        /// ConvertFromMgdClass5 as lists of keyword records. All record lists go into a single
        /// BrepSimpleClone tagged with plnt and the exploded entity names, so each entity adds at
        /// most one brep. The option flags are fixed here, whatever the caller passes.
        /// </summary>
        private void Tesselate(MDCIFCoutDBX.ExplodedSolids.MgExplodedSolids mgExplode, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, ref Plant3DPartData plnt, Autodesk.AutoCAD.DatabaseServices.ObjectId id,  ref List<BrepSimpleClone> _AllBreps , bool bExportMesh) {
            int iCount = 0;
            System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
            {
                var Use2Apis = 1;
                bExportMesh = true;
                bool WithFacets = true;
                int iPrecision = 1;
                bool ActualColor = false;
                if (Use2Apis != 0) {
                    System.Collections.Generic.List<int> iPass = new System.Collections.Generic.List<int>();
                    System.Collections.Specialized.StringCollection scCol = new System.Collections.Specialized.StringCollection();
                    // The unit multiplier, part class name, minimum area, block flag, translation
                    // and insulation diameter come from plnt and the global settings, and sc
                    // receives the entity names.
                    mgExplode.ExplodeSolid(
                        id,
                        MDCIFCoutCurrentGlobalVars.UnitMultiplier(),
                        plnt.PnPClassName,
                        1000,
                        MDCIFCoutGV._MinArea,
                        ref sc,
                        bExportMesh,
                        WithFacets,
                        iPrecision,
                        ActualColor,
                        plnt.IsBlock,
                        plnt.Mat.Translation,
                        ref scCol,
                        false,
                        -1,
                        plnt.InsulationDiameter,
                        ref iPass);
                    System.Collections.Generic.List<System.Collections.Generic.List<System.Collections.Specialized.StringCollection>> AllObjData = new System.Collections.Generic.List<System.Collections.Generic.List<System.Collections.Specialized.StringCollection>>();
                    mgExplode.ConvertFromMgdClass5(ref AllObjData);
                    // Nothing was exploded, so no brep is added for this entity.
                    if (AllObjData.Count == 0)
                        return;
                    int iEnt = 0;
                    BrepSimpleClone brep = new BrepSimpleClone();
                    foreach (System.Collections.Generic.List<StringCollection> obj in AllObjData) {
                        if (obj.Count == 0)
                            continue;
                        brep.iEllipCylinder = iPrecision;
                        brep.entNames = sc;
                        AddToAllBreps(obj, ref brep);
                        brep._plnt = plnt;
                        // Counts records in the local iCount, which hides the field of the same
                        // name and leaves it unchanged.
                        iCount += obj.Count;
                    }
                    _AllBreps.Add(brep);
                    iEnt++;
                }
            }
        }
        /// <summary>
        /// Walks the model space of acCurDb and passes each entity to ProcessEntity, which appends
        /// to breps. One MgExplodedSolids instance serves every entity and is disposed when the
        /// walk ends. Entities of the listed classes (viewports, working planes, points, leaders
        /// and others) are skipped, as are class names containing Dimension or AcDbHelix.
        /// </summary>
        private void SetAllEntIds(Autodesk.AutoCAD.DatabaseServices.Database acCurDb, ref System.Collections.Generic.List<BrepSimpleClone> breps, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans) {
            try {
                BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                using (MDCIFCoutDBX.ExplodedSolids.MgExplodedSolids mgExplode = new MDCIFCoutDBX.ExplodedSolids.MgExplodedSolids()) {
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in acBlkTblRec) {
                        if (id.IsErased || id.IsEffectivelyErased)
                            continue;
                        // Cancellation stops the walk, but the breps gathered so far are still
                        // written by the caller.
                        if (CancellationPending) {
                            _bDone = true;
                            break;
                        }
                        if (id.ObjectClass.Name.Equals("AcDbViewport") || id.ObjectClass.Name.Equals("AstWorkingPlaneRepr") || id.ObjectClass.Name.Equals("AstModelViewObjectRepr") || id.ObjectClass.Name.Equals("AstHeightKoteRepr") || id.ObjectClass.Name.Equals("AcDbPoint") || id.ObjectClass.Name.Equals("AstTempCSRepr") || id.ObjectClass.Name.Contains("Dimension") || id.ObjectClass.Name.Contains("AcDbHelix") || id.ObjectClass.Name.Equals("AcDbLeader")) {

                        } else {
                            // Weld pattern entities are skipped when MDCIFCoutGV.ExportWeld is
                            // true and processed otherwise.
                            if (id.ObjectClass.Name.Equals("AstWeldPatternRepr") && MDCIFCoutGV.ExportWeld) {

                            } else {
                                try {
                                    // Opened for read, leaving out erased objects and forcing the
                                    // open on locked layers. A failure for one entity is swallowed
                                    // and the walk goes on.
                                    Entity acEnt = acTrans.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                                    if (acEnt != null) {
                                        ProcessEntity(acEnt, ref breps, acTrans, mgExplode);
                                    }
                                } catch {
                                }
                            }
                        }
                    }
                }
            } catch (Exception exc) {
                // A failure opening the block table or model space ends the walk and is logged as
                // Error-2.
                MDCIFCoutGV.WriteToCommand("\nError-2 " + exc.Message);
            }
        }
        /// <summary>
        /// Worker body. For each drawing it checks cancellation, skips missing files and swaps in a
        /// temporary copy for a locked file. It then opens and locks the database, collects breps
        /// through SetAllEntIds inside one transaction, and releases the database. Finally it
        /// writes the IFC file now, or holds the breps for a combined file. Failures for one
        /// drawing are logged and the loop moves on.
        /// </summary>
        void ProcessAllFilesWithColor() {
            MDCIFCoutGV.combinedbreps = new List<BrepSimpleClone>();
            foreach (DatabaseIds dbIds in MDCIFCoutGV._databaseIds) {
                j = 0;
                // Example: a FullPath ending in Tower.dwg gives _name Tower.ifc, placed in
                // FileExport.IFCoutFilePath.
                _name = Path.GetFileNameWithoutExtension(dbIds.FileExport.FullPath) + ".ifc";
                string filename = System.IO.Path.Combine(dbIds.FileExport.IFCoutFilePath, _name);
                if (CancellationPending) {
                    _bDone = true;
                    break;
                }
                if (!File.Exists(dbIds.FileName)) {
                    MDCIFCoutGV.WriteToCommand("File: " + dbIds.FileName + " doesn't exists");
                    continue;
                }
                string s = "";
                // A locked drawing is exported from its temporary copy. dbIds.FileName is replaced
                // with the copy's path, so later messages name the copy.
                if (IsFileLocked(dbIds.FileName, ref s)) {
                    string newFile = "";
                    if (!TempFileCreated(dbIds.FileName, ref newFile)) {
                        MDCIFCoutGV.WriteToCommand(s + "   ---File: " + dbIds.FileName + " is locked or opened in another AutoCAD instance ");
                        continue;
                    } else {
                        dbIds.FileName = newFile;
                    }
                }
                System.Collections.Generic.List<BrepSimpleClone> bbreps = new System.Collections.Generic.List<BrepSimpleClone>();
                try {
                    MDCIFCoutGV.WriteToCommand("Reading File: " + dbIds.FileName);
                    Autodesk.AdvanceSteel.CADLink.Database.Database _db = null;
                    Autodesk.AdvanceSteel.DocumentManagement.Document acDoc = null;
                    // If opening fails, the database is released when it was created, and the
                    // drawing is skipped.
                    try {
                        _db = Autodesk.AdvanceSteel.CADLink.Database.Database.CreateDatabase();
                        _db.Open(dbIds.FileName);
                        acDoc = new Autodesk.AdvanceSteel.DocumentManagement.Document();
                        acDoc.registerDatabase(_db);
                    } catch (Exception exc) {
                        MDCIFCoutGV.WriteToCommand("Error reading drawing File: " + dbIds.FileName + " Error is " + exc.Message);
                        if (_db != null)
                            _db.ReleaseDatabase();
                        continue;
                    }
                    if (_db != null && acDoc != null) {
                        DocumentManager.LockDocument(acDoc);
                        Autodesk.AutoCAD.DatabaseServices.Database acCurDb = (Autodesk.AutoCAD.DatabaseServices.Database)Autodesk.AutoCAD.Runtime.RXObject.Create(_db.Internal, false);
                        // Resets the label denominator to this drawing's count times the number of
                        // drawings; 400 objects and 3 drawings give 1200. The bar maximum keeps
                        // the total from the constructor.
                        _iCount = (int)acCurDb.ApproxNumObjects * MDCIFCoutGV._databaseIds.Count;
                        Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
                        // The transaction is disposed without a commit, which aborts it; entities
                        // are only opened for read.
                        using (acTrans) {
                            MDCIFCoutGV.WriteToCommand("Processing all entities for file: " + dbIds.FileName);
                            SetAllEntIds(acCurDb, ref bbreps, acTrans);
                        }
                        DocumentManager.UnlockDocument(acDoc);
                        acDoc.deregisterDatabase(acDoc.CurrentDatabase);
                        _db.ReleaseDatabase();
                    }
                } catch (Exception exc) {
                    MDCIFCoutGV.WriteToCommand("Error reading File: " + exc.Message);
                }
                if (bbreps != null) {
                    if (bbreps.Count > 0) {
                        try {
                            // With combining on, this drawing's breps are held in
                            // MDCIFCoutGV.combinedbreps and written once after the loop. Otherwise
                            // each drawing gets its own file here.
                            if (MDCIFCoutGV.m_bCombineFiles) {
                                foreach (BrepSimpleClone br in bbreps) {
                                    MDCIFCoutGV.combinedbreps.Add(br);
                                }
                            } else {
                                GenerateIFC(filename, bbreps, ref iCount, false);
                            }
                        } catch (Exception ex) {
                            MDCIFCoutGV.WriteToCommand("\nError-6 " + ex.Message);
                        }
                    }
                }
            }
            // Set even when the loop broke on cancellation, so a combined file may still be
            // written from the drawings done so far.
            bAllDone = true;
            // The combined file needs combining on, at least one brep, a config file name and an
            // existing IFC folder. It is named after the config file: Project.cfg gives
            // Project.ifc.
            if (MDCIFCoutGV.m_bCombineFiles && MDCIFCoutGV.combinedbreps.Count > 0 && MDCIFCoutGV.ConfigFileName.Length > 0 && Directory.Exists(MDCIFCoutGV.IFCFolderLocation)) {
                string _filename = Path.GetFileNameWithoutExtension(MDCIFCoutGV.ConfigFileName) + ".ifc";
                string filename = System.IO.Path.Combine(MDCIFCoutGV.IFCFolderLocation + "\\" + _filename);
                GenerateIFC(filename, MDCIFCoutGV.combinedbreps, ref iCount, false);
            }
            return;
        }
        /// <summary>
        /// Writes one IFC file from the breps. The schema follows MDCIFCoutGV._ReleaseVersion and
        /// defaults to IFC4. Grid features are passed first, then each brep is generated, and a
        /// brep that fails is skipped. On success iCount receives the writer's count, and isQuazi
        /// is passed through to GenerateIFCModel.
        /// </summary>
        bool GenerateIFC(string _filename, System.Collections.Generic.List<BrepSimpleClone> _AllBreps, ref int iCount, bool isQuazi) {
            IFCoutCommon.IFCVersion ifcversion = IFCoutCommon.IFCVersion.IFC4;
            if (MDCIFCoutGV._ReleaseVersion == ReleaseVersion.IFC2x3_TC1)
                ifcversion = IFCoutCommon.IFCVersion.IFC2x3;
            else if (MDCIFCoutGV._ReleaseVersion == ReleaseVersion.IFC2x2)
                ifcversion = IFCoutCommon.IFCVersion.IFC2x2;
            IFCoutCommon.EntryPoint entryPt = new IFCoutCommon.EntryPoint(1, _filename, ifcversion, MDCIFCoutGV._ShowColor);
            entryPt.SetNumOFEntities(_AllBreps.Count);
            entryPt.SetExportLayer(MDCIFCoutGV.ExportLayer);
            entryPt.SetExportWithValueOnly(MDCIFCoutGV._bExportWithValueOnly);
            System.Collections.Generic.List<Feature> xAxisGrid = new System.Collections.Generic.List<Feature>();
            System.Collections.Generic.List<Feature> yAxisGrid = new System.Collections.Generic.List<Feature>();
            foreach (BrepSimpleClone brep in _AllBreps) {
                // Grid lines come from breps whose PnPClassName is ASTGRID in any letter case. A
                // feature whose direction is parallel to the X axis goes to the first list, and
                // every other one to the second. Example: (0,0,0) to (5000,0,0) is an X line,
                // while a diagonal falls in the second list.
                if (brep._plnt.PnPClassName.ToUpper().Equals("ASTGRID")) {
                    foreach (Feature f in brep._plnt.Features) {
                        if ((f.EndPt - f.StartPt).GetNormal().IsParallelTo(Autodesk.AdvanceSteel.Geometry.Vector3d.kXAxis))
                            xAxisGrid.Add(f);
                        else
                            yAxisGrid.Add(f);
                    }
                }
            }
            if (xAxisGrid.Count > 0 || yAxisGrid.Count > 0) {
                System.Collections.Generic.List<IFCoutCommon.Feature> lst1 = new System.Collections.Generic.List<IFCoutCommon.Feature>();
                System.Collections.Generic.List<IFCoutCommon.Feature> lst2 = new System.Collections.Generic.List<IFCoutCommon.Feature>();
                foreach (Feature f1 in xAxisGrid) {
                    IFCoutCommon.Feature f = new IFCoutCommon.Feature();
                    f.StartPt = new IFCoutCommon.PointXYZ(f1.StartPt.x, f1.StartPt.y, f1.StartPt.z);
                    f.EndPt = new IFCoutCommon.PointXYZ(f1.EndPt.x, f1.EndPt.y, f1.EndPt.z);
                    f.Tag1 = f1.Tag1;
                    lst1.Add(f);
                }
                foreach (Feature f1 in yAxisGrid) {
                    IFCoutCommon.Feature f = new IFCoutCommon.Feature();
                    f.StartPt = new IFCoutCommon.PointXYZ(f1.StartPt.x, f1.StartPt.y, f1.StartPt.z);
                    f.EndPt = new IFCoutCommon.PointXYZ(f1.EndPt.x, f1.EndPt.y, f1.EndPt.z);
                    f.Tag1 = f1.Tag1;
                    lst2.Add(f);
                }
                entryPt.SetFeatures(lst1, lst2);
            }
            foreach (BrepSimpleClone brep in _AllBreps) {
                try {
                    // Each brep is cast to the IFCoutCommon type before generation, and an
                    // exception for one brep skips only that brep.
                    IFCoutCommon.BrepSimpleClone clone = (IFCoutCommon.BrepSimpleClone)brep;
                    entryPt.GenerateIFCModel(clone, isQuazi);
                } catch (Exception) {
                }
            }
            // iCount changes only when the file was created; on failure it keeps its earlier
            // value.
            if (entryPt.CreateTheIFCFile()) {
                iCount = entryPt.Count();
                return true;
            } else {
                return false;
            }
        }
    }

}
