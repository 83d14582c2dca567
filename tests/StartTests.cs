/*
 * Starts the solver-manager server as a separate process through
 * SolverManagerClient.ConnectExternal. It then drives a load, a run and a status query across the
 * client interface and checks that Terminate makes the process exit. The finally block kills any
 * server still running, so a failed assertion does not leave one behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Melmedex.SolverManager.ServerLib;
using Melmedex.SolverManager.ServerLib.ClientApi;
using Xunit;

namespace Melmedex.SolverManager.Tests
{
    public class StartTests
    {
        /// <summary>One part, enough for the stand-in proxy to write its input.</summary>
        const string Model = "<CAERep><Property name='InProcess' type='bool'>false</Property>"
            + "<Object type='SolverRep' name='SolverRep'><Property name='SolverUnits' type='string'>0</Property></Object>"
            + "<Object type='GeometryRep' name='GeometryRep'><Property name='Units'>m</Property><Part id='1' transform='1 0 0 0 0 1 0 0 0 0 1 0'/></Object>"
            + "<Object type='MeshRep' name='MeshRep'/><Object type='PartAttributes' name='PartAttributes' id='4'><Property name='PartId' type='uint'>1</Property>"
            + "<Object type='BodyAttributes' name='BodyAttributes'><Property name='GeometryType' type='string'>Solid</Property>"
            + "<Object type='MaterialRep' name='MaterialRep'><Property name='MaterialName' type='string'>Steel</Property></Object></Object></Object></CAERep>";

        /// <summary>The running server processes, found by their command line (mono runs them).</summary>
        static Process[] Servers()
        {
            // Reads each process's command line from /proc, so the lookup works only where that
            // file system exists. Processes whose entry cannot be read, such as ones that have
            // ended in the meantime, are left out.
            return Process.GetProcesses().Where(p => {
                try {
                    return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("Melmedex.SolverManager.140.exe");
                }
                catch (Exception) {
                    return false;
                }
            }).ToArray();
        }

        [Fact]
        public void ServerProcessLoadsRunsReportsStatusAndEndsOnTerminate()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string model = Path.Combine(dir, "CAERep.xml");
            File.WriteAllText(model, Model);

            ISolverManager manager = SolverManagerClient.ConnectExternal();
            // Taken after connecting, so the list includes the server just started; exactly one
            // must be running.
            Process[] servers = Servers();
            try {
                Assert.NotNull(manager);
                Process server = Assert.Single(servers);

                manager.Load("StandIn", model);
                string jobs = manager.Run(false, null, "study");
                Assert.Equal("Queued", manager.GetJobStatus(jobs));
                // Load on the server writes the input file into the model's folder just as an
                // in-process manager does.
                Assert.True(File.Exists(Path.Combine(dir, "standin.inp")));

                manager.Terminate();
                // Waits up to ten seconds for the process to end after Terminate.
                Assert.True(server.WaitForExit(10000));
            }
            finally {
                foreach (Process server in servers) {
                    if (!server.HasExited)
                        server.Kill();
                }
            }
        }
    }
}
