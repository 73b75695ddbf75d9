// Stand-in for the AutoCAD program (acad.exe) that IFCoutScheduledJobExecuter starts. It is not
// AutoCAD: it reads the switches (/s "<script>", /i, /product, /l) and the script, carries out
// each step it can, prints it, and exits when the script ends. SETVAR goes into the Autodesk
// stand-in's system variables, netload loads a plug-in and a command name runs its [CommandMethod].
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;

internal static class Program
{
    // Netloaded commands by registered name without its leading "._".
    private static readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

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
                Application.SetSystemVariable(name, lines.Dequeue().Trim());
                Say("acad: SETVAR " + name + " = " + Application.GetSystemVariable(name));
            }
            else if (token.Equals("FileDia", StringComparison.OrdinalIgnoreCase) && lines.Count >= 1)
            {
                Say("acad: FileDia " + lines.Dequeue().Trim());
            }
            else if (token.Equals("netload", StringComparison.OrdinalIgnoreCase) && lines.Count >= 1)
            {
                string dll = lines.Dequeue().Trim();
                Say("acad: netload " + dll);
                Run(() => NetLoad(dll));
            }
            else
            {
                Say("acad: command " + token);
                if (!Commands.TryGetValue(token.TrimStart('.', '_'), out MethodInfo command))
                    Say("acad: unknown command " + token);
                else
                    Run(() => command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null));
            }
        }
        Say("acad: script ended");
        return 0;
    }

    // Loads the assembly, registers its commands and starts each of its IExtensionApplication
    // classes. Commands are read first: once Mono fails to set up a type (a field of a WPF type),
    // its methods can no longer be listed.
    private static void NetLoad(string dll)
    {
        Type[] types = LoadableTypes(Assembly.LoadFrom(dll)).ToArray();
        foreach (Type t in types)
            foreach (MethodInfo m in Safe(() => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly), new MethodInfo[0]))
                foreach (CommandMethodAttribute a in Safe(() => m.GetCustomAttributes(typeof(CommandMethodAttribute), false), new object[0]))
                    Commands[a.GlobalName.TrimStart('.', '_')] = m;
        foreach (Type t in types.Where(t => Safe(() => typeof(IExtensionApplication).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract, false)))
            ((IExtensionApplication)Activator.CreateInstance(t)).Initialize();
    }

    private static IEnumerable<Type> LoadableTypes(Assembly asm)
    {
        try
        {
            return asm.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null);
        }
    }

    // Reflection over a type or method whose signature needs an assembly that is not here (WPF
    // under Mono) throws; such a type or method is passed over.
    private static T Safe<T>(Func<T> read, T fallback)
    {
        try
        {
            return read();
        }
        catch (Exception)
        {
            return fallback;
        }
    }

    // Runs a step the way AutoCAD's command loop does: continuations of async commands run on
    // this thread, and the script goes on once the command's async work is done. Exceptions are
    // printed, including those an async void command throws after an await.
    private static void Run(Action step)
    {
        CommandContext context = new CommandContext();
        SynchronizationContext.SetSynchronizationContext(context);
        context.Guard(step);
        while (context.Pending > 0 || context.Queue.Count > 0)
        {
            if (context.Queue.TryTake(out KeyValuePair<SendOrPostCallback, object> work, 50))
                context.Guard(() => work.Key(work.Value));
        }
        SynchronizationContext.SetSynchronizationContext(null);
    }

    private sealed class CommandContext : SynchronizationContext
    {
        internal readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> Queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
        internal int Pending;
        public override void Post(SendOrPostCallback d, object state) { Queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
        public override void OperationStarted() { Interlocked.Increment(ref Pending); }
        public override void OperationCompleted() { Interlocked.Decrement(ref Pending); }
        internal void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Say("acad: exception " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }
    }
}
