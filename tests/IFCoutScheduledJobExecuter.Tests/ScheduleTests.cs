/*
 * Feeds hand-written schedule XML to the executer and checks what it does with each configuration.
 * ReadScheduleFile parses the schedule. ProcessOneConfiguration writes ifcoutscript.scr into the
 * configuration folder and starts the program named by AutoCADLocation. The program at _acad
 * records its steps in the file named by ACAD_LOG, which is read after all runs. Console output is
 * captured to check the job messages.
 */
using System;
using System.IO;
using IFCoutScheduledJobExecuter;
using Xunit;

public class ScheduleTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "ifcout-executer-" + Guid.NewGuid().ToString("N"));
    private readonly string _acad = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acad.exe");

    public ScheduleTests()
    {
        Directory.CreateDirectory(_folder);
        Environment.SetEnvironmentVariable("ACAD_LOG", Path.Combine(_folder, "acad.log"));
    }

    public void Dispose() => Directory.Delete(_folder, true);

    private string Write(string name, string text)
    {
        string path = Path.Combine(_folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// A minimal configuration; AddInsulation and every other omitted setting are absent, so the
    /// scripts carry no insulation lines.
    /// </summary>
    private string Config(string program, string name) =>
        "<IFCCloudSettings><m_SourceProgram>" + program + "</m_SourceProgram><AutoCADLocation>" + _acad +
        "</AutoCADLocation><ConfigFilePath>" + _folder + "</ConfigFilePath><ConfigFileName>" + name +
        "</ConfigFileName><IFCoutAppToLoad>app.dll</IFCoutAppToLoad><IFCoutAppToLoadDBX>dbx.dll</IFCoutAppToLoadDBX></IFCCloudSettings>";

    [Fact]
    public void EachConfigurationWritesItsScriptAndRunsTheProgram()
    {
        string file = Write("schedule.xml", "<ScheduleData><ScheduleName>Nightly</ScheduleName><ConfigFiles>" +
            Config("PLANT3D", "Plant") + Config("ADS", "Steel") + "</ConfigFiles></ScheduleData>");
        ScheduleData schedule = null;
        Assert.True(GlobalVars.ReadScheduleFile(ref schedule, file));
        Assert.Equal(2, schedule.ConfigFiles.Count);

        // The script path uses a backslash, as the executer writes it.
        string script = _folder + "\\ifcoutscript.scr";
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        // Console output goes to a StringWriter and is put back in finally, so later tests write
        // to the real console.
        Console.SetOut(output);
        try
        {
            GlobalVars.ProcessOneConfiguration(schedule.ConfigFiles[0], schedule);
            Assert.Equal(new[] { "SETVAR", "USERS1", _folder + "\\Plant.ifcc", "netload", "dbx.dll", "netload", "app.dll", "MDCIFCoutCloud", "FileDia", "1" },
                File.ReadAllLines(script));
            File.Delete(script);
            GlobalVars.ProcessOneConfiguration(schedule.ConfigFiles[1], schedule);
            // ADS loads the same two assemblies but runs MDCIFCoutCloud_AS instead of
            // MDCIFCoutCloud.
            Assert.Equal(new[] { "SETVAR", "USERS1", _folder + "\\Steel.ifcc", "netload", "dbx.dll", "netload", "app.dll", "MDCIFCoutCloud_AS", "FileDia", "1" },
                File.ReadAllLines(script));
            Assert.Contains("Ending Scheduled job :Steel", output.ToString());

            // A program that cannot be started is reported, not logged as ended.
            output.GetStringBuilder().Clear();
            schedule.ConfigFiles[0].AutoCADLocation = Path.Combine(_folder, "missing.exe");
            GlobalVars.ProcessOneConfiguration(schedule.ConfigFiles[0], schedule);
            // The error names the schedule, Nightly, rather than the configuration.
            Assert.Contains("Error 1 starting job :Nightly", output.ToString());
            Assert.DoesNotContain("Ending Scheduled job", output.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
        string[] steps = File.ReadAllLines(Path.Combine(_folder, "acad.log"));
        // Only the two started runs reach the end of a script, and the ADS run starts the program
        // with /product ADVS.
        Assert.Equal(2, Array.FindAll(steps, l => l == "acad: script ended").Length);
        Assert.Contains("acad: /product ADVS", steps);
        Assert.Contains("acad: SETVAR USERS1 = " + _folder + "\\Steel.ifcc", steps);
    }

    [Fact]
    public void UnreadableOrIncompleteSchedulesAreRefused()
    {
        ScheduleData schedule = null;
        // Truncated XML fails to parse, and schedule stays null.
        Assert.False(GlobalVars.ReadScheduleFile(ref schedule, Write("bad.xml", "<ScheduleData><ConfigFiles>")));
        Assert.Null(schedule);

        // .NET leaves a missing ConfigFiles null (Error 4), Mono gives an empty list (no configurations).
        Assert.True(GlobalVars.ReadScheduleFile(ref schedule, Write("empty.xml", "<ScheduleData><ScheduleName>None</ScheduleName></ScheduleData>")));
        Assert.True(schedule.ConfigFiles == null || schedule.ConfigFiles.Count == 0);
    }
}
