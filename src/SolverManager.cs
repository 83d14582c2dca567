using System;
using System.Collections.Generic;
using Melviren.Common.Utilities;
using Melmedex.JobManager;
using Melmedex.JobMgrAdapter;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Melmedex.Rsm.Client.Unmanaged;
using System.Globalization;
using System.Runtime.Remoting.Lifetime;
using System.IO;
using System.Threading;
using System.Linq;
using Melmedex.Rsm.Client.Core.Data.Runtime;
using Melmedex.JobManager.Data;
using Melviren.ComponentSystem.Interop;
using InteractionFactory = Melmedex.Rsm.Client.Core.InteractionFactory;


namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Object that manages loading solver via RSM APIs.
    /// </summary>
    public class SolverManager : MarshalByRefObject, ISolverManager
    {
        #region Class Constants

        /// <summary>
        /// Process name used for the Solver Manager executable.
        /// </summary>
        internal const string SolverManagerProcessName = "Melmedex.SolverManager.140";

        #endregion

        #region Class Fields

        /// <summary>
        /// Holds an inventory containing all solvers installed that will be used by this manager.
        /// </summary>
        SolverInventory inventory;

        /// <summary>
        /// Used to register solver manager process name.
        /// </summary>
        static Mutex mutex;

        /// <summary>
        /// Holds the loaded solver proxies whose jobs are submitted on Run.
        /// </summary>
        List<SolverProxy> solverJob;

        /// <summary>
        /// Indicates whether the solver manager is exiting.
        /// </summary>
        static bool isExiting;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of SolverManager.
        /// </summary>
        public SolverManager() {
            // Created before Initialize so proxies loaded later have a list to join.
            solverJob = new List<SolverProxy>();
            // Each instance initializes the library once more; its finalizer uninitializes it.
            MiniCom.MelvirenCoInitialize(IntPtr.Zero);

            Initialize();
        }

        #endregion



        #region Static Constructors

        static SolverManager() {
            // Initialize the Melviren.ComponentSystem library
            MiniCom.MelvirenCoInitialize(IntPtr.Zero);

            // Hook up to the assembly resolve events for correct loading
            ResolveHelper.Initialize();


            string locale = MelmedexEnvironmentVariables.AWPLocale;
            // Only the UI culture of the thread running the static constructor is set; other
            // threads keep their own.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Runs on the finalizer thread whenever an instance is collected, and pairs with the
        /// initialize in its constructor; the static one holds the library for the process.
        /// </summary>
        ~SolverManager() {
            // Uninitialize the Melviren.ComponentSystem library
            MiniCom.MelvirenCoUninitialize();
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Registers the current process.
        /// </summary>
        static public void RegisterProcess()
        {
            if (RuntimeHelper.CurrentRuntime == RuntimeType.Server && Environment.OSVersion.Platform != PlatformID.Unix) {
                // Holding the named mutex lets other processes detect that a Solver Manager is
                // running; it is not created on Unix.
                mutex = new Mutex(true, SolverManagerProcessName);
            }
        }

        /// <summary>
        /// Override of InitializeLifetimeService to renew the lease of this object on every call.
        /// </summary>
        /// <returns>Lease of this object.</returns>
        public override object InitializeLifetimeService() {
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial) {
                // Each remote call extends the lease by one second, so the object expires shortly
                // after calls stop.
                lease.RenewOnCallTime = TimeSpan.FromSeconds(1);
            }
            return lease;
        }


        #endregion

        #region Initializing Methods

        /// <summary>
        /// Initializes the SolverManager for operation.
        /// </summary>
        void Initialize()
        {
            // Create a new object to hold all the solvers
            inventory = new SolverInventory();

            try {
                // Set up the current directory, and to use the Workbench local directory
                using (Process currentProcess = Process.GetCurrentProcess()) {
                    // The working directory is changed only when running as the dedicated Solver
                    // Manager executable.
                    if (currentProcess.ProcessName == SolverManagerProcessName) {
                        Environment.CurrentDirectory = PathHelper.WorkbenchBinDirectory;
                    }
                }
            }
            catch (Exception) {
                // In server mode a failure here is tolerated and startup continues with the
                // current directory.
                if (RuntimeHelper.CurrentRuntime != RuntimeType.Server)
                    // Only rethrow if not in server mode
                    throw;
            }

            string inventoryFile = Path.Combine(PathHelper.WorkbenchBinDirectory, "SolverInventory.xml");
            // The inventory file is always read from the Workbench bin directory, regardless of
            // the working directory.
            inventory.Initialize(inventoryFile);
            foreach (SolverProxy proxy in inventory.Solvers) {
                // Each proxy gets a back-reference to this manager after loading, since the
                // inventory does not know its owner.
                proxy.SolverManager = this;
            }

            JobMgrAdapterUtilities.InitializeRemoteServiceManager();
        }

        /// <summary>
        /// Marks the solver manager as exiting.
        /// </summary>
        public void Terminate() {
            isExiting = true;
        }


        #endregion


        #region Interface Functions

        /// <summary>
        /// Loads the solver, specified by its XML descriptor file, with the given input data.
        /// </summary>
        /// <param name="solver">XML descriptor of the desired solver.</param>
        /// <param name="caeRepPath">CAE representation contents / input data.</param>
        public void Load(string solver, string caeRepPath) {
            SMCAERep caeRep = new SMCAERep();
            try {
                caeRep.Read(caeRepPath);
                caeRep.FilePath = caeRepPath;
                Load(solver, caeRep, true);
            }
            finally {
                // Cleanup runs even when reading or loading throws, releasing references held by
                // the representation.
                caeRep.RefMgr.Clear();
                caeRep.Release();
                caeRep = null;
                // A forced collection after release frees resources the representation may hold
                // outside managed memory promptly.
                System.GC.Collect();
            }
        }

        static int JobStatusToWeight(JobStatus status) {
            // Weights rank statuses for GetJobStatus: Running beats Terminated, then pending
            // cancel/interrupt, then Queued; all others tie at zero.
            switch (status) {
                case JobStatus.Running:
                    return 6;
                case JobStatus.Terminated:
                    return 5;
                case JobStatus.CancelPending:
                    return 4;
                case JobStatus.InterruptPending:
                    return 3;
                case JobStatus.Queued:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Loads the solver, specified by its name, with the given input data.
        /// </summary>
        /// <param name="proxyName"></param>
        /// <param name="caeRep"></param>
        public void Load(string proxyName, SMCAERep caeRep) {
            // Call the main loading method
            Load(proxyName, caeRep, false);
        }

        /// <summary>
        /// Loads the solver, specified by its name, with the given input data.
        /// </summary>
        /// <param name="proxyName">Name of the proxy to use.</param>
        /// <param name="caeRep">CAE representation to use.</param>
        /// <param name="cleanUp">Indicates whether the intermediate CAE representation object may have resources associated.</param>
        void Load(string proxyName, SMCAERep caeRep, bool cleanUp) {
            // Search solver
            SolverProxy sp;
            bool success = inventory.TryGetProxy(proxyName, out sp);
            if (!success) {
                // The proxy name is passed as the parameter name of the exception, so the message
                // carries the missing solver's name.
                throw new ArgumentOutOfRangeException(proxyName, "Solver not found, make sure that your SolverInventory.xml file has the correct entry for the desired solver.");
            }
            // Target directory, host and queue come from the input data and overwrite any values
            // left by an earlier load.
            sp.SolverDir = caeRep.SolverControls.SolverFilesDir;
            sp.Host = caeRep.SolverControls.Host;
            sp.Queue = caeRep.SolverControls.Queue;


            // Load solver
            try {
                sp.Load(caeRep);
                // Added only after Load succeeds, so a failing solver is never submitted on Run.
                solverJob.Add(sp);
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Explicitly loads an in-process solver coupling into this manager.
        /// </summary>
        /// <param name="solverProxyName">Name of the proxy to use.</param>
        /// <param name="solver">Reference to a solver implementation. Must implement solver-specific interface.</param>
        /// <param name="caeRepPath">CAE representation to use.</param>
        public void LoadSolver(string solverProxyName, object solver, string caeRepPath) {
            // Read CAE Representation
            SMCAERep caeRep = new SMCAERep();
            caeRep.Read(caeRepPath);
            caeRep.FilePath = caeRepPath;


            // Search solver
            SolverProxy sp;

            bool success = inventory.TryGetProxy(solverProxyName, out sp);
            if (!success) {
                throw new ArgumentOutOfRangeException(solverProxyName, "Solver not found, make sure that your SolverInventory.xml file has the correct entry for the desired solver");
            }
            // Drops the last ten characters of the path, e.g. "C:\job\input.xml" becomes "C:\job";
            // the path is assumed to end in a ten-character name.
            string sdir = caeRepPath.Remove(caeRepPath.Length - 10); //remove - "input.xml"
            sp.SolverDir = sdir;


            // Load Solver
            try {
                // Not added to solverJob, so solvers loaded this way are not submitted by Run.
                sp.Load(solver, caeRep);
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Starts sending all the jobs of this solver manager to the designated host.
        /// </summary>
        /// <param name="isPortal"></param>
        /// <param name="portalSelection"></param>
        /// <param name="name"></param>
        public string Run (bool isPortal,string portalSelection, string name) {
            var jobTokens = new List<JobToken>();
            try {
                // Upload and submit all the solver's jobs
                foreach (SolverProxy sp in solverJob) {
                    // Proxies named "Contact" are loaded but never submitted.
                    if (sp.Name != "Contact")
                    {
                        // Without a host or queue from the input data, the job goes to "localhost"
                        // on the "Local" queue.
                        string host = (sp.Host != null) ? sp.Host : "localhost";
                        string queue = (sp.Queue != null) ? sp.Queue : "Local";
                        RsmHandler rsmHandler = isPortal ? RsmHandler.CreatePortal(portalSelection,queue)
                            : RsmHandler.CreateRsm(host,queue);

                        //AnalysisJobs are assigned specific names. The name is used to find the configuration file for job submission.
                        string analysisType = (sp.Name == "MBD") ? "RBD" : sp.Name;
                        string analysisJob = "Mechanical_" + analysisType.ToUpper();

                        //To support Download input/output: we need to differentiate different solve jobs
                        if (!String.IsNullOrEmpty(name))
                        {
                            //Name used for data transfer directory of autodyn
                            analysisType = (sp.Name == "AUTODYN") ? name : analysisType;
                        }

                        var jobDefinition = new JobDefinition(
                            sp.InputFiles,
                            sp.OutputFiles,
                            sp.SolverDir,
                            analysisType, //for data transfer directory name
                            analysisJob, //for rsm config file
                            sp.TemplateFile,
                            DownloadOption.Deferred,
                            sp.AutomaticInputs,
                            sp.AutomaticOutputs);

                        // The first failure ends the loop, the rest are not submitted, and the
                        // failure is passed on to the caller.
                        jobTokens.Add(rsmHandler.SubmitJob(jobDefinition));
                    }
                }
            }
            catch (Exception) {
                // Cleared after a failure too, so each loaded solver is submitted at most once.
                solverJob.Clear();
                throw;
            }
            
            // Cleared after the submissions, so each loaded solver is submitted at most once.
            solverJob.Clear();

            // Serialize job tokens into XML string
            IEnumerable<IPersistableId> jobIds = jobTokens.Select((c) => InteractionFactory.CreateAuto().ParseId(c.JobId));
            // With no submitted jobs the serialised result describes an empty ID list rather than
            // null.
            string result = UnmanagedCompatibilityUtilities.CreateSerializedUnmanagedJobId(jobIds.ToList().AsReadOnly());

            return result;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the solver inventory held by this manager.
        /// </summary>
        public SolverInventory Inventory {
            get { return inventory; }
        }

        /// <summary>
        /// Gets whether the solver manager is exiting.
        /// </summary>
        public static bool IsExiting {
            get { return isExiting; }
        }

        #endregion



        #region Supported properties

        /// <summary>
        /// Returns an enumeration for all the existing filter definitions in the given category.
        /// </summary>
        /// <param name="category">Category of properties to get name of.</param>
        /// <param name="solverName">Name of the solver to get properties from. If "*", all solvers in the inventory will be returned.</param>
        /// <param name="physicsType">Physics type desired.</param>
        /// <param name="analysisType">Analysis type desired.</param>
        /// <returns>Enumeration of supported properties for the given physics and analysis types.</returns>
        public IEnumerable<MetaProperty> GetSupportedProperties(string category, string solverName, SolverPhysics physicsType, SolverDomain analysisType) {
            if (string.IsNullOrEmpty(category))
                throw new ArgumentNullException("category");

            if (string.IsNullOrEmpty(solverName))
                throw new ArgumentNullException("solverName");


            // "*" queries every solver; results are concatenated and may contain duplicates.
            if (solverName.Equals("*")) {
                List<MetaProperty> result = new List<MetaProperty>();

                // Get supported property names from every solver in the solver inventory
                foreach (SolverProxy proxy in Inventory.Solvers) {
                    List<MetaProperty> properties = GetSupportedProperties(proxy, category, physicsType, analysisType);
                    result.AddRange(properties);
                }
                return result;
            }
            else {
                SolverProxy proxy;
                bool success = Inventory.TryGetProxy(solverName, out proxy);

                if (!success) {
                    throw new ArgumentException("The given solver name does not exist in the inventory!", "solverName");
                }

                return GetSupportedProperties(proxy, category, physicsType, analysisType);
            }
        }

        /// <summary>
        /// Returns an enumeration for all the existing properties in the given category for a given solver proxy.
        /// </summary>
        /// <param name="proxy">Solver proxy to get properties from.</param>
        /// <param name="category">Category of properties to get name of.</param>
        /// <param name="physicsType">Physics type desired.</param>
        /// <param name="analysisType">Analysis type desired.</param>
        /// <returns>Enumeration of supported properties for the given physics and analysis types.</returns>
        private List<MetaProperty> GetSupportedProperties(SolverProxy proxy, string category, SolverPhysics physicsType, SolverDomain analysisType) {
            List<MetaProperty> result = new List<MetaProperty>();

            PhysicsAnalysis physAnal = new PhysicsAnalysis(physicsType, analysisType);
            List<string> filterFiles = proxy.Filter.GetFilesForType(physAnal);

            // Get all supported property names for each of the filter files found
            foreach (string filterFile in filterFiles) {
                // Filter files are re-read on every query, so edits take effect without reloading
                // the inventory.
                Dictionary<string, MetaClass> classes = SolverFilter.Read(filterFile);

                // Go through each class of settings, adding the settings names to the list
                // NOTE: Some properties might be duplicated between filter files
                foreach (MetaClass cls in classes.Values) {
                    foreach (MetaProperty property in cls.MetaProperties) {  // Go through each property
                        // Make sure the properties fit the given group name
                        if (category.Equals("*") || property.Category.Equals(category)) {
                            result.Add(property);
                        }
                    }
                }
            }

            return result;
        }

        #endregion


        #region Job Control

        /// <summary>
        /// Returns the highest weighted job status of the jobs defined in the given XML description.
        /// </summary>
        /// <param name="xmlDescription">XML serialized form of the job IDs.</param>
        /// <returns>JobStatus enum string for the highest weighted status of the jobs in the XML description.</returns>
        public string GetJobStatus(string xmlDescription) {
            ReadOnlyCollection<string> jobIds = UnmanagedCompatibilityUtilities.ExtractPersistableIds(xmlDescription);

            //here is different if we have more than one job - take the highest level
            JobStatus status = JobStatus.Initial;
            foreach (string jobId in jobIds) {

                JobStatus tempStatus = JobManager.JobManager.Instance.GetMonitoredStatus(jobId);

                // On equal weights the later job's status wins, e.g. Failed then Finished reports
                // Finished.
                status = (JobStatusToWeight(status) > JobStatusToWeight(tempStatus)) ? status : tempStatus;
            }

            return status.ToString();
        }

        /// <summary>
        /// Cancel the job defined in the given XML description.
        /// </summary>
        /// <param name="xmlDescription">XML serialized form of the job IDs.</param>
        public void CancelJob(string xmlDescription) {
            ReadOnlyCollection<string> jobIds = UnmanagedCompatibilityUtilities.ExtractPersistableIds(xmlDescription);

            //here is different if we have more than one job
            foreach (string jobId in jobIds) {
                string serverId;
                bool isLocal;
                JobToken jobToken = null;

                // Unparseable IDs leave the token null and are skipped without error.
                JobToken.TryParse(jobId, out jobToken, out serverId, out isLocal);

                if (jobToken != null) {
                    // Only jobs not marked local are sent to the job manager; local jobs are left
                    // alone.
                    if (!isLocal) {
                        // True requests cancellation; InterruptJob passes false to the same call.
                        JobManager.JobManager.Instance.CancelJob(jobToken, true);
                    }
                }
            }
        }

        /// <summary>
        /// Interrupt the job defined in the given XML description.
        /// </summary>
        /// <param name="xmlDescription">XML serialized form of the job IDs.</param>
        public void InterruptJob(string xmlDescription) {
            ReadOnlyCollection<string> jobIds = UnmanagedCompatibilityUtilities.ExtractPersistableIds(xmlDescription);
            //here is different if we have more than one job

            foreach (string jobId in jobIds) {
                string serverId;
                bool isLocal;
                JobToken jobToken = null;

                JobToken.TryParse(jobId, out jobToken, out serverId, out isLocal);

                if (jobToken != null) {
                    if (!isLocal) {
                        // False asks for an interrupt rather than a full cancel.
                        JobManager.JobManager.Instance.CancelJob(jobToken, false);
                    }
                }
            }
        }

        /// <summary>
        /// Release the job defined in the given XML description to finished status.
        /// </summary>
        /// <param name="xmlDescription">XML serialized form of the job IDs.</param>
        public void ReleaseJob(string xmlDescription) {
            ReadOnlyCollection<string> jobIds = UnmanagedCompatibilityUtilities.ExtractPersistableIds(xmlDescription);
            //here is different if we have more than one job
            foreach (string jobId in jobIds) {
                string serverId;
                bool isLocal;
                JobToken jobToken = null;

                JobToken.TryParse(jobId, out jobToken, out serverId, out isLocal);
                if (jobToken != null) {
                    if (!isLocal) {
                        // Like cancel, release is sent only for non-local jobs.
                        JobManager.JobManager.Instance.ReleaseJob(jobToken);
                    }
                }
            }
        }

        /// <summary>
        /// Download the jobs defined in the given XML description to workbench.
        /// </summary>
        /// <param name="xmlDescription">XML serialized form of the job IDs.</param>
        public void DownloadJob(string xmlDescription) {
	            ReadOnlyCollection<string> jobIds = UnmanagedCompatibilityUtilities.ExtractPersistableIds(xmlDescription);
	            //here is different if we have more than one job
	            foreach (string jobId in jobIds) {
	                string serverId;
	                bool isLocal;
	                JobToken jobToken = null;

	                JobToken.TryParse(jobId, out jobToken, out serverId, out isLocal);
	
                    if (jobToken != null) {
                        if (!isLocal) {
                            // Download is deferred at submission, so outputs arrive only through
                            // this call.
                            JobManager.JobManager.Instance.DownloadJob(jobToken);
                        }
                    }
	            }
	    }

        #endregion

    }
}
