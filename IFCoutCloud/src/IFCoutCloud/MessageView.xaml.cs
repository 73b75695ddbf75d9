/*
 * Shows a plain message with an OK button. When the text contains "ERROR" in any letter case, the
 * constructor also passes it to TerrainView.ReportError along with MDCIFCoutGV.Email.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IFCoutCloud
{
    public partial class MessageView : Window
    {
        public MessageView(string s)
        {
            InitializeComponent();
            (MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph).LineHeight = 3;
            MessageEditBox.Selection.Text = s;
            Icon = GetEmbeddedImage("IFCoutCloud.ifcoutcld.ico");
            // ToUpper makes the match case-insensitive, so a message such as "Error IFCout : 130…"
            // from LogView is reported.
            if (s.ToUpper().Contains("ERROR"))
            {
                MDCXDATAo1.XDATAo1.TerrainView terrainXv = new MDCXDATAo1.XDATAo1.TerrainView("", "", "IFCout-Cloud");
                terrainXv.ReportError(s, MDCIFCoutGV.Email, "IFCout-Cloud");
            }
        }
        /// <summary>
        /// Expects the full resource name, unlike the MessageConfirmView version, which adds the
        /// prefix; returns null on failure.
        /// </summary>
        private BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return BitmapFrame.Create(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(name)
                    );

            }
            catch { return null; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
