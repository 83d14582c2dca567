/*
 * Declares the shared types of the solver server library. Flag enums classify a solver by physics,
 * analysis domain, data type and dimension, and a plain enum names the command platform. Variation
 * holds independent and dependent value arrays with their type names and a function string, and
 * VectorXYZ is a fixed 3D vector. ILoader and ISolverManager are the contracts for loading a model
 * and for driving solvers and their jobs. In the flag enums each member has its own power of two,
 * so values combine with bitwise OR, and each All member is the OR of every other member.
 */
using System;
using System.Collections.Generic;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Load returns an int, and the element and node cross-reference maps are exposed as
    /// uint-to-uint dictionaries.
    /// </summary>
    public interface ILoader
    {
        int Load();

        Dictionary<uint, uint> ElemXRefMap { get; }
        Dictionary<uint, uint> NodeXRefMap { get; }
    }

    /// <summary>
    /// A solver that supports both mechanical and thermal work is Mechanical | Thermal, which is
    /// 17; All is 127.
    /// </summary>
    [Flags, Serializable]
    public enum SolverPhysics
    {
        None            = 0,
        Mechanical      = 1,
        Electromagnetic = 2,
        Electric        = 4,
        Fluid           = 8,
        Thermal         = 16,
        Acoustic        = 32,
        Magnetostatic   = 64,
        All             = Mechanical | Electromagnetic | Fluid | Thermal | Electric | Acoustic | Magnetostatic
    }

    /// <summary>
    /// All sets all eleven domain bits, so its value is 2047.
    /// </summary>
    [Flags, Serializable]
    public enum SolverDomain
    {
        None					= 0,
        Static					= 1,
        Transient				= 2,
        Frequency				= 4,
        Buckling				= 8,
        Harmonic				= 16, 
        RandomVibration			= 32,
        InitialState			= 64,
        Shape					= 128,
        Substructure			= 256,
        ShortDurationTransient	= 512,
        ResponseSpectrum		= 1024,

        All					= Static | Transient | Frequency | Buckling | Harmonic | RandomVibration | InitialState | Shape | Substructure | ShortDurationTransient | ResponseSpectrum
    }

    /// <summary>
    /// All combines all nineteen data-type bits, so its value is 524287.
    /// </summary>
    [Flags, Serializable]
    public enum SolverDataType
    {
        None			 = 0,
        Deformation		 = 1,
        Temperature		 = 2,
        Force			 = 4,
        Pressure		 = 8,
        Transform		 = 16,
        Contact			 = 32,
        FilmCoefficient	 = 64,
        Voltage			 = 128,
        Current			 = 256,
        StiffnessMatrix  = 512,
        HeatGeneration   = 1024,
        HeatFlux		 = 2048,
        Thickness		 = 4096,
        Displacement	 = 8192,
        HeatRate		 = 16384,
        Velocity		 = 32768,
        Stress	         = 65536,
        Strain           = 131072,
        ForceDensity     = 262144,

        All				= Deformation | Temperature | Force | Pressure | Transform | Contact | FilmCoefficient | Voltage | Current | StiffnessMatrix | Thickness | Displacement |
                            HeatGeneration | HeatFlux | HeatRate | Velocity | Stress | Strain | ForceDensity
    }

    /// <summary>
    /// All is 15, the four dimension bits together.
    /// </summary>
    [Flags, Serializable]
    public enum SolverDimension
    {
        None   = 0,
        OneD   = 1,
        TwoD   = 2,
        TwoHalfD = 4,
        ThreeD = 8,
        All	   = OneD | TwoD | TwoHalfD | ThreeD
    }

	/// <summary>
	/// This is not a flags enum, so a value names exactly one platform, and 0 means unknown.
	/// </summary>
	public enum CommandPlatform
	{
		Unknown = 0,
		Win32   = 1,
		Win64   = 2,
		Linux32 = 3,
		Linux64 = 4
	}

    /// <summary>
    /// The setters are internal, so only code in this assembly fills a Variation and outside code
    /// can only read it.
    /// </summary>
    public class Variation
    {
        double[] _independent;
        double[] _dependent;

        string _independentType;
        string _dependentType;

        string _function;

        public Variation()
        {
        }

        public string IndependentType
        {
			get { return _independentType; }
			internal set { _independentType = value; }
        }

        public string DependentType
        {
			get { return _dependentType; }
			internal set { _dependentType = value; }
        }

        public double[] Independent
        {
			get { return _independent; }
			internal set { _independent = value; }
        }

        public double[] Dependent
        {
			get { return _dependent; }
			internal set { _dependent = value; }
        }

        public string Function
        {
			get { return _function; }
			internal set { _function = value; }
        }
    }

    /// <summary>
    /// The components are fixed by the constructor and exposed only through getters, so a VectorXYZ
    /// cannot change after it is built.
    /// </summary>
    internal class VectorXYZ
    {
        #region Member variables
        double x;
        double y;
        double z;
        #endregion

        #region Constructor
        public VectorXYZ(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        #endregion

        #region Properties
        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }
        #endregion
    }

    /// <summary>
    /// The job methods all identify a job by a session descriptor string.
    /// </summary>
    public interface ISolverManager
    {
        void Terminate();
        void Load( string solver, string caeRepPath );
		void LoadSolver( string solverProxyName, object solver, string caeRepPath );
        string Run(bool isPortal, string portalSelection, string name);
		IEnumerable<MetaProperty> GetSupportedProperties(string category, string solverName, SolverPhysics physicsType, SolverDomain analysisType );
	    string GetJobStatus(string sessionDescriptor);
		void CancelJob(string sessionDescriptor);
	    void ReleaseJob(string sessionDescriptor);
		void InterruptJob(string sessionDescriptor);
        void DownloadJob(string sessionDescriptor);

        SolverInventory Inventory { get; }
    }
}
