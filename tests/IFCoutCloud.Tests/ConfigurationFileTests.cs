/*
 * Saves a plant configuration through the configuration program, then checks that both readers
 * accept it. The scheduled job executer reads the returned schedule and writes its AutoCAD script,
 * and the plug-in deserializes the .ifcc file the save wrote. The extern aliases keep apart the
 * program and plug-in assemblies, which each define an IFCCloudSettings; the unaliased one belongs
 * to the executer. The temporary folder made for each test instance is the configuration path, so
 * every file lands there and Dispose removes it.
 */
extern alias AS;
extern alias Program;
using System;
using System.IO;
using System.Xml.Serialization;
using IFCoutScheduledJobExecuter;
using Xunit;
using P = Program::IFCoutScheduledJobExecuter;
using PlugInSettings = AS::IFCout_Cloud_AS.IFCCloudSettings;

public class ConfigurationFileTests : IDisposable
{
    /// <summary>
    /// A fresh GUID folder per instance; xUnit builds one instance per test, so test runs do not
    /// share files.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "ifcout-program-" + Guid.NewGuid().ToString("N"));

    public ConfigurationFileTests() => Directory.CreateDirectory(_folder);

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void SavedPlantConfigurationIsReadByTheExecuterAndThePlugIn()
    {
        // As the program holds it after New, its own fields, DrawingView and PropertyView.
        P.IFCCloudSettings cfg = new P.IFCCloudSettings
        {
            ConfigFileName = "Plant", ConfigFilePath = _folder, m_SourceProgram = P.SourceProgram.PLANT3D,
            AutoCADLocation = "acad.exe", IFCoutAppToLoad = "app.dll", IFCoutAppToLoadDBX = "dbx.dll", IFCVer = "IFC2x3",
            IFCFolderLocation = "ifc", LogFilesFolder = "logs", ExportAllinFolder = true, AddInsulation = true,
            ShowColor = false, UnitMultiplier = 25.4,
        };
        cfg._DrawingDataCol.Add(new P.DrawingData { DWGPath = "a.dwg" });
        cfg.PropertyList.Add(new P.Topic { Name = "Size", Parent = "Nominal Size", IsChecked = true });
        P.TreeViewModel steel = new P.TreeViewModel { Name = "Common" };
        P.TreeViewModel leaf = new P.TreeViewModel { Name = "Handle", _isChecked = true };
        // The leaf gets a parent link and is also listed in the parent's Children, so the tree is
        // linked both ways.
        leaf.SetParent(steel);
        steel.Children.Add(leaf);
        cfg._adsProperties.Add(steel);

        string schedulePath = Program::IFCoutCloud.ConfigurationFile.Save(cfg);

        ScheduleData schedule = null;
        Assert.True(GlobalVars.ReadScheduleFile(ref schedule, schedulePath));
        Assert.Equal("Plant", schedule.ScheduleName);
        IFCCloudSettings job = Assert.Single(schedule.ConfigFiles);
        Assert.Equal(SourceProgram.PLANT3D, job.m_SourceProgram);
        Assert.Equal(new[] { "acad.exe", "app.dll", "dbx.dll", _folder, "Plant" },
            new[] { job.AutoCADLocation, job.IFCoutAppToLoad, job.IFCoutAppToLoadDBX, job.ConfigFilePath, job.ConfigFileName });
        Assert.Equal((true, false, 25.4), (job.AddInsulation, job.ShowColor, job.UnitMultiplier));
        GlobalVars.ProcessOneConfiguration(job, schedule);
        // Because AddInsulation is true, the script turns PLANTINSULATIONDISPLAY on before the
        // netloads and off again at the end. The .ifcc path is the configuration folder joined
        // with a backslash.
        Assert.Equal(new[] { "SETVAR", "USERS1", _folder + "\\Plant.ifcc", "SETVAR", "PLANTINSULATIONDISPLAY", "ON", "netload", "dbx.dll",
            "netload", "app.dll", "MDCIFCoutCloud", "FileDia", "1", "SETVAR", "PLANTINSULATIONDISPLAY", "OFF" },
            File.ReadAllLines(_folder + "\\ifcoutscript.scr"));

        PlugInSettings read;
        using (StreamReader reader = new StreamReader(Path.Combine(_folder, "Plant.ifcc")))
        {
            read = (PlugInSettings)new XmlSerializer(typeof(PlugInSettings)).Deserialize(reader);
        }
        // The plug-in's enum is a different type from the program's, so the two are compared by
        // name.
        Assert.Equal("PLANT3D", read.m_SourceProgram.ToString());
        Assert.Equal("a.dwg", Assert.Single(read._DrawingDataCol).DWGPath);
        Assert.Equal(new[] { "ifc", "logs", "IFC2x3" }, new[] { read.IFCFolderLocation, read.LogFilesFolder, read.IFCVer });
        // PlaceIFCFileInSameFolder and CombineFiles were never set, so they must read back false.
        Assert.True(read.ExportAllinFolder && read.AddInsulation && !read.ShowColor && !read.PlaceIFCFileInSameFolder && !read.CombineFiles);
        Assert.Equal(25.4, read.UnitMultiplier);
        var topic = Assert.Single(read.PropertyList);
        Assert.Equal(("Size", "Nominal Size", true), (topic.Name, topic.Parent, topic.IsChecked));
    }
}
