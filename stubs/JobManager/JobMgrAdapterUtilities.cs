// Stand-in for the job manager's adapter (Melmedex.JobMgrAdapter): it sets up the process-wide
// job manager that the solver manager submits to.
namespace Melmedex.JobMgrAdapter
{
    public static class JobMgrAdapterUtilities
    {
        /// <summary>Creates the process-wide job manager (and its jobs folder) if it does not exist yet.</summary>
        public static void InitializeRemoteServiceManager()
        {
            Melmedex.JobManager.JobManager.Instance.GetType();
        }
    }
}
