/*
 * Displays a WPF window, built from its XAML markup, that closes itself when the OK button's click
 * handler runs.
 */
using System.Windows.Forms;
using System.Windows;
using System.Management;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace MeltaVan
{
    /// <summary>
    /// Interaction logic for WelcomeScreen.xaml
    /// </summary>
    public partial class WelcomeScreen : Window
    {
        public WelcomeScreen()
        {
            // Builds the controls declared in the XAML markup; nothing else is set up here.
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window lets a pending ShowDialog call return to its caller.
            this.Close();
        }
    }
}
