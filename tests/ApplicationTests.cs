namespace Zalbevan.Tests;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

using Microsoft.Win32;
using Xunit;

using Zalbevan.Service.ZalbevanServiceTool;

public class ApplicationTests
{
    [Fact]
    public void MissingOrUnknownCommandReturnsOne()
    {
        foreach (var args in new[] { new String[0], new[] { "frobnicate" }, new[] { "frobnicate", "x" }, new[] { "a", "b", "c" } })
        {
            var result = Tool.Run(args);
            Assert.Equal(1, result.Code);
            Assert.Contains($"ZalbevanServiceTool Version {typeof(Program).Assembly.GetName().Version}", result.Log);
            Assert.Contains($"ZalbevanServiceTool.exe {String.Join(" ", args)}".TrimEnd() + "'", result.Log);
            Assert.Contains("ERROR Missing or invalid arguments", result.Log);
            Assert.Contains("Returning 1", result.Log);
        }
    }

    [Fact]
    public void ControlBusCommandsReachTheService()
    {
        var service = Process.Start(new ProcessStartInfo(Path.Combine(Tool.Folder, "ZalbevanService")) { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            Assert.Equal(2, Tool.Run("developer-mode", "maybe").Code);
            foreach (var (command, line) in new[]
            {
                ("zalbevan://devices/open", "ExecuteUrl zalbevan://devices/open"),
                ("url zalbevan://settings", "ExecuteUrl zalbevan://settings"),
                ("sleep", "GoToSleep"),
                ("wake", "WakeUp"),
                ("install-library /tmp/lib1", "InstallLibraryPackage /tmp/lib1"),
                ("remove-library lib1", "UninstallLibraryPackage lib1"),
                ("install /tmp/p.plugin", "InstallPlugin /tmp/p.plugin"),
                ("remove p", "UninstallPlugin p"),
                ("developer-mode true", "SetDeveloperMode True"),
                ("developer-mode False", "SetDeveloperMode False"),
            })
            {
                Assert.Equal(0, Tool.Run(command.Split(' ')).Code);
                Assert.Equal(line, service.StandardOutput.ReadLine());
            }
        }
        finally
        {
            service.Kill();
            service.WaitForExit();
        }

        var unanswered = Tool.Run("sleep");
        Assert.Equal(2, unanswered.Code);
        Assert.Contains("ERROR The Zalbevan service did not answer 'GoToSleep'", unanswered.Log);
    }

    [Fact]
    public void StartStopAndRestartTheServiceProcess()
    {
        Assert.Equal(0, Tool.Run("start").Code);
        var first = Assert.Single(Process.GetProcessesByName("ZalbevanService")).Id;
        Assert.Equal(0, Tool.Run("sleep").Code);
        Assert.Equal(0, Tool.Run("start").Code);
        Assert.Equal(first, Assert.Single(Process.GetProcessesByName("ZalbevanService")).Id);
        Assert.Equal(0, Tool.Run("restart").Code);
        Assert.NotEqual(first, Assert.Single(Process.GetProcessesByName("ZalbevanService")).Id);
        Assert.Equal(0, Tool.Run("stop").Code);
        Assert.Empty(Process.GetProcessesByName("ZalbevanService"));
        Assert.Equal(0, Tool.Run("stop").Code);

        var executable = Path.Combine(Tool.Folder, "ZalbevanService");
        File.Move(executable, executable + ".away");
        try
        {
            var result = Tool.Run("start");
            Assert.Equal(2, result.Code);
            Assert.Contains($"ERROR The service executable '{executable}' is missing", result.Log);
        }
        finally
        {
            File.Move(executable + ".away", executable);
        }
    }

    [Fact]
    public async Task RegisterUnregisterAndNotifyTheShell()
    {
        Assert.Equal(0, Tool.Run("register").Code);
        using (var command = Registry.CurrentUser.OpenSubKey(@"Software\Classes\zalbevan\shell\open\command"))
        {
            Assert.Equal($"\"{Tool.Folder}/ZalbevanServiceTool.exe\" \"%1\"", command.GetValue(""));
        }

        Assert.Equal(0, Tool.Run("unregister").Code);
        Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Classes\zalbevan"));
        Assert.Equal(0, Tool.Run("unregister").Code);

        var shell = Tool.Run("shell");
        Assert.Equal(0, shell.Code);
        Assert.Contains("SHChangeNotify event 0x8000000 flags 0x0", await shell.Output);
    }
}
