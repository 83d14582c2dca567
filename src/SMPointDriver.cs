using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;
namespace Melmedex.SolverManager.ServerLib
{
    public class SMPointDriver : SMBC
    {
        private uint partId;
        private uint coordinateSystemId;
        private double[] location;
        /// Coordinate System
        private SMCSys coordinateSystem;

        public SMPointDriver(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            location = new double[3];
        }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);
            string[] scName = new string[1];
            GetValue<string>(obj, "Scoping", ref scName);
            ICAEScoping sc = RefMgr.Scope(scName[0]);
            IMelvirenEnumerator en = (sc as IMelvirenEnumerable).GetEnumerator();
            en.MoveNext();
            ICAEReference newRef = (ICAEReference)(en.Current as ICAEReference);
            this.partId = (uint)newRef.PartId;

            ICAEObject locObj = obj.getChild("DSGePoint3d", "Location");
            GetValue<double>(locObj, "Coordinates", ref location);

            uint _csysId = 0;
            GetValue<uint>(obj, "RefCoordSysId", ref _csysId);
            this.coordinateSystemId = _csysId;
            if (CAERep.CoordinateSystems.ContainsKey(_csysId))
            {
                coordinateSystem = CAERep.CoordinateSystems[_csysId];
            }
            else
            {
                ICAEDatabase CAEDatabase = obj.getDatabase();
                ICAEFactory CAEFactory = CAEDatabase.getFactory();
                ICAEIdentity identify = CAEFactory.createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", _csysId);
                ICAEObject retObj = obj.getObjectById(identify);
                if (retObj != null)
                {
                    coordinateSystem = new SMCSys(CAERep, RefMgr);
                    coordinateSystem.Read(retObj);
                }
            }

            return 0;
        }

        public uint PartId
        {
            get { return this.partId; }
        }

        public SMCSys CoordinateSystem
        {
            get { return this.coordinateSystem; }
        }
        
        public double[] Location
        {
            get { return this.location; }
        }
    }
}
