/*
 * Registers AutoCAD commands for a batch export of drawings, for saving the current online user
 * id, and for exporting Plant project property names. The export command first passes a check
 * through the TerrainView object. It then reads an XML configuration whose path comes from the
 * USERS1 system variable and copies its settings into the static MDCIFCoutGV state. Next it
 * rebuilds the checked property list and the list of drawings, opens each drawing as a side
 * database and hands them to FileProcessorView. MDCIFCoutGV links these steps: PropKeys,
 * FileExportDataCol and _databaseIds are cleared and refilled on each run, in that order, before
 * the dialog opens. The project export command maps column display names through a fixed table and
 * serializes the result to XML.
 */
extern alias PDL;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using IFCout_Cloud_AS;
using System.IO;

using System.Xml.Serialization; 
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;

namespace MeltaVan
{
    public class MeltaVanCommands
    {
        /// <summary>
        /// Built when the command object is created, from the static _ArcId and UserId.
        /// IsTerainAsync may replace it with a fresh instance before showing it.
        /// </summary>
        private MDCXDATAo1.XDATAo1.TerrainView dlg = new MDCXDATAo1.XDATAo1.TerrainView(_ArcId, UserId, "IFCout-Cloud");

        #region License System

        private static string _ArcId = "YOUR_APP_ID";
        /// <summary>
        /// Read once, when the class is first used, so a later sign-in does not change it. The cast
        /// with 'as' yields null if the variable is not a string. VELRENIASetUserId reads the same
        /// variable again into a different field.
        /// </summary>
        private static string UserId = ((Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ONLINEUSERID")) as string);


        /// <summary>
        /// Returns true when the check passes. It first awaits IsTerraineXAsync on the current
        /// object. If that fails and IsQuazi is true, the RetX text is shown and no dialog is
        /// offered. Otherwise a fresh TerrainView is shown modally, and accepting it stores
        /// Barried() and the IsQuazi flag in MDCIFCoutGV for the rest of the run. Any exception
        /// counts as a failed check, so the command does nothing further.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> IsTerainAsync()
        {
            try
            {
                if (await dlg.IsTerraineXAsync())
                {
                    return true;
                }
                else
                {
                    // Reached only when the async check returned false.
                    if (dlg.IsQuazi())
                    {
                        GeneralUtils.DisplayMessage(dlg.RetX());
                        return false;
                    }
                    else
                    {
                        // The dialog is shown from a new object, not from the one whose checks
                        // just ran.
                        dlg = new MDCXDATAo1.XDATAo1.TerrainView(_ArcId, UserId, "IFCout-Cloud");

                        // GetValueOrDefault turns a null result, such as closing without a choice,
                        // into false.
                        if (dlg.ShowDialog().GetValueOrDefault())
                        {
                            MDCIFCoutGV.Email = dlg.Barried();
                            // Cleared first, so a throw before the next assignment cannot leave a
                            // value from an earlier run.
                            MDCIFCoutGV.isquazi = false;
                            var s = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            // DoIt later receives this flag as _isquazi and passes it to
                            // FileProcessorView.
                            MDCIFCoutGV.isquazi = dlg.IsQuazi();

                            // The message depends on the flag just read. The second form appends
                            // the Barried() value.
                            if (MDCIFCoutGV.isquazi)
                                s.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
                            else
                                s.Editor.WriteMessage("\nIFCout license verified: Valid VELRENIA License."+ dlg.Barried());

                            return true;
                        }
                        else
                            return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds MDCIFCoutGV.PropKeys from the checked entries only. Each entry is stored as
        /// Name=Value=Parent; for example Name "A", Value "B" and Parent "C" give "A=B=C". If
        /// nothing is checked the list ends empty and the method still returns true. It returns
        /// false only on an exception, and the list may then be partly filled. ProcessFiles stops
        /// when this returns false.
        /// </summary>
        private bool SetProperties(IFCCloudSettings CloudSettings)
        {
            try
            {
                MDCIFCoutGV.PropKeys.Clear();
                foreach (Topic PropItem in CloudSettings.PropertyList)
                {
                    if (PropItem.IsChecked)
                    {
                        MDCIFCoutGV.PropKeys.Add(PropItem.Name + "=" + PropItem.Value + "=" + PropItem.Parent);
                        MDCIFCoutGV.WriteToCommand("Property: " + PropItem.Parent );
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Error-7 " + e.Message);
                return false;
            }

        }

        #region Information
        /// <summary>
        /// Lists only the top level of the folder, without recursion. Because the extension is
        /// upper-cased before comparing, ".dwg" and ".Dwg" both match. Directory.GetFiles throws
        /// for a missing folder, which is why the caller checks Directory.Exists first.
        /// </summary>
        private List<string> ListSingleFolder(string FullPath)
        {
            List<string> FoundFiles = new List<string>();

            foreach (string f in Directory.GetFiles(FullPath))
                {
                    if (Path.GetExtension(f).ToUpper().Equals(".DWG"))
                    {
                        FoundFiles.Add(f);
                    }
                }
             return FoundFiles;
        }

        private List<string> GetAllDirDrawings(string sname)
        {
            return ListSingleFolder(sname);
        }

        /// <summary>
        /// Rebuilds MDCIFCoutGV.FileExportDataCol in one of two modes. In folder mode every drawing
        /// in the folder of each listed path is taken. Otherwise only the listed files that exist
        /// are taken. Each entry gets its output folder from PlaceIFCFileInSameFolder. The result
        /// is true only when at least one entry was added, and ProcessFiles depends on that.
        /// </summary>
        private bool SetDrawingList(IFCCloudSettings CloudSettings)
        {
            MDCIFCoutGV.FileExportDataCol.Clear();

            if (CloudSettings.ExportAllinFolder)
            {
                // Several listed drawings may share a folder, so the same folder can be scanned
                // more than once. For example, two drawings in one folder cause two scans, but
                // each file is added once. The default string comparer is case-sensitive, so paths
                // that differ only in case count as different.
                HashSet<string> listOfunique = new HashSet<string>();

                foreach (DrawingData Item in CloudSettings._DrawingDataCol)
                {
                    string LocalDWGPath = Item.DWGPath;
                    // Blank or whitespace-only paths are skipped. DWGPath must not be null,
                    // because Trim is called on it.
                    if (LocalDWGPath.Trim().Length > 0)
                    {
                        string DirectoryPath = Path.GetDirectoryName(LocalDWGPath);
                        // A folder that no longer exists is skipped without a message.
                        if (Directory.Exists(DirectoryPath))
                        {
                            List<string> _allfiles = GetAllDirDrawings(DirectoryPath); 

                            foreach (string sfullpath in _allfiles)
                            {
                                if (listOfunique.Add(sfullpath))
                                {
                                    ExportFileData ExportData = new ExportFileData();
                                    ExportData.FullPath = sfullpath;
                                    ExportData.IsDownloaded = false;

                                    // The output goes either beside the drawing or to the single
                                    // configured folder.
                                    if (CloudSettings.PlaceIFCFileInSameFolder)
                                        ExportData.IFCoutFilePath = Path.GetDirectoryName(sfullpath);
                                    else
                                        ExportData.IFCoutFilePath = CloudSettings.IFCFolderLocation;

                                    MDCIFCoutGV.FileExportDataCol.Add(ExportData);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Paths are used as given, with no duplicate check, so a path listed twice gives
                // two entries.
                foreach (DrawingData Item in CloudSettings._DrawingDataCol)
                {
                    string LocalDWGPath = Item.DWGPath;
                    if (LocalDWGPath.Trim().Length > 0)
                    {
                         ExportFileData ExportData = new ExportFileData();
                            // This local named Path hides the System.IO.Path class, which is why
                            // the calls below spell out System.IO.Path.
                            string Path = LocalDWGPath;
                            // A missing file is reported and skipped, and it does not count toward
                            // the true result.
                            if (File.Exists(Path))
                            {
                                MDCIFCoutGV.WriteToCommand("Local File: " + System.IO.Path.GetFileName(LocalDWGPath) + " will be processed");
                                ExportData.FullPath = Path;
                                ExportData.IsDownloaded = false;
                                if (CloudSettings.PlaceIFCFileInSameFolder)
                                    ExportData.IFCoutFilePath = System.IO.Path.GetDirectoryName(LocalDWGPath);
                                else
                                    ExportData.IFCoutFilePath = CloudSettings.IFCFolderLocation;

                                MDCIFCoutGV.FileExportDataCol.Add(ExportData);
                            }
                            else
                            {
                                MDCIFCoutGV.WriteToCommand("Local File: " + LocalDWGPath + " was not found");
                            }
                    }
                }

            }
            return MDCIFCoutGV.FileExportDataCol.Count > 0;
        }

        #endregion

        /// <summary>
        /// Deserializes IFCCloudSettings from the file named in MDCIFCoutGV.WorkingFolder_Location,
        /// which CheckWorkingFolder must set first. The new object goes back through the ref
        /// parameter. On success several export settings are copied into MDCIFCoutGV. A missing
        /// file, invalid XML or any other exception, and also a null result, is reported and
        /// returns false.
        /// </summary>
        private bool ReadConfigurationFile(ref IFCCloudSettings CloudSettings )
        {
            bool RetVal = false;
            try
            {
                // The using declaration disposes the reader when the method's scope ends,
                // including when Deserialize throws.
                XmlSerializer _XmlSerializer = new XmlSerializer(typeof(IFCCloudSettings));
                using StreamReader streamReader = new StreamReader(MDCIFCoutGV.WorkingFolder_Location);

                if (streamReader != null)
                {
                    CloudSettings = (IFCCloudSettings)_XmlSerializer.Deserialize(streamReader);
                    streamReader.Close();

                    RetVal = true;
                    MDCIFCoutGV.WriteToCommand("Configuration File was read: " + MDCIFCoutGV.WorkingFolder_Location);
                    MDCIFCoutGV.WriteToCommand("Log File: " + CloudSettings.LogFilesFolder);
                    // The values are copied into shared state here, before ProcessFiles runs, so
                    // the later export stages read them from MDCIFCoutGV and not from
                    // CloudSettings.
                    MDCIFCoutGV.R = CloudSettings.R;
                    MDCIFCoutGV.B = CloudSettings.B;
                    MDCIFCoutGV.G = CloudSettings.G;
                    MDCIFCoutGV.ExportNestedEntities = CloudSettings.ExportNestedEntities;
                    MDCIFCoutGV.AddInsulation = CloudSettings.AddInsulation;
                    MDCIFCoutGV.UsePipeColor = CloudSettings.UsePipeColor;
                    MDCIFCoutGV.bReduceFileSize = CloudSettings.bReduceFileSize;
                    MDCIFCoutGV.ExportLayer = CloudSettings.ExportLayer; 
                    MDCIFCoutGV._bExportWithValueOnly = CloudSettings._bExportWithValueOnly;
                    MDCIFCoutGV.InsulationTranceperancy = CloudSettings.InsulationTranceperancy;
                }
            }
            catch (System.Exception ) 
            {
                RetVal = false;
            }

            // Both failure paths end here, so each one writes the same "was not read" message.
            if (!RetVal || CloudSettings == null)
            {
                MDCIFCoutGV.WriteToCommand("Configuration File was not read: " + MDCIFCoutGV.WorkingFolder_Location);
                RetVal = false;
                return RetVal;
            }

            return RetVal;
        }


        /// <summary>
        /// Returns true when another process holds the file. It tries an exclusive read-write open
        /// with FileShare.None, and success means no other handle blocks it. For IO errors, only
        /// sharing or lock violations count as locked. A missing file raises FileNotFoundException,
        /// whose low code 2 returns false. Any other exception type returns true. errorMessage is
        /// written only on the exception paths.
        /// </summary>
        private bool IsFileLocked(string path, ref string errorMessage)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // File is not locked
                    return false;
                }
            }
            catch (IOException ex)
            {
                // HRESULT value for sharing violation is 0x80070020
                int hrValue = Marshal.GetHRForException(ex) & 0xFFFF;
                // The mask keeps only the low 16 bits of the HRESULT, which hold the Win32 error
                // code compared below.
                errorMessage = ex.Message + "IsFileLocked Checking";
                return hrValue == 32 || hrValue == 33;
                // ERROR_SHARING_VIOLATION = 32
                // ERROR_LOCK_VIOLATION = 33
            }
            catch (System.Exception ex)
            {
                errorMessage = ex.Message + "IsFileLocked Checking";
                return true;
                // Other exceptions, file is likely locked
            }
        }


        #region traverse
        /// <summary>
        /// Opens the drawing as a side database with no document window: no default drawing is
        /// built and noDocument is true. CloseInput(true) loads the whole file into memory and
        /// releases the file. The Database is not disposed here, because it stays in _databaseIds
        /// for FileProcessorView. A failure is logged and only this file is skipped.
        /// </summary>
        private void ProcessOneFile(ExportFileData FileExport)
        {
            try
            {
                 MDCIFCoutGV.WriteToCommand("Processing File: " + FileExport.FullPath);
                DatabaseIds DBIds = new DatabaseIds();
                Database db = new Database(false, true);
                db.ReadDwgFile(FileExport.FullPath, FileOpenMode.OpenForReadAndAllShare, true, "");
                db.CloseInput(true);
                
                DBIds.db = db;
                DBIds.FileName = FileExport.FullPath;
                DBIds.FileExport = FileExport;
                MDCIFCoutGV._databaseIds.Add(DBIds);
            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Failed to read File : " + FileExport.FullPath + " ERROR: " + e.Message);
            }
        }

        /// <summary>
        /// Resets TotalNumber to 0, then fills PropKeys and FileExportDataCol. Because of the
        /// &amp;&amp; short-circuit, the drawing list is built only if the properties were set.
        /// After _databaseIds is cleared, each listed file is opened. The modal processor dialog
        /// appears only if at least one drawing opened.
        /// </summary>
        private void ProcessFiles(IFCCloudSettings CloudSettings,bool _isquazi)
        {
            MDCIFCoutGV.TotalNumber = 0;


            if ( SetProperties(CloudSettings) && SetDrawingList(CloudSettings))
            {
                MDCIFCoutGV._databaseIds.Clear();
                foreach (ExportFileData ListItem in MDCIFCoutGV.FileExportDataCol)
                {
                    // The file is checked again here because in folder mode entries come from an
                    // earlier directory listing.
                    if (File.Exists(ListItem.FullPath))
                        ProcessOneFile(ListItem);
                    else
                        MDCIFCoutGV.WriteToCommand("File: " + ListItem.FullPath + " doesn't exist");
                }

                if (MDCIFCoutGV._databaseIds.Count > 0)
                {
                    // This local hides the field of the same name, which holds the TerrainView
                    // object.
                    FileProcessorView dlg = new FileProcessorView(CloudSettings,_isquazi);
                    dlg.ShowDialog();
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs only after the check in MDCIFCoutCloud has passed. When the configuration is read,
        /// more settings are copied into MDCIFCoutGV and logged, and then ProcessFiles runs. If
        /// reading fails nothing else happens. PropertyList must not be null, or the count line
        /// throws into the command's catch.
        /// </summary>
        private void DoIt(bool _isquazi)
        {
            IFCCloudSettings CloudSettings = null;

            if (ReadConfigurationFile(ref CloudSettings))
            {
                MDCIFCoutGV.WriteToCommand("Properties count: " + CloudSettings.PropertyList.Count);
                MDCIFCoutGV.ConfigFileName = CloudSettings.ConfigFileName;
                MDCIFCoutGV.WriteToCommand("Config File Name: " + MDCIFCoutGV.ConfigFileName);

                MDCIFCoutGV.m_bShowColor = CloudSettings.ShowColor;
                MDCIFCoutGV.WriteToCommand("ShowColor: " + MDCIFCoutGV.m_bShowColor);

                MDCIFCoutGV.m_bExportMesh = CloudSettings.UseMeshing;
                MDCIFCoutGV.WriteToCommand("Export As Mesh: " + MDCIFCoutGV.m_bExportMesh);
                
                MDCIFCoutGV.m_bCombineFiles = CloudSettings.CombineFiles;
                MDCIFCoutGV.WriteToCommand("Combine Files: " + MDCIFCoutGV.m_bCombineFiles);
                
                MDCIFCoutGV._bIncludeAcadEntities = CloudSettings.IncludeAcadEntities;
                MDCIFCoutGV.WriteToCommand("Include Acad Entities: " + MDCIFCoutGV._bIncludeAcadEntities);

                MDCIFCoutGV.IFCFolderLocation = CloudSettings.IFCFolderLocation;
                MDCIFCoutGV.WriteToCommand("Folder Location: " + MDCIFCoutGV.IFCFolderLocation);
                
                MDCIFCoutGV.UnitMultiplier = CloudSettings.UnitMultiplier;
                MDCIFCoutGV.WriteToCommand("Unit Multiplier: " + MDCIFCoutGV.UnitMultiplier);
                
                MDCIFCoutGV.IFCVer = CloudSettings.IFCVer;
                MDCIFCoutGV.WriteToCommand("IFC Version: " + MDCIFCoutGV.IFCVer);
              
                // Every MDCIFCoutGV setting above is set before this call, and the export stages
                // read them from there.
                ProcessFiles(CloudSettings, _isquazi);
            } 
        }

        #region Reading Project Data

        /// <summary>
        /// Appends fixed lines of the form "left=right" and does not clear the list first, so
        /// calling it twice duplicates every entry. AddToUniqueData replaces a column display name
        /// that equals the left side with the right side. For example, "COG X" becomes "Center of
        /// Gravity X". The "WallThickness" entry keeps its trailing space in the output.
        /// </summary>
        private void SetDefaultProps(ref List<string> PropsCol)
        {
            PropsCol.Add("AcquisitionProperties=Acquisition Properties");
            PropsCol.Add("ActuatorHeight=Actuator Height");
            PropsCol.Add("ActuatorType=Actuator Type");
            PropsCol.Add("ActuatorWidth=Actuator Width");
            PropsCol.Add("Area=Area");
            PropsCol.Add("AreaWeight=Area Weight");
            PropsCol.Add("AreaWeightUnit=Area Weight Unit");
            PropsCol.Add("BOP=BOP");
            PropsCol.Add("BoltCompatibleStd=Bolt Compatible Std");
            PropsCol.Add("BoltSize=Bolt Size");
            PropsCol.Add("NumberInSet=Number In Set");
            PropsCol.Add("BOS=BOS");
            PropsCol.Add("BranchAngle1=Branch Angle1");
            PropsCol.Add("BranchAngle2=Branch Angle2");
            PropsCol.Add("WeldNumber=Weld Number");
            PropsCol.Add("FlangeOffset=Flange Offset");
            PropsCol.Add("Cage=Cage");
            PropsCol.Add("Code=Code");
            PropsCol.Add("COG X=Center of Gravity X");
            PropsCol.Add("COG Y=Center of Gravity Y");
            PropsCol.Add("COG Z=Center of Gravity Z");
            PropsCol.Add("ColumnID=Column ID");
            PropsCol.Add("Comment=Comment");
            PropsCol.Add("CompatibleStandard=Compatible Standard");
            PropsCol.Add("ComponentDesignation=Component Designation");
            PropsCol.Add("ConnectionPortCount=Connection Port Count");
            PropsCol.Add("ContentIsoSymbolDefinition=Content Iso Symbol Definition");
            PropsCol.Add("ControlValve=Control Valve");
            PropsCol.Add("COS X=COS X");
            PropsCol.Add("COS Y=COS Y");
            PropsCol.Add("COS Z=COS Z");
            PropsCol.Add("CurveRadius=Curve Radius");
            PropsCol.Add("CutbackAngle=Cutback Angle");
            PropsCol.Add("CutLength=Cut Length");
            PropsCol.Add("DesignPressureFactor=Design Pressure Factor");
            PropsCol.Add("DesignStd=Design Std");
            PropsCol.Add("Eccentricity=Eccentricity");
            PropsCol.Add("End X=End X");
            PropsCol.Add("End Y=End Y");
            PropsCol.Add("End Z=End Z");
            PropsCol.Add("EndConnections=End Connections");
            PropsCol.Add("EndType=End Type");
            PropsCol.Add("EngagementLength=Engagement Length");
            PropsCol.Add("Facing=Facing");
            PropsCol.Add("Failure=Failure");
            PropsCol.Add("Fixed=Fixed");
            PropsCol.Add("FlangeStd=Flange Std");
            PropsCol.Add("FlangeThickness=Flange Thickness");
            PropsCol.Add("FlowDependent=Flow Dependent");
            PropsCol.Add("From Height=From Height");
            PropsCol.Add("GasketStd=Gasket Std");
            PropsCol.Add("Height=Height");
            PropsCol.Add("InsulationSpec=Insulation Spec");
            PropsCol.Add("InsulationThickness=Insulation Thickness");
            PropsCol.Add("InsulationType=Insulation Type");
            PropsCol.Add("ItemCode=Item Code");
            PropsCol.Add("JointType=Joint Type");
            PropsCol.Add("Justification=Justification");
            PropsCol.Add("Length=Length");
            PropsCol.Add("LengthUnit=Length Unit");
            PropsCol.Add("LinearWeight=Linear Weight");
            PropsCol.Add("LinearWeightUnit=Linear Weight Unit");
            PropsCol.Add("LineNumberTag=Line Number Tag");
            PropsCol.Add("LoopNumber=Loop Number");
            PropsCol.Add("Manufacturer=Manufacturer");
            PropsCol.Add("MatchingPipeOd=Matching Pipe Od");
            PropsCol.Add("Material=Material");
            PropsCol.Add("MaterialCode=Material Code");
            PropsCol.Add("MaterialStandard=Material Standard");
            PropsCol.Add("MaxLength=Max Length");
            PropsCol.Add("MinCutLength=Min Cut Length");
            PropsCol.Add("MinLength=Min Length");
            PropsCol.Add("NominalDiameter=Nominal Diameter");
            PropsCol.Add("NominalUnit=Nominal Unit");
            PropsCol.Add("Normally=Normally");
            PropsCol.Add("Number=Number");
            PropsCol.Add("Offset=Offset");
            PropsCol.Add("OperatorType=Operator Type");
            PropsCol.Add("Other=Other");
            PropsCol.Add("PartCategory=Part Category");
            PropsCol.Add("PartFamilyId=Part Family Id");
            PropsCol.Add("PartFamilyLongDesc=Long Description (Family)");
            PropsCol.Add("PartSizeLongDesc=Long Description (Size)");
            PropsCol.Add("PartSubType=Part Sub Type");
            PropsCol.Add("PathAngle=Path Angle");
            PropsCol.Add("PnPClassName=PnPClassName");
            PropsCol.Add("PnPGuid=PnPGuid");
            PropsCol.Add("PnPID=PnPID");
            PropsCol.Add("PnPRevision=PnPRevision");
            PropsCol.Add("PnPStatus=PnPStatus");
            PropsCol.Add("PnPTimestamp=PnPTimestamp");
            PropsCol.Add("PortName=Port Name");
            PropsCol.Add("Position X=X Coordinate (Port 1)");
            PropsCol.Add("Position Y=Y Coordinate (Port 1)");
            PropsCol.Add("Position Z=COP Elevation (Port 1)");
            PropsCol.Add("PressureClass=Pressure Class");
            PropsCol.Add("Reference=Reference");
            PropsCol.Add("Required Spec=Required Spec");
            PropsCol.Add("Schedule=Schedule");
            PropsCol.Add("SegmentCount=Segment Count");
            PropsCol.Add("Service=Service");
            PropsCol.Add("Shape Size=Shape Size");
            PropsCol.Add("Shop_Field=Shop/Field");
            PropsCol.Add("ShortDescription=Short Description");
            PropsCol.Add("Size=Size");
            PropsCol.Add("SizeRecordId=Size Record Id");
            PropsCol.Add("Spec=Spec");
            PropsCol.Add("SpecRecordId=Spec Record Id");
            PropsCol.Add("SpoolNumber=Spool Number");
            PropsCol.Add("Start X=Start X");
            PropsCol.Add("Start Y=Start Y");
            PropsCol.Add("Start Z=Start Z");
            PropsCol.Add("Status=Status");
            PropsCol.Add("Step Size=Step Size");
            PropsCol.Add("StepSizeRecordId=Step Size Record Id");
            PropsCol.Add("SupportDetail=Support Detail");
            PropsCol.Add("SupportType=Support Type");
            PropsCol.Add("Tag=Tag");
            PropsCol.Add("TieInNumber=Tie InNumber");
            PropsCol.Add("To Height=To Height");
            PropsCol.Add("TOP=Top of Pipe");
            PropsCol.Add("TOS=Bottom of Pipe");
            PropsCol.Add("TracingSpec=Tracing Spec");
            PropsCol.Add("TracingType=Tracing Type");
            PropsCol.Add("Type=Type");
            PropsCol.Add("Unit=Unit");
            PropsCol.Add("UseFixedLength=Use Fixed Length");
            PropsCol.Add("ValveAlignment=Valve Alignment");
            PropsCol.Add("ValveBodyType=Valve Body Type");
            PropsCol.Add("ValveCode=Valve Code");
            PropsCol.Add("ValveDetail=Valve Detail");
            PropsCol.Add("WallThickness=Wall Thickness ");
            PropsCol.Add("Weight=Weight");
            PropsCol.Add("WeightUnit=Weight Unit");
        }
        /// <summary>
        /// Gets the "Piping" part of the current Plant project and its DataLinksManager through the
        /// ref parameter. It returns true only when that manager is not null. A failed cast or a
        /// missing project or part is caught and returns false.
        /// </summary>
        private bool SetDataLink(ref DataLinksManager dlm)
        {
            try
            {
                Autodesk.ProcessPower.ProjectManager.Project project = (Autodesk.ProcessPower.ProjectManager.Project)Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];

                dlm = ((DataLinksManager)project.DataLinksManager);

                return dlm != null;
            }
            catch (System.Exception )
            {
                return false;
            }

        }
        /// <summary>
        /// For each column, reads its DisplayName attribute and compares it with the left side of
        /// each PropsCol line, using a case-sensitive exact match. The first match replaces it with
        /// the right side; for example "Position Z" becomes "COP Elevation (Port 1)", while an
        /// unmatched name stays as it is. Lines that do not split into exactly two parts are
        /// ignored. The column name and the mapped name are then appended to tableProps.
        /// </summary>
        private void AddToUniqueData(ref CustomizedProps tableProps, PnPTable table,List<string> PropsCol)
        {

            foreach (PnPColumn column in table.AllColumns)
            {
                // The try is per column, so one failing column, for example one whose DisplayName
                // comes back null and throws on Equals, is left out and the rest are still added.
                try
                {
                    string displayName = table.GetColumnAttribute(column.Name.Trim(), "DisplayName");
                    foreach (string PropMapLine in PropsCol)
                    {
                        string[] PropMapArr = PropMapLine.Split('=');
                        if (PropMapArr.Length == 2)
                        {
                            if (displayName.Equals(PropMapArr[0]))
                            {
                                displayName = PropMapArr[1];
                                break;
                            }
                        }
                    }

                    PropData comppropItem = new PropData();
                    comppropItem.Property = column.Name;
                    comppropItem.ModifiedProperty = displayName;
                    tableProps._PropData.Add(comppropItem);

                }
                catch (System.Exception ) { }
            }

        }
        /// <summary>
        /// Walks two levels below the named table. A derived table that has derived tables of its
        /// own is represented only by those children, not by itself. A derived table with no
        /// children is recorded directly. Deeper levels are not visited. A table missing from the
        /// project adds nothing.
        /// </summary>
        private void SetSubTableData(string tablename, ref List<CustomizedProps> _CustomizedProps, List<string> PropsCol, PnPDatabase db)
        {
            StringCollection tableStringCollection = db.Tables[tablename]?.DerivedTables ?? new StringCollection();

            foreach (var tableName in tableStringCollection)
            {
                // A name listed as derived but absent from db.Tables is skipped.
                PnPTable table = db.Tables[tableName];
                if (table != null)
                {
                    StringCollection CTableStringCollection = table.DerivedTables;
                    if (CTableStringCollection.Count > 0)
                    {
                        foreach (var TbName in CTableStringCollection)
                        {
                            // A grandchild name with no table is skipped, and its parent is still
                            // not recorded, because the branch taken depends only on the child
                            // count.
                            PnPTable ctbl = db.Tables[TbName];
                            if (ctbl != null)
                            {
                                CustomizedProps comppropItem = new CustomizedProps();
                                comppropItem.Name = TbName;
                                AddToUniqueData(ref comppropItem, ctbl, PropsCol);
                                _CustomizedProps.Add(comppropItem);
                            }
                        }
                    }
                    else
                    {
                        CustomizedProps comppropItem = new CustomizedProps();
                        comppropItem.Name = tableName;
                        AddToUniqueData(ref comppropItem, table, PropsCol);
                        _CustomizedProps.Add(comppropItem);
                    }
                }
            }
        }
        /// <summary>
        /// Fills PropsCol first, because AddToUniqueData needs the mapping. It then walks each
        /// named base table, appending entries in the order of the calls below, which sets the
        /// group order in the exported file. With no data links manager it returns with only the
        /// default list. The caller then sees an empty _CustomizedProps and reports failure. An
        /// exception stops the remaining tables but keeps those already collected.
        /// </summary>
        private void SetAllProps(ref List<string> PropsCol, ref List<CustomizedProps> _CustomizedProps)
        {
            try
            {
                SetDefaultProps(ref PropsCol);
                    try
                    {
                        DataLinksManager dlm = null;
                        
                        SetDataLink( ref dlm);
                        
                        if (dlm == null)
                        {
                            return;
                        }
                        //Getting Database
                        Autodesk.ProcessPower.ProjectManager.Project project = (Autodesk.ProcessPower.ProjectManager.Project)Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];
                        
                        Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Piping");

                        // The PnP database supplies the table and column definitions that
                        // SetSubTableData reads.
                        PnPDatabase pnpdb = dlm.GetPnPDatabase();

                        SetSubTableData("PipeRunComponent", ref _CustomizedProps, PropsCol, pnpdb);
                        SetSubTableData("Equipment", ref _CustomizedProps, PropsCol, pnpdb);
                        SetSubTableData("Fasteners", ref _CustomizedProps, PropsCol, pnpdb);

                        SetSubTableData("StructureMember", ref _CustomizedProps, PropsCol, pnpdb);
                        SetSubTableData("StructureLadder", ref _CustomizedProps, PropsCol, pnpdb);
                        SetSubTableData("StructureRailing", ref _CustomizedProps, PropsCol, pnpdb);
                        SetSubTableData("StructureStair", ref _CustomizedProps, PropsCol, pnpdb);
                        SetSubTableData("StructureStep", ref _CustomizedProps, PropsCol, pnpdb);

                        SetSubTableData("P3dConnector", ref _CustomizedProps, PropsCol, pnpdb);

                        SetSubTableData("StructurePlate", ref _CustomizedProps, PropsCol, pnpdb);

                    }
                    catch { }
            }
            catch{   
                   
            }
        }

        #endregion


        /// <summary>
        /// Treats the USERS1 system variable as the full path of the configuration file and stores
        /// it for ReadConfigurationFile. Despite the method's name, File.Exists tests a file, not a
        /// folder. If the variable is not a string the path is null, File.Exists returns false, and
        /// the not-found message is shown.
        /// </summary>
        private bool CheckWorkingFolder()
        {
            try
            {
                MDCIFCoutGV.WorkingFolder_Location = (Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("USERS1")) as string; 

                if (!File.Exists(MDCIFCoutGV.WorkingFolder_Location))
                {
                    string ErrMessage = MDCIFCoutGV.WorkingFolder_Location + " Configuration File was not found";
                    MDCIFCoutGV.WriteToCommand(ErrMessage);
                    GeneralUtils.DisplayMessage(ErrMessage);
                    return false;
                }
                else
                {
                    MDCIFCoutGV.WriteToCommand("Configuration File is set to: " + MDCIFCoutGV.WorkingFolder_Location);
                    return true;
                }

            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Error-1 " + e.Message);
                return false;
            }

        }
        
        /// <summary>
        /// Entry point of the export. The command is async void, so AutoCAD regains control at the
        /// first await that does not finish at once, and the rest runs later. That is why every
        /// exception must be caught here, since none can reach a caller. The log lines are cleared
        /// per run. CheckWorkingFolder must run before DoIt because it sets the configuration path.
        /// If the file is missing, ReadConfigurationFile also fails and reports it.
        /// </summary>
        [CommandMethod("._MDCIFCoutCloud")]
        public async void MDCIFCoutCloud()
        {
            try
            {
                MDCIFCoutGV.LogFileLines.Clear();

                if (await IsTerainAsync())
                {
                    CheckWorkingFolder();
                    DoIt(MDCIFCoutGV.isquazi);
                }
            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Error-12 " + e.Message);
            }
        }


        /// <summary>
        /// Reads ONLINEUSERID again and stores it both in MDCIFCoutGV._UserId and in the registry,
        /// under "USERID" and "ONLINEUSERID". An empty value asks the user to sign in and stores
        /// nothing. A null value throws on Trim and is logged as Error-13. The static UserId used
        /// by TerrainView is not changed.
        /// </summary>
        [CommandMethod("._MDCSETUSERID")]
        public void VELRENIASetUserId()
        {
            try
            {
                MDCIFCoutGV._UserId = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ONLINEUSERID") as string;
                
                if (MDCIFCoutGV._UserId.Trim().Length == 0)
                {
                    GeneralUtils.DisplayMessage("Please sign in with your Autodesk 360 Account first then try again");
                    return;
                }

                GeneralUtils.WriteToRegistry("USERID", "ONLINEUSERID", MDCIFCoutGV._UserId);

                GeneralUtils.DisplayMessage("YOUR ONLINE USER ID HAS BEEN REGISTERED WITH THE PROGRAM");


            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Error-13 " + e.Message);
            }

        }
        /// <summary>
        /// Asks for a .prtp target, collects the property mappings with SetAllProps and writes the
        /// List&lt;CustomizedProps&gt; as XML. XmlSerializer names the root of a List of
        /// CustomizedProps "ArrayOfCustomizedProps". If no tables were collected, no file is
        /// created and a failure message is shown. Any exception, including a write error, is
        /// logged as Error-15.
        /// </summary>
        [CommandMethod("._MDCEXPORTPROJECT")]
        public void MDCEXPORTPROJECT()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "Export Property File (*.prtp)|*.prtp";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    string _fileName = dlg.FileName;
                    List<string> PropsCol = new List<string>();
                    List<CustomizedProps> _CustomizedProps = new List<CustomizedProps>();

                    SetAllProps(ref PropsCol, ref _CustomizedProps);

                    if (_CustomizedProps.Count == 0)
                    {
                        GeneralUtils.DisplayMessage("Failed to get project properties.");
                    }
                    else
                    {

                        // The serializer is built from the runtime list type, so the root element
                        // and item names follow CustomizedProps and its PropData entries.
                        XmlSerializer _XmlSerializer = new XmlSerializer(_CustomizedProps.GetType());
                        using StreamWriter TextWriter = new StreamWriter(_fileName);
                        _XmlSerializer.Serialize(TextWriter, _CustomizedProps);
                        TextWriter.Close();
                        
                        GeneralUtils.DisplayMessage("File " + _fileName+" has been saved");
                    }
                }
            }
            catch (System.Exception e)
            {
                MDCIFCoutGV.WriteToCommand("Error-15 " + e.Message);
            }
        }
    }

    /// <summary>
    /// AutoCAD calls Initialize when the assembly loads and Terminate when it unloads. Both are
    /// empty, so no state is prepared at load time, and everything the commands need is set up when
    /// they run.
    /// </summary>
    public class IFCout_Batch_Plugin : IExtensionApplication
    {
        public IFCout_Batch_Plugin()
        {
        }

        void IExtensionApplication.Initialize()
        {
        }

        void IExtensionApplication.Terminate()
        {
        }

 
    }

}
