/*
 * Reads a geometry's units and its parts-assembly name from a CAE object. The parameterless
 * constructor allows creating one without a representation or reference manager.
 */
using System;


using Melmedex.Common.Interop.CAERepObjects;
using Melmedex.SolverManager;


namespace Melmedex.SolverManager.ServerLib
{

    public class SMGeometry : SMObject
    {
        private String _path = "";
        private String _units = "";
        private String _pmDBName = "";

        public SMGeometry()
            : base()
        {
        }
        public SMGeometry(SMCAERep caerep, Melmedex.Common.Interop.CAERepObjects.ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }
        /// <summary>
        /// Only Units and PartsAssembly are read; base.Read is not called here.
        /// </summary>
        override public int Read(ICAEObject gObj)
        {
            GetValue(gObj, "Units", ref _units);
            GetValue(gObj, "PartsAssembly", ref _pmDBName);
            return 0;
        }

        public string Units { get { return _units; } }
        public string PMDBName { get { return _pmDBName; } }
    }

}
