// Stand-in for the CAE host's mesh representation (CAERep object model, MelvirenStdObjects):
// the assembly mesh with its parts, bodies, elements and nodes, read from the stand-in's model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Melmedex.Common.Interop.MelvirenStdObjects;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEMeshRep : CAEObject, ICAEMeshRep
    {
        readonly MeshAssembly mesh;

        internal CAEMeshRep(CAEDatabase database, XmlElement element) : base(database, element)
        {
            mesh = new MeshAssembly(element);
        }

        public object AssemblyMesh
        {
            get { return mesh; }
        }
    }

    /// <summary>The Part elements of a MeshRep element, their Body elements (id) and the bodies'
    /// Element elements (id, entity, ref, kind, nodes).</summary>
    class MeshAssembly : IAssemblyMesh, IMeshQuery
    {
        readonly List<MeshPart> parts = new List<MeshPart>();
        readonly List<MeshBody> bodies = new List<MeshBody>();
        readonly List<MeshElementItem> elements = new List<MeshElementItem>();

        internal MeshAssembly(XmlElement element)
        {
            foreach (XmlElement part in element.SelectNodes("Part")) {
                MeshPart partMesh = new MeshPart(this);
                parts.Add(partMesh);
                foreach (XmlElement body in part.SelectNodes("Body")) {
                    bodies.Add(new MeshBody(int.Parse(body.GetAttribute("id"), CultureInfo.InvariantCulture), partMesh));
                    foreach (XmlElement item in body.SelectNodes("Element"))
                        elements.Add(new MeshElementItem(item));
                }
            }
        }

        /// <summary>By id (id not 0) or by entity type and reference (id 0), of the given kind.</summary>
        public IElement GetElement(int id, uint entityType, uint elemRef, int reserved, int elemKind)
        {
            return elements.FirstOrDefault(e => (int)e.Kind == elemKind && (id != 0 ? e.Id == id
                : e.Entity.HasValue && (uint)e.Entity.Value == entityType && e.Reference == elemRef));
        }

        /// <summary>The first body's mesh; null without bodies.</summary>
        public IBodyMesh GetIndependentMesh()
        {
            return bodies.FirstOrDefault();
        }

        /// <summary>The nodes of all elements, ascending.</summary>
        public INodeCollection NodesEZ
        {
            get { return new MeshNodes(elements.SelectMany(e => e.NodeIds).Distinct().OrderBy(n => n)); }
        }

        /// <summary>All elements (the code passes -1).</summary>
        public IElementCollection get_ElementsEZ(int index)
        {
            return new MeshElements(elements);
        }

        public IBodyMesh GetBody(int bodyId, int reserved)
        {
            return bodies.FirstOrDefault(b => b.Id == bodyId);
        }

        public int NumParts
        {
            get { return parts.Count; }
        }

        /// <summary>Sets elemType to the element's entity type; leaves both untouched for an unknown
        /// element or one without entity type.</summary>
        public void GetElementType(int id, ref int elemType, ref int index)
        {
            MeshElementItem element = elements.FirstOrDefault(e => e.Id == id);
            if (element != null && element.Entity.HasValue)
                elemType = (int)element.Entity.Value;
        }
    }

    class MeshPart : IPartMesh
    {
        internal MeshPart(IAssemblyMesh assembly)
        {
            Assembly = assembly;
        }

        public IAssemblyMesh Assembly { get; private set; }
    }

    class MeshBody : IBodyMesh
    {
        internal MeshBody(int id, IPartMesh part)
        {
            Id = id;
            Part = part;
        }

        internal int Id { get; private set; }
        public IPartMesh Part { get; private set; }
    }

    class MeshElementItem : IElement
    {
        internal MeshElementItem(XmlElement element)
        {
            Id = int.Parse(element.GetAttribute("id"), CultureInfo.InvariantCulture);
            if (element.HasAttribute("entity"))
                Entity = (MeshEntityType)Enum.Parse(typeof(MeshEntityType), element.GetAttribute("entity"));
            if (element.HasAttribute("ref"))
                Reference = uint.Parse(element.GetAttribute("ref"), CultureInfo.InvariantCulture);
            if (element.HasAttribute("kind"))
                Kind = (MeshElement)Enum.Parse(typeof(MeshElement), element.GetAttribute("kind"));
            NodeIds = element.GetAttribute("nodes").Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => int.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        public int Id { get; private set; }
        internal MeshEntityType? Entity { get; private set; }
        internal uint Reference { get; private set; }
        internal MeshElement Kind { get; private set; }
        internal int[] NodeIds { get; private set; }

        public INodeCollection Nodes
        {
            get { return new MeshNodes(NodeIds); }
        }
    }

    /// <summary>A 1-based collection of nodes.</summary>
    class MeshNodes : INodeCollection
    {
        readonly List<INode> nodes;

        internal MeshNodes(IEnumerable<int> ids)
        {
            nodes = ids.Select(id => (INode)new MeshNode(id)).ToList();
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public INode this[int index]
        {
            get { return nodes[index - 1]; }
        }
    }

    class MeshNode : INode
    {
        internal MeshNode(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    class MeshElements : IElementCollection
    {
        readonly List<MeshElementItem> elements;

        internal MeshElements(List<MeshElementItem> elements)
        {
            this.elements = elements;
        }
    }
}
