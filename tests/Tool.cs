using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xunit;

// The tests share the tool's log, the control bus and the service's process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalbevan.Tests;

/// <summary>Runs the built tool as a program, from the folder that it is installed in beside its stand-ins.</summary>
internal static class Tool
{
    public static readonly String Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/bin/Debug/net48"));

    private static readonly String LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zalbevan/Logs/ZalbevanServiceTool.log");

    /// <summary>Returns the exit code, the lines that the run added to the log, and what the run printed.</summary>
    public static (Int32 Code, String Log, Task<String> Output) Run(params String[] args)
    {
        var logLength = File.Exists(LogFile) ? File.ReadAllText(LogFile).Length : 0;
        var arguments = String.Join(" ", args.Select(arg => $"\"{arg}\""));
        var process = Process.Start(new ProcessStartInfo("mono", $"\"{Folder}/ZalbevanServiceTool.exe\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true });
        var output = process.StandardOutput.ReadToEndAsync();
        process.WaitForExit();
        return (process.ExitCode, File.ReadAllText(LogFile).Substring(logLength), output);
    }
}
