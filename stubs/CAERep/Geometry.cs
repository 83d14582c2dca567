// Stand-in for the CAE host's geometry representation and part manager (CAERep object model,
// DSPartMgr): parts with their transforms, read from the stand-in's model file.
using System;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEGeometryRep : CAEObject, ICAEGeometryRep
    {
        internal CAEGeometryRep(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        public object PartManager
        {
            get { throw new NotSupportedException("[geometry-mesh] is not resolved yet"); }
        }
    }
}
