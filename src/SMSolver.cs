/*
 * Reads a solver target's settings from a CAE object. The solver file directory comes from the
 * object's database, and the analysis type, physics type, target name and units come from its
 * properties. License, queue and host come from a ProcessControls child, and the analysis settings
 * come as XML from an external object. Unlike the other readers here, it has a parameterless
 * constructor and its Read never calls base.Read.
 */
using System.Collections.Generic;
using Melmedex.Common.Interop.CAERepObjects;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMSolver : SMObject
    {
        private string _name;        
        private string _physics;
        private string _analysisType;
        private string _solverFilesDir;
        private string _unitSystem;
        private string _license;
        private string _host;
        private string _queue;

        private string _solverSettings;

        public SMSolver()
        {
        }

        public override int Read(ICAEObject obj)
        {
            ICAEDatabase db = obj.getDatabase();
            // The directory is taken from the database that owns the object, not from a property.
            _solverFilesDir = db.getDirectory();

            GetValue<string>(obj, "AnalysisType", ref _analysisType);
            GetValue<string>(obj, "PhysicsType", ref _physics);
            GetValue<string>(obj, "SolverTargetName", ref _name);
            GetValue<string>(obj, "SolverUnits", ref _unitSystem);

            ICAEObject pObj = obj.getChild("ProcessControls", "ProcessControls");
            // Without a ProcessControls child, Read returns -1 after the four top-level strings
            // are read, leaving license, queue, host and settings unset.
            if (pObj == null) return -1;

            GetValue<string>(pObj, "License", ref _license);
            GetValue<string>(pObj, "Queue", ref _queue);
            // The host comes from the property named SolveManager.
            GetValue<string>(pObj, "SolveManager", ref _host);

            ICAEExternalObject exObj = obj.getExternalObject("AnalysisSettings");
            // The settings are kept as the external object's raw XML text.
            _solverSettings = exObj.XML;

            return 0;
        }
        public string UnitSystem
        {
            get { return _unitSystem; }
        }

        public string License
        {
            get { return _license; }
        }
        public string Queue
        {
            get { return _queue; }
        }
        public string Host
        {
            get { return _host; }
        }
       
        public string SolverFilesDir
        {
            get { return _solverFilesDir; }
        }

        public string Name
        {
            get { return _name; }
        }
        public string SolverSettings
        {
            get { return _solverSettings; }
        }

        public  string AnalysisType
        {
            get { return _analysisType; }
        }
        public string Physics
        {
            get { return _physics; }
        }      
    }
}
