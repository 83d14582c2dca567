using System;
using System.Collections.Generic;
using Melmedex.JobManager;
using System.Collections;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents the base class that all solver proxies must inherit from.
    /// </summary>
    public abstract class SolverProxy : MarshalByRefObject
    {
        #region Virtual Methods

        /// <summary>
        /// Explicitly loads a set of jobs for the remote solver described.
        /// </summary>
        /// <param name="caeRep">CAE representation object used to extract the job information.</param>
        public abstract void Load(SMCAERep caeRep);

        /// <summary>
        /// Gets the solver's name.
        /// </summary>
        public abstract string Name { get; }


        /// <summary>
        /// Gets the solver's capabilities.
        /// </summary>
        public abstract SolverCapabilities Capabilities { get; }

        #endregion


        #region Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of SolverProxy.
        /// </summary>
        protected SolverProxy() {
            // Both file lists exist from construction, so derived proxies can add to them in Load
            // without null checks.
            _inputFiles = new List<JobFileInfo>();
            _outputFiles = new List<JobFileInfo>();

            // Each proxy owns its filter; the inventory fills it with property files after
            // creating the proxy.
            _filter = new SolverFilter();
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Explicitly loads the given solver-specific object into this proxy to be handled by it's internals.
        /// </summary>
        /// <param name="solver">Reference to a solver implementation. Must implement solver-specific interface.</param>
        /// <param name="caeRep">CAE representation used to initialize solver's internals.</param>
        /// <remarks>This routine is only to be used if a solver supports in-process coupling. The callee must provide the solver object.</remarks>
        public virtual void Load(object solver, SMCAERep caeRep) {
            // Proxies that support in-process coupling must override this; the default always
            // throws.
            throw new NotImplementedException("In-process loading is not implemented by this proxy!");
        }

        /// <summary>
        /// Gets a representation for the given solver's material data.
        /// </summary>
        /// <param name="inputObject">Input object used for this solver.</param>
        /// <param name="inputSettings">Settings object used for this solver.</param>
        /// <returns>String representation of the material data.</returns>
        public virtual string GetMaterialDataRepresentation(object inputObject, object inputSettings) {
            // Null means the proxy gives no material data representation.
            return null;
        }


        #endregion

        #endregion


        #region SolverManager Methods

        #region Class Fields

        /// <summary>
        /// Parent manager of this solver.
        /// </summary>
        SolverManager manager;

        #endregion


        #region Internals

        /// <summary>
        /// Gets or sets the solver manager that is managing this proxy.
        /// </summary>
        protected internal SolverManager SolverManager {
            get { return manager; }
            // Only this assembly sets the manager, after the inventory has been loaded.
            internal set { manager = value; }
        }

        #endregion

        #endregion


        #region Job Submission - Members

        #region Class Fields

        /// <summary>
        /// Data
        /// </summary>
        string _templateFileName;
        string _solverDir;
        string _host;
        string _queue;
        List<JobFileInfo> _inputFiles;
        List<JobFileInfo> _outputFiles;

        SolverFilter _filter;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the host name where the solver job will be executed.
        /// </summary>
        public string Host {
            get { return _host; }
            // Set by the manager from the input data before Load; null makes Run fall back to
            // "localhost".
            internal set { _host = value; }
        }

        /// <summary>
        /// Gets or sets the queue that will be used to send out the solver job.
        /// </summary>
        public string Queue {
            get { return _queue; }
            // Null makes Run fall back to the "Local" queue.
            internal set { _queue = value; }
        }

        /// <summary>
        /// Gets or sets the solver directory.
        /// </summary>
        public string SolverDir
        {
            get { return _solverDir; }
            // Overwritten on every manager load, so a value set by a derived proxy lasts only
            // until the next load.
            set { _solverDir = value; }
        }

		/// <summary>
        /// Gets the list of settings saved by this solver.
        /// </summary>
        public virtual SolverSettings Settings
        {
            get
            {
                // Null means the proxy exposes no saved settings.
                return null;
            }
        }

        /// <summary>
        /// Gets the list of options used by this solver.
        /// </summary>
        public virtual SolverSettings Options
        {
            get
            {
                // Null means the proxy exposes no options.
                return null;
            }
        }

        /// <summary>
        /// Gets the supported properties filter of this solver.
        /// </summary>
        public SolverFilter Filter {
            get { return _filter; }
        }

        /// <summary>
        /// Gets or sets the solver's template file.
        /// </summary>
        public string TemplateFile
        {
            get { return _templateFileName; }
            set { _templateFileName = value; }
        }

        /// <summary>
        /// Gets the input files to upload for the solver.
        /// </summary>
        public List<JobFileInfo> InputFiles {
            // The live list is returned; Run passes it straight into the job definition.
            get { return _inputFiles; }
        }

        /// <summary>
        /// Gets the output files to download after the solver's job is complete.
        /// </summary>
        public List<JobFileInfo> OutputFiles {
            get { return _outputFiles; }
        }

        /// <summary>
        /// Gets whether this solver supports automatic input file specification.
        /// Default is false.
        /// </summary>
        public virtual bool AutomaticInputs {
            get {
                // False means inputs must be listed explicitly in InputFiles.
                return false;
            }
        }

        /// <summary>
        /// Gets whether this solver supports automatic output file specification.
        /// Default is false.
        /// </summary>
        public virtual bool AutomaticOutputs {
            get {
                // False means outputs must be listed explicitly in OutputFiles.
                return false;
            }
        }

        #endregion

        #endregion
    }
}
