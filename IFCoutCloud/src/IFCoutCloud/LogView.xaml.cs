/*
 * Shows the log files in a folder the user picks and the lines of the selected file, can hide
 * progress lines, and deletes chosen files. Choosing a folder stores it in the registry and fills
 * LogFilesList through ListLogFiles. Selecting a file or toggling the details box runs
 * ListFileLines. _logFilePaths holds full paths in the same order as LogFilesList's items, so one
 * index finds the file in both. Labels and log lines go through Translate, which relies on
 * ReadLangRegistry having already run in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media;


namespace IFCoutCloud
{
    /// <summary>
    /// Interaction logic for LogView.xaml
    /// </summary>
    public partial class LogView : Window
    {
        /// <summary>
        /// Set by ReadLangRegistry and true only when a language other than "en" is stored; while
        /// false, Translate passes text through unchanged.
        /// </summary>
        private bool bTranslate;
        /// <summary>
        /// Created on the first translation and reused after that.
        /// </summary>
        private IFCoutCommon.EntryPoint ep;
        /// <summary>
        /// Folder chosen in the browse dialog; ListLogFiles reads it, so it must be set before any
        /// listing.
        /// </summary>
        string folder = "";
        /// <summary>
        /// Full paths kept parallel to LogFilesList.Items, so index i in one is file i in the
        /// other; both are cleared and refilled together.
        /// </summary>
        List<string> _logFilePaths = new List<string>();
        /// <summary>
        /// Mirrors the details check box and starts true, so every non-blank line is shown at
        /// first.
        /// </summary>
        bool bListDetails = true;

        public LogView()
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("IFCoutCloud.ifcoutcld.ico");
            DeleteButton.IsEnabled = false;

            string sLang = "";
            // Must run before the Translate calls below because it sets bTranslate; the value read
            // into sLang is not used further.
            ReadLangRegistry("Language", "Key", ref sLang);

            this.Title = Translate("Export Log Files");
            SgoeDetailCheck.Content = Translate("Show Details");
            this.lfgrp.Header = Translate("Log Files Location");
            this.DeleteButton.Content = Translate("Delete Log Files");
            this.CloseButton.Content = Translate("Close");
        }

        /// <summary>
        /// Returns s unchanged unless translation is on. Any exception, including one from creating
        /// the translator, also returns the original text, so a label is never left empty.
        /// </summary>
        private string Translate(string s)
        {
            string sTranslation = s;
            try
            {
                if (bTranslate)
                {
                    if (ep == null)
                    {
                        ep = new IFCoutCommon.EntryPoint();
                    }
                    sTranslation = ep.Translate(s);
                }

                return sTranslation;

            }
            catch
            {
                return sTranslation;

            }
        }

        /// <summary>
        /// Returns true only for a stored language other than "en". For example, a missing key
        /// makes Registry.GetValue return null, which becomes "" and false; "fr" returns true and
        /// turns bTranslate on; "en" returns false and turns it off. A non-string value fails the
        /// cast and is caught, leaving bTranslate as it was.
        /// </summary>
        private bool ReadLangRegistry(string csSection, string csKey, ref string csValue)
        {

            try
            {
                string sRegKey = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings" + "\\" + csSection;

                csValue = (string)Registry.GetValue(sRegKey, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0) return false;
                bTranslate = true;

                if (csValue.Equals("en"))
                {
                    bTranslate = false;
                    return false;
                }
                return true;
            }
            catch
            {
                return false;

            }
        }

        private void LogFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                dlg.Description = "Select Log Files Folder";
                string sp = "";

                // Opens the dialog at the last saved folder when one is stored.
                if (GeneralUtils.ReadFromRegistry("LogFilesPath", "Path", ref sp))
                {
                    dlg.SelectedPath = sp;
                }
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The path is saved for the next session before the list is rebuilt.
                    folder = LogFileLocEdit.Text = dlg.SelectedPath;
                    GeneralUtils.WriteToRegistry("LogFilesPath", "Path", folder);
                    ListLogFiles();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown with a fixed code prefix instead of escaping the event handler;
                // this also covers a missing folder in ListLogFiles.
                GeneralUtils.DisplayMessage("Error IFCout : 130"
                    + ex.Message);
            }
        }

        private void ListLogFiles() {
            // Sorting by last write time ascending and then reversing puts the newest file first.
            List<FileInfo> FilesList = new DirectoryInfo(folder).GetFiles().OrderBy(f => f.LastWriteTime).ToList();
            FilesList.Reverse();
            string sLogPrefix = "LogFile_";
            LogFilesList.Items.Clear();
            _logFilePaths.Clear();

            // List all files in the folder
            foreach (FileInfo fi in FilesList)
            {
                string fileName = Path.GetFileNameWithoutExtension(fi.Name);

                // Filter for specific files
                if (fileName.StartsWith(sLogPrefix))
                {
                    // The extension is stripped twice, so "LogFile_a.log.txt" is shown as
                    // "LogFile_a". The prefix check above is case-sensitive.
                    LogFilesList.Items.Add(Path.GetFileNameWithoutExtension(fileName));
                    _logFilePaths.Add(fi.FullName);
                }
            }
            if (LogFilesList.Items.Count > 0)
            {
                // Selecting the first, newest entry raises SelectionChanged, which loads its
                // lines.
                LogFilesList.SelectedIndex = 0;  // Selects the first item
                DeleteButton.IsEnabled = true;
            }
        }

        private void LogFilesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListFileLines();
        }

        private void ListFileLines() {
            try
            {
                // Cleared first, so when nothing is selected or a read fails the view is empty
                // instead of showing the previous file's lines.
                LogItems.Items.Clear();
                int sel = LogFilesList.SelectedIndex;
                // -1 occurs when nothing is selected, for example while the list is being cleared
                // and refilled.
                if (sel == -1)
                {
                    return;
                }
                // Guards against a selection index that has no matching path.
                if (_logFilePaths.Count <= sel) return;
                string s = "";

                foreach (string ln in File.ReadAllLines(_logFilePaths[sel]))
                {
                    // Lines are trimmed and blank ones dropped before filtering.
                    s = ln.Trim();
                    if (s.Length > 0)
                    {
                        // With details off, lines that contain either of the two progress markers
                        // below are skipped; each kept line is translated separately.
                        if (bListDetails) LogItems.Items.Add(Translate(s));

                        else if (!s.Contains("Exporting :") && !s.Contains("Processing an AutoCAD entity"))
                        {
                            LogItems.Items.Add(Translate(s));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 131"
                    + ex.Message);
            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems holds the display names, not paths, so each path is looked up by the
            // name's place in the list.
            IList sel = LogFilesList.SelectedItems;
            if (sel.Count > 0)
            {
                // Nothing is deleted unless the user confirms.
                if (!GeneralUtils.MessageAsk("Are you sure you want to delete selected log files?."))
                {
                    return;
                }
                foreach (string s in sel)
                {
                    try
                    {
                        // A file that cannot be deleted is skipped silently so the remaining files
                        // are still tried.
                        File.Delete(_logFilePaths[LogFilesList.Items.IndexOf(s)]);
                    }
                    catch { }
                }
                // Relisting rebuilds both the names and _logFilePaths from the folder, so they
                // stay aligned after deletion.
                ListLogFiles();
            }
        }

        private void SgoeDetailCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Both check handlers read the box's current state, so either one sets the flag
            // correctly; a null state counts as unchecked.
            if (SgoeDetailCheck.IsChecked.GetValueOrDefault())
            { bListDetails = true; }
            else
            { bListDetails = false; }
            // Reloads the selected file so the new filter applies at once.
            ListFileLines();
        }

        private void SgoeDetailCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SgoeDetailCheck.IsChecked.GetValueOrDefault())
            { bListDetails = true; }
            else
            { bListDetails = false; }
            ListFileLines();
        }
    }
}
