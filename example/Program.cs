// The example host: connects to the solver manager and performs the calls named on its command line.
using System;
using System.Collections.Generic;
using Melmedex.SolverManager.ServerLib;
using Melmedex.SolverManager.ServerLib.ClientApi;

namespace Melmedex.SolverManager.Example
{
    static class Program
    {
        const string Usage = "usage: SolverManagerExample [--inprocess] call...\n" +
            "calls, performed in order, each result printed (a call that throws prints its message and the next goes on):\n" +
            "  load <solver> <CAERep.xml>     couple <solver> <CAERep.xml> (in-process solver stand-in, --inprocess only)\n" +
            "  run [name]     run-portal <connection> [name]\n" +
            "  status | cancel | interrupt | release | download   (on the job XML the last run returned)\n" +
            "  properties <category> <solver> <physics> <analysis>     inventory     terminate\n" +
            "without --inprocess it connects to the server process Melmedex.SolverManager.140.exe, starting it if needed";

        static readonly string[] Calls = { "load", "couple", "run", "run-portal", "status", "cancel", "interrupt",
            "release", "download", "properties", "inventory", "terminate" };

        static int Main(string[] args)
        {
            // The --inprocess switch is recognised only as the very first argument. Anywhere later
            // it is dequeued as a call name and fails as an unknown call.
            bool inProcess = args.Length > 0 && args[0] == "--inprocess";
            // The queue holds every argument and is shared with Perform: each call dequeues its
            // own arguments, so whatever is left at the front afterwards is read as the next call
            // name.
            Queue<string> rest = new Queue<string>(args);
            if (inProcess)
                rest.Dequeue();
            // This is reached with no arguments, or with only --inprocess; both print the usage
            // and exit with 1 before any connection is made.
            if (rest.Count == 0) {
                Console.WriteLine(Usage);
                return 1;
            }

            ISolverManager manager = inProcess ? SolverManagerClient.Connect() : SolverManagerClient.ConnectExternal();
            // A failed connection ends the program before any call runs. Exit code 1 here is the
            // only failure exit once calls are given.
            if (manager == null) {
                Console.WriteLine("Could not connect to the solver manager.");
                return 1;
            }

            // This holds the job XML returned by the latest run or run-portal. Status, cancel,
            // interrupt, release and download before any run pass null to the manager.
            string jobs = null;
            while (rest.Count > 0) {
                string call = rest.Dequeue();
                // An exception ends only this call. Arguments it already dequeued stay consumed.
                // For example, in "properties c s Bad Static status", Enum.Parse throws on "Bad",
                // so "Static" is then taken as a call and reported as unknown.
                try {
                    Console.WriteLine(call + ": " + Perform(manager, call, rest, ref jobs));
                }
                catch (Exception e) {
                    Console.WriteLine(call + ": " + e.Message);
                }
            }
            // The exit code is 0 even when some calls printed an error message.
            return 0;
        }

        /// <summary>Performs one call, taking its arguments from the queue, and returns its result.</summary>
        static string Perform(ISolverManager manager, string call, Queue<string> args, ref string jobs)
        {
            switch (call) {
                case "load":
                    // Arguments are evaluated left to right, so the solver name is dequeued before
                    // the CAERep file.
                    manager.Load(Next(args), Next(args));
                    return "loaded";
                case "couple":
                    // Each couple call creates a new solver object. The part count is read from it
                    // after LoadSolver returns.
                    StandInSolver.InProcessSolver solver = new StandInSolver.InProcessSolver();
                    manager.LoadSolver(Next(args), solver, Next(args));
                    return "coupled, the solver holds the model with " + solver.Model.Parts.Count + " part(s)";
                case "run":
                    // The assignment happens only when Run returns, so a run that throws keeps the
                    // previous job XML.
                    return jobs = manager.Run(false, null, Optional(args));
                case "run-portal":
                    // The connection argument is required and the name is optional; "run-portal
                    // status" takes "status" as the connection.
                    return jobs = manager.Run(true, Next(args), Optional(args));
                case "status":
                    return manager.GetJobStatus(jobs);
                case "cancel":
                    manager.CancelJob(jobs);
                    return "cancelled";
                case "interrupt":
                    manager.InterruptJob(jobs);
                    return "interrupted";
                case "release":
                    manager.ReleaseJob(jobs);
                    return "released";
                case "download":
                    manager.DownloadJob(jobs);
                    return "downloaded";
                case "properties":
                    List<string> properties = new List<string>();
                    string category = Next(args), solverName = Next(args);
                    // Parsing ignores case and also accepts a numeric enum value.
                    SolverPhysics physics = (SolverPhysics)Enum.Parse(typeof(SolverPhysics), Next(args), true);
                    SolverDomain analysis = (SolverDomain)Enum.Parse(typeof(SolverDomain), Next(args), true);
                    foreach (MetaProperty property in manager.GetSupportedProperties(category, solverName, physics, analysis))
                        properties.Add(property.Category + "/" + property.Name);
                    // No supported properties gives an empty string, printed as "properties: ".
                    return string.Join(", ", properties);
                case "inventory":
                    List<string> names = new List<string>();
                    foreach (SolverProxy proxy in manager.Inventory.Solvers)
                        names.Add(proxy.Name);
                    return string.Join(", ", names);
                case "terminate":
                    manager.Terminate();
                    return "terminated";
                default:
                    // The message appends the whole usage text after "unknown call; ".
                    throw new ArgumentException("unknown call; " + Usage);
            }
        }

        static string Next(Queue<string> args)
        {
            // An empty queue throws ArgumentException, which Main prints under the current call's
            // name.
            if (args.Count == 0)
                throw new ArgumentException("missing argument");
            return args.Dequeue();
        }

        /// <summary>The next argument unless it is a call.</summary>
        static string Optional(Queue<string> args)
        {
            // Array.IndexOf compares exactly and with case, so "Status" would be taken as a name,
            // while "status" stays queued as the next call.
            return args.Count > 0 && Array.IndexOf(Calls, args.Peek()) < 0 ? args.Dequeue() : null;
        }
    }
}
