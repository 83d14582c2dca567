/*
 * Reads a condensed-part definition: the solution name, an optional solver files directory, and a
 * list of part ids. The directory comes from an AnalysisSettings XML document attached to the
 * object. The part ids come from resolving the first scoping reference through the reference
 * manager. Read must run before the properties hold anything beyond their defaults.
 */
using System;
using System.Collections.Generic;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;
using System.Xml;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMCondensedPart : SMObject
    {
        /// <summary>
        /// Reference ids read from Scoping; only the first one is resolved.
        /// </summary>
        int[] refs;
        private List<uint> _partIds;
        private string _solutionName = "";
        private String _solverFilesDirectory = "";

        public SMCondensedPart(SMCAERep caerep, Melmedex.Common.Interop.CAERepObjects.ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {

        }

        override public int Read(Melmedex.Common.Interop.CAERepObjects.ICAEObject obj)
        {
            base.Read(obj);

            GetValue(obj, "SolutionName", ref _solutionName);
            if (obj.hasExternalObject("AnalysisSettings"))
            {
                var extAnalysisObj = obj.getExternalObject("AnalysisSettings");
                var doc = new XmlDocument();
                doc.LoadXml(extAnalysisObj.XML);
                // Only the first matching SolverFileControls node is used; with no match, the
                // directory keeps its empty default.
                var solverFileControlsNodes = doc.SelectNodes("/AnalysisSettings/CondensePartSettings/SolverFileControls");
                if (solverFileControlsNodes.Count > 0)
                {
                    var solverFileControlsNode = solverFileControlsNodes[0];
                    _solverFilesDirectory = solverFileControlsNode["SolverFilesDirectory"].InnerText;
                }

            }
            GetValue(obj, "Scoping", ref refs);
            // The first reference id is turned into a string to name the scope; the as cast yields
            // null when the scope is not enumerable.
            IMelvirenEnumerable ids = (refs != null && refs.Length > 0) ? RefMgr.Scope(refs[0].ToString()) as IMelvirenEnumerable : null;
            // Without a scoping reference, or if the scope does not resolve to an enumerable,
            // PartIds stays null rather than empty, so callers must check for null.
            if (ids != null)
            {
                IMelvirenEnumerator en = ids.GetEnumerator();
                // A new list is built on each Read, replacing any earlier one.
                _partIds = new List<uint>();
                while (en.MoveNext())
                {
                    ICAEReference reference =
                            en.Current as ICAEReference;
                    // Each enumerated item is taken as an ICAEReference and its PartId is narrowed
                    // to uint.
                    _partIds.Add((uint)reference.PartId);
                }
            }
            return 0;

        }
        public String SolutionName { get { return _solutionName; } }
        public String SolverFilesDirectory { get { return _solverFilesDirectory; } }
        public List<uint> PartIds { get { return _partIds; } }
    }

}
