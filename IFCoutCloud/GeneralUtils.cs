using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace IFCoutCloud
{
    public static class GeneralUtils
    {
        private const string csRegPath = @"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\";

        /// <summary>
        /// Returns null when the resource is missing, leaving the window's default icon.
        /// </summary>
        public static BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return BitmapFrame.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
            }
            catch { return null; }
        }

        public static void DisplayMessage(string s)
        {
            new MessageView(s).ShowDialog();
        }

        public static bool MessageAsk(string s)
        {
            MessageConfirmView dlg = new MessageConfirmView(s);
            dlg.ShowDialog();
            return dlg.OK;
        }

        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                csValue = (string)Registry.GetValue(@"HKEY_CURRENT_USER\" + csRegPath + csSection, csKey, "");
                if (csValue == null) { csValue = ""; return false; }
                return csValue.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey(csRegPath + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch { }
        }
    }

    /// <summary>
    /// The files a configuration is saved to: <ConfigFilePath>\<ConfigFileName>.ifcc, which the
    /// plug-in reads, and <ConfigFileName>.xml beside it, the schedule the executer runs.
    /// </summary>
    public static class ConfigurationFile
    {
        /// <summary>
        /// Returns the path of the schedule file.
        /// </summary>
        public static string Save(IFCCloudSettings cfg)
        {
            string sFile = Path.Combine(cfg.ConfigFilePath, cfg.ConfigFileName);
            using (StreamWriter writer = new StreamWriter(sFile + ".ifcc"))
            {
                new XmlSerializer(typeof(IFCCloudSettings)).Serialize(writer, cfg);
            }
            ScheduleData schedule = new ScheduleData();
            schedule.ScheduleName = cfg.ConfigFileName;
            schedule.SchedulePath = sFile + ".xml";
            schedule.ConfigFiles = new List<IFCCloudSettings> { cfg };
            using (StreamWriter writer = new StreamWriter(schedule.SchedulePath))
            {
                new XmlSerializer(typeof(ScheduleData)).Serialize(writer, schedule);
            }
            return schedule.SchedulePath;
        }
    }

    public static class MDCIFCoutGV
    {
        public static string sFullPath = "";
        public static string Email = "";
    }

    public class TVNode
    {
        public string FileName { get; set; } = "";
        public string FullPath = "";
        public int Index;
    }

    public class DrawingPath
    {
        public string Path { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public class PropertyExport
    {
        public string Source = "";
    }
}
