/*
 * Runs the tool end to end through Tool.Run, giving a command line and the exit code it expects.
 * Each test then inspects the tool's log or output, the running processes or the registry. The
 * tests cover argument errors, control-bus lines reaching a live service, the service process
 * lifecycle, and protocol registration.
 */
namespace Zalbevan.Tests;

using System;
using System.Diagnostics;
using System.IO;

using Microsoft.Win32;
using Xunit;

public class ApplicationTests
{
    [Fact]
    public void MissingOrUnknownCommandReturnsOne()
    {
        foreach (var command in new[] { "", "frobnicate", "frobnicate x", "a b c" })
        {
            var log = Tool.Run(command, 1).Log;
            // The log must show the version header, the quoted command line, the argument error
            // and exit code 1. For the empty command, the optional space lets ".exe'" match.
            Assert.Matches($@"ZalbevanServiceTool Version 1\.0\.0\.0\n.*\n.*\.exe ?{command}'\n.*ERROR Missing or invalid arguments\n.*Returning 1\n", log);
        }
    }

    [Fact]
    public void ControlBusCommandsReachTheService()
    {
        var service = Process.Start(new ProcessStartInfo(Path.Combine(Tool.Folder, "ZalbevanService")) { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            // Runs before the loop on purpose. If the rejected value had reached the service, the
            // first ReadLine below would read its line and fail.
            Tool.Run("developer-mode maybe", 2);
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
                Tool.Run(command, 0);
                // The started service prints each line it receives, so reading one line per
                // command checks exactly what was sent, and in order.
                Assert.Equal(line, service.StandardOutput.ReadLine());
            }
        }
        finally
        {
            service.Kill();
            service.WaitForExit();
        }

        // Once the service is killed, nothing listens on the pipe, so the connection times out and
        // the tool returns 2.
        Assert.Contains("ERROR The Zalbevan service did not answer 'GoToSleep'", Tool.Run("sleep", 2).Log);
    }

    [Fact]
    public void StartStopAndRestartTheServiceProcess()
    {
        static Int32 ServiceId() => Assert.Single(Process.GetProcessesByName("ZalbevanService")).Id;
        Tool.Run("start", 0);
        var first = ServiceId();
        // Starting a running, sleeping service keeps the same process, while restart replaces it.
        Tool.Run("sleep", 0);
        Tool.Run("start", 0);
        Assert.Equal(first, ServiceId());
        Tool.Run("restart", 0);
        Assert.NotEqual(first, ServiceId());
        Tool.Run("stop", 0);
        Assert.Empty(Process.GetProcessesByName("ZalbevanService"));
        // A second stop, with nothing running, must still exit with 0.
        Tool.Run("stop", 0);

        var executable = Path.Combine(Tool.Folder, "ZalbevanService");
        File.Move(executable, executable + ".away");
        try
        {
            Assert.Contains($"ERROR The service executable '{executable}' is missing", Tool.Run("start", 2).Log);
        }
        finally
        {
            File.Move(executable + ".away", executable);
        }
    }

    [Fact]
    public void RegisterUnregisterAndNotifyTheShell()
    {
        Tool.Run("register", 0);
        using (var command = Registry.CurrentUser.OpenSubKey(@"Software\Classes\zalbevan\shell\open\command"))
        {
            Assert.Equal($"\"{Tool.Folder}/ZalbevanServiceTool.exe\" \"%1\"", command.GetValue(""));
        }

        Tool.Run("unregister", 0);
        Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Classes\zalbevan"));
        Tool.Run("unregister", 0);

        // The shell command prints the notification it sent, which must match the event and flags
        // used in NotifyShell.
        Assert.Contains("SHChangeNotify event 0x8000000 flags 0x0", Tool.Run("shell", 0).Output.ReadToEnd());
    }
}
