using System;
using System.ComponentModel;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents a solver's capabilities.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class SolverCapabilities : MarshalByRefObject
    {

        #region Abstract Methods

        /// <summary>
        /// Gets the physics capabilities of the derived proxy.
        /// </summary>
        public abstract SolverPhysics Physics { get; }

        /// <summary>
        /// Gets the dimensional capabilities of the derived proxy.
        /// </summary>
        public abstract SolverDimension Dimension { get; }

        /// <summary>
        /// Gets the analysis capabilities of the derived proxy.
        /// </summary>
        public abstract SolverDomain Domain { get; }

        /// <summary>
        /// Gets the input data that this solver can accept.
        /// </summary>
        public abstract SolverDataType InData { get; }

        /// <summary>
        /// Gets the output data that this solver can produce.
        /// </summary>
        public abstract SolverDataType OutData { get; }

        #endregion


        #region Class Methods

        /// <summary>
        /// Returns whether this proxy supports the given physics type.
        /// </summary>
        /// <param name="physicsType">Physics type to check for support.</param>
        /// <returns>Whether the given physics type is allowed.</returns>
        public bool SupportsPhysicsType(SolverPhysics physicsType) {
            // True only if every requested flag is present; None (zero) always counts as
            // supported.
            return (Physics & physicsType) == physicsType;
        }

        /// <summary>
        /// Returns whether this proxy supports the given analysis type.
        /// </summary>
        /// <param name="analysisType">Analysis type to check for support.</param>
        /// <returns>Whether the given analysis type is allowed.</returns>
        public bool SupportsAnalysisType(SolverDomain analysisType) {
            // A combined request such as two domains needs both to be supported.
            return (Domain & analysisType) == analysisType;
        }

        /// <summary>
        /// Returns whether this proxy supports the given dimension.
        /// </summary>
        /// <param name="dimension">Dimension to check for support.</param>
        /// <returns>Whether the given dimension is allowed.</returns>
        public bool SupportsDimension(SolverDimension dimension) {
            // Same all-flags rule for dimensions.
            return (Dimension & dimension) == dimension;
        }

        /// <summary>
        /// Returns whether this proxy accepts the given input data.
        /// </summary>
        /// <param name="inputData">Input data to check.</param>
        /// <returns>Whether the given input data is accepted.</returns>
        public bool SupportsInputData(SolverDataType inputData) {
            // All requested input data flags must be accepted.
            return (InData & inputData) == inputData;
        }

        /// <summary>
        /// Returns whether this proxy produces the given output data.
        /// </summary>
        /// <param name="outputData">Output data to check.</param>
        /// <returns>Whether the given output data is allowed.</returns>
        public bool SupportsOutputData(SolverDataType outputData) {
            // All requested output data flags must be produced.
            return (OutData & outputData) == outputData;
        }

        #endregion
    }
}
