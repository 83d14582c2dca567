// Stand-in for the CAE host's CAERep COM object model: managed objects over the stand-in's
// own XML model file (see README).
using System;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEDatabase : ICAEDatabase
    {
        public uint NextId { get { throw new NotSupportedException("[caerep] is not resolved yet"); } }
        public void resume(string path) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public void save(string path) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public ICAEObject getCAERep() { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public ICAEObject getObject(ICAEIdentity identity) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public ICAEFactory getFactory() { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public string getDirectory() { throw new NotSupportedException("[caerep] is not resolved yet"); }
    }

    public class CAEReferenceManager : ICAEReferenceManager
    {
        public ICAEScoping Scope(string scopeName) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public void Consume(ICAEObject caeRep) { throw new NotSupportedException("[caerep] is not resolved yet"); }
        public void Clear() { throw new NotSupportedException("[caerep] is not resolved yet"); }
    }
}
