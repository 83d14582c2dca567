using Melmedex.Core.DataModel.DataObjects;
using Melmedex.JobManager;
using Melmedex.JobManager.Data;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Submits jobs to RSM using a fixed set of solve settings.
    /// </summary>
    internal class RsmHandler
    {
        #region Class Fields

        /// <summary>
        /// Solve settings used for every submitted job.
        /// </summary>
        readonly SolveSettingsEntity _solveSettingsEntity;

        #endregion


        #region Constructors

        RsmHandler(SolveSettingsEntity solveSettingsEntity) {
            _solveSettingsEntity = solveSettingsEntity;
        }

        #endregion


        #region Functions

        /// <summary>
        /// Creates a handler that submits jobs to the given RSM queue.
        /// </summary>
        /// <param name="clusterConfiguration">Cluster configuration to use.</param>
        /// <param name="queue">Queue to submit to.</param>
        /// <returns>New handler.</returns>
        internal static RsmHandler CreateRsm(string clusterConfiguration, string queue) {
            // Cluster configuration is not stored in the settings; only the queue and run mode
            // select the target.
            return new RsmHandler(new SolveSettingsEntity("solve settings", (DataObjectContainer)null) {
                UpdateOption = JobRunMode.SubmitToRemoteSolveManager,
                ConfiguredQueue = queue
            });
        }

        /// <summary>
        /// Creates a handler that submits jobs through the given portal connection.
        /// </summary>
        /// <param name="portalConnectionName">Portal connection to use.</param>
        /// <param name="queue">Queue to submit to.</param>
        /// <returns>New handler.</returns>
        internal static RsmHandler CreatePortal(string portalConnectionName, string queue) {
            // The queue is set both as portal queue and configured queue so either lookup finds
            // it.
            return new RsmHandler(new SolveSettingsEntity("solve settings", (DataObjectContainer)null) {
                UpdateOption = JobRunMode.SubmitToPortal,
                PortalConnection = portalConnectionName,
                PortalQueue = queue,
                ConfiguredQueue = queue
            });
        }

        /// <summary>
        /// Submits the given job definition.
        /// </summary>
        /// <param name="jobDefinition">Job to submit.</param>
        /// <returns>Token of the submitted job.</returns>
        internal JobToken SubmitJob(JobDefinition jobDefinition) {
            // Submission goes through the shared JobManager singleton; this handler holds no job
            // state itself.
            return JobManager.JobManager.Instance.SubmitJob(_solveSettingsEntity, jobDefinition);
        }

        #endregion
    }
}
