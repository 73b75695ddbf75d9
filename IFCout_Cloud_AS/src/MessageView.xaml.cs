/*
 * WPF window that shows a text message in a rich text box with a Close button. Both constructors
 * set the icon, title, button text and message through DisplayMessage.
 */
using System.Windows;
using System.Windows.Documents;

namespace IFCout_Cloud_AS
{
    public partial class MessageView : Window
    {
        public MessageView(string sMessage)
        {
            InitializeComponent();
            DisplayMessage(sMessage);
        }
        private void DisplayMessage(string sMessage)
        {
            this.Icon = MDCIFCoutGV.GetEmbeddedImage("IFCout_Cloud_AS.ifcoutcld.ico");
            this.Title = "[IFCout Cloud ADS] Message";
            this.OKButton.Content = "Close";
            SetMessage(sMessage);
        }
        public MessageView(string sMessage, string title)
        {
            InitializeComponent();
            DisplayMessage(sMessage);
            // Set after DisplayMessage so this title replaces the default one that it assigns.
            this.Title = title;
        }
        private void SetMessage(string sMessage)
        {
            (MessageEditBox.Document.Blocks.FirstBlock as Paragraph).LineHeight = 3;
            // Writing through the selection puts the message at the caret of the freshly loaded
            // box.
            MessageEditBox.Selection.Text = sMessage;
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
