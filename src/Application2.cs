/*
 * Turns command-line arguments into one service, registration, control-bus or package-hash
 * operation, and turns its outcome into a process exit code. Execute traces the command line,
 * passes a non-null argument array to Run and traces the result. Run picks the operation by
 * argument count. One argument is either a lone URL or a verb, two arguments are a verb and its
 * operand, and any other count is rejected. Exit codes follow one scheme: 0 for success, 1 for
 * missing or unknown arguments, and 2 when an operation reports failure or throws.
 */
namespace Zalbevan.Service.ZalbevanServiceTool
{
    using System;

    public class Application2
    {
        private INativeApi NativeApi { get; }
        
        public Application2(INativeApi nativeApi)
        {
            this.NativeApi = nativeApi;
        }

        public Int32 Execute(String[] args)
        {
            Tracer.Trace("ZalbevanServiceTool.Application::Execute()");
            Tracer.Trace($"  Command Line: {Environment.CommandLine}");
            
            // A null array is treated as bad arguments and yields 1 without calling Run. An empty
            // array does reach Run and also ends as 1 through the count check.
            var result = args != null ? this.Run(args) : 1;
            Tracer.Trace($"  Result: {result}");

            return result;
        }

        private Int32 Run(String[] args)
        {
            // Every branch below assigns result, so this initial 0 is never returned as is.
            var result = 0;

            try
            {
                if (args.Length == 1)
                {
                    // This prefix is checked before the verb switch, so a URL passed alone runs
                    // the same call as the two-argument url form.
                    if (args[0].StartsWithNoCase("zalbevan://"))
                    {
                        result = ControlBusClient.ExecuteUrl(args[0]) ? 0 : 2;
                    }
                    else
                    {
                        // Verbs are lowered with the invariant culture, so REGISTER also matches.
                        // Each boolean outcome maps true to 0 and false to 2; for example,
                        // register returning false gives 2.
                        switch (args[0].ToLowerInvariant())
                        {
                            case "register":
                                result = ApplicationRegistrar.Register() ? 0 : 2;
                                break;
                            case "unregister":
                                result = ApplicationRegistrar.Unregister() ? 0 : 2;
                                break;
                            case "notify":
                                result = ApplicationRegistrar.NotifyShell() ? 0 : 2;
                                break;
                            case "startservice":
                                result = ZalbevanTool.StartService() ? 0 : 2;
                                break;
                            case "stopservice":
                                result = ZalbevanTool.StopService() ? 0 : 2;
                                break;
                            case "restartservice":
                                result = ZalbevanTool.RestartService() ? 0 : 2;
                                break;
                            case "sleep":
                                result = ControlBusClient.GoToSleep() ? 0 : 2;
                                break;
                            case "wakeup":
                                result = ControlBusClient.WakeUp() ? 0 : 2;
                                break;
                            default:
                                Tracer.Error("Missing or unknown arguments.");
                                result = 1;
                                break;
                        }
                    }
                }
                else if (args.Length == 2)
                {
                    // Only the first argument is matched as a verb. The second goes unchanged to
                    // the chosen operation as its operand.
                    switch (args[0].ToLowerInvariant())
                    {
                        case "url":
                            result = ControlBusClient.ExecuteUrl(args[1]) ? 0 : 2;
                            break;
                        case "package":
                            result = ControlBusClient.InstallLibraryPackage(args[1]) ? 0 : 2;
                            break;
                        case "removepackage":
                            result = ControlBusClient.UninstallLibraryPackage(args[1]) ? 0 : 2;
                            break;
                        case "plugin":
                            result = ControlBusClient.InstallPlugin(args[1]) ? 0 : 2;
                            break;
                        case "removeplugin":
                            result = ControlBusClient.UninstallPlugin(args[1]) ? 0 : 2;
                            break;
                        case "package_createhash":
                            result = LibraryPackageHashFile.CreateHashFile(args[1]) ? 0 : 2;
                            break;
                        case "package_verifyhash":
                            result = LibraryPackageHashFile.VerifyHashFile(args[1]) ? 0 : 2;
                            break;
                        default:
                            Tracer.Error("Missing or unknown arguments.");
                            result = 1;
                            break;
                    }
                }
                else
                {
                    // Argument counts of zero, or of three and more, land here.
                    Tracer.Error("Missing or unknown arguments.");
                    result = 1;
                }
            }
            catch (Exception ex)
            {
                // Any exception from an operation becomes 2, the same code as a reported failure,
                // so the exit code alone cannot tell the two apart.
                Tracer.Error(ex, "General execution error in 'Run' function. Check logs for more information.");
                result = 2;
            }

            return result;
        }
    }
}
