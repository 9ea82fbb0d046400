namespace Zalbevan;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Zalbevan.NativeService;

/// <summary>Starts and stops the process of the Zalbevan service.</summary>
public static class ZalbevanTool
{
    private const String ServiceName = "ZalbevanService";

    public static Boolean StartService(String arguments = "")
    {
        if (Process.GetProcessesByName(ServiceName).Length > 0)
        {
            return true;
        }

        var path = Path.Combine(InstallerFolder.Path, ServiceName + (Environment.OSVersion.Platform == PlatformID.Win32NT ? ".exe" : ""));
        if (!File.Exists(path))
        {
            Tracer.Error($"The service executable '{path}' is missing");
            return false;
        }

        Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false });
        return true;
    }

    public static Boolean StopService()
    {
        foreach (var process in Process.GetProcessesByName(ServiceName))
        {
            process.Kill();
        }

        // Mono's WaitForExit does not wait for a process that it did not start: look until none is listed.
        while (Process.GetProcessesByName(ServiceName).Length > 0)
        {
            Thread.Sleep(100);
        }

        return true;
    }

    public static Boolean RestartService() => StopService() && StartService("");
}
