/*
 * Holds a nonlinear force–displacement curve in public fields: a displacement direction, a force
 * direction, and displacement and force arrays. Both directions start at -1 and _IsSet starts
 * false, until SetTerm supplies the directions.
 */
using System;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMNonLinearForceDisplacementCurve
    {
        public Int32 _DisplacemntDirection;
        public Int32 _ForceDirection;
        public Double[] _Displacements;
        public Double[] _Forces;
        bool _IsSet;

        public SMNonLinearForceDisplacementCurve()
        {
            _DisplacemntDirection = -1;
            _ForceDirection = -1;
            _Displacements = null;
            _Forces = null;
            _IsSet = false;
        }
        /// <summary>
        /// Sets both directions and marks the curve as set; the arrays are left untouched.
        /// </summary>
        public void SetTerm(Int32 DispDir, Int32 ForceDir)
        {
            _DisplacemntDirection = DispDir;
            _ForceDirection = ForceDir;
            _IsSet = true;
        }
    }
}
