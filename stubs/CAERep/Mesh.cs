// Stand-in for the CAE host's mesh representation (CAERep object model, MelvirenStdObjects):
// the assembly mesh with its bodies, elements and nodes, read from the stand-in's model file.
using System;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEMeshRep : CAEObject, ICAEMeshRep
    {
        internal CAEMeshRep(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        public object AssemblyMesh
        {
            get { throw new NotSupportedException("[geometry-mesh] is not resolved yet"); }
        }
    }
}
