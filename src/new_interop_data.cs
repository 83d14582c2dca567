/*
 * Copies objects from a CAE object interface into solver-manager model classes. SMObject holds the
 * id, caption, rep and reference manager, and its GetValue helpers convert property values with
 * Convert.ChangeType. SMBC reads a boundary condition. Read checks for a LoadStep child and reads
 * IsActive flags and scoping ids. GetData then splits the condition into scalar components and
 * builds one LoadStep per entry of CAERep.StepEndTimes, each holding Variation records.
 * SMBCFactory picks an SMBC subclass from a type string, and SMBody reads mass, inertia,
 * coordinate system and material, then copies axes and origin out of the chosen coordinate system.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Melmedex.Common.Interop.CAERepObjects;

namespace Melmedex.SolverManager.ServerLib
{
    public abstract class SMObject
    {
        protected SMObject() { }
        /// <summary>
        /// Subclasses use the stored rep and reference manager later, for example
        /// CAERep.StepEndTimes in GetData and RefMgr.Scope in the scoping properties.
        /// </summary>
        protected SMObject(SMCAERep caerep, ICAEReferenceManager mgr)
        {
            _caerep = caerep;
            _mgr = mgr;
        }

        public void Write()
        {
        }

        public virtual void Dump()
        {
        }

        /// <summary>
        /// Copies the object's Id and reads Caption, which keeps its old value when the property is
        /// absent; this base version returns 0 in every case.
        /// </summary>
        public virtual int Read(ICAEObject obj)
        {
            _id = obj.Id;
            GetValue<string>(obj, "Caption", ref _caption);
            return 0;
        }

        protected bool HasProperty(ICAEObject objInterface, string propertyName)
        {
            return objInterface.hasProperty(propertyName);
        }

        /// <summary>
        /// Leaves the value untouched when the object is null or the property is absent, so the
        /// caller's default stays in place.
        /// </summary>
        protected void GetValue<T>(ICAEObject objInterface, string propertyName, ref T value)
        {
            if (objInterface == null)
                return;
            var propertyValue = objInterface.getProperty(propertyName);
            if (propertyValue == null)
                return;
            value = (T)Convert.ChangeType(propertyValue.Value, typeof(T));
        }

        /// <summary>
        /// The CAE vector is 1-based and the result is 0-based, so a three-item vector read at
        /// indices 1..3 fills value[0..2]. The caller's array is replaced by a new one of the
        /// vector's length. A property that exists but has no vector throws ArgumentException
        /// instead of leaving the value alone.
        /// </summary>
        protected void GetValue<T>(ICAEObject objInterface, string propertyName, ref T[] value)
        {
            if (objInterface == null)
                return;
            var propertyValue = objInterface.getProperty(propertyName);
            if (propertyValue == null)
                return;

            var vec = propertyValue.ValueByVector;
            if (vec == null)
                throw new ArgumentException("This property is not an array type.", "value");

            value = new T[vec.Count];
            for (uint i = 1; i <= vec.Count; i++)
                value[i - 1] = (T)Convert.ChangeType(vec[i], typeof(T));
        }

        private uint _id;
        public uint Id { get { return _id; } internal set { _id = value; } }

        private string _caption;
        public string Caption { get { return _caption; } internal set { _caption = value; } }

        private SMCAERep _caerep;
        public SMCAERep CAERep { get { return _caerep; } internal set { _caerep = value; } }

        private ICAEReferenceManager _mgr;
        public ICAEReferenceManager RefMgr { get { return _mgr; } internal set { _mgr = value; } }
    }

    public class SMBC : SMObject
    {
        #region Constructors

        public SMBC(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            this._loadSteps = new List<LoadStep>();
        }

        #endregion

        #region Read

        /// <summary>
        /// The order matters: base fields, then the TypeName, then the "Type" property into
        /// _scopedTo, then the required LoadStep child, IsActive flags and optional scoping ids,
        /// and only then GetData. Any exception along the way, including ones raised inside
        /// GetData, is swallowed and reported as -1.
        /// </summary>
        public override int Read(ICAEObject obj)
        {
            try
            {
                base.Read(obj);

                this._type = obj.TypeName;
                GetValue<string>(obj, "Type", ref _scopedTo);

                // A missing LoadStep child gives -1, but Id, Caption, type and scope have already
                // been set by this point.
                var loadStepObj = obj.getChild("LoadStep", "LoadStep");
                if (loadStepObj == null)
                {
                    return -1;
                }

                // GetData indexes these flags once per entry of StepEndTimes. A missing or shorter
                // IsActive array therefore throws there, and the catch in Read turns that into -1.
                GetValue(loadStepObj, "IsActive", ref _isActive);

                if (obj.hasProperty("Scoping"))
                {
                    GetValue(obj, "Scoping", ref _scopingIds);
                }

                return GetData(obj);
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Breaks the condition into scalars: a scalar condition gives one, a vector gives X, Y and
        /// Z, and a constraint gives each DOF it reports, up to six. Any other object type returns
        /// -1 before any load step is built.
        /// </summary>
        private int GetData(ICAEObject obj)
        {
            if (obj == null)
                return -1;

            //get constituent scalar BCs
            var scalars = new List<ICAEBCScalar>();
            var scalarBC = obj as ICAEBCScalar;
            var vectorBC = obj as ICAEBCVector;
            var constraintBC = obj as ICAEBCConstraints;
            if (scalarBC != null)
            {
                scalars.Add(scalarBC);
            }
            else if (vectorBC != null)
            {
                scalars.Add(vectorBC.getComponentX());
                scalars.Add(vectorBC.getComponentY());
                scalars.Add(vectorBC.getComponentZ());
            }
            else if (constraintBC != null)
            {
                if (constraintBC.hasDOFX())
                    scalars.Add(constraintBC.getDOFX());
                if (constraintBC.hasDOFY())
                    scalars.Add(constraintBC.getDOFY());
                if (constraintBC.hasDOFZ())
                    scalars.Add(constraintBC.getDOFZ());
                if (constraintBC.hasDOFRotX())
                    scalars.Add(constraintBC.getDOFRotX());
                if (constraintBC.hasDOFRotY())
                    scalars.Add(constraintBC.getDOFRotY());
                if (constraintBC.hasDOFRotZ())
                    scalars.Add(constraintBC.getDOFRotZ());
            }
            else
                return -1;

            // Before building steps, each scalar that reports independent variables must have
            // exactly one, and it must be "time"; otherwise -1. Scalars with no independent
            // variables pass this check.
            foreach (var scalar in scalars)
            {
                var times = scalar.getIndependentVariables();
                if (times != null)
                {
                    if (times.ValueByVector.Count != 1)
                        return -1;
                    if ((string)times.ValueByVector[1] != "time")
                        return -1;
                }
            }
            //done checking
            //create list of load steps
            //load step times are cumulative (not relative to previous step)

            for (uint t = 0; t < CAERep.StepEndTimes.Length; t++)
            {
                // Step times are cumulative. With StepEndTimes {1.0, 3.0}, step 0 spans 0.0 to 1.0
                // and step 1 spans 1.0 to 3.0.
                var newLoadStep = new LoadStep();
                //cumulative times
                if (t == 0)
                    newLoadStep.StartTime = 0.0;
                else
                    newLoadStep.StartTime = CAERep.StepEndTimes[t - 1];
                newLoadStep.EndTime = CAERep.StepEndTimes[t];

                #region Fill Data For Scalars

                // Variations are added in scalar order, so a vector condition yields X, Y, Z
                // variations per step, plus the Scalar2 variation right after the first one.
                foreach (var scalar in scalars)
                {
                    //translate constraint name
                    var componentName = (scalar as ICAEObject).Name;
                    // Any name other than the six listed becomes "Magnitude", which is the
                    // DependentType a plain scalar condition ends up with.
                    if (componentName != "ComponentX" &&
                        componentName != "ComponentY" &&
                        componentName != "ComponentZ" &&
                        componentName != "RotationX" &&
                        componentName != "RotationY" &&
                        componentName != "RotationZ"
                        )
                        componentName = "Magnitude";

                    var type = scalar.getType();

                    // A constant becomes a two-point line over the step. For a constant 5 in step
                    // 1.0 to 3.0, Independent is {1.0, 3.0} and Dependent is {5, 5}.
                    if (type == _eCAEScalarType.eCAEScalarTypeConstant)
                    {
                        var scalarValue = scalar.getConstant();
                        var val = (double)scalarValue.Value;
                        var scalarVariation = new Variation();
                        scalarVariation.Independent = new double[2];
                        scalarVariation.Dependent = new double[2];
                        scalarVariation.Independent[0] = newLoadStep.StartTime;
                        scalarVariation.Independent[1] = newLoadStep.EndTime;
                        scalarVariation.IndependentType = "time";
                        scalarVariation.Dependent[0] = val;
                        scalarVariation.Dependent[1] = val;
                        scalarVariation.DependentType = componentName;
                        newLoadStep.VariationsList.Add(scalarVariation);
                    }
                    else if (type == _eCAEScalarType.eCAEScalarTypeTable)
                    {
                        var table = scalar.getTable();
                        // getTimeValues takes a 1-based step number, hence t + 1. Each dependent
                        // value is the table interpolated at that time.
                        var times = table.getTimeValues(t + 1);
                        var scalarVariation = new Variation();
                        scalarVariation.Independent = new double[times.Count];
                        scalarVariation.Dependent = new double[times.Count];
                        // One "Time" value in seconds is created per table and its Value is
                        // overwritten for each point before interpolate is called.
                        var time = obj.getDatabase().getFactory().createCAEPropertyValueByDouble(0, "Time", "s");
                        for (uint i = 0; i < times.Count; i++)
                        {
                            var independentValue = times[i + 1] as ICAEPropertyValue;
                            scalarVariation.Independent[i] = Convert.ToDouble(independentValue.Value);
                            time.Value = scalarVariation.Independent[i];
                            var dependentValue = table.interpolate(time);
                            scalarVariation.Dependent[i] = Convert.ToDouble(dependentValue.Value);
                            scalarVariation.IndependentType = "time";
                            scalarVariation.DependentType = componentName;
                        }

                        newLoadStep.VariationsList.Add(scalarVariation);

                    }
                    else if (type == _eCAEScalarType.eCAEScalarTypeFunction)
                    {
                        // A function variation carries only the expression and the step endpoints;
                        // Dependent is not filled here.
                        var function = scalar.getFunction();
                        var scalarVariation = new Variation();
                        scalarVariation.Function = (string)(function.Expression.Value);
                        scalarVariation.Independent = new double[2];
                        scalarVariation.Independent[0] = newLoadStep.StartTime;
                        scalarVariation.Independent[1] = newLoadStep.EndTime;
                        scalarVariation.IndependentType = "time";
                        scalarVariation.DependentType = componentName;
                        newLoadStep.VariationsList.Add(scalarVariation);
                    }

                    // The "Scalar2" table is looked up on the BC object itself, not on the scalar,
                    // so when present it adds one more variation to the step, after the first
                    // scalar only.
                    var scalar2Table = obj.getChild("Table", "Scalar2") as ICAETable;
                    if (scalar2Table != null && scalar == scalars[0])
                    {
                        // Times are passed only when the table has a "Time" property. Without
                        // them, FillScalarStep reads the table's raw properties instead. Its
                        // return code is not checked here.
                        ICAEVector scalar2TimesVec = null;
                        if ((scalar2Table as ICAEObject).hasProperty("Time"))
                        {
                            scalar2TimesVec = scalar2Table.getTimeValues(t + 1);
                        }

                        FillScalarStep(ref newLoadStep, scalar2Table, scalar2TimesVec);
                    }
                }

                #endregion

                // Each step takes the active flag at its own index, so IsActive[0] belongs to the
                // step ending at StepEndTimes[0].
                newLoadStep.IsActive = _isActive[t];
                // Steps are appended to the list created in the constructor, so a second Read on
                // the same object adds a second set.
                _loadSteps.Add(newLoadStep);
            }
            return 0;
        }

        /// <summary>
        /// Adds one variation to the step and returns -1 only for a null table. With times, it
        /// interpolates the table at each time and labels the independent axis "Time", with a
        /// capital T unlike GetData's "time", and leaves DependentType unset. Without times, it
        /// reads every table property: "Values" fills Dependent, and any other property fills
        /// Independent and sets IndependentType to that property's name.
        /// </summary>
        private int FillScalarStep(ref LoadStep step, ICAETable scalarTable, ICAEVector timesVec)
        {
            if (scalarTable == null)
                return -1;

            var variation = new Variation();
            if (timesVec != null)
            {
                variation.Independent = new double[timesVec.Count];
                variation.Dependent = new double[timesVec.Count];
                var time = (scalarTable as ICAEObject).getDatabase().getFactory().createCAEPropertyValueByDouble(0, "Time", "s");
                variation.IndependentType = "Time";
                for (uint i = 0; i < timesVec.Count; i++)
                {
                    var timeValue = timesVec[i + 1] as ICAEPropertyValue;
                    variation.Independent[i] = Convert.ToDouble(timeValue.Value);
                    time.Value = variation.Independent[i];
                    var scalarValue = scalarTable.interpolate(time);
                    variation.Dependent[i] = Convert.ToDouble(scalarValue.Value);

                }
            }
            else
            {
                var scalarObject = scalarTable as ICAEObject;
                var propertyMap = scalarObject.getProperties(scalarObject.Identity);
                // The property map and each vector are 1-based, hence the loops from 1 and the i -
                // 1 writes.
                for (uint j = 1; j <= propertyMap.Count; j++)
                {
                    string propertyName = null;
                    object propertyValue = null;
                    propertyMap.getItem(j, ref propertyName, ref propertyValue);

                    var property = propertyValue as ICAEPropertyValue;
                    for (uint i = 1; i <= property.ValueByVector.Count; i++)
                    {
                        if (propertyName == "Values")
                        {
                            // Each array is sized by the first property that reaches it, and a
                            // later non-"Values" property writes over the same Independent slots.
                            if (variation.Dependent == null)
                                variation.Dependent = new double[property.ValueByVector.Count];
                            variation.Dependent[i - 1] = Convert.ToDouble(property.ValueByVector[i]);
                            variation.DependentType = propertyName;
                        }
                        else
                        {
                            if (variation.Independent == null)
                                variation.Independent = new double[property.ValueByVector.Count];
                            variation.Independent[i - 1] = Convert.ToDouble(property.ValueByVector[i]);
                            variation.IndependentType = propertyName;
                        }
                    }
                }
            }

            step.VariationsList.Add(variation);
            return 0;
        }

        #endregion

        #region Members
        private int[] _scopingIds;
        private string _type;
        private string _scopedTo;
        private List<LoadStep> _loadSteps;
        private bool[] _isActive;
        private string _unitCat;
        private string _units;

        #endregion

        #region Properties

        /// <summary>
        /// Callers get a read-only view of the internal list, so steps added by later Read calls
        /// show up in it too.
        /// </summary>
        public ReadOnlyCollection<LoadStep> LoadSteps
        {
            get { return _loadSteps.AsReadOnly(); }
        }

        public string UnitCat
        {
            get { return _unitCat; }
        }

        public string Units
        {
            get { return _units; }
        }
        public string Type
        {
            get { return _type; }
        }
        public string ScopedTo
        {
            get { return _scopedTo; }
        }

        public ICAENodes Nodes
        {
            get
            {
                // _scopingIds is assigned only when the object had a "Scoping" property; otherwise
                // it is null and this returns null. Only the first scoping id is resolved.
                if (_scopingIds == null || _scopingIds.Length <= 0)
                    return null;
                // The scope is looked up by the first id converted to text; later ids in
                // _scopingIds are not consulted.
                var scope = RefMgr.Scope(_scopingIds[0].ToString());
                if (scope == null)
                    return null;
                return scope.Nodes;
            }
        }

        /// <summary>
        /// Follows the same lookup as Nodes, returning the scope's elements, or null when there is
        /// no scoping or no matching scope.
        /// </summary>
        public ICAEElements Elements
        {
            get
            {
                if (_scopingIds == null || _scopingIds.Length <= 0)
                    return null;
                var scope = RefMgr.Scope(_scopingIds[0].ToString());
                if (scope == null)
                    return null;
                return scope.Elements;
            }
        }

        /// <summary>
        /// Follows the same lookup as Nodes, returning the scope's faces, or null when there is no
        /// scoping or no matching scope.
        /// </summary>
        public ICAEFaces Faces
        {
            get
            {
                if (_scopingIds == null || _scopingIds.Length <= 0)
                    return null;
                var scope = RefMgr.Scope(_scopingIds[0].ToString());
                if (scope == null)
                    return null;
                return scope.Faces;
            }
        }
        #endregion
    }

    /// <summary>
    /// An acceleration runs the full SMBC read but discards its result, so its Read returns 0 even
    /// when the base read returned -1.
    /// </summary>
    public class SMAcceleration : SMBC
    {
        public SMAcceleration(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr) { }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);
            return 0;
        }
    }

    static class SMBCFactory
    {
        /// <summary>
        /// Matches are exact and case-sensitive. Any other string, including null, gets a plain
        /// SMBC.
        /// </summary>
        internal static SMBC CreateBC(string typeString, SMCAERep caeRep, ICAEReferenceManager referenceManager)
        {
            if (typeString == "Radiation")
                return new SMBCRadiation(caeRep, referenceManager);
            else if (typeString == "Acceleration")
                return new SMAcceleration(caeRep, referenceManager);
            else
                return new SMBC(caeRep, referenceManager);
        }
    }

    public class SMBCRadiation : SMBC
    {
        public SMBCRadiation(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr) { }

        /// <summary>
        /// Emissivity is read before the base read and stays 0.0 if absent. The base result,
        /// including -1 on failure, is passed back to the caller.
        /// </summary>
        public override int Read(ICAEObject obj)
        {
            GetValue<double>(obj, "Emissivity", ref emissivity);
            return base.Read(obj);
        }


        private double emissivity;
        public double Emissivity { get { return emissivity; } }

    }

    public class SMBody : SMObject
    {
        public SMBody(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr) { }

        /// <summary>
        /// Builds a fresh coordinate system first so that axes and centroid always come from some
        /// SMCSys. Mass, id and principal moments keep earlier values when properties are missing.
        /// Whatever happens, this returns 0.
        /// </summary>
        public override int Read(ICAEObject obj)
        {
            base.Read(obj);

            _csys = new SMCSys(CAERep, RefMgr);

            GetValue<double>(obj, "Mass", ref _mass); // kg
            GetValue<uint>(obj, "ProtoReferenceId", ref _bodyId);

            var massMomentInertiaObj = obj.getChild("MassMomentOfInertia", "MassMomentOfInertia");
            if (massMomentInertiaObj != null)
            {
                // The three moments go straight into the body's array by reference, so a missing
                // one leaves that slot unchanged.
                GetValue<double>(massMomentInertiaObj, "Ixx", ref _principalMassMoments[0]);
                GetValue<double>(massMomentInertiaObj, "Iyy", ref _principalMassMoments[1]);
                GetValue<double>(massMomentInertiaObj, "Izz", ref _principalMassMoments[2]);

                var csysObj = massMomentInertiaObj.getChild("CoordinateSystemRep", "CoordinateSystemRep");
                if (csysObj != null)
                {
                    // A coordinate system already in CAERep.CoordinateSystems is shared by id.
                    // Otherwise the child is read into this body's own SMCSys, which is not added
                    // to that dictionary.
                    if (CAERep.CoordinateSystems.ContainsKey(csysObj.Id))
                    {
                        _csys = CAERep.CoordinateSystems[csysObj.Id];
                    }
                    else
                        _csys.Read(csysObj);
                }
            }

            var materialObj = obj.getChild("MaterialRep", "MaterialRep");
            // Read even when MaterialRep is missing: GetValue leaves the name untouched then.
            GetValue<string>(materialObj, "MaterialName", ref _materialName);

            // Rotation is copied as nine values and Origin as three, so the body's arrays hold
            // copies taken at read time, not a link to the SMCSys.
            for (int i = 0; i < 9; i++)
            {
                _principalMomentAxes[i] = _csys.Rotation[i];
            }

            for (int i = 0; i < 3; i++)
            {
                _centroid[i] = _csys.Origin[i];
            }

            GetValue<string>(obj, "GeometryType", ref _bodyType);
            GetValue<string>(obj, "StiffnessBehavior", ref _stiffnessType);

            // Only "Wire" bodies read a cross-section id; the other body types keep 0.
            if (_bodyType == "Wire")
            {
                GetValue<uint>(obj, "BeamCrossSectionId", ref _beamCrossSectionId);
            }

            return 0;
        }

        private SMCSys _csys;

        private string _materialName = "";
        public string MaterialName { get { return _materialName; } }

        private uint _bodyId;
        public uint BodyId { get { return _bodyId; } }

        // kg

        private double _mass;
        public double Mass { get { return _mass; } }

        // m
        private double[] _centroid = new double[3];
        /// <summary>
        /// Centroid, moments and axes return the internal arrays themselves, so callers that write
        /// into them change the body's data.
        /// </summary>
        public double[] Centroid { get { return _centroid; } }

        // kg*m*m
        private double[] _principalMassMoments = new double[3];
        public double[] PrincipalMassMoments { get { return _principalMassMoments; } }

        private double[] _principalMomentAxes = new double[9];
        public double[] PrincipalMomentAxes { get { return _principalMomentAxes; } }
        public SMCSys Xform { get { return _csys; } }

        private string _bodyType = "";
        public string GeometryType { get { return _bodyType; } }

        private string _stiffnessType = "";
        public string StiffnessBehavior { get { return _stiffnessType; } }

        private uint _beamCrossSectionId;
        /// <summary>
        /// The lookup uses _beamCrossSectionId as read, which is 0 unless a Wire body supplied
        /// BeamCrossSectionId.
        /// </summary>
        public SMBeamCrossSection BeamCrossSection { get { return CAERep.BeamCrossSections[_beamCrossSectionId]; } }
    }
}
