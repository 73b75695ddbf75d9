/*
 * Reads the XML schedule and configuration files, turns one cloud configuration into an AutoCAD
 * script and runs AutoCAD on it. ProcessOneConfiguration stores the settings in the shared static
 * _IFCCloudSettings and then calls RunExport, which reads them from there, so that field must be
 * set before RunExport runs. RunExport chooses the script lines and command-line options by
 * SourceProgram, writes the script, starts AutoCAD and blocks until it exits. Because of that
 * wait, the configurations of a schedule run one after another. Both readers deserialize with
 * XmlSerializer and report success as a bool.
 */
using IFCoutScheduledJobExecuter;
using System;

using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Path = System.IO.Path;
using System.Diagnostics;

public static class GlobalVars
{
    /// <summary>
    /// Written by ProcessOneConfiguration and read by RunExport; nothing resets it, so it still
    /// holds the last configuration after a run.
    /// </summary>
    public static IFCoutScheduledJobExecuter.IFCCloudSettings _IFCCloudSettings = null;

    public static void ProcessOneConfiguration(IFCoutScheduledJobExecuter.IFCCloudSettings CloudSettings, ScheduleData schedule)
    {
        if (CloudSettings != null)
        {
            // An exception from RunExport, such as a failed script write or process start, ends
            // here as a console line, so a caller like Main never sees it.
            try
            {
                _IFCCloudSettings = CloudSettings;
                Console.WriteLine("*****************Starting Scheduled job :" + CloudSettings.ConfigFileName);
                RunExport();
                Console.WriteLine("*****************Ending Scheduled job :" + CloudSettings.ConfigFileName);
            }
            catch
            {
                Console.WriteLine("Error 1 starting job :" + schedule.ScheduleName);
            }
        }
    }

   
    public static void RunExport()
    {
        // Collects the product switches of the chosen branch; it stays empty for the default
        // branch.
        string CommandLineOptions = "";
        if (_IFCCloudSettings == null)
            return;

        // This path is passed with /i only for ADS. It resolves under the user's roaming AppData,
        // for example C:\Users\x\AppData\Roaming\Autodesk\ApplicationPlugins\...\ASTemplate.dwt.
        string strTemplateDrawingPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
           , "Autodesk\\ApplicationPlugins\\MDCIFCout_Cloud.bundle\\Contents\\ASTemplate.dwt");
        // Path.Combine with a single element returns it unchanged, so the script path is
        // ConfigFilePath plus \ifcoutscript.scr, e.g. C:\Jobs gives C:\Jobs\ifcoutscript.scr;
        // configurations sharing a folder reuse that one file.
        string filepath = Path.Combine(new string[] { _IFCCloudSettings.ConfigFilePath + "\\ifcoutscript.scr" });

        string AppToLoadDBX = _IFCCloudSettings.IFCoutAppToLoadDBX;
        string AppToLoad = _IFCCloudSettings.IFCoutAppToLoad;
        // Fixed language, passed after /l on the command line.
        string Language = "en-US";
        String[] LinesToWrite = null;


        // Each array element becomes one script line, so a command and its answers sit on
        // consecutive lines. Every branch first stores ConfigFilePath\ConfigFileName.ifcc in
        // USERS1, e.g. C:\Jobs and Pipes give C:\Jobs\Pipes.ifcc, then loads plug-ins with
        // netload, runs an export command and sets FileDia to 1.
        if (_IFCCloudSettings.m_SourceProgram == SourceProgram.PLANT3D)
        {
            CommandLineOptions += " /product PLNT3D";
            // With AddInsulation, PLANTINSULATIONDISPLAY is set ON before the export command and
            // OFF after it.
            if (_IFCCloudSettings.AddInsulation)
            {
                LinesToWrite = new String[]
                {
                "SETVAR","USERS1",Path.Combine(new string[] {_IFCCloudSettings.ConfigFilePath + "\\" +_IFCCloudSettings.ConfigFileName}) + ".ifcc",
                "SETVAR","PLANTINSULATIONDISPLAY","ON",
                "netload",AppToLoadDBX,
                "netload",AppToLoad,
                "MDCIFCoutCloud",
                "FileDia","1",
                "SETVAR","PLANTINSULATIONDISPLAY","OFF"

                };

            }
            else
            {
                LinesToWrite = new String[]
                {
                "SETVAR","USERS1",Path.Combine(new string[] {_IFCCloudSettings.ConfigFilePath + "\\" +_IFCCloudSettings.ConfigFileName}) + ".ifcc",
                "netload",AppToLoadDBX,
                "netload",AppToLoad,
                "MDCIFCoutCloud",
                "FileDia","1"
                };

            }
            File.WriteAllLines(filepath, LinesToWrite);

        }
        else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADS)

        {
            // Only this branch passes the template drawing with /i, and it runs MDCIFCoutCloud_AS
            // instead of MDCIFCoutCloud.
            string product = "ADVS";
            CommandLineOptions += " /i \"" + strTemplateDrawingPath + "\" /product \"" + product + "\"";
            LinesToWrite = new String[]
            {
            "SETVAR","USERS1",Path.Combine(new string[] {_IFCCloudSettings.ConfigFilePath + "\\" +_IFCCloudSettings.ConfigFileName}) + ".ifcc",
            "netload",AppToLoadDBX,
            "netload",AppToLoad,
            "MDCIFCoutCloud_AS",
            "FileDia","1"
            };
            File.WriteAllLines(filepath, LinesToWrite);

        }
        else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.ADT)


        {
            // ADT and MEP load only IFCoutAppToLoad, not the DBX, and run MDCIFCoutCloud_AEC.
            string product = "ACA";
            CommandLineOptions += " /product \"" + product + "\"";
            LinesToWrite = new String[]
            {
            "SETVAR","USERS1",Path.Combine(new string[] {_IFCCloudSettings.ConfigFilePath + "\\" +_IFCCloudSettings.ConfigFileName}) + ".ifcc",
            "netload",AppToLoad,
             "MDCIFCoutCloud_AEC",
            "FileDia","1"
            };
            File.WriteAllLines(filepath, LinesToWrite);
        }
        else if (_IFCCloudSettings.m_SourceProgram == SourceProgram.MEP)
        {
            
            string product = "MEP";
            CommandLineOptions += " /product \"" + product + "\"";
            LinesToWrite = new String[]
            {
            "SETVAR","USERS1",Path.Combine(new string[] {_IFCCloudSettings.ConfigFilePath + "\\" +_IFCCloudSettings.ConfigFileName}) + ".ifcc",
                               "netload",AppToLoad,
               "MDCIFCoutCloud_AEC",
            "FileDia","1"
            };
            File.WriteAllLines(filepath, LinesToWrite);
        }

        else // Rest of AutoCAD users
        {
            // SourceProgram values AutoCAD, Mechanical and Revit land here, with no product
            // switch.
            CommandLineOptions = "";


            LinesToWrite = new String[]
            {
                "SETVAR","USERS1",Path.Combine(new string[] {_IFCCloudSettings.ConfigFilePath + "\\" +_IFCCloudSettings.ConfigFileName}) + ".ifcc",
                "netload",AppToLoadDBX,
                "netload",AppToLoad,
                "MDCIFCoutCloud",
                "FileDia","1"
            };
            File.WriteAllLines(filepath, LinesToWrite);
        }

        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.CreateNoWindow = false;
        // With UseShellExecute false, AutoCADLocation is started directly as an executable rather
        // than opened through the shell.
        startInfo.UseShellExecute = false;

        startInfo.FileName = _IFCCloudSettings.AutoCADLocation;
        startInfo.WindowStyle = ProcessWindowStyle.Maximized;

        // The script switch comes first, then the product switches, then the language, e.g.
        // PLANT3D in C:\Jobs gives /s "C:\Jobs\ifcoutscript.scr" /product PLNT3D /l en-US.
        CommandLineOptions =  "/s " + '"' + filepath + '"' + CommandLineOptions + " /l " + Language;
        startInfo.Arguments = CommandLineOptions;
        try
        {
            if (startInfo != null)
            {
                using (Process? pProcess = System.Diagnostics.Process.Start(startInfo))
                {

                    if (pProcess != null)
                    {
                        // Blocks until AutoCAD exits, so Main's loop starts the next configuration
                        // only after this one finishes.
                        pProcess.WaitForExit();
                    }
                }
            }
        }
        catch
        {
            // Rethrows unchanged; when called through ProcessOneConfiguration, its catch receives
            // it.
            throw;
        }
    }

    /// <summary>
    /// Routine for reading a configuration file
    /// </summary>
    /// <param name="CloudSettings"></param>
    /// <param name="jobfile"></param>
    /// <returns></returns>
    
    public static bool ReadConfigurationFile(ref IFCoutScheduledJobExecuter.IFCCloudSettings CloudSettings, String jobfile)
    {

        // Returns true only when the file opens and deserializes to a non-null IFCCloudSettings.
        // On an exception, CloudSettings keeps the value the caller passed in.
        bool bResult = false;
        //Open the property file as stream
        try
        {
            XmlSerializer reader =
            new XmlSerializer(typeof(IFCoutScheduledJobExecuter.IFCCloudSettings));
            if (reader != null)
            {

                using (System.IO.StreamReader file = new System.IO.StreamReader(jobfile))
                if (file != null)
                {
                    CloudSettings = reader.Deserialize(file) as IFCoutScheduledJobExecuter.IFCCloudSettings;
                    file.Close();
                    if (CloudSettings != null)
                    {
                        bResult = true;
                    }
                }
            }
        }
        catch
        {
            bResult = false;
        }
        if (bResult == false || CloudSettings == null)
        {
            bResult = false;
            return bResult;
        }
        return bResult;
    }

    /// <summary>
    /// Same pattern as ReadConfigurationFile, for ScheduleData: true only for a non-null result,
    /// and on an exception schedule keeps the caller's value.
    /// </summary>
    public static bool ReadScheduleFile(ref IFCoutScheduledJobExecuter.ScheduleData schedule, String jobfile)
    {

        bool bResult = false;
        //Open schedule file as Xml file
        try
        {
            XmlSerializer reader =
            new XmlSerializer(typeof(IFCoutScheduledJobExecuter.ScheduleData));
            if (reader != null)
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(jobfile))
                if (file != null)
                {
                    // A schedule file carries its configurations inline in ConfigFiles, so this
                    // one call also loads every IFCCloudSettings that Main runs.
                    schedule = reader.Deserialize(file) as IFCoutScheduledJobExecuter.ScheduleData;
                    file.Close();
                    if (schedule != null)
                    {
                        bResult = true;
                    }
                }
            }
        }
        catch
        {
            bResult = false;
        }
        if (bResult == false || schedule == null)
        {
            bResult = false;
            return bResult;
        }
        return bResult;
    }

}
