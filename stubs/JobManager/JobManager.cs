// Stand-in for the product's job manager (Melmedex.JobManager and Melmedex.JobManager.Data),
// which submits jobs to the remote solve manager (RSM) or a portal.
using System;
using System.Collections.Generic;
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
            throw new NotSupportedException("[jobs] is not resolved yet");
        }

        public JobRunMode UpdateOption { get; set; }
        public string ConfiguredQueue { get; set; }
        public string PortalConnection { get; set; }
        public string PortalQueue { get; set; }
    }
}

namespace Melmedex.JobManager
{
    public class JobFileInfo
    {
    }

    public class JobDefinition
    {
        public JobDefinition(List<JobFileInfo> inputs, List<JobFileInfo> outputs, string solverDir, string transferDirName,
            string rsmConfigName, string templateFile, DownloadOption download, bool automaticInputs, bool automaticOutputs)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }
    }

    public class JobToken
    {
        public string JobId
        {
            get { throw new NotSupportedException("[jobs] is not resolved yet"); }
        }

        public static bool TryParse(string id, out JobToken token, out string serverId, out bool isLocal)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }
    }

    public class JobManager
    {
        static readonly JobManager instance = new JobManager();

        JobManager()
        {
        }

        /// <summary>The process-wide job manager.</summary>
        public static JobManager Instance
        {
            get { return instance; }
        }

        public JobToken SubmitJob(SolveSettingsEntity settings, JobDefinition job)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }

        public JobStatus GetMonitoredStatus(string jobId)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }

        public void CancelJob(JobToken token, bool cancel)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }

        public void ReleaseJob(JobToken token)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }

        public void DownloadJob(JobToken token)
        {
            throw new NotSupportedException("[jobs] is not resolved yet");
        }
    }
}
