using System;
using System.Collections.Generic;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Abstract loader class from which all loader's derive.  Provides functionality for
    /// mapping IDs between the old and new mesh and lookup operations.
    /// </summary>
    public abstract class Loader<T> : ILoader
    {
        private T _obj;
        private Dictionary<uint, uint> _elemXRefMap;
        private Dictionary<uint, uint> _nodeXRefMap;
        private SMCAERep _caerep;

        /// <summary>
        /// The private constructor only creates the maps; the protected constructors chain to it so
        /// that the maps are never null.
        /// </summary>
        private Loader()
        {
            _elemXRefMap = new Dictionary<uint, uint>();
            _nodeXRefMap = new Dictionary<uint, uint>();
        }

        /// <summary>
        /// Creates a loader that takes a CAERep object and an optional boundary condition.  
        /// </summary>
        /// <param name="caerep">CAERep to read physics from</param>
        protected Loader(SMCAERep caerep)
            : this()
        {
            _caerep = caerep;
        }

        /// <summary>
        /// Creates a loader that takes a CAERep object and an optional boundary condition.  
        /// </summary>
        /// <param name="caerep">CAERep to read physics from</param>
        protected Loader(SMCAERep caerep, T obj)
            : this()
        {
            _caerep = caerep;
            _obj = obj;
        }

		/// <summary>
        /// Override this method to perform the logic required to read the physics data and
        /// return the appropriate solver object for it.
        /// </summary>
        /// <returns></returns>
        public abstract int Load();

		/// <summary>
        /// Override this method to perform the logic required to validate the physics data and interact with other
		/// loaders if required as needed. This method is called after all the loaders are created.
        /// </summary>
        /// <returns></returns>
        public virtual void Load(List<ILoader> loaders) { throw new NotImplementedException("This loader does not implement this Load method."); }

		public SMCAERep CaeRep { get { return _caerep; } set { _caerep = value; } }
		
		// The object type to be read and created by the loader
        protected T Object
        {
            get { return _obj; }
        }

		// A dictionary of (oldId, newId) pairs to map from the old element meshItemId to new element meshItemId.
        public Dictionary<uint, uint> ElemXRefMap
        {
            get { return _elemXRefMap; }
        }

		// A dictionary of (oldId, newId) pairs to map from the old node meshItemId to new node meshItemId.
		public Dictionary<uint, uint> NodeXRefMap
        {
            get { return _nodeXRefMap; }
        }
    }
}
