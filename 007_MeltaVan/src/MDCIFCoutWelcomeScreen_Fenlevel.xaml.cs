using Autodesk.AutoCAD.ApplicationServices;
using System.Windows;

namespace MeltaVan
{
    public partial class WelcomeScreen : Window
    {
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
