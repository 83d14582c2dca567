// Stand-in for the CAE host's CAERep COM object model: the reference manager and the named
// scopings of the stand-in's model file (Scoping objects, format in the README) with their part
// references, faces, nodes and elements; and the list enumerator of the object model.
using System;
using System.Collections;
using System.Collections.Generic;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melviren.TabularData;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEReferenceManager : ICAEReferenceManager
    {
        readonly Dictionary<string, CAEScoping> scopings = new Dictionary<string, CAEScoping>();

        /// <summary>Null for an unknown name.</summary>
        public ICAEScoping Scope(string scopeName)
        {
            CAEScoping scoping;
            return scopings.TryGetValue(scopeName, out scoping) ? scoping : null;
        }

        /// <summary>Collects every Scoping object of the model by its name.</summary>
        public void Consume(ICAEObject caeRep)
        {
            ICAEVector found = caeRep.getObjectsByType("Scoping");
            if (found == null)
                return;
            for (uint i = 1; i <= found.Count; i++) {
                ICAEObject scoping = (ICAEObject)found[i];
                scopings[scoping.Name] = new CAEScoping(scoping);
            }
        }

        public void Clear()
        {
            scopings.Clear();
        }
    }

    /// <summary>A scoping: its part references (PartIds) and its Faces, Nodes and Elements ids.</summary>
    public class CAEScoping : ICAEScoping, IMelvirenEnumerable
    {
        readonly List<object> references = new List<object>();

        internal CAEScoping(ICAEObject scoping)
        {
            foreach (uint partId in Ids(scoping, "PartIds"))
                references.Add(new CAEReference((int)partId));
            Faces = new CAEFaces(Ids(scoping, "Faces"));
            Nodes = new CAEEntities(Ids(scoping, "Nodes"));
            Elements = new CAEEntities(Ids(scoping, "Elements"));
        }

        public ICAENodes Nodes { get; private set; }
        public ICAEElements Elements { get; private set; }
        public ICAEFaces Faces { get; private set; }

        public IMelvirenEnumerator GetEnumerator()
        {
            return new CAEEnumerator(references);
        }

        static uint[] Ids(ICAEObject scoping, string name)
        {
            ICAEPropertyValue value = scoping.getProperty(name);
            ICAEVector vector = value == null ? new CAEVector() : value.ValueByVector;
            uint[] ids = new uint[vector.Count];
            for (uint i = 1; i <= vector.Count; i++)
                ids[i - 1] = Convert.ToUInt32(vector[i]);
            return ids;
        }
    }

    public class CAEReference : ICAEReference
    {
        internal CAEReference(int partId)
        {
            PartId = partId;
        }

        public int PartId { get; private set; }
    }

    /// <summary>Steps through a list (MoveNext before Current): part references, and the sheets,
    /// variables and values of the material library.</summary>
    public class CAEEnumerator : IMelvirenEnumerator, ISheetInfoIter, IVariableInfoIter, IVariableDataIter
    {
        readonly IList items;
        int index = -1;

        internal CAEEnumerator(IList items)
        {
            this.items = items;
        }

        public bool MoveNext()
        {
            return ++index < items.Count;
        }

        /// <summary>Null before the first and after the last item.</summary>
        public object Current
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        ISheetInfo ISheetInfoIter.Current
        {
            get { return (ISheetInfo)Current; }
        }

        IVariableInfo IVariableInfoIter.Current
        {
            get { return (IVariableInfo)Current; }
        }
    }

    /// <summary>A face by its topology id.</summary>
    public class CAEFace : ICAEFace
    {
        internal CAEFace(uint id)
        {
            Id = id;
        }

        public uint Id { get; private set; }
    }

    /// <summary>The faces of a scoping (0-based).</summary>
    public class CAEFaces : ICAEFaces
    {
        readonly List<ICAEFace> faces = new List<ICAEFace>();

        internal CAEFaces(uint[] ids)
        {
            foreach (uint id in ids)
                faces.Add(new CAEFace(id));
        }

        public uint Count
        {
            get { return (uint)faces.Count; }
        }

        public ICAEFace this[uint index]
        {
            get { return faces[(int)index]; }
        }
    }

    /// <summary>The node or element ids of a scoping.</summary>
    public class CAEEntities : ICAENodes, ICAEElements
    {
        internal CAEEntities(uint[] ids)
        {
            Ids = ids;
        }

        public uint[] Ids { get; private set; }
    }
}
