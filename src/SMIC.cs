/*
 * Reads an initial condition on top of the boundary-condition base. It resolves an optional
 * reference coordinate system, first by id from CAERep.CoordinateSystems and, failing that, by
 * reading a new SMCSys from the database. It then stores the vector's constant components with
 * their signs flipped.
 */
using System;
using Melmedex.Common.Interop.CAERepObjects;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMIC : SMBC
    {
        SMCSys coordinateSystem;

        String _name = "";
        double[] _value = new double[3];
        public SMIC(SMCAERep caerep, Melmedex.Common.Interop.CAERepObjects.ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {

        }

        override public int Read(Melmedex.Common.Interop.CAERepObjects.ICAEObject obj)
        {
            base.Read(obj);
            uint csysId = 0;
            GetValue(obj, "RefCoordSysId", ref csysId);
            // An id of 0 means no reference system, and CoordinateSystem then stays null.
            if (csysId != 0)
            {
                if (CAERep.CoordinateSystems.ContainsKey(csysId))
                {
                    // The system already held by CAERep is shared rather than copied.
                    coordinateSystem = CAERep.CoordinateSystems[csysId];
                }
                else
                {
                    ICAEDatabase db = obj.getDatabase();
                    ICAEFactory f = db.getFactory();
                    // The identity built here looks the system up by type and id; if nothing is
                    // found, coordinateSystem stays null.
                    ICAEIdentity ident = f.createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", csysId);
                    ICAEObject caesys = obj.getObjectById(ident);
                    if (caesys != null)
                    {
                        // The newly read system is held only by this object; it is not added to
                        // CAERep.CoordinateSystems.
                        coordinateSystem = new SMCSys(CAERep, RefMgr);
                        coordinateSystem.Read(caesys);
                    }

                }
            }
            // The value is the constant components of the vector BC, with the sign flipped; a
            // component that is not constant gives zero.
            ICAEBCVector vector = obj as ICAEBCVector;
            if (vector != null)
            {
                GetValue(vector.getComponentX() as ICAEObject, "Constant", ref _value[0]);
                GetValue(vector.getComponentY() as ICAEObject, "Constant", ref _value[1]);
                GetValue(vector.getComponentZ() as ICAEObject, "Constant", ref _value[2]);
            }
            // For example, constant components (5, 0, -2) are stored as (-5, 0, 2).
            _value[0] = -_value[0];
            _value[1] = -_value[1];
            _value[2] = -_value[2];
            return 0;
        }

        public double[] Value { get { return _value; } }
        public SMCSys CoordinateSystem { get { return coordinateSystem; } }

    }


}
