// Stand-in for an in-process solver that a solver proxy couples (SolverProxy.Load(object, SMCAERep)).
using Melmedex.SolverManager.ServerLib;

namespace Melmedex.SolverManager.StandInSolver
{
    /// <summary>
    /// In-process stand-in solver: it takes the model and the solver folder from its proxy.
    /// </summary>
    public class InProcessSolver
    {
        /// <summary>The model handed over by the proxy.</summary>
        public SMCAERep Model { get; private set; }

        /// <summary>The folder the solver works in.</summary>
        public string SolverDir { get; private set; }

        internal void Attach(SMCAERep model, string solverDir) {
            Model = model;
            SolverDir = solverDir;
        }
    }
}
