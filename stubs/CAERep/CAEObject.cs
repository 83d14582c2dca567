// Stand-in for the CAE host's CAERep COM object model: a model object read from the stand-in's
// XML model file (format in the README), with its properties, external objects and children.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEObject : ICAEObject
    {
        readonly CAEDatabase database;
        readonly Dictionary<string, ICAEPropertyValue> properties = new Dictionary<string, ICAEPropertyValue>();
        readonly List<string> propertyNames = new List<string>();
        readonly List<ICAEObject> children = new List<ICAEObject>();

        /// <summary>Creates the object of an identity.</summary>
        internal CAEObject(CAEDatabase database, CAEIdentity identity)
        {
            this.database = database;
            TypeName = identity.TypeName;
            Name = identity.Name;
            Id = identity.Id;
        }

        /// <summary>Reads the object, its properties and its child objects from its element.</summary>
        internal CAEObject(CAEDatabase database, XmlElement element)
        {
            this.database = database;
            Element = element;
            TypeName = element.Name == "Object" ? element.GetAttribute("type") : element.Name;
            Name = element.GetAttribute("name");
            string id = element.GetAttribute("id");
            Id = id.Length == 0 ? database.NextId : uint.Parse(id, CultureInfo.InvariantCulture);
            foreach (XmlNode node in element.ChildNodes) {
                XmlElement child = node as XmlElement;
                if (child == null)
                    continue;
                if (child.Name == "Property")
                    addProperty(child.GetAttribute("name"), CAEPropertyValue.Read(child));
                else if (child.Name == "Object")
                    children.Add(Create(database, child));
            }
        }

        /// <summary>Creates the object that the element's type and kind call for.</summary>
        internal static CAEObject Create(CAEDatabase database, XmlElement element)
        {
            switch (element.GetAttribute("type")) {
                case "GeometryRep":
                    return new CAEGeometryRep(database, element);
                case "MeshRep":
                    return new CAEMeshRep(database, element);
                case "MaterialLibraryRep":
                    return new CAEMaterialLibraryRep(database, element);
                default:
                    return new CAEObject(database, element);
            }
        }

        /// <summary>The element the object was read from (null for a created object).</summary>
        internal XmlElement Element { get; private set; }

        internal IList<ICAEObject> Children { get { return children; } }

        public uint Id { get; private set; }
        public string TypeName { get; private set; }
        public string Name { get; private set; }

        public ICAEIdentity Identity
        {
            get { return new CAEIdentity(TypeName, Name, Id); }
        }

        public bool hasProperty(string name)
        {
            return properties.ContainsKey(name);
        }

        public ICAEPropertyValue getProperty(string name)
        {
            ICAEPropertyValue value;
            return properties.TryGetValue(name, out value) ? ((CAEPropertyValue)value).Copy() : null;
        }

        public void setProperty(string name, ICAEPropertyValue value)
        {
            if (!properties.ContainsKey(name))
                propertyNames.Add(name);
            properties[name] = ((CAEPropertyValue)value).Copy();
        }

        public void addProperty(string name, ICAEPropertyValue value)
        {
            setProperty(name, value);
        }

        public ICAEPropertyMap getProperties(ICAEIdentity identity)
        {
            throw new NotSupportedException("[caerep] is not resolved yet");
        }

        public ICAEObject getChild(string typeName, string name)
        {
            foreach (ICAEObject child in children)
                if (child.TypeName == typeName && child.Name == name)
                    return child;
            return null;
        }

        public ICAEVector getChildrenByType(string typeName)
        {
            CAEVector result = new CAEVector();
            foreach (ICAEObject child in children)
                if (child.TypeName == typeName)
                    result.add(child);
            return result.Count == 0 ? null : result;
        }

        public ICAEObject getObjectByType(string typeName)
        {
            ICAEVector found = getObjectsByType(typeName);
            return found == null ? null : (ICAEObject)found[1];
        }

        public ICAEVector getObjectsByType(string typeName)
        {
            return getObjects(typeName, null);
        }

        public ICAEVector getObjects(string typeName, string name)
        {
            CAEVector result = new CAEVector();
            Collect(this, typeName, name, result);
            return result.Count == 0 ? null : result;
        }

        /// <summary>Depth-first search of the subtree below obj.</summary>
        static void Collect(CAEObject obj, string typeName, string name, CAEVector result)
        {
            foreach (ICAEObject child in obj.children) {
                if (child.TypeName == typeName && (name == null || child.Name == name))
                    result.add(child);
                Collect((CAEObject)child, typeName, name, result);
            }
        }

        public ICAEObject getObjectById(ICAEIdentity identity)
        {
            CAEIdentity wanted = (CAEIdentity)identity;
            ICAEVector found = getObjectsByType(wanted.TypeName);
            if (found != null)
                for (uint i = 1; i <= found.Count; i++)
                    if (((ICAEObject)found[i]).Id == wanted.Id)
                        return (ICAEObject)found[i];
            return null;
        }

        public ICAEVector getAllObjectIDs()
        {
            CAEVector result = new CAEVector();
            foreach (ICAEObject child in children)
                result.add(child.Identity);
            return result;
        }

        public ICAEDatabase getDatabase()
        {
            return database;
        }

        public bool hasExternalObject(string name)
        {
            throw new NotSupportedException("[caerep] is not resolved yet");
        }

        public ICAEExternalObject getExternalObject(string name)
        {
            throw new NotSupportedException("[caerep] is not resolved yet");
        }

        public void addChild(ICAEObject child)
        {
            children.Add(child);
        }
    }
}
