using System;
using System.Diagnostics;
using System.IO;

using Xunit;

// The tests share the tool's log, the control bus and the service's process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalbevan.Tests;

/// <summary>Runs the built tool as a program, in its folder beside the stand-ins.</summary>
internal static class Tool
{
    public static readonly String Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/bin/Debug/net48"));

    private static readonly String LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zalbevan/Logs/ZalbevanServiceTool.log");

    /// <summary>Checks the exit code; returns what the run added to the log, and what it printed.</summary>
    public static (String Log, StreamReader Output) Run(String arguments, Int32 code)
    {
        var logLength = File.Exists(LogFile) ? File.ReadAllText(LogFile).Length : 0;
        var process = Process.Start(new ProcessStartInfo("mono", $"\"{Folder}/ZalbevanServiceTool.exe\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true });
        process.WaitForExit();
        Assert.Equal(code, process.ExitCode);
        return (File.ReadAllText(LogFile).Substring(logLength), process.StandardOutput);
    }
}
