using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;


namespace Melmedex.SolverManager.ServerLib
{
    public class SMPointMass : SMObject
    {

        private uint partId;
        private SMCSys coordinateSystem;
        private double mass;
        private double[] location;
        private double[] principalMassMoments;


        public SMPointMass(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            mass = 0.0;
            principalMassMoments = new double[3];
            location = new double[3];
        }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);

            GetValue<double>(obj, "Mass", ref mass);

            string[] scName = new string[1];
            GetValue<string>(obj, "Scoping", ref scName);

            ICAEScoping sc = RefMgr.Scope(scName[0]);
            IMelvirenEnumerator en = (sc as IMelvirenEnumerable).GetEnumerator();
            en.MoveNext();

            ICAEReference newRef = (ICAEReference)(en.Current as ICAEReference);
            this.partId = (uint)newRef.PartId;

            ICAEObject locObj = obj.getChild("DSGePoint3d", "Location");

            GetValue<double>(locObj, "Coordinates", ref location);

            ICAEObject MOIObj = obj.getChild("MassMomentOfInertia", "MassMomentOfInertia");

            GetValue<double>(MOIObj, "Ixx", ref principalMassMoments[0]);
            GetValue<double>(MOIObj, "Iyy", ref principalMassMoments[1]);
            GetValue<double>(MOIObj, "Izz", ref principalMassMoments[2]);

            uint _csysId = 0;
            GetValue<uint>(obj, "RefCoordSysId", ref _csysId);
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
            get { return partId; }
        }
        public double[] Location
        {
            get { return location; }
        }

        public double Mass
        {
            get { return mass; }
        }

        public double[] PrincipalMassMoments
        {
            get { return principalMassMoments; }
        }

        public SMCSys CoordinateSystem
        {
            get { return coordinateSystem; }
        }

    }
}
