// Stand-in for the product's utilities assembly (Melviren.Common.Utilities): the bin directory,
// assembly resolution, process start and lookup, the runtime kind and the locale variable.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Melviren.Common.Utilities
{
    /// <summary>Paths of the installation.</summary>
    public static class PathHelper
    {
        /// <summary>The Workbench bin directory: the application's base folder.</summary>
        public static string WorkbenchBinDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }

    /// <summary>Resolves the product's assemblies from the bin directory.</summary>
    public static class ResolveHelper
    {
        static bool initialized;

        /// <summary>Hooks the resolve event once; later calls do nothing.</summary>
        public static void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
                string file = Path.Combine(PathHelper.WorkbenchBinDirectory, new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }
    }

    /// <summary>The kinds of process the product's code runs in.</summary>
    public enum RuntimeType
    {
        Workbench,
        Server,
        Aisol,
        ACT
    }

    /// <summary>Tells which kind of process this is.</summary>
    public static class RuntimeHelper
    {
        /// <summary>Server in the solver manager's own process, else Workbench.</summary>
        public static RuntimeType CurrentRuntime
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return entry != null && entry.GetName().Name == "Melmedex.SolverManager.140" ? RuntimeType.Server : RuntimeType.Workbench;
            }
        }
    }

    /// <summary>Starts and finds the product's processes.</summary>
    public static class ProcessHelper
    {
        public static void Start(string exePath)
        {
            Process.Start(new ProcessStartInfo(exePath) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exePath) });
        }

        /// <summary>Starts a managed exe with mono, as the Unix start script does.</summary>
        public static void StartUsingWorkbenchScript(string exePath)
        {
            Process.Start(new ProcessStartInfo("mono", "\"" + exePath + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exePath) });
        }

        /// <summary>True when a mono process runs processName.exe.</summary>
        public static bool IsMonoProcessRunning(string processName)
        {
            string exe = processName + ".exe";
            foreach (string dir in Directory.GetDirectories("/proc")) {
                try {
                    string[] args = File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0');
                    if (args.Length > 1 && Path.GetFileName(args[0]).StartsWith("mono")) {
                        foreach (string arg in args)
                            if (Path.GetFileName(arg) == exe)
                                return true;
                    }
                }
                catch (Exception) {
                    // The process ended or is not readable.
                }
            }
            return false;
        }
    }

    /// <summary>The product's environment variables.</summary>
    public static class MelmedexEnvironmentVariables
    {
        /// <summary>The locale from AWP_LOCALE, en-us when unset.</summary>
        public static string AWPLocale
        {
            get
            {
                string locale = Environment.GetEnvironmentVariable("AWP_LOCALE");
                return string.IsNullOrEmpty(locale) ? "en-us" : locale;
            }
        }
    }
}
