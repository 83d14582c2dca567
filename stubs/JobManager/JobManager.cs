// Stand-in for the product's job manager (Melmedex.JobManager and Melmedex.JobManager.Data),
// which submits jobs to the remote solve manager (RSM) or a portal. Those are servers that
// command other machines; this stand-in runs no solver: it records each job in a job folder
// under the temp folder and keeps the status that the calls set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.JobManager.Data;

namespace Melmedex.JobManager.Data
{
    public enum JobRunMode
    {
        SubmitToRemoteSolveManager,
        SubmitToPortal
    }

    public enum JobStatus
    {
        Initial,
        Queued,
        Running,
        Finished,
        Failed,
        Terminated,
        CancelPending,
        InterruptPending
    }

    public enum DownloadOption
    {
        Deferred
    }

    public class SolveSettingsEntity
    {
        public SolveSettingsEntity(string name, DataObjectContainer container)
        {
        }

        public JobRunMode UpdateOption { get; set; }
        public string ConfiguredQueue { get; set; }
        public string PortalConnection { get; set; }
        public string PortalQueue { get; set; }
    }
}

namespace Melmedex.JobManager
{
    /// <summary>A file of a job: a path relative to the solver folder, or a full path.</summary>
    public class JobFileInfo
    {
        public JobFileInfo(string path)
        {
            FilePath = path;
        }

        public string FilePath { get; private set; }
    }

    public class JobDefinition
    {
        public JobDefinition(List<JobFileInfo> inputs, List<JobFileInfo> outputs, string solverDir, string transferDirName,
            string rsmConfigName, string templateFile, DownloadOption download, bool automaticInputs, bool automaticOutputs)
        {
            // The lists are copied: a proxy may refill its own lists on its next load.
            Inputs = new List<JobFileInfo>(inputs);
            Outputs = new List<JobFileInfo>(outputs);
            SolverDir = solverDir;
            TransferDirName = transferDirName;
            RsmConfigName = rsmConfigName;
        }

        internal List<JobFileInfo> Inputs { get; private set; }
        internal List<JobFileInfo> Outputs { get; private set; }
        internal string SolverDir { get; private set; }
        internal string TransferDirName { get; private set; }
        internal string RsmConfigName { get; private set; }
    }

    /// <summary>
    /// A job id: "remote|server|key" for a job submitted to the RSM or a portal, "local|server|key"
    /// for one run on this machine; the key names the job and its folder.
    /// </summary>
    public class JobToken
    {
        internal const string Remote = "remote";
        internal const string Local = "local";

        JobToken(string jobId, string key)
        {
            JobId = jobId;
            Key = key;
        }

        public string JobId { get; private set; }

        internal string Key { get; private set; }

        internal static JobToken Create(string serverId, string key)
        {
            return new JobToken(Remote + "|" + serverId + "|" + key, key);
        }

        /// <summary>Reads the id; the token is null when it does not parse.</summary>
        public static bool TryParse(string id, out JobToken token, out string serverId, out bool isLocal)
        {
            token = null;
            serverId = null;
            isLocal = false;
            int first = id == null ? -1 : id.IndexOf('|');
            int last = id == null ? -1 : id.LastIndexOf('|');
            if (first < 0 || first == last)
                return false;
            string kind = id.Substring(0, first);
            string key = id.Substring(last + 1);
            Guid guid;
            if ((kind != Remote && kind != Local) || !Guid.TryParseExact(key, "N", out guid))
                return false;
            token = new JobToken(id, key);
            serverId = id.Substring(first + 1, last - first - 1);
            isLocal = kind == Local;
            return true;
        }
    }

    public class JobManager
    {
        /// <summary>A submitted job: what it was given, its folder and its status.</summary>
        class Job
        {
            public JobDefinition Definition;
            public string Directory;
            public JobStatus Status;
        }

        /// <summary>The folder that holds one folder per job.</summary>
        static readonly string root = Path.Combine(Path.GetTempPath(), "Melmedex.RsmJobs");

        // After root: static fields are set in this order.
        static readonly JobManager instance = new JobManager();

        readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();

        JobManager()
        {
            Directory.CreateDirectory(root);
        }

        /// <summary>The process-wide job manager.</summary>
        public static JobManager Instance
        {
            get { return instance; }
        }

        /// <summary>Copies the job's input files into a new job folder, records the job there and queues it.</summary>
        public JobToken SubmitJob(SolveSettingsEntity settings, JobDefinition job)
        {
            bool portal = settings.UpdateOption == JobRunMode.SubmitToPortal;
            string key = Guid.NewGuid().ToString("N");
            string dir = Path.Combine(root, key);
            Directory.CreateDirectory(dir);
            foreach (JobFileInfo file in job.Inputs)
                File.Copy(Path.Combine(job.SolverDir, file.FilePath), Path.Combine(dir, Path.GetFileName(file.FilePath)), true);
            new XElement("Job",
                new XAttribute("RunMode", settings.UpdateOption),
                new XAttribute("Queue", (portal ? settings.PortalQueue : settings.ConfiguredQueue) ?? ""),
                new XAttribute("PortalConnection", (portal ? settings.PortalConnection : null) ?? ""),
                new XAttribute("TransferDirectory", job.TransferDirName ?? ""),
                new XAttribute("Configuration", job.RsmConfigName ?? ""),
                new XAttribute("SolverDirectory", job.SolverDir ?? "")).Save(Path.Combine(dir, "rsm-job.xml"));
            lock (jobs)
                jobs[key] = new Job { Definition = job, Directory = dir, Status = JobStatus.Queued };
            // The server is the portal connection, or the RSM, which runs in this process.
            return JobToken.Create(portal ? settings.PortalConnection : "localhost", key);
        }

        /// <summary>The job's status; Initial for an id of no job.</summary>
        public JobStatus GetMonitoredStatus(string jobId)
        {
            JobToken token;
            string serverId;
            bool isLocal;
            Job job = JobToken.TryParse(jobId, out token, out serverId, out isLocal) ? Find(token) : null;
            return job == null ? JobStatus.Initial : job.Status;
        }

        /// <summary>Marks the job CancelPending (cancel) or InterruptPending.</summary>
        public void CancelJob(JobToken token, bool cancel)
        {
            SetStatus(token, cancel ? JobStatus.CancelPending : JobStatus.InterruptPending);
        }

        public void ReleaseJob(JobToken token)
        {
            SetStatus(token, JobStatus.Finished);
        }

        /// <summary>Copies the job's output files that are in its job folder back to its solver folder.</summary>
        public void DownloadJob(JobToken token)
        {
            Job job = Find(token);
            if (job == null)
                return;
            foreach (JobFileInfo file in job.Definition.Outputs) {
                string source = Path.Combine(job.Directory, Path.GetFileName(file.FilePath));
                if (File.Exists(source))
                    File.Copy(source, Path.Combine(job.Definition.SolverDir, file.FilePath), true);
            }
        }

        Job Find(JobToken token)
        {
            Job job;
            lock (jobs)
                return jobs.TryGetValue(token.Key, out job) ? job : null;
        }

        void SetStatus(JobToken token, JobStatus status)
        {
            Job job = Find(token);
            if (job != null)
                job.Status = status;
        }
    }
}
