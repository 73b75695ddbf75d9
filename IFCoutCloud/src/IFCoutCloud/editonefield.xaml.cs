/*
 * Backs a small dialog that edits one text value. The constructor fills the box with the given
 * name, and Window_Loaded then applies the caller's DlgTitle, DlgLabel and Value. OK accepts the
 * trimmed text into Value and sets OK before closing, while Cancel closes with OK false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media;


namespace IFCoutCloud
{
    /// <summary>
    /// Interaction logic for editonefield.xaml
    /// </summary>
    public partial class EditOneField : Window
    {
        private bool bTranslate;
        private IFCoutCommon.EntryPoint ep;
        /// <summary>
        /// True only after OKButton_Click_1 has accepted a non-blank value.
        /// </summary>
        public bool OK { get; set; }
        public String Value { get; set; } = "";
        /// <summary>
        /// Read by Window_Loaded, so it must be set before the window is shown; it replaces the
        /// title set in the constructor.
        /// </summary>
        public string DlgTitle = "";
        public string DlgLabel = "";
        public EditOneField(string name)
        {
            InitializeComponent();
            this.Icon = GeneralUtils.GetEmbeddedImage("IFCoutCloud.ifcoutcld.ico");
            string csLang = "";
            // Must run before Translate so that bTranslate reflects the language setting.
            ReadLangRegistry("Language", "Key", ref csLang);
            this.Title = Translate("New Configuration");
            OKButton.Content = Translate("OK");
            Cancel.Content = Translate("Cancel");
             EditValue.Text = Value = name;
        }
        /// <summary>
        /// Returns true only for a non-empty language code other than "en", which also turns
        /// bTranslate on. A missing key or value, or any exception, gives false.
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
        /// Returns s unchanged when translation is off, and also when creating the translator or
        /// translating throws.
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
        /// Trims the text before checking it, so "  " is rejected and " A " is stored as "A". These
        /// messages are shown untranslated.
        /// </summary>
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                string sName = EditValue.Text.Trim();
                if (sName.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Name cannot be null");
                    return;
                }
                this.Value = sName;
                OK = true;
                this.Close();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 113" + ex.Message);
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.OK = false;
            this.Close();
        }

        /// <summary>
        /// Runs after the caller has set DlgTitle, DlgLabel and possibly Value, so these replace
        /// what the constructor set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = Translate(DlgTitle);
            LabelName.Text = Translate(DlgLabel);
            EditValue.Text = Value;
        }

        /// <summary>
        /// Keeps OK disabled while the text is blank after trimming, for example when it holds only
        /// spaces.
        /// </summary>
        private void EditValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EditValue.Text.Trim().Length > 0)
            {
                OKButton.IsEnabled = true;
            }
            else
            {
                OKButton.IsEnabled = false;
            }
        }
    }
}
