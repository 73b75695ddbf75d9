/*
 * Shows a message in a read-only style dialog with a rich text box and the product icon. The
 * single-argument constructor translates the text through MDCIFCoutGV.Translate; the overload with
 * the extra bool shows it exactly as given. OK closes the window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IFCoutCommon
{
    /// <summary>
    /// Interaction logic for MessageViewCommon.xaml
    /// </summary>
    public partial class MessageCommonView : Window
    {
        public MessageCommonView(string s)
        {
            InitializeComponent();
            (MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph).LineHeight = 3;
            // Replacing the selection of the fresh document puts the text into its first
            // paragraph, the one whose line height was just set.
            MessageEditBox.Selection.Text = MDCIFCoutGV.Translate(s);
            Icon = GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
        }
        public MessageCommonView(string s, bool noTranslation)
        {
            InitializeComponent();
            (MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph).LineHeight = 3;
            MessageEditBox.Selection.Text = s;
            Icon = GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
        }

        /// <summary>
        /// Returns null on any failure, so a missing resource leaves the window with its default
        /// icon.
        /// </summary>
        private BitmapSource GetEmbeddedImage(String name)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                return BitmapFrame.Create(assembly.GetManifestResourceStream(name));
            }
            catch
            {
                return null;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
