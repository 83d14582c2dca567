using System;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Two instances are equal when both physics and analysis flags share at least one bit, so
    /// equality here means overlap, not identity.
    /// </summary>
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Physics-Type: {physicsType}; Analysis-Type: {analysisType}")]
    public class PhysicsAnalysis : IEquatable<PhysicsAnalysis>
    {
        #region Members

        private SolverPhysics physicsType;
        private SolverDomain analysisType;

        #endregion

        #region Constructors

        public PhysicsAnalysis()
        {
            physicsType = SolverPhysics.None;
            analysisType = SolverDomain.None;
        }

        public PhysicsAnalysis(SolverPhysics physics, SolverDomain analysis)
        {
            physicsType = physics;
            analysisType = analysis;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Physics type of this analysis.
        /// </summary>
        public SolverPhysics PhysicsType { get { return physicsType; } set { physicsType = value; } }

        /// <summary>
        /// AnalysisType of simulation.
        /// </summary>
        public SolverDomain AnalysisType { get { return analysisType; } set { analysisType = value; } }
        
        #endregion

        #region IEquatable Members

        /// <summary>
        /// Checks if the enums contains the same bitmask. 
        /// The PhysicsAnalysis with greater bitmask can be a superset of the PhysicsAnalysis is compared with
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(PhysicsAnalysis other)
        {
            if ((object)other == null)
                return false;

            // For example, a physics mask of 3 overlaps 2, but None (0) never matches anything,
            // not even another None.
            bool physics = (this.physicsType & other.PhysicsType) != 0;
            bool analysis = (this.analysisType & other.AnalysisType) != 0;
            if (physics)
            {
                return analysis;
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            PhysicsAnalysis item = obj as PhysicsAnalysis;

            if ((object)item == null)
                return false;

            return Equals(item);
        }

        public override int GetHashCode()
        {
            // Equals means overlap, which is not transitive, so every instance hashes alike and a
            // dictionary keyed by this type finds overlapping pairs through Equals.
            return 0;
        }

        public static bool operator ==(PhysicsAnalysis item1, PhysicsAnalysis item2)
        {
            if ((object)item1 == null)
                return (object)item2 == null;

            return item1.Equals(item2);
        }

        public static bool operator !=(PhysicsAnalysis item1, PhysicsAnalysis item2)
        {
            // This goes through ==, so a null left operand is handled there.
            return !(item1 == item2);
        }

        #endregion
    }
}
