// Stand-in for the CAE host's CAERep COM object model: a model object read from the stand-in's
// XML model file (format in the README) with its properties, external objects (XML text) and
// children, and the message object of the error output.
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
        readonly Dictionary<string, CAEExternalObject> externals = new Dictionary<string, CAEExternalObject>();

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
                else if (child.Name == "External")
                    externals[child.GetAttribute("name")] = new CAEExternalObject(child.InnerXml.Trim());
            }
        }

        /// <summary>Creates the object that the element's type and kind (attribute bc) call for.</summary>
        internal static CAEObject Create(CAEDatabase database, XmlElement element)
        {
            switch (element.GetAttribute("type")) {
                case "GeometryRep":
                    return new CAEGeometryRep(database, element);
                case "MeshRep":
                    return new CAEMeshRep(database, element);
                case "MaterialLibraryRep":
                    return new CAEMaterialLibraryRep(database, element);
                case "Table":
                    return new CAETable(database, element);
            }
            switch (element.GetAttribute("bc")) {
                case "scalar":
                    return new CAEBCScalar(database, element);
                case "vector":
                    return new CAEBCVector(database, element);
                case "constraints":
                    return new CAEBCConstraints(database, element);
                default:
                    return new CAEObject(database, element);
            }
        }

        /// <summary>Writes the object in the format that the constructor reads; attributes and
        /// elements of its own element that this class does not read are copied as they are.</summary>
        internal XmlElement Write(XmlDocument document, bool isRoot)
        {
            XmlElement element = document.CreateElement(isRoot ? TypeName : "Object");
            if (Element != null) {
                foreach (XmlAttribute attribute in Element.Attributes)
                    element.SetAttribute(attribute.Name, attribute.Value);
            }
            if (!isRoot)
                element.SetAttribute("type", TypeName);
            element.SetAttribute("name", Name);
            element.SetAttribute("id", Id.ToString(CultureInfo.InvariantCulture));
            foreach (string name in propertyNames) {
                XmlElement property = (XmlElement)element.AppendChild(document.CreateElement("Property"));
                property.SetAttribute("name", name);
                ((CAEPropertyValue)properties[name]).Write(property);
            }
            foreach (KeyValuePair<string, CAEExternalObject> external in externals) {
                XmlElement child = (XmlElement)element.AppendChild(document.CreateElement("External"));
                child.SetAttribute("name", external.Key);
                child.InnerXml = external.Value.XML;
            }
            foreach (ICAEObject child in children)
                element.AppendChild(((CAEObject)child).Write(document, false));
            if (Element != null) {
                foreach (XmlNode node in Element.ChildNodes)
                    if (node is XmlElement && node.Name != "Property" && node.Name != "Object" && node.Name != "External")
                        element.AppendChild(document.ImportNode(node, true));
            }
            return element;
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

        /// <summary>The properties of the object with the identity: this one or one below it.</summary>
        public ICAEPropertyMap getProperties(ICAEIdentity identity)
        {
            CAEObject owner = (CAEObject)SelfOrBelow(identity);
            CAEPropertyMap map = new CAEPropertyMap();
            foreach (string name in owner.propertyNames)
                map.Add(name, owner.getProperty(name));
            return map;
        }

        /// <summary>This object when it has the identity, else the one below it that has it.</summary>
        internal ICAEObject SelfOrBelow(ICAEIdentity identity)
        {
            CAEIdentity wanted = (CAEIdentity)identity;
            return wanted.TypeName == TypeName && wanted.Id == Id ? this : getObjectById(identity);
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
            return externals.ContainsKey(name);
        }

        public ICAEExternalObject getExternalObject(string name)
        {
            CAEExternalObject external;
            return externals.TryGetValue(name, out external) ? external : null;
        }

        public void addChild(ICAEObject child)
        {
            children.Add(child);
        }
    }

    /// <summary>An external object: a piece of XML kept as text.</summary>
    public class CAEExternalObject : ICAEExternalObject
    {
        internal CAEExternalObject(string xml)
        {
            XML = xml;
        }

        public string XML { get; private set; }
    }

    /// <summary>A message of the error output: its type and text are the properties Type and Message.</summary>
    public class CAEMessage : CAEObject, ICAEMessage
    {
        internal CAEMessage(CAEDatabase database, CAEIdentity identity) : base(database, identity)
        {
        }

        public string Type
        {
            set { setProperty("Type", new CAEPropertyValue(value, "", "")); }
        }

        public string Message
        {
            set { setProperty("Message", new CAEPropertyValue(value, "", "")); }
        }
    }
}
