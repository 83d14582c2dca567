// Stand-in for the CAE host's material library (CAERep object model, Melviren.TabularData):
// materials with their property sheets, read from the stand-in's model file.
using System;
using System.Xml;
using Melmedex.Common.Interop.MelvirenCoreObjects;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEMaterialLibraryRep : CAEObject, ICAEMaterialLibraryRep
    {
        internal CAEMaterialLibraryRep(CAEDatabase database, XmlElement element) : base(database, element)
        {
        }

        public IMelvirenBSTRColl GetMaterialNames()
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }

        public object GetTabularDataFromMaterial(string material, string property)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }
    }
}
