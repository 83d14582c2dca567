/*
 * Exercises SolverManager job handling with FileProxy proxies that each write one input file.
 * Loaded fills the model's private solver-control fields by reflection and loads each proxy. Run
 * submits the loaded jobs and returns serialized ids, and the status, cancel, interrupt, release
 * and download calls take those ids back. JobDir and Record read the folder and the rsm-job.xml
 * record that each submitted job leaves under the temporary directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Melmedex.JobManager;
using Melmedex.Rsm.Client.Core;
using Melmedex.Rsm.Client.Unmanaged;
using Melmedex.SolverManager.ServerLib;
using Xunit;

namespace Melmedex.SolverManager.Tests
{
    public class JobsTests
    {
        /// <summary>A proxy that writes one input file and lists it and one output file.</summary>
        class FileProxy : SolverProxy
        {
            /// <summary>
            /// Serves as the proxy name, the content of the input file, and the base of the .in and
            /// .out file names.
            /// </summary>
            readonly string name;

            public FileProxy(string name)
            {
                this.name = name;
            }

            public override string Name { get { return name; } }

            public override SolverCapabilities Capabilities { get { return null; } }

            public override void Load(SMCAERep caeRep)
            {
                // Writes into SolverDir, so the file lands in the folder given as _solverFilesDir;
                // the first test then finds it in each job's folder after Run.
                File.WriteAllText(Path.Combine(SolverDir, name + ".in"), name);
                InputFiles.Add(new JobFileInfo(name + ".in"));
                OutputFiles.Add(new JobFileInfo(name + ".out"));
            }
        }

        /// <summary>A manager with the named proxies loaded from a model whose solver controls give dir, host and queue.</summary>
        static ServerLib.SolverManager Loaded(string dir, string host, string queue, params string[] names)
        {
            var manager = new ServerLib.SolverManager();
            var model = new SMCAERep();
            // The model's solver controls are set directly: the model read is not what is tested here.
            foreach (var field in new[] { new[] { "_solverFilesDir", dir }, new[] { "_host", host }, new[] { "_queue", queue } })
                typeof(SMSolver).GetField(field[0], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model.SolverControls, field[1]);
            foreach (string name in names) {
                manager.Inventory.Add(new FileProxy(name));
                manager.Load(name, model);
            }
            return manager;
        }

        static string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        static IList<string> Ids(string xml)
        {
            return UnmanagedCompatibilityUtilities.ExtractPersistableIds(xml);
        }

        static string Xml(params string[] ids)
        {
            // Parses each id text and wraps the list in the serialized form the manager's job
            // calls accept, so single jobs or made-up ids can be addressed.
            return UnmanagedCompatibilityUtilities.CreateSerializedUnmanagedJobId(ids.Select(InteractionFactory.CreateAuto().ParseId).ToList().AsReadOnly());
        }

        /// <summary>The stand-in's job folder, named by the last part of the id.</summary>
        static string JobDir(string id)
        {
            return Path.Combine(Path.GetTempPath(), "Melmedex.RsmJobs", id.Substring(id.LastIndexOf('|') + 1));
        }

        static XElement Record(string id)
        {
            return XElement.Load(Path.Combine(JobDir(id), "rsm-job.xml"));
        }

        [Fact]
        public void RunSubmitsLoadedJobsQueuedAndDownloadBringsBackOutputs()
        {
            string dir = NewDir();
            var manager = Loaded(dir, "cluster", "Q1", "A", "B");
            string xml = manager.Run(false, null, "study");

            IList<string> ids = Ids(xml);
            // There is one job per loaded proxy, in load order, so ids[0] is A and ids[1] is B.
            Assert.Equal(2, ids.Count);
            Assert.Equal("A", File.ReadAllText(Path.Combine(JobDir(ids[0]), "A.in")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(JobDir(ids[1]), "B.in")));
            Assert.Equal("Queued", manager.GetJobStatus(xml));

            File.WriteAllText(Path.Combine(JobDir(ids[1]), "B.out"), "result");
            // Only outputs present in a job folder are copied back to dir: B.out arrives, and
            // A.out, never written, does not appear.
            manager.DownloadJob(xml);
            Assert.Equal("result", File.ReadAllText(Path.Combine(dir, "B.out")));
            Assert.False(File.Exists(Path.Combine(dir, "A.out")));

            // A second Run submits nothing, since the loaded jobs were already submitted.
            Assert.Empty(Ids(manager.Run(false, null, "study")));

            manager = Loaded(dir, "cluster", "Q1", "C", "D");
            File.Delete(Path.Combine(dir, "C.in"));
            // Deleting C's input makes Run throw, and the retry submits nothing, so a failed run
            // leaves neither C nor D waiting.
            Assert.Throws<FileNotFoundException>(() => manager.Run(false, null, "study"));
            Assert.Empty(Ids(manager.Run(false, null, "study")));
        }

        [Fact]
        public void StatusIsTheHighestWeightedOfTheJobs()
        {
            var manager = Loaded(NewDir(), "cluster", "Q1", "A", "B");
            string xml = manager.Run(false, null, "study");
            IList<string> ids = Ids(xml);

            // Status is the highest weighted state among the jobs. One interrupted job makes the
            // whole InterruptPending, a cancelled one then outranks it with CancelPending, and
            // after releasing both the status is Finished.
            manager.InterruptJob(Xml(ids[1]));
            Assert.Equal("InterruptPending", manager.GetJobStatus(xml));
            manager.CancelJob(Xml(ids[0]));
            Assert.Equal("CancelPending", manager.GetJobStatus(xml));
            manager.ReleaseJob(xml);
            Assert.Equal("Finished", manager.GetJobStatus(xml));
        }

        [Fact]
        public void UnparseableAndLocalIdsAreSkippedAndQueueDefaultsToLocal()
        {
            // With no host and no queue the run still submits, and the record's Queue attribute
            // shows the default Local.
            var manager = Loaded(NewDir(), null, null, "A");
            string xml = manager.Run(false, null, null);
            string id = Ids(xml).Single();
            Assert.Equal("Local", Record(id).Attribute("Queue").Value);

            // One id does not parse, and the other keeps the real token but names a local server.
            // Every call with them is skipped, and the job stays Queued.
            string skipped = Xml("not-a-job", "local" + id.Substring(id.IndexOf('|')));
            manager.CancelJob(skipped);
            manager.InterruptJob(skipped);
            manager.ReleaseJob(skipped);
            manager.DownloadJob(skipped);
            Assert.Equal("Queued", manager.GetJobStatus(xml));

            // A list that mixes a bad id with the real one still cancels the real job.
            manager.CancelJob(Xml("not-a-job", id));
            Assert.Equal("CancelPending", manager.GetJobStatus(xml));
        }

        [Fact]
        public void PortalRunRecordsTheConnectionAndSkipsContact()
        {
            var manager = Loaded(NewDir(), "cluster", "Q1", "Contact", "B");
            // In portal mode the Contact proxy is not submitted, leaving only B's job. Its id
            // records portal-A as a non-local server, and its record shows run mode SubmitToPortal
            // and configuration Mechanical_B.
            string id = Ids(manager.Run(true, "portal-A", "study")).Single();

            JobToken token;
            string serverId;
            bool isLocal;
            Assert.True(JobToken.TryParse(id, out token, out serverId, out isLocal));
            Assert.Equal("portal-A", serverId);
            Assert.False(isLocal);
            Assert.Equal("SubmitToPortal", Record(id).Attribute("RunMode").Value);
            Assert.Equal("Mechanical_B", Record(id).Attribute("Configuration").Value);
        }
    }
}
