/*
 * Reads a coordinate system from a CAE object. A 3x3 matrix is read row by row, an origin point is
 * read after it, and both are packed into one 12-value array. That array is then copied into
 * separate rotation and origin arrays. The constructor gives identity defaults, so an object that
 * is never read still reports an identity rotation with a zero origin.
 */
using System;


using Melmedex.Common.Interop.CAERepObjects;
using Melmedex.SolverManager;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMCSys : SMObject
    {
        /// <summary>
        /// Packed layout: matrix rows in row-major order at indices 0–8 (Row0 at 0–2, Row1 at 3–5,
        /// Row2 at 6–8) and the origin at 9–11.
        /// </summary>
        double[] _rot = new double[12];
        double[] _origin = new double[3];
        double[] _rotation = new double[9];


        public SMCSys(SMCAERep caerep, Melmedex.Common.Interop.CAERepObjects.ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            // Indices 0, 4 and 8 are the diagonal of a row-major 3x3, so this makes the identity
            // matrix.
            _rot[0] = _rot[4] = _rot[8] = 1;
            _rotation[0] = _rotation[4] = _rotation[8] = 1;
        }

        override public int Read(Melmedex.Common.Interop.CAERepObjects.ICAEObject obj)
        {
            // One scratch buffer serves all three rows and the point; CopyTo copies its elements
            // into _rot, so refilling it does not disturb values already stored.
            double[] v = new double[3];

            base.Read(obj);

            ICAEObject matrixObj = obj.getChild("Matrix3X3", "Matrix3X3");
            GetValue(matrixObj, "Row0", ref v);
            v.CopyTo(_rot, 0);
            GetValue(matrixObj, "Row1", ref v);
            v.CopyTo(_rot, 3);
            GetValue(matrixObj, "Row2", ref v);
            v.CopyTo(_rot, 6);
            ICAEObject pointObj = obj.getChild("DSGePoint3d", "DSGePoint3d");
            GetValue(pointObj, "Coordinates", ref v);
            v.CopyTo(_rot, 9);
            // The origin is the last three packed values, the point coordinates.
            _origin[0] = _rot[0 + 9];
            _origin[1] = _rot[1 + 9];
            _origin[2] = _rot[2 + 9];

            // The rotation is the first nine packed values, kept in the same row-major order.
            _rotation[0] = _rot[0];
            _rotation[1] = _rot[1];
            _rotation[2] = _rot[2];
            _rotation[3] = _rot[3];
            _rotation[4] = _rot[4];
            _rotation[5] = _rot[5];
            _rotation[6] = _rot[6];
            _rotation[7] = _rot[7];
            _rotation[8] = _rot[8];
            return 0;
        }

        public override void Dump()
        {
            foreach (double d in _rot)
            {

            }
        }
        /// <summary>
        /// Each property returns the internal array itself, so a caller writing into it changes
        /// this object's state.
        /// </summary>
        public double[] Rotation { get { return _rotation; } }
        public double[] Origin { get { return _origin; } }
        public double[] Mat { get { return _rot; } }


    }
}
