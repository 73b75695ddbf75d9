using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace IFCoutCloud
{
    /// <summary>
    /// The main window: holds one configuration, sets what no other view sets, opens the views
    /// that edit it and saves it with its schedule.
    /// </summary>
    public partial class IFCCloudView : Window
    {
        /// <summary>
        /// Null until New or Open shows a configuration. TakeFields and the Drawings, Properties
        /// and Save handlers all dereference it.
        /// </summary>
        private IFCCloudSettings _cfg;

        public IFCCloudView()
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("IFCoutCloud.ifcoutcld.ico");
            // The items are boxed SourceProgram values. Assigning cfg.m_SourceProgram therefore
            // selects by value, and TakeFields can cast SelectedItem straight back.
            SourceCombo.ItemsSource = Enum.GetValues(typeof(SourceProgram));
        }

        private void ShowConfiguration(IFCCloudSettings cfg)
        {
            _cfg = cfg;
            // The name is shown, but TakeFields never reads it back, so only New sets
            // ConfigFileName.
            ConfigName.Text = cfg.ConfigFileName;
            SourceCombo.SelectedItem = cfg.m_SourceProgram;
            AcadBox.Text = cfg.AutoCADLocation;
            AppBox.Text = cfg.IFCoutAppToLoad;
            DbxBox.Text = cfg.IFCoutAppToLoadDBX;
            IFCVerCombo.Text = cfg.IFCVer;
            FolderBox.Text = cfg.ConfigFilePath;
            ShowColorCheck.IsChecked = cfg.ShowColor;
            InsulationCheck.IsChecked = cfg.AddInsulation;
            PipeColorCheck.IsChecked = cfg.UsePipeColor;
            MeshingCheck.IsChecked = cfg.UseMeshing;
            AcadEntitiesCheck.IsChecked = cfg.IncludeAcadEntities;
            NestedCheck.IsChecked = cfg.ExportNestedEntities;
            CombineCheck.IsChecked = cfg.CombineFiles;
            SameFolderCheck.IsChecked = cfg.PlaceIFCFileInSameFolder;
            // ToString here and TryParse in TakeFields both use the current culture, so an
            // unedited value reads back unchanged.
            MultiplierBox.Text = cfg.UnitMultiplier.ToString();
            RBox.Text = cfg.R.ToString();
            GBox.Text = cfg.G.ToString();
            BBox.Text = cfg.B.ToString();
            TransparencyBox.Text = cfg.InsulationTranceperancy.ToString();
            ConfigPanel.IsEnabled = true;
        }

        /// <summary>
        /// Copies this window's fields into the configuration before a view or Save reads it.
        /// </summary>
        private void TakeFields()
        {
            // Throws if nothing is selected. ShowConfiguration always selects the configuration's
            // value.
            _cfg.m_SourceProgram = (SourceProgram)SourceCombo.SelectedItem;
            _cfg.AutoCADLocation = AcadBox.Text.Trim();
            _cfg.IFCoutAppToLoad = AppBox.Text.Trim();
            _cfg.IFCoutAppToLoadDBX = DbxBox.Text.Trim();
            // Unlike the text boxes, the version text is not trimmed.
            _cfg.IFCVer = IFCVerCombo.Text;
            _cfg.ConfigFilePath = FolderBox.Text.Trim();
            _cfg.ShowColor = ShowColorCheck.IsChecked == true;
            _cfg.AddInsulation = InsulationCheck.IsChecked == true;
            _cfg.UsePipeColor = PipeColorCheck.IsChecked == true;
            _cfg.UseMeshing = MeshingCheck.IsChecked == true;
            _cfg.IncludeAcadEntities = AcadEntitiesCheck.IsChecked == true;
            _cfg.ExportNestedEntities = NestedCheck.IsChecked == true;
            _cfg.CombineFiles = CombineCheck.IsChecked == true;
            _cfg.PlaceIFCFileInSameFolder = SameFolderCheck.IsChecked == true;
            // A number that does not parse keeps the configuration's value.
            if (double.TryParse(MultiplierBox.Text, out double mult)) _cfg.UnitMultiplier = mult;
            if (int.TryParse(RBox.Text, out int r)) _cfg.R = r;
            if (int.TryParse(GBox.Text, out int g)) _cfg.G = g;
            if (int.TryParse(BBox.Text, out int b)) _cfg.B = b;
            if (double.TryParse(TransparencyBox.Text, out double t)) _cfg.InsulationTranceperancy = t;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            EditOneField dlg = new EditOneField("");
            dlg.DlgTitle = "New Configuration";
            dlg.DlgLabel = "Configuration name";
            dlg.Owner = this;
            dlg.ShowDialog();
            if (dlg.OK)
            {
                IFCCloudSettings cfg = new IFCCloudSettings();
                cfg.ConfigFileName = dlg.Value;
                ShowConfiguration(cfg);
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Configuration File (*.ifcc)|*.ifcc";
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    using (StreamReader reader = new StreamReader(dlg.FileName))
                    {
                        // A read or deserialization failure lands in the catch and keeps the
                        // configuration already shown.
                        ShowConfiguration((IFCCloudSettings)new XmlSerializer(typeof(IFCCloudSettings)).Deserialize(reader));
                    }
                }
                catch
                {
                    GeneralUtils.DisplayMessage("Invalid configuration file " + dlg.FileName);
                }
            }
        }

        private void Drawings_Click(object sender, RoutedEventArgs e)
        {
            // The fields are copied first so the view sees unsaved edits. The view receives _cfg
            // itself and changes it in place.
            TakeFields();
            new DrawingView(_cfg, true).ShowDialog();
        }

        private void Properties_Click(object sender, RoutedEventArgs e)
        {
            TakeFields();
            new PropertyView(_cfg, true).ShowDialog();
        }

        private void Logs_Click(object sender, RoutedEventArgs e)
        {
            // Needs no configuration, so it works before New or Open.
            new LogView().ShowDialog();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            TakeFields();
            try
            {
                ConfigurationFile.Save(_cfg);
                // Built the same way as the path in ConfigurationFile.Save.
                GeneralUtils.DisplayMessage("File: " + Path.Combine(_cfg.ConfigFilePath, _cfg.ConfigFileName) + ".ifcc has been saved");
            }
            catch (Exception ex)
            {
                // The text contains "Error", so MessageView also passes it to ReportError.
                GeneralUtils.DisplayMessage("Error IFCout : 140 " + ex.Message);
            }
        }
    }
}
