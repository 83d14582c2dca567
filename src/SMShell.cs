/*
 * Reads a shell body by running the base SMBody read first, then fetching Thickness from the CAE
 * object into a read-only value, and returns 0.
 */
using Melmedex.Common.Interop.CAERepObjects;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMShell : SMBody
    {
        public SMShell(SMCAERep caerep, ICAEReferenceManager mgr) : base(caerep,mgr) { }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);
            GetValue(obj, "Thickness", ref _thickness);
            return 0;
        }

        public double Thickness           { get { return _thickness; } }

        private double        _thickness;

    }
}
