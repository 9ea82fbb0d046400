namespace Zalbevan;

using System;

/// <summary>The calls of the Zalbevan service's control bus, each as the line that sends it.</summary>
public class ControlBusMessage
{
    public String ExecuteUrl(String url) => $"ExecuteUrl {url}";

    public String GoToSleep() => "GoToSleep";

    public String WakeUp() => "WakeUp";

    public String InstallLibraryPackage(String package) => $"InstallLibraryPackage {package}";

    public String UninstallLibraryPackage(String package) => $"UninstallLibraryPackage {package}";

    public String InstallPlugin(String plugin) => $"InstallPlugin {plugin}";

    public String UninstallPlugin(String plugin) => $"UninstallPlugin {plugin}";

    public String SetDeveloperMode(Boolean mode) => $"SetDeveloperMode {mode}";
}
