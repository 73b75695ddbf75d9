/*
 * Backs a dialog that builds the list of drawing files to export and picks the output and log
 * folders, then writes the result into the shared settings object when saved. The constructor
 * reads the language setting from the registry, translates every caption, and loads the settings'
 * existing drawing entries into DrawingList. Browsing a folder fills _listItems with the .dwg
 * files found there. The Add buttons copy entries from _listItems into DrawingList, skipping paths
 * already present. Save checks the folders and the list, rebuilds the settings' drawing collection
 * from DrawingList and sets OK before closing; Close leaves OK false, although the browse buttons
 * and the checkbox have already written their choices into the settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Collections;
using System.Windows.Forms;



namespace IFCoutCloud
{
    /// <summary>
    /// Interaction logic for DrawingView.xaml
    /// </summary>
    public partial class DrawingView : Window
    {
        /// <summary>
        /// Set only by ReadLangRegistry; while false, Translate returns its input unchanged.
        /// </summary>
        private bool bTranslate;
        /// <summary>
        /// Created on the first Translate call that needs it and reused by later calls.
        /// </summary>
        private IFCoutCommon.EntryPoint ep;
        /// <summary>
        /// Becomes true only when SaveButton_Click passes every check, so the caller can tell a
        /// save from a plain close.
        /// </summary>
        public bool OK;
        /// <summary>
        /// Drawings found in the browsed folder, bound to LocadDrawingsList; null until the first
        /// successful browse, which AddAllDrawings checks before using it.
        /// </summary>
        List<TVNode> _listItems;
        /// <summary>
        /// Drawings chosen for export, bound to DrawingListView; the add paths compare full paths
        /// with case-sensitive string Equals, so C:\a.dwg and C:\A.DWG would both be kept.
        /// </summary>
        List<DrawingPath> DrawingList = new List<DrawingPath>();
        /// <summary>
        /// Full paths seen in the current ListSingleFolder call; it is cleared at the start of each
        /// call.
        /// </summary>
        HashSet<string> uniquenames = new HashSet<string>();
        IFCCloudSettings _IFCCloudSettings;
        /// <summary>
        /// Folder last chosen in ListDrawings, which ListSelectedDWGs scans.
        /// </summary>
        private string _sADLocation = "";
        private bool _bShowTooltips = true;
        private string _sLogFilePath = "";
        private string _IfcFolder = "";
        public DrawingView(IFCCloudSettings settings, bool bShowTooltips)
        {
            // Every named control used below exists only after InitializeComponent has run.
            InitializeComponent();

            this.Icon = GeneralUtils.GetEmbeddedImage("IFCoutCloud.ifcoutcld.ico");
            _bShowTooltips = bShowTooltips;
            string csLang = "";
            // Called for its effect on bTranslate, so it must run before the first Translate call;
            // otherwise every caption stays in English.
            ReadLangRegistry("Language", "Key", ref csLang);
            this.Title = Translate("Drawing List");
            // Tooltips are set only when the caller asks for them; the captions below are set in
            // every case.
            if (_bShowTooltips)
            {
                BrowseADButton.ToolTip = Translate("Select a folder that contains the drawings to export");
                AddAllButton.ToolTip = Translate("Add all drawing files to 'Drawings to Export' list");
                AddSelectedButton.ToolTip = Translate("Add selected drawing files to 'Drawings to Export' list");
                UseAllFolderDwgscheck.ToolTip = Translate("Export drawing Files in all selected folders currently present or in the future");
                BrowseADButtonIFC.ToolTip = Translate("Select IFC output files folder");
                BrowseLF.ToolTip = Translate("Select log files folder");
                RemoveAllButton.ToolTip = Translate("Remove all drawings from the list");
                SaveButton.ToolTip = Translate("Close after saving the changes you made if any");
                RemoveSelectedButton.ToolTip = Translate("Remove selected drawings from the list");

            }
            lgf1.Header = Translate("Log File Path");
            BrowseADButton.Content = Translate("Browse to Select Drawings");
            existdgrp.Header = Translate("Existing Drawings");
            AddAllButton.Content = Translate("Add All");
            AddSelectedButton.Content = Translate("Add");
            UseAllFolderDwgscheck.Content = Translate("Export all drawings in folder");
            ifoutputcgrp.Header = Translate("IFC output Files Folder");
            BrowseADButtonIFC.Content = Translate("Browse...");
            BrowseLF.Content = Translate("Browse...");
            RemoveAllButton.Content = Translate("Remove All");
            drgrp.Header = Translate("Drawings to Export");
            SaveButton.Content = Translate("Save and Close...");
            CloseButton.Content = Translate("Close");
            RemoveSelectedButton.Content = Translate("Remove");

            // The settings must be stored before SetConfigFileData, which reads them to fill the
            // lists and text boxes.
            _IFCCloudSettings = settings;
            SetConfigFileData();
        }
        /// <summary>
        /// Reads the language code for the current user and returns true only for a non-empty code
        /// other than "en". Registry.GetValue returns null when the key is missing and the default
        /// "" when the value is missing, so both cases give false with csValue set to "". A code
        /// such as "fr" turns bTranslate on, and "en" turns it back off. Any exception, including a
        /// cast failure for a value that is not a string, returns false and leaves bTranslate as it
        /// was.
        /// </summary>
        private bool ReadLangRegistry(string csSection, string csKey, ref string csValue)
        {
            string csRegKey = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection;
            try
            {
                csValue = (string)Microsoft.Win32.Registry.GetValue(csRegKey, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                else if (csValue.Length == 0)
                {
                    return false;
                }
                else
                {
                    bTranslate = true;
                    if (csValue.Equals("en"))
                    {
                        bTranslate = false;
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns s unchanged unless translation is on. If creating the translator or translating
        /// throws, the English text is returned instead.
        /// </summary>
        private string Translate(string s)
        {
            string r = s;
            if (bTranslate)
            {
                try
                {
                    if (ep == null)
                    {
                        ep = new IFCoutCommon.EntryPoint();
                    }
                    r = ep.Translate(s);
                }
                catch
                {
                    r = s;
                }
            }
            return r;
        }
        /// <summary>
        /// ItemsSource is set to null first so the ListView reads the plain List again, because a
        /// List raises no change notifications. This method only enables buttons and never disables
        /// them, so the remove paths disable them when the list becomes empty.
        /// </summary>
        private void UpdateSelectedList()
        {
            DrawingListView.ItemsSource = null;
            DrawingListView.ItemsSource = DrawingList;
            if (DrawingList.Count > 0)
            {
                RemoveAllButton.IsEnabled = true;
                RemoveSelectedButton.IsEnabled = true;
                DrawingListView.SelectedIndex = 0;
                SaveButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// After confirmation, empties DrawingList and unbinds the view. SaveButton stays enabled,
        /// but SaveButton_Click refuses an empty list.
        /// </summary>
        private void RemoveAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (!GeneralUtils.MessageAsk(Translate("Are you sure you want to remove all file names from the list?"))) return;
            RemoveAllButton.IsEnabled = false;
            RemoveSelectedButton.IsEnabled = false;
            DrawingListView.ItemsSource = null;
            DrawingList.Clear();
        }
        /// <summary>
        /// Rebuilds _listItems from scratch for _sADLocation only, without subfolders, and then
        /// rebinds it. Errors such as a missing or unreadable folder are shown as a message.
        /// </summary>
        private void ListSelectedDWGs()
        {
            try
            {
                LocadDrawingsList.ItemsSource = null;
                _listItems = new List<TVNode>();
                ListSingleFolder(_sADLocation);
                LocadDrawingsList.ItemsSource = _listItems;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 102" + ex.Message));
            }
        }
        /// <summary>
        /// Walks depth first: lists sdir, then recurses into each subfolder, appending to the same
        /// _listItems. Index values restart at 0 in each folder because ListSingleFolder keeps its
        /// own counter.
        /// </summary>
        private void ListNextDirectory(string sdir)
        {
            ListSingleFolder(sdir);
            string[] subdirectoryEntries = Directory.GetDirectories(sdir);
            foreach (string subd in subdirectoryEntries)
            {
                ListNextDirectory(subd);
            }
        }
        /// <summary>
        /// Appends the files in one folder, without subfolders, whose extension is .dwg in any
        /// letter case. Index counts only accepted files, so for a.txt, b.dwg and c.dwg the indexes
        /// are 0 and 1. The button enabling and the no-files message test all of _listItems, not
        /// only this folder's additions.
        /// </summary>
        private void ListSingleFolder(string FullPath)
        {
            int nIndx = 0;
            uniquenames.Clear();
            string[] fileEntries = Directory.GetFiles(FullPath);
            foreach (string f in fileEntries)
            {
                // ToUpper makes the match case-insensitive, so Plan.dwg and PLAN.DWG both pass.
                if (!Path.GetExtension(f).ToUpper().Equals(".DWG")) continue;
                if (!uniquenames.Add(f)) continue;  // only if unique
                TVNode item = new TVNode();
                item.FileName = Path.GetFileName(f);
                item.FullPath = f;
                item.Index = nIndx;
                _listItems.Add(item);
                nIndx++;
            }
            if (_listItems.Count > 0)
            {
                // Enables the Add buttons and selects the first entry so Add has something
                // selected at once.
                AddAllButton.IsEnabled = true;
                AddSelectedButton.IsEnabled = true;
                LocadDrawingsList.SelectedIndex = 0;
            }
            else
            {
                GeneralUtils.DisplayMessage(Translate("No drawing files were found in the selected folder"));
            }
        }
        /// <summary>
        /// Writes value as the only line of LogFiles.txt in a folder under the roaming application
        /// data directory. The folder is created if needed and any earlier content is overwritten.
        /// </summary>
        private void SetLogFilePath(string value)
        {
            string acdatafolder;
            try
            {
                acdatafolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CyleNor\IFCoutCloud\";
                string text_file = Path.Combine(new string[] { acdatafolder + "LogFiles.txt" });
                if (!Directory.Exists(acdatafolder))
                {
                    Directory.CreateDirectory(acdatafolder);
                }
                File.WriteAllLines(text_file, new[] { value });
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 103" + ex.Message));
            }
        }
        /// <summary>
        /// Writes value as the only line of IFCF.txt in the same application data folder used by
        /// SetLogFilePath, creating the folder if needed and overwriting the file.
        /// </summary>
        private void SetIFCFolder(string value)
        {
            string acdatafolder;
            try
            {
                acdatafolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CyleNor\IFCoutCloud\";
                string text_file = Path.Combine(new string[] { acdatafolder + "IFCF.txt" });
                if (!Directory.Exists(acdatafolder))
                {
                    Directory.CreateDirectory(acdatafolder);
                }
                File.WriteAllLines(text_file, new[] { value });
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 104" + ex.Message));
            }
        }

        /// <summary>
        /// Needs no action, because the Add buttons read SelectedItems directly.
        /// </summary>
        private void LocadDrawingsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// After confirmation, removes each selected entry from DrawingList and rebinds the view.
        /// Any exception is swallowed, so the dialog stays open.
        /// </summary>
        private void RemoveSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IList selections = DrawingListView.SelectedItems;
                if (selections == null) return;
                if (selections.Count == 0) return;
                if (!GeneralUtils.MessageAsk(Translate("Are you sure you want to remove selected file names from the list?"))) return;
                foreach (DrawingPath k in selections)
                {
                    DrawingList.Remove(k);
                }
                DrawingListView.ItemsSource = null;
                DrawingListView.ItemsSource = DrawingList;
                // Only the remove paths disable these buttons, because UpdateSelectedList only
                // enables them.
                if (DrawingList.Count == 0)
                {
                    RemoveAllButton.IsEnabled = false;
                    RemoveSelectedButton.IsEnabled = false;
                }
            }
            catch
            {
                ;
            }
        }
        /// <summary>
        /// Copies a browsed TVNode into a new DrawingPath and appends it only if no entry already
        /// has the same full path. For example, adding C:\d\a.dwg twice leaves one entry. The
        /// caller must refresh the view afterward.
        /// </summary>
        private void AddDrawingtoList(TVNode n1)
        {
            DrawingPath dwg = new DrawingPath();
            dwg.Path = n1.FullPath;
            dwg.Name = n1.FileName;
            bool exists = false;
            foreach (DrawingPath n in DrawingList)
            {
                if (n1.FullPath.Equals(n.Path))
                {
                    exists = true;
                    break;
                }
            }
            if (!exists) DrawingList.Add(dwg);
        }

        private void AddAllButton_Click(object sender, RoutedEventArgs e)
        {
            AddAllDrawings();
        }
        /// <summary>
        /// Returns quietly if no folder has been browsed yet. Otherwise it offers every listed
        /// drawing to AddDrawingtoList and refreshes the view once at the end.
        /// </summary>
        private void AddAllDrawings()
        {
            try
            {
                if (_listItems == null) return;
                foreach (TVNode n in _listItems)
                {
                    AddDrawingtoList(n);
                }
                UpdateSelectedList();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 105" + ex.Message));
            }
        }

        /// <summary>
        /// Checks each selected node against DrawingList by full path before calling
        /// AddDrawingtoList, which applies the same check again. One refresh follows the loop.
        /// </summary>
        private void AddSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LocadDrawingsList.SelectedItems == null) return;
                foreach (TVNode n in LocadDrawingsList.SelectedItems)
                {
                    bool add = true;
                    foreach (DrawingPath np in DrawingList)
                    {
                        if (n.FullPath.Equals(np.Path))
                        {
                            add = false;
                            break;
                        }
                    }
                    if (add)
                    {
                        AddDrawingtoList(n);
                    }
                }
                UpdateSelectedList();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 106" + ex.Message));
            }
        }
        /// <summary>
        /// Replaces DrawingList with a new empty list. The view still holds the old list until
        /// UpdateSelectedList rebinds it.
        /// </summary>
        private void SetInitialDrawingLists()
        {
            try
            {
                DrawingList = new List<DrawingPath>();
                UpdateSelectedList();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 107" + ex.Message));
            }
        }
        /// <summary>
        /// Resets the export list to empty and clears the text box.
        /// </summary>
        private void SetDrawingFiles()
        {
            try
            {
                SetInitialDrawingLists();
                SpecifyAutodeskDocs.Text = "";
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 108" + ex.Message));
            }
        }
        /// <summary>
        /// Fills the dialog from the settings: DisplayConfigData loads the drawing list, IFC folder
        /// and checkbox, and then the log folder text box is filled.
        /// </summary>
        private void SetConfigFileData()
        {
            DisplayConfigData();
            LogFilePathTB.Text = _IFCCloudSettings.LogFilesFolder;
        }
        /// <summary>
        /// Rebuilds DrawingList from the settings' DrawingData entries. The display name is the
        /// file-name part of DWGPath, so C:\p\a.dwg shows as a.dwg. The inner catch skips an entry
        /// that fails; a failure anywhere else silently stops the remaining steps.
        /// </summary>
        private void DisplayConfigData()
        {
            if (_IFCCloudSettings != null)
            {
                try
                {
                    DrawingList.Clear();
                    foreach (DrawingData d in _IFCCloudSettings._DrawingDataCol)
                    {
                        try
                        {
                            DrawingPath n = new DrawingPath();
                            n.Name = Path.GetFileName(d.DWGPath);
                            n.Path = d.DWGPath;
                            DrawingList.Add(n);
                        }
                        catch
                        {
                            ;
                        }
                    }
                    UpdateSelectedList();
                    IFCLocationFolderTextBox.Text = _IFCCloudSettings.IFCFolderLocation;
                    // If the value changes, setting IsChecked raises the Checked or Unchecked
                    // handler, which writes the same value back to the settings.
                    UseAllFolderDwgscheck.IsChecked = _IFCCloudSettings.ExportAllinFolder;
                }
                catch
                {
                    ;
                }
            }
        }

        /// <summary>
        /// Writes the checkbox state straight into the settings, so the change stays even if the
        /// dialog is then closed without saving.
        /// </summary>
        private void UseAllFolderDwgscheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_IFCCloudSettings != null)
                _IFCCloudSettings.ExportAllinFolder = false;
        }

        private void BrowseADButton_Click(object sender, RoutedEventArgs e)
        {
            ListDrawings();
        }

        /// <summary>
        /// Writes directly into the settings, like the Unchecked handler, so the choice is not tied
        /// to Save.
        /// </summary>
        private void UseAllFolderDwgscheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_IFCCloudSettings != null)
                    _IFCCloudSettings.ExportAllinFolder = true;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 109" + ex.Message));
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks run in this order: the log path is not blank; the IFC folder is not blank and
        /// exists unless PlaceIFCFileInSameFolder is set; the list is not empty. The first failed
        /// check shows a message and keeps the dialog open. On success the settings' drawing
        /// collection is replaced, not merged, with one DrawingData per list entry.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (LogFilePathTB.Text.Trim().Length == 0)
            {
                GeneralUtils.DisplayMessage(Translate("Log File File Path " + LogFilePathTB.Text + " cannot be null"));
                return;
            }
            string sIFCFolder = IFCLocationFolderTextBox.Text.Trim();
            // When PlaceIFCFileInSameFolder is set, both folder checks are skipped, so an empty or
            // missing folder is accepted.
            if (sIFCFolder.Length == 0 && !_IFCCloudSettings.PlaceIFCFileInSameFolder)
            {
                GeneralUtils.DisplayMessage(Translate("Output IFC files folder cannot be null"));
                return;
            }
            if (!Directory.Exists(sIFCFolder) && !_IFCCloudSettings.PlaceIFCFileInSameFolder)
            {
                GeneralUtils.DisplayMessage(Translate("Output IFC files folder " + sIFCFolder + " doesn't exist"));
                return;
            }
            if (DrawingList.Count == 0)
            {
                GeneralUtils.DisplayMessage(Translate("Drawing List to export is emplty. You must add at least one drawing to the list"));
                return;
            }
            _IFCCloudSettings._DrawingDataCol = new List<DrawingData>();
            foreach (DrawingPath drp in DrawingList)
            {
                DrawingData dd = new DrawingData();
                dd.DWGPath = drp.Path;
                // Each entry gets the source type current at save time, which ListDrawings sets to
                // LocalMachine after a browse.
                dd._SourceType = _IFCCloudSettings._SourceType;
                _IFCCloudSettings._DrawingDataCol.Add(dd);
            }

            // Stored as text, for example "3" for three drawings.
            _IFCCloudSettings.NumDwgs = DrawingList.Count.ToString();
            OK = true;
            this.Close();
        }
        /// <summary>
        /// Opens a folder picker preset to the last drawing folder saved in the registry, if one
        /// was saved. On OK it saves the choice to the registry, marks the settings' source as the
        /// local machine and lists that folder's drawings, then returns true. Cancel returns false
        /// and changes nothing.
        /// </summary>
        private bool ListDrawings()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
                f.Description = "Select Drawing Files Folder";
                string sLastFolder = "";
                if (GeneralUtils.ReadFromRegistry("DrawingFilesPath", "Path", ref sLastFolder)) // has been written
                {
                    f.SelectedPath = sLastFolder;
                }
                var result = f.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    _sADLocation = (f.SelectedPath);
                    GeneralUtils.WriteToRegistry("DrawingFilesPath", "Path", _sADLocation);
                    _IFCCloudSettings._SourceType = SourceType.LocalMachine;
                    ListSelectedDWGs();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 110" + ex.Message));
                return false;
            }
        }
        /// <summary>
        /// On OK the chosen log folder is stored in four places: the registry for the next picker,
        /// the settings, the text box and LogFiles.txt through SetLogFilePath. Cancel changes
        /// nothing.
        /// </summary>
        private void BrowseLF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
                f.Description = "Select Log Files Folder";
                string sLastFolder = "";
                if (GeneralUtils.ReadFromRegistry("LogFilesPath", "Path", ref sLastFolder)) // has been written
                {
                    f.SelectedPath = sLastFolder;
                }
                var result = f.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    _sLogFilePath = f.SelectedPath;
                    GeneralUtils.WriteToRegistry("LogFilesPath", "Path", _sLogFilePath);
                    _IFCCloudSettings.LogFilesFolder = _sLogFilePath;
                    LogFilePathTB.Text = _sLogFilePath;
                    SetLogFilePath(_sLogFilePath);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 111" + ex.Message));
            }
        }

        /// <summary>
        /// On OK the chosen folder is saved to the registry for the next picker, shown in the text
        /// box, kept in _IfcFolder, and written to the settings and to IFCF.txt.
        /// </summary>
        private void BrowseADButtonIFC_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
                f.Description = "Specify IFC folder";
                string sLastFolder = "";
                if (GeneralUtils.ReadFromRegistry("IFCFilesPath", "Path", ref sLastFolder)) // has been written
                {
                    f.SelectedPath = sLastFolder;
                }
                var result = f.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {

                    string selPath = f.SelectedPath;
                    GeneralUtils.WriteToRegistry("IFCFilesPath", "Path", selPath);
                    IFCLocationFolderTextBox.Text = _IfcFolder = selPath;
                    SetIFCFolder(selPath);
                    _IFCCloudSettings.IFCFolderLocation = _IfcFolder;
                    SetIFCFolder(_IfcFolder);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(Translate("Error IFCout : 112" + ex.Message));
            }
        }
    }
}
