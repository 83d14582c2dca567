/*
 * Reads a remote point from a CAE object: its scoping ids, location, degree-of-freedom mask,
 * referenced part ids and reference coordinate system. The coordinate system is resolved in one of
 * three ways. Id 0 gives a fresh default SMCSys, an id already in the CAERep cache shares that
 * instance, and any other id is fetched from the object's database and read into a new SMCSys.
 */
using Melmedex.Common.Interop.CAERepObjects;


namespace Melmedex.SolverManager.ServerLib
{
    public class SMPoint : SMObject
    {
        private int[] _scoping;
        private double[] _origin = new double[3];
        private SMCSys _csys;
        private uint _dofMask;
        private uint[] _refs;
        private uint _csysId;

        public SMPoint(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);
            GetValue<int>(obj, "Scoping", ref _scoping);
            GetValue<double>(obj, "Location", ref _origin);
            GetValue<uint>(obj, "RefCoordSysId", ref _csysId);
            GetValue<uint>(obj, "DOFMask", ref _dofMask);
            GetValue<uint>(obj, "PartIds", ref _refs);
            // Id 0 means no reference system and gets a default SMCSys without any lookup.
            if (_csysId == 0)
            {
                _csys = new SMCSys(CAERep, RefMgr);
            }
            else if (CAERep.CoordinateSystems.ContainsKey(_csysId))
            {
                // The cached instance is shared, so it is the same object other readers hold for
                // this id.
                _csys = CAERep.CoordinateSystems[_csysId];
            }
            else
            {
                // A system that is not read yet is read here from the database, as SMIC does.
                ICAEIdentity ident = obj.getDatabase().getFactory().createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", _csysId);
                ICAEObject caesys = obj.getObjectById(ident);
                // If the database has no system with this id, _csys stays null and
                // CoordinateSystem returns null.
                if (caesys != null)
                {
                    _csys = new SMCSys(CAERep, RefMgr);
                    _csys.Read(caesys);
                }
            }
            return 0;
        }

        public int[] Scoping
        {
            get { return _scoping; }
        }

        public uint CSysId
        {
            get { return _csysId; }
        }

        public double[] Origin
        {
            get { return _origin; }
        }

        public SMCSys CoordinateSystem
        {
            get { return this._csys; }
        }

        public uint[] Reference
        {
            get { return this._refs; }
        }
    }
}
