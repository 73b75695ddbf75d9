/*
 * Defines three AutoCAD commands: a batch IFC export of drawings driven by an XML settings file, a
 * command that stores the online user ID in the registry, and a command that writes a
 * property-tree file from the active drawing. The export command first awaits the TerrainView
 * check, takes the settings path from USERS1 and deserializes it. It then copies the settings into
 * MDCIFCoutGV statics, builds the file list there and opens FileProcessorViewAs, and at the end
 * writes the gathered log lines to a timestamped file. The property export selects all objects,
 * keeps one per DXF class and serializes their property names as flat parent/child rows.
 */
using MDCIFCoutDBX;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcEc = Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MDCXDATAo1.XDATAo1;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;

namespace IFCout_Cloud_AS
{
    public class MyCommands
    {
        /// <summary>
        /// Passed as the first argument to each TerrainView built in this class.
        /// </summary>
        static string _ArcId = "YOUR_APP_STORE_ID";
        /// <summary>
        /// Static initializer, so the variable is read once when the class is first used;
        /// MDCSADSETUSERID reads ONLINEUSERID again itself.
        /// </summary>
        private static string UserId = Application.GetSystemVariable("ONLINEUSERID") as string;     
        /// <summary>
        /// Instance field; AutoCAD makes one instance of a command class per document for
        /// non-static commands, so each document keeps its own dialog that IsTerainAsync may
        /// replace.
        /// </summary>
        TerrainView dlg = new TerrainView(_ArcId, UserId, "IFCout-Cloud");
        /// <summary>
        /// Returns true at once when the async check passes. Otherwise it fails with the RetX text
        /// if IsQuazi is already true, or shows a new dialog and succeeds only when that dialog
        /// closes with a true result. Any exception yields false.
        /// </summary>
        private async Task<bool> IsTerainAsync()
        {
            try
            {
                {
                    {
                        if (await dlg.IsTerraineXAsync())
                        {
                            return true;
                        }
                        else
                        {
                            // Reached only after the async check failed; a true IsQuazi here ends
                            // the attempt with a message instead of prompting.
                            if (dlg.IsQuazi())
                            {
                                GeneralUtils.DisplayMessage(dlg.RetX());
                                return false;
                            }
                            // The new dialog is stored in the field, so later calls on this
                            // instance query this dialog's state.
                            dlg = new TerrainView(_ArcId, UserId, "IFCout-Cloud");
                            // ShowDialog returns a nullable bool, so a closed or cancelled dialog
                            // (false or null) both lead to false.
                            if (dlg.ShowDialog() == true)
                            {
                                MDCIFCoutGV.Email = dlg.Barried();
                                // Reset first and raised only when IsQuazi is true, so isquazi and
                                // _isquazi agree after a successful dialog.
                                MDCIFCoutGV.isquazi = false;
                                Document Doc = Application.DocumentManager.MdiActiveDocument;
                                MDCIFCoutGV._isquazi = dlg.IsQuazi();
                                if (MDCIFCoutGV._isquazi)
                                {
                                    MDCIFCoutGV.isquazi = true;
                                    Doc.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
                                }
                                else
                                {
                                    Doc.Editor.WriteMessage("\nIFCout license verified: Valid VELRENIA License Perpetual " + dlg.Barried());
                                }
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception, from the async check or the dialog, becomes a plain false with no
                // message.
                return false;
            }
        }
        /// <summary>
        /// USERS1 is treated as the full path of the settings file, not a folder; on success that
        /// path stays in WorkingFolder_Location for ReadConfigurationFile.
        /// </summary>
        private bool CheckWorkingFolder()
        {
            try
            {
                // A non-string value throws on the cast and is reported as Error-1 by the handler
                // below.
                MDCIFCoutGV.WorkingFolder_Location = (string)Application.GetSystemVariable("USERS1");
                // An empty USERS1 also fails here, since File.Exists returns false for an empty
                // path.
                if (!File.Exists(MDCIFCoutGV.WorkingFolder_Location))
                {
                    string sMessage = MDCIFCoutGV.WorkingFolder_Location + " Configuration File was not found";
                    MDCIFCoutGV.WriteToCommand(sMessage);
                    GeneralUtils.DisplayMessage(sMessage);
                    return false;
                }
                else
                {
                    MDCIFCoutGV.WriteToCommand("Configuration File is set to: " + MDCIFCoutGV.WorkingFolder_Location);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                MDCIFCoutGV.WriteToCommand("Error-1 " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Lists top-level files only, without subfolders, and keeps names whose extension is .dwg
        /// in any letter case; a.DWG and b.dwg match, c.dwgx does not.
        /// </summary>
        private List<string> ListSingleFolder(string FullPath)
        {
            List<string> Files = new System.Collections.Generic.List<string>();
            // Directory.GetFiles throws for a missing folder, so callers check existence first.
            foreach (var sFile in Directory.GetFiles(FullPath))
            {
                if (Path.GetExtension(sFile).ToUpper().Equals(".DWG"))
                    Files.Add(sFile);
            }
            return Files;
        }
        /// <summary>
        /// Thin wrapper, so every caller gets the same non-recursive listing.
        /// </summary>
        private List<string> GetAllDirDrawings(string sname)
        {
            return ListSingleFolder(sname);
        }
        /// <summary>
        /// Rebuilds the shared FileExportDataCol from the settings and returns whether it ended up
        /// non-empty; ProcessFiles only proceeds on true.
        /// </summary>
        private bool SetDrawingList(IFCCloudSettings CloudSettings)
        {
            // Cleared first so entries from an earlier run in the session are not processed again.
            MDCIFCoutGV.FileExportDataCol.Clear();
            // Folder mode: each listed drawing only names a folder, and every .dwg in that folder
            // is queued.
            if (CloudSettings.ExportAllinFolder)
            {
                HashSet<string> hs = new HashSet<string>();
                foreach (DrawingData dd in CloudSettings._DrawingDataCol)
                {
                    string DWG = dd.DWGPath;
                    // Blank or whitespace-only paths are skipped.
                    if (DWG.Trim().Length == 0) continue;
                    string dirname = Path.GetDirectoryName(DWG);
                    if (Directory.Exists(dirname))
                    {
                        List<string> AllFiles = GetAllDirDrawings(dirname);
                        foreach (string sFile in AllFiles)
                        {
                            // HashSet<string> compares full paths ordinally, so two listed
                            // drawings in one folder queue its files once.
                            if (hs.Add(sFile))//no dups
                            {
                                ExportFileData eFile = new ExportFileData();
                                eFile.FullPath = sFile;
                                eFile.IsDownloaded = false;
                                // Output goes beside each drawing, otherwise to the single
                                // IFCFolderLocation.
                                if (CloudSettings.PlaceIFCFileInSameFolder)
                                {
                                    eFile.IFCoutFilePath = Path.GetDirectoryName(sFile);
                                }
                                else
                                {
                                    eFile.IFCoutFilePath = CloudSettings.IFCFolderLocation;
                                }
                                MDCIFCoutGV.FileExportDataCol.Add(eFile);
                            }
                        }
                    }
                }
            }
            else
            {
                // List mode: each entry is one drawing, queued only if the file exists now;
                // missing ones are reported and skipped.
                foreach (DrawingData dd in CloudSettings._DrawingDataCol)
                {
                    string DWG = dd.DWGPath;
                    if (DWG.Trim().Length == 0) continue;
                    ExportFileData eFile = new ExportFileData();
                    string sFile = DWG;
                    if (File.Exists(sFile))
                    {
                        MDCIFCoutGV.WriteToCommand("Local File: " + Path.GetFileName(DWG) + " will be processed");
                        eFile.FullPath = sFile;
                        eFile.IsDownloaded = false;
                        if (CloudSettings.PlaceIFCFileInSameFolder)
                        {
                            eFile.IFCoutFilePath = Path.GetDirectoryName(DWG);
                        }
                        else
                        {
                            eFile.IFCoutFilePath = CloudSettings.IFCFolderLocation;
                        }
                        MDCIFCoutGV.FileExportDataCol.Add(eFile);
                    }
                    else
                    {
                        MDCIFCoutGV.WriteToCommand("Local File: " + DWG + " was not found");
                    }
                }
            }
            // An empty result, such as when every path was blank or missing, stops ProcessFiles
            // before any dialog opens.
            return MDCIFCoutGV.FileExportDataCol.Count > 0;
        }
        /// <summary>
        /// Deserializes the file at WorkingFolder_Location into CloudSettings, which is passed by
        /// ref so the caller's variable receives the new object. A read error, an XML error or a
        /// null result shows the same message and returns false.
        /// </summary>
        private bool ReadConfigurationFile(ref IFCCloudSettings CloudSettings)
        {
            bool bret = false;
            try
            {
                XmlSerializer SerializerObj = new XmlSerializer(typeof(IFCCloudSettings));
                using (StreamReader ReadFileStream = new StreamReader(MDCIFCoutGV.WorkingFolder_Location))
                if (ReadFileStream != null)
                {
                    CloudSettings = (IFCCloudSettings)SerializerObj.Deserialize(ReadFileStream);
                    ReadFileStream.Close();
                    bret = true;
                    MDCIFCoutGV.WriteToCommand("Configuration File was read: " + MDCIFCoutGV.WorkingFolder_Location);
                }
            }
            catch (System.Exception)
            {
                bret = false;
            }
            // On the failure path CloudSettings keeps the caller's value, so the null check also
            // covers a deserializer that returns null.
            if (!bret || CloudSettings == null)
            {
                string sMessage = "Configuration File could not be read: " + MDCIFCoutGV.WorkingFolder_Location;
                MDCIFCoutGV.WriteToCommand(sMessage);
                GeneralUtils.DisplayMessage(sMessage);
                bret = false;
            }
            return bret;
        }
        /// <summary>
        /// Turns the queued files into DatabaseIds entries in MDCIFCoutGV._databaseIds and opens
        /// FileProcessorViewAs only if at least one file still exists.
        /// </summary>
        private void ProcessFiles(IFCCloudSettings CloudSettings, bool _isquazi)
        {
            MDCIFCoutGV.TotalNumber = 0;
            if (SetDrawingList(CloudSettings))
            {
                // Cleared only when the list is non-empty; if SetDrawingList returns false, the
                // entries from the last run stay in place.
                MDCIFCoutGV._databaseIds.Clear();
                foreach (ExportFileData eFile in MDCIFCoutGV.FileExportDataCol)
                {
                    // Checked again because a file can be removed after SetDrawingList queued it;
                    // missing ones are reported and left out.
                    if (File.Exists(eFile.FullPath))
                    {
                        DatabaseIds dbIds = new DatabaseIds();
                        dbIds.FileName = eFile.FullPath;
                        dbIds.FileExport = eFile;
                        MDCIFCoutGV._databaseIds.Add(dbIds);
                    }
                    else
                    {
                        MDCIFCoutGV.WriteToCommand("File: " + eFile.FullPath + " doesn't exist");
                    }
                }
                if (MDCIFCoutGV._databaseIds.Count > 0)
                {
                    // The dialog takes no arguments, so the data it needs must come from shared
                    // state such as the lists filled above. ShowDialog is modal, so this method
                    // returns only after the dialog closes.
                    FileProcessorViewAs fd = new FileProcessorViewAs();
                    fd.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Writes LogFileLines to LogFilesFolder as
        /// LogFile_&lt;ConfigFileName&gt;_&lt;year&gt;_&lt;month&gt;_&lt;day&gt;_&lt;hour&gt;_&lt;minute&gt;.txt
        /// with unpadded numbers; hour 9 and minute 5 end the name in _9_5. Nothing is written when
        /// there are no lines, the folder setting is empty or the folder does not exist.
        /// </summary>
        private void WriteLogFile(IFCCloudSettings CloudSettings)
        {
            if (MDCIFCoutGV.LogFileLines.Count == 0)
            {
                return;
            }
            int i = 0;
            // Copies the lines into an array, in enumeration order, for File.WriteAllLines.
            string[] sLogLines = new string[MDCIFCoutGV.LogFileLines.Count];
            foreach (string s in MDCIFCoutGV.LogFileLines)
            {
                sLogLines[i] = s;
                ++i;
            }
            if (CloudSettings.LogFilesFolder.Length > 0)
            {
                if (Directory.Exists(CloudSettings.LogFilesFolder))
                {
                    // File.WriteAllLines overwrites, so a second run with the same config name in
                    // the same minute replaces the earlier log.
                    File.WriteAllLines(Path.Combine(CloudSettings.LogFilesFolder + "\\LogFile_" + CloudSettings.ConfigFileName + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_"
                        + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + ".txt"), sLogLines);
                }
            }
        }
        /// <summary>
        /// Copies the export settings from CloudSettings into MDCIFCoutGV static fields and echoes
        /// most of them to the command line. Any exception returns false, and statics assigned
        /// before it keep their new values.
        /// </summary>
        private bool SetDataFromConfiguration(IFCCloudSettings CloudSettings)
        {
            try
            {
                // Cleared first; with no PropertyList the saved categories stay empty and the
                // count line reports 0.
                MDCIFCoutGV.SavedCategories.Clear();
                if (CloudSettings.PropertyList != null)
                {
                    MDCIFCoutGV.WriteToCommand("PropertyList has been verified");
                    foreach (Topic s in CloudSettings.PropertyList)
                    {
                        // Per-item handler: a bad entry is reported and skipped, and the remaining
                        // entries are still read.
                        try
                        {
                            TreeItemExport t = new TreeItemExport();
                            t.Name = s.Name;
                            t._isSelected = s.IsChecked;
                            t.ParentName = s.Parent;
                            MDCIFCoutGV.SavedCategories.Add(t);
                        }
                        catch (System.Exception ex)
                        {
                            MDCIFCoutGV.WriteToCommand("Error 123: " + ex.Message);
                        }
                    }
                }
                MDCIFCoutGV.WriteToCommand("Properties count: " + MDCIFCoutGV.SavedCategories.Count.ToString());
                MDCIFCoutGV.ConfigFileName = CloudSettings.ConfigFileName;
                MDCIFCoutGV.WriteToCommand("Config File Name: " + MDCIFCoutGV.ConfigFileName);
                MDCIFCoutGV._ShowColor = CloudSettings.ShowColor;
                MDCIFCoutGV.WriteToCommand("ShowColor: " + MDCIFCoutGV._ShowColor.ToString());
                MDCIFCoutGV.m_bExportMesh = CloudSettings.UseMeshing;
                MDCIFCoutGV.WriteToCommand("Export As Mesh: " + MDCIFCoutGV.m_bExportMesh.ToString());
                MDCIFCoutGV.m_bCombineFiles = CloudSettings.CombineFiles;
                MDCIFCoutGV.WriteToCommand("Combine Files: " + MDCIFCoutGV.m_bCombineFiles.ToString());
                MDCIFCoutGV._bIncludeAcadEntities = CloudSettings.IncludeAcadEntities;
                MDCIFCoutGV.WriteToCommand("Include Acad Entities: " + MDCIFCoutGV._bIncludeAcadEntities.ToString());
                MDCIFCoutGV.IFCFolderLocation = CloudSettings.IFCFolderLocation;
                MDCIFCoutGV.WriteToCommand("Folder Location: " + MDCIFCoutGV.IFCFolderLocation);
                MDCIFCoutGV.UnitMultiplier = CloudSettings.UnitMultiplier;
                MDCIFCoutGV.WriteToCommand("Unit Multiplier: " + MDCIFCoutGV.UnitMultiplier.ToString());
                MDCIFCoutGV.IFCVer = CloudSettings.IFCVer;
                string ver = MDCIFCoutGV.IFCVer.ToUpper();
                // The version is matched by substring after upper-casing. Text containing 2X3
                // gives IFC2x3_TC1, else text containing 2X2 gives IFC2x2, else IFC4: "ifc2x3"
                // gives IFC2x3_TC1, while "IFC4X1" or "" give IFC4. A null IFCVer throws at
                // ToUpper, so the method returns false.
                MDCIFCoutGV._ReleaseVersion = ver.Contains("2X3") ? ReleaseVersion.IFC2x3_TC1 : ver.Contains("2X2") ? ReleaseVersion.IFC2x2 : ReleaseVersion.IFC4;
                MDCIFCoutGV.WriteToCommand("IFC Version: " + MDCIFCoutGV.IFCVer.ToString());
                MDCIFCoutGV._bExportWithValueOnly = CloudSettings._bExportWithValueOnly;
                MDCIFCoutGV.WriteToCommand("ExportWithValueOnly: " + MDCIFCoutGV._bExportWithValueOnly.ToString());
                // ExportLayer and ExportWeld are copied without a command-line echo.
                MDCIFCoutGV.ExportLayer = CloudSettings.ExportLayer;
                MDCIFCoutGV.ExportWeld = CloudSettings.ExportWeld;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Runs one export: settings are applied first, and the finally block writes the log
        /// whether processing succeeds, fails or is skipped.
        /// </summary>
        private void DoIt(IFCCloudSettings CloudSettings, bool _isquazi)
        {
            try
            {
                if (!SetDataFromConfiguration(CloudSettings))
                {
                    GeneralUtils.DisplayMessage("Error in reading default settings");
                    return;
                }
                // Counted only once the settings have been applied and before any files are
                // processed, so a run that then throws is still counted.
                MDCIFCoutGV.Revmo8CommandsIssued++;
                // Exceptions thrown while processing go to the command line and the log, not to the
                // outer handler's message.
                try
                {
                    ProcessFiles(CloudSettings, _isquazi);
                }
                catch (System.Exception ex)
                {
                    MDCIFCoutGV.WriteToCommand("Error IFCout : " + ex.Message);
                }
            }
            catch (System.Exception e)
            {
                // Reached only by exceptions outside the inner try; those are shown in a message
                // box rather than logged.
                GeneralUtils.DisplayMessage("Error IFCout : 150" + e.Message);
            }
            finally
            {
                // Also runs after the early return on bad settings, so lines gathered up to that
                // point still reach the file.
                WriteLogFile(CloudSettings);
            }
        }
        /// <summary>
        /// Order: check, settings path, settings read, log reset, export. Any failed step ends the
        /// command, either silently or with that step's own message. The method is async void so
        /// the command can await the check.
        /// </summary>
        [CommandMethod("._MDCIFCoutCloud_AS")]
        public async void MDCIFCoutCloud_AS()
        {
            if (await IsTerainAsync())
            {
                if (!CheckWorkingFolder())
                {
                    return;
                }
                IFCCloudSettings CloudSettings = null;
                if (!ReadConfigurationFile(ref CloudSettings))
                {
                    return;
                }
                // Cleared only after all checks and the read succeed, so the log that follows
                // belongs to this run.
                MDCIFCoutGV.LogFileLines.Clear();
                MDCIFCoutGV.WriteToCommand("Checking License");
                // When the async check passed at once, IsTerainAsync did not set _isquazi, so the
                // value from before is passed.
                DoIt(CloudSettings, MDCIFCoutGV._isquazi);
            }
        }
       
        /// <summary>
        /// Stores the current ONLINEUSERID in the registry and refuses when it is empty. A
        /// non-string value becomes null, throws at Trim and is reported only as Error-13 on the
        /// command line.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("._MDCSADSETUSERID")]
        public void MDCSADSETUSERID()
        {
            try
            {
                MDCIFCoutGV._UserId = Application.GetSystemVariable("ONLINEUSERID") as string;
                if (MDCIFCoutGV._UserId.Trim().Length == 0)
                {
                    GeneralUtils.DisplayMessage("Please sign in with your Autodesk 360 Account first then try again");
                    return;
                }
                GeneralUtils.WriteToRegistry("USERID", "ONLINEUSERID", MDCIFCoutGV._UserId);
                GeneralUtils.DisplayMessage("YOUR ONLINE USER ID HAS BEEN REGISTERED WITH THE PROGRAM");
                return;
            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Error-13 " + e.Message);
            }
        }

        /// <summary>
        /// Selects everything in the active drawing and records the ObjectId of the first object of
        /// each DXF class that opens as a filer object. Unless the category is excluded, it has
        /// ADSEntity fill a Plant3DPartData for that object, then sorts the results by category.
        /// </summary>
        private void SetAllEntities(ref Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection allids, ref List<int> reds, ref List<int> blues, ref List<int> greens, ref List<Plant3DPartData> _EntityProps)
        {
            Autodesk.AutoCAD.ApplicationServices.Document Doc = Application.DocumentManager.MdiActiveDocument;
            // The transaction is only handed to SetEntityProps and never committed, so disposing
            // it aborts it; the calls here only read.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult pr = Doc.Editor.SelectAll();
                // SelectAll gives a non-OK status when nothing can be selected, and the lists then
                // stay empty.
                if (pr.Status == PromptStatus.OK)
                {
                    SelectionSet ss = pr.Value;
                    HashSet<string> hs = new HashSet<string>();
                    foreach (SelectedObject sso in ss)
                    {
                        if (sso != null)
                        {
                            if (!sso.ObjectId.IsErased)
                            {
                                if (!sso.ObjectId.IsEffectivelyErased)
                                {
                                    // Builds an Advance Steel ObjectId from the same underlying
                                    // pointer so DatabaseManager can look up the filer object.
                                    Autodesk.AdvanceSteel.CADLink.Database.ObjectId aId2 = new Autodesk.AdvanceSteel.CADLink.Database.ObjectId(sso.ObjectId.OldIdPtr);
                                    var Id = DatabaseManager.GetFilerObjectId(aId2, false);
                                    FilerObject _obj = DatabaseManager.Open(Id);
                                    if (_obj != null)
                                    {
                                        // Deduplication by DXF class name happens before the
                                        // filter and before SetEntityProps. Only the first object
                                        // of each class is tried: of 500 objects of one class, one
                                        // contributes, and if it fails the class contributes
                                        // nothing.
                                        if (hs.Add(sso.ObjectId.ObjectClass.DxfName))
                                        {
                                            // The id is added even when the category is later
                                            // filtered out or SetEntityProps fails.
                                            allids.Add(sso.ObjectId);
                                            ADSEntity e = new ADSEntity(sso.ObjectId);
                                            Plant3DPartData eProp = new Plant3DPartData();
                                            // Every "AST" substring is removed, not just a leading
                                            // one; ASTPLATE becomes PLATE.
                                            eProp.Category = sso.ObjectId.ObjectClass.DxfName.Replace("AST", "");
                                            // Excludes these exact names plus anything that starts
                                            // with X or HOLE after the removal.
                                            if (!eProp.Category.Equals("BLOCKREFERENCEEX") &&
                                                 !eProp.Category.Equals("GRID") && !eProp.Category.Equals("USERDIALOG") &&
                                                 !eProp.Category.StartsWith("X") && !eProp.Category.StartsWith("HOLE"))
                                            {
                                                eProp.ExtendedType = _obj.ToString();
                                                // The part data is kept only when SetEntityProps
                                                // reports success.
                                                if (e.SetEntityProps(tr, ref eProp) == true)
                                                {
                                                    _EntityProps.Add(eProp);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reassigns the ref parameter, so the caller's variable receives the new
            // category-ordered list.
            _EntityProps = _EntityProps.OrderBy(x => x.Category).ToList();
        }

        /// <summary>
        /// sp goes to the TreeItemEx constructor; callers pass tvx itself there, and the export
        /// later reads each child's _parent.Name.
        /// </summary>
        private void AddTreeItem(ref TreeItemEx tvx, string s, TreeItemEx sp)
        {
            TreeItemEx item = new TreeItemEx(s,sp);
            tvx.Children.Add(item);
        }

        /// <summary>
        /// Asks for a .prts path and gathers one property set per DXF class from the drawing. It
        /// builds a tree of ten fixed user-attribute entries plus one node per class with its
        /// sorted property names, then writes the tree as XML parent/child rows.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("._MDCADSEXPORTPROJECT")]
        public void MDCADSEXPORTPROJECT()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Export Property File (*.prts)|*.prts"; // Filter files by extension
                dialog.FilterIndex = 2;
                dialog.RestoreDirectory = true;
                // Show save file dialog box
                Nullable<bool> result = dialog.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    string fileName = dialog.FileName;
                    Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection allids = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                    List<int> reds = new List<int>(), blues = new List<int>(), greens = new List<int>();
                    List<Plant3DPartData> _EntityProps = new List<Plant3DPartData>();
                    List<TreeItemEx> menuitems = new List<TreeItemEx>();

                    SetAllEntities(ref allids, ref reds, ref blues, ref greens, ref _EntityProps);
                    // With nothing collected, such as when SelectAll fails or no class passes the
                    // filters, the command stops before writing.
                    if (_EntityProps.Count == 0)
                    {
                        GeneralUtils.DisplayMessage("Failed to get project properties."); return;
                    }
                    // Header node whose ten fixed slots are written first in the file.
                    TreeItemEx vtemp = new TreeItemEx("USER ATTRIBUTES", null);
                    
                    AddTreeItem(ref vtemp, "User Attribute 01", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 02", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 03", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 04", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 05", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 06", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 07", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 08", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 09", vtemp);
                    AddTreeItem(ref vtemp, "User Attribute 10", vtemp);
                    menuitems.Add(vtemp);
                    foreach (Plant3DPartData eProp in _EntityProps)
                    {
                        // Each node is named from PnPClassName with AST removed.
                        var _temp = new TreeItemEx(eProp.PnPClassName.Replace("AST", ""), null); _temp.IsSelected = true;
                        // Sorted in place, which also reorders the list held by eProp.
                        eProp.propDisplayKeys.Sort();
                        foreach (string dn in eProp.propDisplayKeys)
                        {
                            AddTreeItem(ref _temp, dn, _temp);
                        }
                        menuitems.Add(_temp);

                    }
                    List<TreeItemExport> exportItems = new List<TreeItemExport>();
                    // Only children are written, one row per property with its parent name; a
                    // class with no properties leaves no row in the file.
                    foreach (TreeItemEx ss in menuitems)
                    {
                        foreach (TreeItemEx tt in ss.Children)
                        {
                            TreeItemExport ee = new TreeItemExport();
                            ee.Name = tt.Name;
                            ee.ParentName = tt._parent.Name;
                            ee._isSelected = tt.IsSelected;
                            exportItems.Add(ee);
                        }                        
                    }
                    // The type comes from the list instance, List<TreeItemExport>, so
                    // XmlSerializer uses its default root element for that list type.
                    XmlSerializer SerializerObj1 = new XmlSerializer(exportItems.GetType());
                    // StreamWriter replaces an existing file; the save dialog prompts before
                    // overwrite by default.
                    using (StreamWriter WriteFileStream1 = new StreamWriter(fileName))
                        SerializerObj1.Serialize(WriteFileStream1, exportItems);
                    GeneralUtils.DisplayMessage("File " + fileName + " has been saved");
                    return;

                }
                return;
            }
            catch (System.Exception e)
            {
                // Any failure, during selection, tree building or writing, is only echoed to the
                // command line as Error-15.
                MDCIFCoutGV.WriteToCommand("Error-15 " + e.Message);
            }
        }
    }
}
