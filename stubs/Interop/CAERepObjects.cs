// Stand-in for the CAE host's CAERep COM object model (interfaces and enums of
// Melmedex.Common.Interop.CAERepObjects). Only the members that the solver manager calls.
// The managed implementation that reads the stand-in's model file lives in stubs/CAERep/.
namespace Melmedex.Common.Interop.CAERepObjects
{
    public interface ICAEIdentity
    {
    }

    public interface ICAEObject
    {
        uint Id { get; }
        string TypeName { get; }
        string Name { get; }
        ICAEIdentity Identity { get; }
        bool hasProperty(string name);
        ICAEPropertyValue getProperty(string name);
        void setProperty(string name, ICAEPropertyValue value);
        void addProperty(string name, ICAEPropertyValue value);
        ICAEPropertyMap getProperties(ICAEIdentity identity);
        ICAEObject getChild(string typeName, string name);
        ICAEVector getChildrenByType(string typeName);
        ICAEObject getObjectByType(string typeName);
        ICAEVector getObjectsByType(string typeName);
        ICAEVector getObjects(string typeName, string name);
        ICAEObject getObjectById(ICAEIdentity identity);
        ICAEVector getAllObjectIDs();
        ICAEDatabase getDatabase();
        bool hasExternalObject(string name);
        ICAEExternalObject getExternalObject(string name);
        void addChild(ICAEObject child);
    }

    /// <summary>The property map of an object (1-based).</summary>
    public interface ICAEPropertyMap
    {
        uint Count { get; }
        void getItem(uint index, ref string name, ref object value);
    }

    public interface ICAEVector
    {
        uint Count { get; }
        /// <summary>1-based.</summary>
        object this[uint index] { get; }
        void add(object item);
    }

    public interface ICAEPropertyValue
    {
        object Value { get; set; }
        /// <summary>Null when the value is not a vector.</summary>
        ICAEVector ValueByVector { get; }
    }

    public interface ICAEDatabase
    {
        uint NextId { get; }
        void resume(string path);
        void save(string path);
        ICAEObject getCAERep();
        ICAEObject getObject(ICAEIdentity identity);
        ICAEFactory getFactory();
        string getDirectory();
    }

    public interface ICAEFactory
    {
        ICAEIdentity createCAEIdentity(string typeName, string name, uint id);
        ICAEObject createCAEObject(ICAEIdentity identity);
        ICAEVector createCAEVector();
        ICAEPropertyValue createCAEPropertyValueByVector(ICAEVector vector);
        ICAEPropertyValue createCAEPropertyValueByDouble(double value, string quantity, string unit);
    }

    public interface ICAEMessage
    {
        string Type { set; }
        string Message { set; }
    }

    public interface ICAEReferenceManager
    {
        ICAEScoping Scope(string scopeName);
        void Consume(ICAEObject caeRep);
        void Clear();
    }

    public interface ICAEScoping
    {
        ICAENodes Nodes { get; }
        ICAEElements Elements { get; }
        ICAEFaces Faces { get; }
    }

    public interface ICAEReference
    {
        int PartId { get; }
    }

    public interface ICAETable
    {
        /// <summary>Time values of a load step (1-based step).</summary>
        ICAEVector getTimeValues(uint step);
        ICAEPropertyValue interpolate(ICAEPropertyValue at);
    }

    public enum _eCAEScalarType
    {
        eCAEScalarTypeConstant,
        eCAEScalarTypeTable,
        eCAEScalarTypeFunction
    }

    /// <summary>The function of a function BC scalar.</summary>
    public interface ICAEFunction
    {
        ICAEPropertyValue Expression { get; }
    }

    public interface ICAEBCScalar
    {
        _eCAEScalarType getType();
        ICAEPropertyValue getConstant();
        ICAETable getTable();
        ICAEFunction getFunction();
        ICAEPropertyValue getIndependentVariables();
    }

    public interface ICAEBCVector
    {
        ICAEBCScalar getComponentX();
        ICAEBCScalar getComponentY();
        ICAEBCScalar getComponentZ();
    }

    public interface ICAEBCConstraints
    {
        bool hasDOFX();
        bool hasDOFY();
        bool hasDOFZ();
        bool hasDOFRotX();
        bool hasDOFRotY();
        bool hasDOFRotZ();
        ICAEBCScalar getDOFX();
        ICAEBCScalar getDOFY();
        ICAEBCScalar getDOFZ();
        ICAEBCScalar getDOFRotX();
        ICAEBCScalar getDOFRotY();
        ICAEBCScalar getDOFRotZ();
    }

    public interface ICAENodes
    {
    }

    public interface ICAEElements
    {
    }

    public interface ICAEFace
    {
    }

    public interface ICAEFaces
    {
        uint Count { get; }
        /// <summary>0-based.</summary>
        ICAEFace this[uint index] { get; }
    }

    public interface ICAEGeometryRep
    {
        object PartManager { get; }
    }

    public interface ICAEMeshRep
    {
        object AssemblyMesh { get; }
    }

    public interface ICAEExternalObject
    {
        string XML { get; }
    }

    public interface ICAEMaterialLibraryRep
    {
        Melmedex.Common.Interop.MelvirenCoreObjects.IMelvirenBSTRColl GetMaterialNames();
        object GetTabularDataFromMaterial(string material, string property);
    }

    public interface ICAERepUnitSystemAdaptorDS
    {
        void getUnits(int category, int unitSystem, out string unitName);
    }

    public enum enumCAERepCategories
    {
        kePhysicsCategoryLength
    }
}
