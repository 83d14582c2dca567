// Stand-in for the CAE host's CAERep COM object model: the database that reads (resume) and
// writes (save) the stand-in's XML model file (format in the README), and its factory.
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEDatabase : ICAEDatabase
    {
        uint lastId;
        CAEObject root;
        string directory;

        /// <summary>Starts with an empty root object, CAERep.</summary>
        public CAEDatabase()
        {
            root = new CAEObject(this, new CAEIdentity("CAERep", "CAERep", 0));
        }

        /// <summary>A fresh id on each read, above every object id written in the file.</summary>
        public uint NextId
        {
            get { return ++lastId; }
        }

        public void resume(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            directory = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (XmlNode id in document.SelectNodes("/*/@id | //Object/@id"))
                lastId = Math.Max(lastId, uint.Parse(id.Value, CultureInfo.InvariantCulture));
            root = new CAEObject(this, document.DocumentElement);
        }

        public void save(string path)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(root.Write(document, true));
            document.Save(path);
        }

        public ICAEObject getCAERep()
        {
            return root;
        }

        public ICAEObject getObject(ICAEIdentity identity)
        {
            return root.SelfOrBelow(identity);
        }

        public ICAEFactory getFactory()
        {
            return new CAEFactory(this);
        }

        public string getDirectory()
        {
            return directory;
        }
    }

    public class CAEFactory : ICAEFactory
    {
        readonly CAEDatabase database;

        internal CAEFactory(CAEDatabase database)
        {
            this.database = database;
        }

        public ICAEIdentity createCAEIdentity(string typeName, string name, uint id)
        {
            return new CAEIdentity(typeName, name, id);
        }

        /// <summary>A new object without parent; a Message object is an ICAEMessage.</summary>
        public ICAEObject createCAEObject(ICAEIdentity identity)
        {
            CAEIdentity wanted = (CAEIdentity)identity;
            return wanted.TypeName == "Message" ? new CAEMessage(database, wanted) : new CAEObject(database, wanted);
        }

        public ICAEVector createCAEVector()
        {
            return new CAEVector();
        }

        public ICAEPropertyValue createCAEPropertyValueByVector(ICAEVector vector)
        {
            return new CAEPropertyValue(vector, "", "");
        }

        public ICAEPropertyValue createCAEPropertyValueByDouble(double value, string quantity, string unit)
        {
            return new CAEPropertyValue(value, quantity, unit);
        }
    }
}
