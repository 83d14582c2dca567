/*
 * Loads a CAERep repository through COM interop into managed SM* model objects, and keeps a second
 * COM database for error messages. Read(string) resumes a database from a path and passes its root
 * to Read(ICAEObject, bool). That method stamps the InProcess flag, reads the license fields,
 * builds the shared reference manager, then runs every loader in a fixed order. Each loader finds
 * objects by type or name, wraps each one in an SM* object built with this instance and RefMgr,
 * calls its Read, and stores it in a list or an Id-keyed dictionary. Error output works apart from
 * loading: InitializeErrorOutput, then AddErrorMessage calls, then ProcessErrors, which saves
 * CAERepOutput.xml when messages exist.
 */
namespace Melmedex.SolverManager.ServerLib
{   
    using MelvirenDSObjects = Melmedex.Common.Interop.DSPartMgr;

    using Marshal = System.Runtime.InteropServices.Marshal;
    using ICAEDatabase = Melmedex.Common.Interop.CAERepObjects.ICAEDatabase;
    using ICAEObject = Melmedex.Common.Interop.CAERepObjects.ICAEObject;
    using ICAEFactory = Melmedex.Common.Interop.CAERepObjects.ICAEFactory;
    using ICAEVector = Melmedex.Common.Interop.CAERepObjects.ICAEVector;
    using ICAEPropertyValue = Melmedex.Common.Interop.CAERepObjects.ICAEPropertyValue;
    using ICAEMessage = Melmedex.Common.Interop.CAERepObjects.ICAEMessage;
    using ICAEIdentity = Melmedex.Common.Interop.CAERepObjects.ICAEIdentity;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Holds the model built from one CAERep. Read fills each collection once, and the getters
    /// below expose them. This instance is the parent of every SM* object it creates, and each is
    /// also given the RefMgr inherited from SMObject.
    /// </summary>
    public class SMCAERep : SMObject
    {
        /// <summary>
        /// ProcessErrors derives the output folder from this path. It is set only through the
        /// internal FilePath setter, and ProcessErrors calls TrimEnd on it, so it must hold the
        /// CAERep path before that call.
        /// </summary>
        private String filePath;

        /// <summary>
        /// LoadMesh always replaces this during Read, even when the CAERep has no MeshRep.
        /// </summary>
        private SMMesh _mesh = null;

        /// <summary>
        /// Stays null when the CAERep root has no GeometryRep child.
        /// </summary>
        private SMGeometry _geometry = null;

        /// <summary>
        /// COM part manager taken from the GeometryRep. The as cast leaves it null when the value
        /// is not an IPmPartMgr. Release releases it and sets it to null.
        /// </summary>
        private MelvirenDSObjects.IPmPartMgr _pm = null;

        /// <summary>
        /// Keyed by SMPart.Id. A repeated Id makes Dictionary.Add throw, and the catch in Read
        /// turns that into -1, leaving loading stopped part-way.
        /// </summary>
        private Dictionary<UInt32, SMPart> _parts = new Dictionary<UInt32, SMPart>();

        private List<SMPointMass> _pointMasses = new List<SMPointMass>();

        private List<SMPointLoad> _pointLoads = new List<SMPointLoad>();

        private List<SMPointDriver> _pointDrivers = new List<SMPointDriver>();

        private List<SMJoint> _joints = new List<SMJoint>();

        private List<SMJointDriver> _jointDrivers = new List<SMJointDriver>();

        private List<SMIC> _ics = new List<SMIC>();

        private List<SMContact> _contacts = new List<SMContact>();

        private List<SMBC> _bcs = new List<SMBC>();

        private List<SMSpringDamper> _springs = new List<SMSpringDamper>();

        /// <summary>
        /// Remote points keyed by Id, taken only from the ServiceRep object. The duplicate-Id rule
        /// of _parts applies.
        /// </summary>
        private Dictionary<UInt32, SMPoint> _points = new Dictionary<UInt32, SMPoint>();

        /// <summary>
        /// Coordinate systems keyed by Id; a repeated Id throws from Add as in _parts.
        /// </summary>
        private Dictionary<UInt32, SMCSys> _coordSystems = new Dictionary<UInt32, SMCSys>();

        private List<SMCommand> _commands = new List<SMCommand>();

        /// <summary>
        /// Created up front so LoadSolverControls can read into it. If there is no SolverRep, it
        /// keeps whatever state its constructor gives.
        /// </summary>
        private SMSolver _solverControls = new SMSolver();

        private SMMaterial _material = null;

        private List<SMSimplorerPin> _simplorerPins = new List<SMSimplorerPin>();

        private List<SMConstraintEquation> _constraintEquations = new List<SMConstraintEquation>();

        /// <summary>
        /// Keyed by cross-section Id, so two sections with the same Id cannot both be stored.
        /// </summary>
        private Dictionary<UInt32, SMBeamCrossSection> _beamCrossSections = new Dictionary<UInt32, SMBeamCrossSection>();

        private List<SMCondensedPart> _condensedParts = new List<SMCondensedPart>();

        /// <summary>
        /// Read only from the first BCRep object; stays null when the CAERep has no BCRep.
        /// </summary>
        private double[] _stepEndTimes = null;

        /// <summary>
        /// Stays 0 unless the first BCRep has an InitialConditionRep child to read
        /// InitialTemperature from.
        /// </summary>
        private double _initialTemperature = 0;

        /// <summary>
        /// Both are read from properties of the CAERep root at the start of Read, before any loader
        /// runs.
        /// </summary>
        private String licenseServer = null;
        private String capabilityId = null;

        private String _meshFileName = null;

        private String _geomFileName = null;

        /// <summary>
        /// LoadContacts, LoadJoints and LoadBeamCrossSections each write this from the GeometryRep
        /// ActiveAssembly property, and the last write wins. LoadBeamCrossSections runs last in
        /// Read and reads it before any early return.
        /// </summary>
        private UInt32 _activeAssyId = 0;
		
		/// <summary>
		/// Separate output database, created with the object and unrelated to the loaded CAERep. It
		/// collects the PostRep and Message objects that ProcessErrors saves. Release releases it,
		/// so the error methods must not run after Release.
		/// </summary>
		private ICAEDatabase _caeRepXMLOut = new Melmedex.Common.Interop.CAERepObjects.CAEDatabase();

        public SMCAERep()
        {
        }

        /// <summary>
        /// Drops every reference the model holds. Collections are cleared and set to null, and the
        /// COM objects (output database, part manager, reference manager) go through
        /// ReleaseComObject. Afterwards any getter that calls AsReadOnly or iterates a collection
        /// throws NullReferenceException, so Release must be the last call on the instance. A
        /// second Release throws at the first Clear.
        /// </summary>
        public void Release()
        {
            _geometry = null;
            _mesh = null;
            _material = null;
            _solverControls = null;

            _parts.Clear();
            _parts = null;

            _pointMasses.Clear();
            _pointMasses = null;

            _pointLoads.Clear();
            _pointLoads = null;

            _pointDrivers.Clear();
            _pointDrivers = null;

            _joints.Clear();
            _joints = null;

            _jointDrivers.Clear();
            _jointDrivers = null;

            _ics.Clear();
            _ics = null;

            _contacts.Clear();
            _contacts = null;

            _bcs.Clear();
            _bcs = null;

            _springs.Clear();
            _springs = null;

            _points.Clear();
            _points = null;

            _coordSystems.Clear();
            _coordSystems = null;

            _commands.Clear();
            _commands = null;

            _simplorerPins.Clear();
            _simplorerPins = null;

            _constraintEquations.Clear();
            _constraintEquations = null;

            _beamCrossSections.Clear();
            _beamCrossSections = null;

            _condensedParts.Clear();
            _condensedParts = null;

            // Runs even when Read never ran, because the output database is created together with
            // the object.
            if (Marshal.IsComObject(_caeRepXMLOut)) Marshal.ReleaseComObject(_caeRepXMLOut);
            
            if (_pm != null)
            {
                if (Marshal.IsComObject(_pm)) Marshal.ReleaseComObject(_pm);
            }

            // RefMgr is created in Read(ICAEObject, bool), so it is still null if that method was
            // never reached.
            if (RefMgr != null)
            {
                if (Marshal.IsComObject(RefMgr)) Marshal.ReleaseComObject(RefMgr);
            }

            RefMgr = null;
            _pm = null;
        }

        /// <summary>
        /// Opens a CAERep from disk. resume loads the database from the path, getCAERep returns its
        /// root, and the root goes to the internal Read with inProcess false. Returns 0 on success,
        /// and -1 when resuming or loading throws or the inner Read reports failure.
        /// </summary>
        public int Read(String caeRepPath)
        {
            try
            {
                ICAEDatabase caeDB = new Melmedex.Common.Interop.CAERepObjects.CAEDatabase();

                UInt32 id = caeDB.NextId;

                // getCAERep is called only after resume, so the root it returns belongs to the
                // loaded file.
                caeDB.resume(caeRepPath);
                ICAEObject caeRep = caeDB.getCAERep();
                if (Read(caeRep, false) != 0)
                    return -1;

                // Release allocated managed objects

                if (Marshal.IsComObject(caeRep)) Marshal.ReleaseComObject(caeRep);
                if (Marshal.IsComObject(caeDB)) Marshal.ReleaseComObject(caeDB);

                caeRep = null;
                caeDB = null;
            }
            catch (Exception)
            {
				
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Loads a CAERep root into this instance. It first writes inProcess into the root's
        /// InProcess property, then reads the license data, builds the reference manager over the
        /// whole root and calls each loader. Loader return codes are ignored. Only an exception,
        /// including a duplicate Id in a keyed collection, gives -1, and collections filled before
        /// the exception stay filled.
        /// </summary>
        internal int Read(ICAEObject caeRep, bool inProcess)
        {
            try
            {
                // The property value is fetched, changed and written back with setProperty. It is
                // then released, because this class does not keep the COM wrapper.
                ICAEPropertyValue ipv = caeRep.getProperty("InProcess");
                ipv.Value = inProcess;
                caeRep.setProperty("InProcess", ipv);
                if (Marshal.IsComObject(ipv)) Marshal.ReleaseComObject(ipv);

                GetValue<String>(caeRep, "LicenseServer", ref licenseServer);
                GetValue<String>(caeRep, "CapabilityId", ref capabilityId);

                // RefMgr must exist and must have consumed the root before any loader runs,
                // because every SM* object below is constructed with this.RefMgr.
                RefMgr = new Melmedex.Common.Interop.CAERepObjects.CAEReferenceManager();
                RefMgr.Consume(caeRep);

                // LoadBCs and LoadICs both read the first BCRep. LoadContacts, LoadJoints and
                // LoadBeamCrossSections each overwrite _activeAssyId, so their order here decides
                // its final value.
                LoadSolverControls(caeRep);
                LoadCoordinateSystems(caeRep);
                LoadPoints(caeRep);
                LoadBCs(caeRep);
                LoadICs(caeRep);
                LoadMesh(caeRep);
                LoadGeometry(caeRep);
                LoadParts(caeRep);
                LoadPointMasses(caeRep);
                LoadPointLoads(caeRep);
                LoadPointDrivers(caeRep);
                LoadContacts(caeRep);
                LoadJoints(caeRep);
                LoadJointDrivers(caeRep);
                LoadSprings(caeRep);
                LoadMaterials(caeRep);
                LoadCommands(caeRep);
                LoadSimplorerPins(caeRep);
                LoadConstraintEquations(caeRep);
                LoadBeamCrossSections(caeRep);
                LoadCondensedParts(caeRep);
            }
            catch (Exception)
            {
				
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 without reading when there is no SolverRep; Read ignores this code.
        /// </summary>
        private UInt32 LoadSolverControls(ICAEObject obj)
        {
            ICAEObject solverControlsObj = obj.getObjectByType("SolverRep");

            if (solverControlsObj == null)
            {
                return 1;
            }

            _solverControls.Read(solverControlsObj);

            return 0;
        }

        /// <summary>
        /// CAE vectors are indexed from 1 to Count inclusive, as in every loader here. For a Count
        /// of 3, the loop reads items 1, 2 and 3.
        /// </summary>
        private UInt32 LoadCoordinateSystems(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjectsByType("CoordinateSystemRep");

            if (caeVector == null)
            {
                return 0;
            }

            // Coordinates Systems

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMCSys c = new SMCSys(this, this.RefMgr);
                c.Read(caeObject);
                _coordSystems.Add(c.Id, c);
            }

            return 0;
        }

        /// <summary>
        /// Remote points live under the ServiceRep object, so they are found as its RemotePointRep
        /// children and not by type at the root. A missing ServiceRep or vector means no points,
        /// and 0 is returned.
        /// </summary>
        private UInt32 LoadPoints(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEObject serviceObject = obj.getObjectByType("ServiceRep");

            if (serviceObject == null)
            {
                return 0;
            }

            // Remote Points

            ICAEVector caeVector = serviceObject.getChildrenByType("RemotePointRep");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMPoint r = new SMPoint(this, this.RefMgr);
                r.Read(caeObject);
                _points.Add(r.Id, r);
            }
            return 0;
        }


        /// <summary>
        /// Each SpringRep becomes one SMSpringDamper in vector order. The list has no key, so
        /// nothing is rejected as a duplicate.
        /// </summary>
        private UInt32 LoadSprings(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjectsByType("SpringRep");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMSpringDamper s = new SMSpringDamper(this, this.RefMgr);
                s.Read(caeObject);
                _springs.Add(s);
            }

            return 0;
        }

        /// <summary>
        /// Geometry comes from the GeometryRep child of the root. Besides building _geometry, the
        /// rep is viewed as ICAEGeometryRep to get the part manager that PartMgr exposes. Returns 0
        /// whether or not the child exists.
        /// </summary>
        private UInt32 LoadGeometry(ICAEObject obj)
        {
            ICAEObject childObject = obj.getChild("GeometryRep", "GeometryRep");

            if (childObject == null)
            {
                return 0;
            }

            Melmedex.Common.Interop.CAERepObjects.ICAEGeometryRep assyRep = childObject as Melmedex.Common.Interop.CAERepObjects.ICAEGeometryRep;

            _geometry = new SMGeometry(this, this.RefMgr);
            _geometry.Read(childObject);

            // PartManager is read from the same GeometryRep object that _geometry was read from.
            _pm = assyRep.PartManager as MelvirenDSObjects.IPmPartMgr;
                       
            return 0;
        }

        /// <summary>
        /// Boundary conditions are not taken from the BCRep vector entries. getAllObjectIDs on the
        /// first BCRep lists identities, each identity is resolved through the owning database, and
        /// SMBCFactory picks the SMBC subtype from the object's TypeName. Null identities are
        /// skipped, and only BCs whose Read returns 0 are kept. StepEndTimes also comes from this
        /// first BCRep.
        /// </summary>
        private UInt32 LoadBCs(ICAEObject obj)
        {
            ICAEVector caeVector = obj.getObjectsByType("BCRep");

            if (caeVector == null)
            {
                return 0;
            }

            // Load BC Datasets

            // BC objects from the PCAEDatabase are returned via ICAEDatabase object

            ICAEDatabase parent = obj.getDatabase();

            // Only the first BCRep is used, here and in LoadICs; any further BCRep objects are not
            // read.
            ICAEObject bcObj1 = caeVector[1] as ICAEObject;

            // Get the BC names

            ICAEVector bcIDs = bcObj1.getAllObjectIDs();

            // Get the StepEndTimes from the BCRep

            GetValue<double>(bcObj1, "StepEndTimes", ref _stepEndTimes);

            for (UInt32 i = 1; i <= bcIDs.Count; i++)
            {
                ICAEIdentity id = bcIDs[i] as ICAEIdentity;

                if (id != null)
                {
                    // getObject resolves the identity to the stored object, so the BC is read from
                    // the database and not from the BCRep's children.
                    ICAEObject subObj = parent.getObject(id);

                    // Factory method for generating the correct SMBC child type

                    SMBC bc = SMBCFactory.CreateBC(subObj.TypeName, this, this.RefMgr);

                    // A non-zero Read drops the BC without error, so _bcs can hold fewer entries
                    // than bcIDs.Count.
                    if (bc.Read(subObj) == 0)
                    {
                        _bcs.Add(bc);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Initial conditions come from the same first BCRep as LoadBCs. An InitialConditionRep
        /// child sets _initialTemperature, and each Acceleration child becomes one SMIC. When there
        /// are no Acceleration children, 0 is returned after the temperature has been read.
        /// </summary>
        private UInt32 LoadICs(ICAEObject obj)
        {
            ICAEObject childObject = null;

            ICAEVector caeVector = obj.getObjectsByType("BCRep");

            if (caeVector == null)
            {
                return 0;
            }

            // Load BC Datasets

            // BC objects from the PCAEDatabase are returned via ICAEDatabase object

            ICAEObject bcObj1 = caeVector[1] as ICAEObject;

            childObject = bcObj1.getChild("CAERepBase", "InitialConditionRep");
            if (childObject != null)
            {
                GetValue<double>(childObject, "InitialTemperature", ref _initialTemperature);
            }

            ICAEVector acceleration = bcObj1.getChildrenByType("Acceleration");

            if (acceleration == null)
            {
                return 0;
            }
            for (UInt32 i = 1; i <= acceleration.Count; i++)
            {
                childObject = (ICAEObject)acceleration[i];
                // Keeps only entries whose TypeName is exactly Acceleration, compared
                // case-sensitively.
                if (childObject.TypeName == "Acceleration")
                {
                    SMIC ic = new SMIC(this, this.RefMgr);
                    ic.Read(childObject);
                    _ics.Add(ic);
                }
            }

            return 0;
        }

        /// <summary>
        /// Always builds a new SMMesh. With a MeshRep, the AssemblyMesh property is read as the
        /// mesh database file name and stored both in _meshFileName and in the mesh's MeshDBName.
        /// Without one, _meshFileName keeps its previous value. Returns 0 in both cases.
        /// </summary>
        private UInt32 LoadMesh(ICAEObject obj)
        {
            // A model with no MeshRep gets a mesh without an assembly mesh.
            ICAEObject readMesh = obj.getObjectByType("MeshRep");

            // An explicit cast of null gives null, so a missing MeshRep is not an error here. A
            // non-null object of another type would throw InvalidCastException.
            Melmedex.Common.Interop.CAERepObjects.ICAEMeshRep crMesh = (Melmedex.Common.Interop.CAERepObjects.ICAEMeshRep)readMesh;

            Melmedex.Common.Interop.MelvirenStdObjects.IAssemblyMesh msh = (crMesh == null) ? null : (Melmedex.Common.Interop.MelvirenStdObjects.IAssemblyMesh)crMesh.AssemblyMesh;
            _mesh = new SMMesh(msh); 
            String meshFileName = "";
            if (readMesh != null)
            {
                GetValue<String>(readMesh, "AssemblyMesh", ref meshFileName);
                _meshFileName = meshFileName;
                if (_mesh != null)
                {
                    _mesh.MeshDBName = meshFileName;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each PartAttributes object becomes an SMPart keyed by its Id. GetPart,
        /// HasFlexibleBodies, HasRigidBodies and Parts all read this dictionary.
        /// </summary>
        private UInt32 LoadParts(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjectsByType("PartAttributes");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMPart part = new SMPart(this, this.RefMgr);
                part.Read(caeObject);
                _parts.Add(part.Id, part);
            }

            return 0;
        }
        /// <summary>
        /// Point masses, point loads and point drivers share one pattern: a null root throws
        /// ArgumentNullException, then each object of the sought type is wrapped in vector order.
        /// Here the type is PointMass.
        /// </summary>
        private UInt32 LoadPointMasses(ICAEObject caeObject)
        {
            if (caeObject == null)
            {
                throw new ArgumentNullException("caeObject", "The given ICAEObject is null!");
            }
            ICAEObject childObject = null;

            ICAEVector caeVector = caeObject.getObjectsByType("PointMass");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                childObject = caeVector[i] as ICAEObject;
                SMPointMass pmass = new SMPointMass(this, this.RefMgr);
                pmass.Read(childObject);
                _pointMasses.Add(pmass);
            }

            return 0;
        }
        /// <summary>
        /// The CAE type looked up is RemoteForce, and each one becomes an SMPointLoad.
        /// </summary>
        private UInt32 LoadPointLoads(ICAEObject caeObject)
        {
            if (caeObject == null)
            {
                throw new ArgumentNullException("caeObject", "The given ICAEObject is null!");
            }
            ICAEObject childObject = null;

            ICAEVector caeVector = caeObject.getObjectsByType("RemoteForce");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                childObject = caeVector[i] as ICAEObject;
                SMPointLoad pload = new SMPointLoad(this, this.RefMgr);
                pload.Read(childObject);
                _pointLoads.Add(pload);
            }

            return 0;
        }

        /// <summary>
        /// Drivers here are RemoteDisplacement objects, with one SMPointDriver each.
        /// </summary>
        private UInt32 LoadPointDrivers(ICAEObject caeObject)
        {
            if (caeObject == null)
            {
                throw new ArgumentNullException("caeObject", "The given ICAEObject is null!");
            }
            ICAEObject childObject = null;
          

            // Local Drivers

            ICAEVector caeVector = caeObject.getObjectsByType("RemoteDisplacement");

            if (caeVector == null)
            {
                return 0;
            }
            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                childObject = caeVector[i] as ICAEObject;
                SMPointDriver pdriver = new SMPointDriver(this, this.RefMgr);
                pdriver.Read(childObject);
                _pointDrivers.Add(pdriver);
            }
            return 0;
        }

        /// <summary>
        /// Each JointRep becomes an SMJoint. The active assembly Id is refreshed from the
        /// GeometryRep first, but only when a JointRep vector exists. HasPointOnCurveJoint scans
        /// the resulting list.
        /// </summary>
        private UInt32 LoadJoints(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjectsByType("JointRep");

            if (caeVector == null)
            {
                return 0;
            }

            // Get the Active Assembly ID. This is the anchor point of the
            // entire entity tree from the CAERep

            ICAEObject activeAssyObject = obj.getChild("GeometryRep", "GeometryRep");
            GetValue<UInt32>(activeAssyObject, "ActiveAssembly", ref _activeAssyId);

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMJoint j = new SMJoint(this, this.RefMgr);
                j.Read(caeObject);
                _joints.Add(j);
            }
            return 0;
        }

        /// <summary>
        /// Each JointConditionRep becomes one SMJointDriver, in vector order.
        /// </summary>
        private UInt32 LoadJointDrivers(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            // Local Drivers

            ICAEVector caeVector = obj.getObjectsByType("JointConditionRep");

            if (caeVector == null)
            {
                return 0;
            }
            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMJointDriver j = new SMJointDriver(this, this.RefMgr);
                j.Read(caeObject);
                _jointDrivers.Add(j);
            }

            return 0;
        }

        /// <summary>
        /// Unlike most loaders, this returns 1 when contacts are absent, for a null vector and for
        /// an empty one alike; Read ignores the value. Only with at least one contact is the active
        /// assembly Id refreshed before the contacts are read.
        /// </summary>
        private UInt32 LoadContacts(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjectsByType("ContactRep");

            // This is an optional section so no contacts is OK

            if (caeVector == null)
            {
                return 1;
            }

            // Make sure there is something in the vector

            UInt32 cnt = caeVector.Count;

            if (cnt == 0)
            {
                return 1;
            }

            // Get the Active Assembly ID. This is the anchor point of the
            // entire entity tree from the CAERep

            ICAEObject activeAssyObject = obj.getChild("GeometryRep", "GeometryRep");
            GetValue<UInt32>(activeAssyObject, "ActiveAssembly", ref _activeAssyId);


            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMContact c = new SMContact(this, this.RefMgr);
                c.Read(caeObject);
                _contacts.Add(c);
            }
            return 0;
        }

        /// <summary>
        /// Materials come from the MaterialLibraryRep child of the root. Without it, _material
        /// stays null and 1 is returned.
        /// </summary>
        private UInt32 LoadMaterials(ICAEObject obj)
        {
            // MaterialLibraryRep/MaterialLibraryRep

            ICAEObject matRep = obj.getChild("MaterialLibraryRep", "MaterialLibraryRep");

            if (matRep == null)
            {
                return 1;
            }

            _material = new SMMaterial(this, this.RefMgr);
            _material.Read(matRep);

            return 0;
        }

        /// <summary>
        /// Public, so it can be called outside Read as well. Each call appends to _commands, so a
        /// second call on the same root adds every command again.
        /// </summary>
        public UInt32 LoadCommands(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjectsByType("CommandsRep");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMCommand cmd = new SMCommand(this, this.RefMgr);
                cmd.Read(caeObject);
                _commands.Add(cmd);
            }

            return 0;
        }

        /// <summary>
        /// Looked up with getObjects, using SimplorerPinRep as both type and name, and not with
        /// getObjectsByType. A repeated call appends again, as in LoadCommands.
        /// </summary>
        public UInt32 LoadSimplorerPins(ICAEObject obj)
        {
            ICAEObject caeObject = null;

            ICAEVector caeVector = obj.getObjects("SimplorerPinRep","SimplorerPinRep");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                SMSimplorerPin pin = new SMSimplorerPin(this, this.RefMgr);
                pin.Read(caeObject);
                _simplorerPins.Add(pin);
            }

            return 0;
        }

        /// <summary>
        /// Convenience method to return all constraint equations contained in a 
        /// CAERep object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UInt32 LoadConstraintEquations(ICAEObject obj)
        {
            ICAEObject caeObject;

            // Type and name are both ConstraintEquation. Each match becomes an
            // SMConstraintEquation, kept in vector order.
            ICAEVector caeVector = obj.getObjects("ConstraintEquation", "ConstraintEquation");

            // This is an optional object so no ConstraintEquation objects
            // is not an error

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                // Create SMConstraintEquation object here
                SMConstraintEquation ce = new SMConstraintEquation(this, this.RefMgr);
                ce.Read(caeObject);
                _constraintEquations.Add(ce);
            }

            return 0;
        }

        /// <summary>
        /// Convenience method to return all BeamCrossSection objects contained in a 
        /// CAERep object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UInt32 LoadBeamCrossSections(ICAEObject obj)
        {
            ICAEObject caeObject;

            // Get the Active Assembly ID. This is the anchor point of the
            // entire entity tree from the CAERep

            ICAEObject activeAssyObject = obj.getChild("GeometryRep", "GeometryRep");
            // Read before the null check, so it runs even when there are no cross sections. As the
            // last such read in Read, it settles _activeAssyId.
            GetValue<UInt32>(activeAssyObject, "ActiveAssembly", ref _activeAssyId);

            ICAEVector caeVector = obj.getObjects("BeamCrossSection", "BeamCrossSection");

            // This is an optional object so no BeamCrossSection objects
            // is not an error

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                // Create SMBeamCrossSection object here
                SMBeamCrossSection crossSection = new SMBeamCrossSection(this, this.RefMgr);
                crossSection.Read(caeObject);
                // A second cross section with an Id already present makes Add throw
                // ArgumentException.
                _beamCrossSections.Add(crossSection.Id, crossSection);
            }

            return 0;
        }

        /// <summary>
        /// Convenience method to return all CondensedPart objects contained in a 
        /// CAERep object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public UInt32 LoadCondensedParts(ICAEObject obj)
        {
            ICAEObject caeObject;

            // Type and name are both CondensedPartRep. Each match becomes an SMCondensedPart, with
            // no key and no duplicate check.
            ICAEVector caeVector = obj.getObjects("CondensedPartRep", "CondensedPartRep");

            if (caeVector == null)
            {
                return 0;
            }

            for (UInt32 i = 1; i <= caeVector.Count; i++)
            {
                caeObject = (ICAEObject)caeVector[i];
                // Create SMCondensedPart object here
                SMCondensedPart c = new SMCondensedPart(this, this.RefMgr);
                c.Read(caeObject);
                _condensedParts.Add(c);
            }

            return 0;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown Id, so this never
        /// returns null. The initial null is always overwritten.
        /// </summary>
        public SMPart GetPart(UInt32 partId)
        {
            SMPart part = null;

            // Get the SMPart this object was created on

            part = _parts[partId];

            return part;
        }

        /// <summary>
        /// Returns true as soon as one part reports IsFlexible, and false for a model with no
        /// parts. It is checked independently of HasRigidBodies, so both can be true for a mixed
        /// model.
        /// </summary>
        public bool HasFlexibleBodies()
        {
            bool isFlexible = false;

            foreach (KeyValuePair<UInt32, SMPart> iter in _parts)
            {
                if (iter.Value.IsFlexible() == true)
                {
                    isFlexible = true;
                    break;
                }
            }

            return isFlexible;
        }

        /// <summary>
        /// Compares each joint's Type with the exact string PointOnCurve; false when there are no
        /// joints.
        /// </summary>
        public bool HasPointOnCurveJoint()
        {
            bool hasPointOnCurve = false;
            foreach (SMJoint j in this._joints)
            {
                if (j.Type == "PointOnCurve")
                {
                    hasPointOnCurve = true;
                    break;
                }
            }
            return hasPointOnCurve;
        }

        /// <summary>
        /// Stops at the first part whose IsRigid is true; false when _parts is empty.
        /// </summary>
        public bool HasRigidBodies()
        {
            bool isRigid = false;

            foreach (KeyValuePair<UInt32, SMPart> iter in _parts)
            {
                if (iter.Value.IsRigid() == true)
                {
                    isRigid = true;
                    break;
                }
            }

            return isRigid;
        }

        /// <summary>
        /// The setter is internal, so only code in this assembly sets the path that ProcessErrors
        /// uses to place its output.
        /// </summary>
        public String FilePath
        {
            get
            {
                return filePath;
            }
            internal set
            {
                filePath = value;
            }
        }

        public String LicenseServer
        {
            get
            {
                return licenseServer;
            }
        }

        public String CapabilityId
        {
            get
            {
                return capabilityId;
            }
        }

        public SMGeometry Geometry
        {
            get
            {
                return _geometry;
            }
        }

        public double[] StepEndTimes
        {
            get
            {
                return _stepEndTimes;
            }
        }

        public double InitialTemperature
        {
            get
            {   
                return _initialTemperature;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so a caller's changes alter this model.
        /// RemotePoints and BeamCrossSections behave the same, unlike the list properties, which
        /// return read-only wrappers.
        /// </summary>
        public Dictionary<UInt32, SMCSys> CoordinateSystems
        {
            get
            {
                return _coordSystems;
            }
        }

        public Dictionary<UInt32, SMPoint> RemotePoints
        {
            get
            {
                return _points;
            }
        }

        /// <summary>
        /// AsReadOnly wraps the list without copying, so items appended later still show through
        /// the returned view.
        /// </summary>
        public ReadOnlyCollection<SMSpringDamper> Springs
        {
            get
            {
                return _springs.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMJoint> Joints
        {
            get
            {
                return _joints.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMContact> Contacts
        {
            get
            {
                return _contacts.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMBC> BCs
        {
            get
            {
                return _bcs.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMIC> ICs
        {
            get
            {
                return _ics.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMJointDriver> JointDrivers
        {
            get
            {
                return _jointDrivers.AsReadOnly();
            }
        }

        public SMMesh Mesh
        {
            get
            {
                return _mesh;
            }
        }

        /// <summary>
        /// Builds a new list on each call, so the result is a snapshot in the dictionary's
        /// enumeration order and later loads do not change it.
        /// </summary>
        public ReadOnlyCollection<SMPart> Parts
        {
            get
            {
                List<SMPart> partList = new List<SMPart>();
                foreach (KeyValuePair<UInt32, SMPart> part in _parts)
                {
                    partList.Add(part.Value);
                }
                return partList.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMPointMass> PointMasses
        {
            get
            {
                return _pointMasses.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMPointLoad> PointLoads
        {
            get
            {
                return _pointLoads.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMPointDriver> PointDrivers
        {
            get
            {
                return _pointDrivers.AsReadOnly();
            }
        }


        public String GeometryFileName
        {
            get
            {
                return _geomFileName;
            }
        }

        public String MeshFileName
        {
            get
            {
                return _meshFileName;
            }
        }

        /// <summary>
        /// Holds the value from the last of LoadContacts, LoadJoints and LoadBeamCrossSections to
        /// write it, and 0 if none did.
        /// </summary>
        public UInt32 ActiveAssyId
        {
            get
            {
                return _activeAssyId;
            }
        }

        public SMSolver SolverControls
        {
            get
            {
                return _solverControls;
            }
        }

        /// <summary>
        /// The returned COM reference is the one Release passes to ReleaseComObject.
        /// </summary>
        public MelvirenDSObjects.IPmPartMgr PartMgr
        {
            get
            {
                return _pm;
            }
        }

        public SMMaterial Material
        {
            get
            {
                return _material;
            }
        }

        public ReadOnlyCollection<SMCommand> Commands
        {
            get
            {
                return _commands.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMSimplorerPin> SimplorerPins
        {
            get
            {
                return _simplorerPins.AsReadOnly();
            }
        }

        public ReadOnlyCollection<SMConstraintEquation> ConstraintEquations
        {
            get
            {
                return _constraintEquations.AsReadOnly();
            }
        }

        public Dictionary<UInt32, SMBeamCrossSection> BeamCrossSections
        {
            get
            {
                return _beamCrossSections;
            }
        }

        public ReadOnlyCollection<SMCondensedPart> CondensedParts
        {
            get
            {
                return _condensedParts.AsReadOnly();
            }
        }
        #region method for PostCheck without DSDom
        /// <summary>
        /// Initializes caerepXMLOut for adding error messages
        /// </summary>
        public void InitializeErrorOutput()
        {
            // Creates a PostRep object whose identity number is the database's NextId at call
            // time, and attaches it under the output database's CAERep root.
            ICAEFactory factory = _caeRepXMLOut.getFactory();

            UInt32 nextId = _caeRepXMLOut.NextId;

            // Create the postRep identity object

            ICAEIdentity postRepIdentity = factory.createCAEIdentity("PostRep", "PostRep", nextId);

            // Create the actual repObject

            ICAEObject postRepObj = factory.createCAEObject(postRepIdentity);

            // Add the repObject to the CAERep object

            ICAEObject caeRepObj = _caeRepXMLOut.getCAERep();

            caeRepObj.addChild(postRepObj);
        }

        /// <summary>
        /// Adds a Message object to the CAERep with the indicated type, messageId and fill string arguments.
        /// </summary>
        /// <param name="messageId">the Rest Server message identifier</param>
        /// <param name="sType">describes the type of message implied - such as "Warning" or "Information"</param>
        /// <param name="fillStrings">array of string values used in the message as placeholders for dynamic fill strings</param>
        public void AddErrorMessageWithArguments(string messageId, string sType, string[] fillStrings)
        {
            // Create the identity object and the ICAEMessage object

            ICAEFactory factory = _caeRepXMLOut.getFactory();

            // The identity number is whatever NextId reports when this call is made.
            UInt32 nextId = _caeRepXMLOut.NextId;

            ICAEIdentity objIdentity = factory.createCAEIdentity("Message", "Message", nextId);

            ICAEObject obj = factory.createCAEObject(objIdentity);

            ICAEMessage caeMessage = obj as ICAEMessage;

            // Type and Message are set through the ICAEMessage view of the new object; messageId
            // is stored as the Message text.
            caeMessage.Type = sType;
            caeMessage.Message = messageId;

            // Add a vector of strings to the CAEMessage object

            if (fillStrings.GetLength(0) > 0)
            {
                // Only a non-empty fillStrings adds a FillStrings property, so an empty array
                // leaves the message without one. A null array throws at GetLength.
                ICAEVector vect = factory.createCAEVector();

                foreach (string str in fillStrings)
                {
                    vect.add(str);
                }

                ICAEPropertyValue prop = factory.createCAEPropertyValueByVector(vect);

                // The vector holds the fill strings in array order and is attached to the message
                // object itself.
                obj.addProperty("FillStrings", prop);
            }

            // Add the CAEMessage object to the CAERep

            ICAEObject caeRepObj = _caeRepXMLOut.getCAERep();

            // The message is attached directly to the CAERep root, beside the PostRep object and
            // not under it.
            caeRepObj.addChild(obj);
        }

        /// <summary>
        /// Adds a Message object to the CAERep with the indicated type and message string
        /// </summary>
        /// <param name="type">type of message</param>
        /// <param name="message">description of message</param>
        public void AddErrorMessage(string type, string message)
        {
            // Create the identity object and the ICAEMessage object

            ICAEFactory factory = _caeRepXMLOut.getFactory();

            // Same steps as AddErrorMessageWithArguments, but with no FillStrings property.
            UInt32 nextId = _caeRepXMLOut.NextId;

            ICAEIdentity objIdentity = factory.createCAEIdentity("Message", "Message", nextId);

            ICAEObject obj = factory.createCAEObject(objIdentity);

            ICAEMessage caeMessage = obj as ICAEMessage;

            caeMessage.Message = message;
            caeMessage.Type = type;

            // Add the CAEMessage object to the CAERep

            ICAEObject caeRepObj = _caeRepXMLOut.getCAERep();

            caeRepObj.addChild(obj);
        }


        /// <summary>
        /// The method to process all errors and warnings for RBDO
        /// It checks caeRepOutput object for warnings and errors (by checking the number of messages)
        /// If there are messages existing (warnings/errors) caeRepOutput will be saved in the current working directory.
        /// </summary>
        public UInt32 ProcessErrors()
        {
            // Counts the Message objects in the output database. With none, nothing is saved and 0
            // is returned; otherwise save is called and the count is returned.
            ICAEObject obj = _caeRepXMLOut.getCAERep();
            ICAEVector caeVector = obj.getObjectsByType("Message");
            if (caeVector == null)
            {
                return 0;
            }
            uint cnt = caeVector.Count;
            if (cnt == 0)
            {
                return 0;
            }

            // Find current working directory
            string workingDir = FilePath.TrimEnd("CAERep.xml".ToCharArray());

            // workingDir comes from TrimEnd, which treats CAERep.xml as a set of characters and
            // not as a suffix: it strips any trailing run of C, A, E, R, e, p, ., x, m and l. For
            // C:\run\CAERep.xml it stops at the backslash and leaves C:\run\, and Path.Combine
            // then adds CAERepOutput.xml.
            string caeRepOutPath = Path.Combine(workingDir, "CAERepOutput.xml");

            // Saves the whole output database, including any PostRep object, not only the
            // messages.
            _caeRepXMLOut.save(caeRepOutPath);

            return cnt;
        }
        #endregion
    }
}
