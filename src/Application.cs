/*
 * Turns the tool's command-line arguments into one call on the registrar, service control, control
 * bus, or hash and signature helpers, and turns that call's result into a process exit code.
 * Execute traces the raw command line, hands the arguments to Run, and traces the code it gets
 * back. Run picks a command by argument count: a single argument is either a "zalbevan:" URL or a
 * bare verb, and two arguments are a verb followed by its operand. Exit code 0 means success, 1
 * means a wrong argument count or an unknown verb, and 2 means the chosen call returned false or
 * threw.
 */
namespace Zalbevan.Service.ZalbevanServiceTool;

using System;

using Zalbevan;

public class Application
{
    /// <summary>
    /// Supplied by the caller at construction; Program passes a WindowsNativeApi.
    /// </summary>
    private readonly INativeApi NativeApi;

    public Application(INativeApi nativeApi) => this.NativeApi = nativeApi;

    /// <summary>
    /// Program.Main returns this value directly as the process exit code.
    /// </summary>
    public Int32 Execute(String[] args)
    {
        Tracer.Trace("ZalbevanServiceTool called with command line");
        Tracer.Trace($"'{Environment.CommandLine}'");

        // A null array counts as nothing to do and yields 0 without reaching Run, while an empty
        // array still goes to Run and yields 1 from the wrong-count branch.
        var returnCode = args == null ? 0 : this.Run(args);

        Tracer.Trace($"Returning {returnCode}");
        return returnCode;
    }

    private Int32 Run(String[] args)
    {
        // Starts at success, and each branch overwrites it only when its call returns false, so a
        // call that returns true leaves 0.
        var returnCode = 0;

        // An exception from any dispatched call is caught below and reported as exit code 2
        // instead of escaping to Main.
        try
        {
            if (args.Length == 1)
            {
                // This is tested before the verb switch, so a lone URL argument goes whole to
                // ExecuteUrl and is never looked up as a verb.
                if (args[0].StartsWithNoCase("zalbevan:"))
                {
                    if (!ControlBusClient.ExecuteUrl(args[0]))
                    {
                        returnCode = 2;
                    }
                }
                else
                {
                    // Verbs are lowercased with the invariant culture, so "Stop" and "STOP" both
                    // match "stop".
                    switch (args[0].ToLowerInvariant())
                    {
                        case "register":
                            if (!ApplicationRegistrar.Register())
                            {
                                returnCode = 2;
                            }
                            break;

                        case "unregister":
                            if (!ApplicationRegistrar.Unregister())
                            {
                                returnCode = 2;
                            }
                            break;

                        case "shell":
                            if (!ApplicationRegistrar.NotifyShell())
                            {
                                returnCode = 2;
                            }
                            break;

                        case "start":
                            if (!ZalbevanTool.StartService(""))
                            {
                                returnCode = 2;
                            }
                            break;

                        case "stop":
                            if (!ZalbevanTool.StopService())
                            {
                                returnCode = 2;
                            }
                            break;

                        case "restart":
                            if (!ZalbevanTool.RestartService())
                            {
                                returnCode = 2;
                            }
                            break;

                        case "sleep":
                            if (!ControlBusClient.GoToSleep())
                            {
                                returnCode = 2;
                            }
                            break;

                        case "wake":
                            if (!ControlBusClient.WakeUp())
                            {
                                returnCode = 2;
                            }
                            break;

                        default:
                            Tracer.Error("Missing or invalid arguments");
                            returnCode = 1;
                            break;
                    }
                }
            }
            else if (args.Length == 2)
            {
                // The second argument is passed on unchanged as the operand; for example "Install
                // X" lowercases the verb to "install" and calls InstallPlugin("X").
                switch (args[0].ToLowerInvariant())
                {
                    case "url":
                        if (!ControlBusClient.ExecuteUrl(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "install-library":
                        if (!ControlBusClient.InstallLibraryPackage(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "remove-library":
                        if (!ControlBusClient.UninstallLibraryPackage(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "install":
                        if (!ControlBusClient.InstallPlugin(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "remove":
                        if (!ControlBusClient.UninstallPlugin(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "create-hash-file":
                        if (!LibraryPackageHashFile.CreateHashFile(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "verify-hash-file":
                        if (!LibraryPackageHashFile.VerifyHashFile(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "verify-library-package":
                        if (!LibraryPackageSignature.Verify(args[1]))
                        {
                            returnCode = 2;
                        }
                        break;

                    case "developer-mode":
                        // When args[1] does not parse as a Boolean, the || short-circuits, so no
                        // service message is sent and the result is 2 rather than 1. The bad value
                        // is counted as a failed command, not as an invalid argument.
                        if (!Boolean.TryParse(args[1], out var mode) || !ControlBusClient.SendServiceMessage(c => c.SetDeveloperMode(mode)))
                        {
                            returnCode = 2;
                        }
                        break;

                    default:
                        Tracer.Error("Missing or invalid arguments");
                        returnCode = 1;
                        break;
                }
            }
            else
            {
                // Zero arguments, or three or more, land here.
                Tracer.Error("Missing or invalid arguments");
                returnCode = 1;
            }
        }
        catch (Exception ex)
        {
            // The exception goes to the trace log, so only the exit code tells the caller that
            // something failed.
            Tracer.Error(ex, "Failed executing command");
            returnCode = 2;
        }

        return returnCode;
    }
}
