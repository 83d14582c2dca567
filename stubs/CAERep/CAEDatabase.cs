// Stand-in for the CAE host's CAERep COM object model: the database that reads (resume) and
// writes (save) the stand-in's XML model file (format in the README).
using System;
using System.IO;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEDatabase : ICAEDatabase
    {
        uint lastId;
        CAEObject root;
        string directory;

        /// <summary>A fresh id on each read.</summary>
        public uint NextId
        {
            get { return ++lastId; }
        }

        public void resume(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            directory = Path.GetDirectoryName(Path.GetFullPath(path));
            root = new CAEObject(this, document.DocumentElement);
        }

        public void save(string path)
        {
            throw new NotSupportedException("[caerep] is not resolved yet");
        }

        public ICAEObject getCAERep()
        {
            return root;
        }

        public ICAEObject getObject(ICAEIdentity identity)
        {
            CAEIdentity wanted = (CAEIdentity)identity;
            return wanted.TypeName == root.TypeName && wanted.Id == root.Id ? root : root.getObjectById(identity);
        }

        public ICAEFactory getFactory()
        {
            throw new NotSupportedException("[caerep] is not resolved yet");
        }

        public string getDirectory()
        {
            return directory;
        }
    }

    public class CAEReferenceManager : ICAEReferenceManager
    {
        public ICAEScoping Scope(string scopeName) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public void Consume(ICAEObject caeRep) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public void Clear() { throw new NotSupportedException("[caerep] is not resolved yet"); }
    }
}
