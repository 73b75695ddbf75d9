/*
 * Lets the user pick an interface language. When a language key is stored, the constructor fills
 * the combo from a cached list file under the roaming AppData folder; otherwise it uses
 * MDCIFCoutGV.GetLanguages. It then restores the saved index. OK writes the choice to the registry
 * and rewrites the list file, while choosing "en" deletes the language settings. Combo positions
 * must match MDCIFCoutGV._languages, because OK looks entries up by index.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using GeometryGym.Ifc;
using System.IO;
using System.Security.Cryptography;

namespace IFCoutCommon
{
    /// <summary>
    /// Interaction logic for LanguageView.xaml
    /// </summary>
    public partial class LanguageView : Window
    {
        
        public LanguageView()
        {
            InitializeComponent();
            Title = MDCIFCoutGV.Translate("Local Languages");
            Icon = MDCIFCoutGV.GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
            SelectLanguage.Text = MDCIFCoutGV.Translate("Available Languages");
            Cancel.Content = MDCIFCoutGV.Translate("Cancel");
            OK.Content = MDCIFCoutGV.Translate("Select Language");
            Update.Content = MDCIFCoutGV.Translate("Update Local Language");
            string sKey = "";
            // Translation starts off and is re-enabled only when a language key exists.
            MDCIFCoutGV.bTranslate = false;
            MDCIFCoutGV._languages.Clear();
            if (MDCIFCoutGV.ReadFromRegistry("Language", "Key", ref sKey))
            {
                MDCIFCoutGV.bTranslate = true;
                MDCIFCoutGV._translation.Symbol = sKey;
                string sFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor") + MDCIFCoutGV._LanguageFile;
                if (File.Exists(sFilePath))
                {
                    string[] sArray = File.ReadAllLines(sFilePath);
                    foreach (string s in sArray)
                    {
                        // Each line is "symbol,name,nativeName". A line that does not split into
                        // exactly three fields, such as one whose name contains a comma, is
                        // skipped.
                        string[] ss = s.Split(',');
                        if (ss.Length == 3)
                        {
                            Translation translation = new Translation();
                            translation.Symbol = ss[0].Trim();
                            translation.name = ss[1].Trim();
                            translation.nativeName = ss[2].Trim();
                            MDCIFCoutGV._languages.Add(translation);
                        }
                    }
                }
                else
                {
                    MDCIFCoutGV._languages = MDCIFCoutGV.GetLanguages();
                }

            }
            else
            {
                MDCIFCoutGV._languages = MDCIFCoutGV.GetLanguages();
            }
            // Items are added in _languages order, which the saved Index and OKButton_Click rely
            // on.
            foreach (Translation translation in MDCIFCoutGV._languages)
            {
                ComboLang.Items.Add(translation.name + " [ " + translation.nativeName + " ]");
            }
            string sIndex = "";
            if (MDCIFCoutGV.ReadFromRegistry("Language", "Index", ref sIndex))
            {
                // Restores the position OKButton_Click saved under Language\Index.
                ComboLang.SelectedIndex = Convert.ToInt32(sIndex);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iCurrentIndex = ComboLang.SelectedIndex;
                if(iCurrentIndex< 0)
                {
                    return;
                }
                string currentLanguage = "";
                MDCIFCoutGV.ReadFromRegistry("Language", "Key", ref currentLanguage);
                Translation translation = MDCIFCoutGV._languages[iCurrentIndex];
                // Choosing English removes the whole Language section, so the next start finds no
                // key and leaves translation off.
                if (translation.Symbol.Equals("en"))
                {
                    MDCIFCoutGV.DeleteRegistry("Language");
                    Close();
                    return;
                }
                // Re-selecting the active language closes the window without changes.
                if (MDCIFCoutGV._translation.Symbol.Equals(translation.Symbol))
                {
                    Close();
                    return;
                }
                string sDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir);
                }
                string sFilePath = sDir + MDCIFCoutGV._LanguageFile;
                MDCIFCoutGV._translation = translation;
                MDCIFCoutGV.LanguageItems.Clear();
                // The section is deleted before writing, so only the new Key and Index remain
                // under it.
                MDCIFCoutGV.DeleteRegistry("Language");
                MDCIFCoutGV.WriteToRegistry("Language", "Key", MDCIFCoutGV._translation.Symbol);
                MDCIFCoutGV.WriteToRegistry("Language", "Index", iCurrentIndex.ToString());
                MDCIFCoutGV.CurrentLanguage = MDCIFCoutGV._translation.Symbol;
                string sLocalizationSampleFile = sDir + MDCIFCoutGV._LanguageFileUpdate;
                if(File.Exists(sLocalizationSampleFile))
                {
                    File.Delete(sLocalizationSampleFile);
                }
                MDCIFCoutGV.bTranslate = true;
                // The set drops duplicate lines before the list is rewritten in the same
                // "symbol,name,nativeName" format the constructor parses.
                HashSet<string> sSet = new HashSet<string>();
                string sT1 = MDCIFCoutGV.Translate("Localized language has been set and will fully take effect the next time you run the program which may take longer time to start.");
                string sT2 = MDCIFCoutGV.Translate("You can modify the translations at any time and distribute the language file to all users.");
                string sT3 = MDCIFCoutGV.Translate(@"This language file can be found at % AppData %\CyleNor and has the name: LanguageUpdate.txt");
                string sT4 = MDCIFCoutGV.Translate("Use <Update Local Language> button to modify the languge file generated by this application");
                string aMessage = sT1 + " " + sT2 + " " + sT3 + " " + sT4;
                MDCIFCoutGV.DisplayMessageNoTrans(aMessage);
                foreach (Translation item in MDCIFCoutGV._languages)
                {
                    string s = item.Symbol + "," + item.name + "," + item.nativeName;
                    sSet.Add(s);
                }
                File.WriteAllLines(sFilePath, sSet);
                Close();
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Opens the translation editor and also closes this window when the editor reports OK.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UpdateLanguageView updateLanguageView = new UpdateLanguageView();
            updateLanguageView.ShowDialog();
            if (updateLanguageView.bOK)
            {
                Close();
            }
        }

        /// <summary>
        /// Any selection enables OK; Update is enabled only when a language key is already stored.
        /// </summary>
        private void ComboLang_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ComboLang.SelectedIndex == -1)
            {
                return;
            }
            OK.IsEnabled = true;
            string sCurrent = "";
            if(MDCIFCoutGV.ReadFromRegistry("Language","Key", ref sCurrent))
            {
                Update.IsEnabled = true;
            }
        }
    }
}
