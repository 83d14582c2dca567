// Stand-in for the host's mesh COM interfaces (Melmedex.Common.Interop.MelvirenStdObjects).
namespace Melmedex.Common.Interop.MelvirenStdObjects
{
    public interface INode
    {
        int Id { get; }
    }

    public interface INodeCollection
    {
        int Count { get; }
        /// <summary>1-based.</summary>
        INode this[int index] { get; }
    }

    public interface IElement
    {
        int Id { get; }
        INodeCollection Nodes { get; }
    }

    public interface IElementCollection
    {
    }

    public interface IBodyMesh
    {
        IPartMesh Part { get; }
    }

    public interface IPartMesh
    {
        IAssemblyMesh Assembly { get; }
    }

    public interface IAssemblyMesh
    {
        /// <summary>By id (entity type and reference 0) or by entity type and reference (id 0); null when not found.</summary>
        IElement GetElement(int id, uint entityType, uint elemRef, int reserved, int elemKind);
        IBodyMesh GetIndependentMesh();
        INodeCollection NodesEZ { get; }
        IElementCollection get_ElementsEZ(int index);
        IBodyMesh GetBody(int bodyId, int reserved);
        int NumParts { get; }
    }

    public interface IMeshQuery
    {
        void GetElementType(int id, ref int elemType, ref int index);
    }

    public enum MeshEntityType
    {
        mtetMechanicalBeam2,
        mtetMechanicalSurf1
    }

    public enum MeshElement
    {
        Default,
        Joint
    }
}
