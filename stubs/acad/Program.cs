// Stand-in for the AutoCAD program (acad.exe) that IFCoutScheduledJobExecuter starts. It is not
// AutoCAD: it reads the switches (/s "<script>", /i, /product, /l) and the script, carries out
// each step it can, prints it, and exits when the script ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

internal static class Program
{
    private static readonly Dictionary<string, string> Variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    // Each step is printed, and also appended to the file named by ACAD_LOG when that is set.
    private static void Say(string line)
    {
        Console.WriteLine(line);
        string log = Environment.GetEnvironmentVariable("ACAD_LOG");
        if (!string.IsNullOrEmpty(log))
            File.AppendAllText(log, line + Environment.NewLine);
    }

    private static int Main(string[] args)
    {
        string commandLine = string.Join(" ", args);
        Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (Match m in Regex.Matches(commandLine, "(?:^|\\s)/(s|i|product|l)\\s+(\"[^\"]*\"?|\\S+)", RegexOptions.IgnoreCase))
        {
            switches[m.Groups[1].Value] = m.Groups[2].Value.Trim('"');
            Say("acad: /" + m.Groups[1].Value + " " + switches[m.Groups[1].Value]);
        }
        if (!switches.TryGetValue("s", out string script) || !File.Exists(script))
        {
            Say("acad: no script to run");
            return 1;
        }
        Queue<string> lines = new Queue<string>(File.ReadAllLines(script));
        while (lines.Count > 0)
        {
            string token = lines.Dequeue().Trim();
            if (token.Length == 0)
                continue;
            if (token.Equals("SETVAR", StringComparison.OrdinalIgnoreCase) && lines.Count >= 2)
            {
                string name = lines.Dequeue().Trim();
                Variables[name] = lines.Dequeue().Trim();
                Say("acad: SETVAR " + name + " = " + Variables[name]);
            }
            else if (token.Equals("FileDia", StringComparison.OrdinalIgnoreCase) && lines.Count >= 1)
            {
                Say("acad: FileDia " + lines.Dequeue().Trim());
            }
            else if (token.Equals("netload", StringComparison.OrdinalIgnoreCase) && lines.Count >= 1)
            {
                Say("acad: netload " + lines.Dequeue().Trim());
            }
            else
            {
                Say("acad: command " + token);
            }
        }
        Say("acad: script ended");
        return 0;
    }
}
