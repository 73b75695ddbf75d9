/*
 * A yes/no confirmation window; the caller reads the answer from OK after the window closes. The
 * constructor reads the language setting first, then translates the title, button labels and
 * message, and loads the icon from an embedded resource.
 */
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows.Media;

namespace IFCoutCloud
{
    /// <summary>
    /// Interaction logic for MessageConfirmView.xaml
    /// </summary>
    public partial class MessageConfirmView : Window
    {
        private bool bTranslate;
        private IFCoutCommon.EntryPoint ep;

        /// <summary>
        /// Yes sets it to true and No to false; closing the window any other way leaves it at its
        /// default of false.
        /// </summary>
        public bool OK
        {
            get;
            set;
        }

        public MessageConfirmView(string sMessage)
        {
            InitializeComponent();
            string sLang = "";
            // Must come before the Translate calls because it sets bTranslate.
            ReadLangRegistry("Language", "Key", ref sLang);
            this.Title = Translate("New Configuration");
            // This assignment replaces the one above, so the shown title is the bracketed tag
            // followed by the translated word.
            Title = "[IFCout-Cloud]" + Translate(" Message");
            OKButton.Content = Translate("Yes");
            NoButton.Content = Translate("No");
            // A short name is passed because GetEmbeddedImage adds the namespace prefix; a null
            // result leaves the window without a custom icon.
            Icon = GetEmbeddedImage("ifcoutcld.ico");
            (MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph).LineHeight = 3;
            // Setting the selection's text puts the translated message at the caret, in the
            // paragraph whose line height is set just above.
            MessageEditBox.Selection.Text = Translate(sMessage);

        }

        /// <summary>
        /// Same rule as in LogView: true only for a stored language other than "en". A missing key,
        /// an empty value, "en" or a failed read each return false.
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

        /// <summary>
        /// Creates the translator on first use. On any failure it returns the input text unchanged.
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
        /// Adds the namespace prefix, so "ifcoutcld.ico" resolves to "IFCoutCloud.ifcoutcld.ico". A
        /// missing resource or bad image returns null instead of throwing.
        /// </summary>
        private BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return BitmapFrame.Create(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream("IFCoutCloud." + name)
                    );

            }
            catch { return null; }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            OK = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {

            OK = false;
            Close();
        }
    }
}
