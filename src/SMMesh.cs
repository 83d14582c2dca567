#region Using directives

using System;
using Melmedex.SolverManager.ServerLib;
using Melmedex.Common.Interop.MelvirenStdObjects;
using Melmedex.Common.Interop.CAERepObjects;

#endregion Using directives

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents the Mesh object. 
    /// </summary>
    public class SMMesh : SMObject
    {
        #region Fields

        /// <summary>
        ///  IAssemblyMesh from which all the data, nodes, and element info will be read.
        /// </summary>
        IAssemblyMesh _mesh;
        String _meshDBName = "";

        #endregion Fields

        #region Intitialization
        /// <summary>
        /// Constructor for SMMesh. It calls the SMObject base contructor.
        /// </summary>
        /// <param name="caerep"></param>
        /// <param name="mgr"></param>
        public SMMesh(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }
        #endregion Initialization

        #region Constructor
        /// <summary>
        /// This constructor does not call the CAERep-based base constructor, so RefMgr-dependent
        /// members such as GetElement are not usable on it.
        /// </summary>
        public SMMesh(IAssemblyMesh mesh)
        {
            _mesh = mesh;
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Retrieves the element associated with the reference.!
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns>Returns zero.</returns>
        public uint GetElement(uint entityId)
        {
            // The scope is looked up but not used, and the method always returns 0.
            ICAEScoping scope = RefMgr.Scope(entityId.ToString());

            return 0;
        }

        public Int32 GetBodyElementId(UInt32 elemReference)
        {
            // A mesh that is not set yields 0, while an element that is not found yields -1.
            if (_mesh == null)
            {
                return 0;
            }
            IElement elem = _mesh.GetElement(0, (uint)MeshEntityType.mtetMechanicalBeam2, elemReference, 0, (int)MeshElement.Default);

            if (elem == null)
            {
                return -1;
            }

            return elem.Id;

        }
        /// <summary>
        /// Retrieve the dependent mesh element Id value corresponding to MeshElement id value
        /// </summary>
        /// <param name="elemReference"></param>
        /// <returns></returns>
        public Int32 GetJointElementId(UInt32 elemReference)
        {
            if (_mesh == null)
            {
                return 0;
            }

            // The lookup goes through the independent body mesh up to its assembly. A null at any
            // step returns 0.
            IBodyMesh bodyMesh = _mesh.GetIndependentMesh();
            if (bodyMesh == null)
            {
                return 0;
            }

            IPartMesh partMesh = bodyMesh.Part;
            if (partMesh == null)
            {
                return 0;
            }

            IAssemblyMesh assemMesh = partMesh.Assembly;
            if (assemMesh == null)
            {
                return 0;
            }
            // The id is Element Id which corresponds to N in MeshElement(N)
            IElement elem = assemMesh.GetElement(0, (uint)MeshEntityType.mtetMechanicalSurf1, elemReference, 0, (int)MeshElement.Joint);
            // An element that is not found yields -1, as in GetBodyElementId.
            if (elem == null)
            {
                return -1;
            }
            return elem.Id;
        }

        /// <summary>
        /// Retrieve an element's nodes. This has to be converted soon to
        /// use IElementNodeIter instead but for now, it is written with the array approach.
        /// </summary>
        /// <param name="elemReference"></param>
        /// <returns></returns>
        public UInt32[] GetNodes(uint elemReference)
        {
            if (_mesh == null)
            {
                return null;
            }

            IElement elem = _mesh.GetElement(0, (uint)MeshEntityType.mtetMechanicalBeam2, elemReference, 0, (int)MeshElement.Default);

            // An unknown reference yields null.
            if (elem == null)
            {
                return null;
            }
            INodeCollection melvirenNodes = elem.Nodes;

            UInt32[] retArr = new UInt32[elem.Nodes.Count];

            for (int i = 0; i < melvirenNodes.Count; i++)
            {
                // The node collection is 1-based, so node i+1 goes into array slot i.
                retArr[i] = (UInt32)melvirenNodes[i + 1].Id;
            }

            return retArr;

        }

        /// <summary>
        /// Retrieves the nodes that make up a spring or a joint element
        /// </summary>
        /// <param name="elemId"></param>
        /// <returns> array of node Ids </returns>
        public UInt32[] GetSpringNodes(uint elemId)
        {
            if (_mesh == null)
            {
                return null;
            }

            IBodyMesh bodyMesh = _mesh.GetIndependentMesh();

            if (bodyMesh == null)
            {
                return null;
            }

            IPartMesh partMesh = bodyMesh.Part;

            if (partMesh == null)
            {
                return null;
            }

            IAssemblyMesh assemMesh = partMesh.Assembly;

            if (assemMesh == null)
            {
                return null;
            }
            // The element is looked up by id, with the type and reference arguments set to 0.
            IElement elem = assemMesh.GetElement((int)elemId, 0, 0, 0, (int)MeshElement.Joint);

            if (elem == null)
            {
                return null;
            }

            Melmedex.Common.Interop.MelvirenStdObjects.INodeCollection melvirenNodes = elem.Nodes;

            UInt32[] retArr = new UInt32[elem.Nodes.Count];

            for (int i = 0; i < melvirenNodes.Count; i++)
            {
                retArr[i] = (UInt32)melvirenNodes[i + 1].Id;
            }

            return retArr;
        }

        /// <summary>
        /// Retrieves the nodes of an entire part 
        /// </summary>
        /// <returns></returns>
        public INodeCollection GetNodes()
        {
            if (_mesh == null)
            {
                return null;
            }

            return _mesh.NodesEZ;
        }

        /// <summary>
        /// Retrieves the elements of the part   
        /// </summary>
        /// <returns></returns>
        public IElementCollection GetElements()
        {
            if (_mesh == null)
            {
                return null;
            }

            return _mesh.get_ElementsEZ(-1);
        }

        /// <summary>
        /// Retrieves a particular body's mesh
        /// </summary>
        /// <param name="nBodyId"></param>
        /// <returns></returns>
        public IBodyMesh GetBodyMesh(int nBodyId)
        {
            if (_mesh == null)
            {
                return null;
            }
            return _mesh.GetBody(nBodyId, 0);
        }

        /// <summary>
        /// Gets the MELMEDEX Type of the element from QR
        /// </summary>
        /// <param name="nId">Element Id</param>
        /// <param name="nMelvirenElemType">MELMEDEX element</param>
        /// <param name="nIndex">Index</param>
        /// <returns>True if function succeeds</returns>
        public bool GetElementType(int nId, ref int nMelvirenElemType, int nIndex)
        {
            if (_mesh == null)
            {
                return false;
            }
            IMeshQuery mq = _mesh as IMeshQuery;
            // nIndex is passed by reference, but the caller gets only the updated nMelvirenElemType
            // back. The method returns true whenever a mesh is present, whatever the query did.
            mq.GetElementType(nId, ref nMelvirenElemType, ref nIndex);
            return true;
        }

        /// <summary>
        /// Obtains the total number of conceptual parts read into the server.
        /// </summary>
        /// <returns></returns>
        public int GetNoParts()
        {
            // A mesh that is not set has no parts.
            if (_mesh == null)
            {
                return 0;
            }
            return _mesh.NumParts;
        }
        #endregion Public Methods

        #region Public Properties
        public IAssemblyMesh AssemblyMesh
        {
            get { return _mesh; }
        }

        public String MeshDBName
        {
            get { return _meshDBName; }
            set { _meshDBName = value; }
        }


        #endregion Public Properties
    }
}
