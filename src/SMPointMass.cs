/*
 * Reads a point mass: its mass, the part it is attached to, its location, three principal moments
 * of inertia and a reference coordinate system. Read takes them in that order. It resolves the
 * part from the first reference in the named scoping, and the coordinate system from the CAERep
 * cache or the database, as the point load and point driver readers do. The constructor sets zero
 * defaults, so the getters return zeros until Read runs.
 */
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
            // Mass starts at 0, and both arrays start as three zeros.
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

            // The scoping name is resolved through the reference manager, and the first reference
            // gives the part id.
            ICAEScoping sc = RefMgr.Scope(scName[0]);
            IMelvirenEnumerator en = (sc as IMelvirenEnumerable).GetEnumerator();
            en.MoveNext();

            ICAEReference newRef = en.Current as ICAEReference;
            this.partId = (uint)newRef.PartId;

            ICAEObject locObj = obj.getChild("DSGePoint3d", "Location");

            GetValue<double>(locObj, "Coordinates", ref location);

            // Unlike in SMPart, this child is used without a null check, so Read expects it to
            // exist.
            ICAEObject moiObj = obj.getChild("MassMomentOfInertia", "MassMomentOfInertia");

            // Ixx, Iyy and Izz go to indices 0, 1 and 2 of principalMassMoments.
            GetValue<double>(moiObj, "Ixx", ref principalMassMoments[0]);
            GetValue<double>(moiObj, "Iyy", ref principalMassMoments[1]);
            GetValue<double>(moiObj, "Izz", ref principalMassMoments[2]);

            uint csysId = 0;
            GetValue<uint>(obj, "RefCoordSysId", ref csysId);
            // csysId starts at 0; any id, 0 included, is looked up in the cache first and then in
            // the database.
            if (CAERep.CoordinateSystems.ContainsKey(csysId))
            {
                coordinateSystem = CAERep.CoordinateSystems[csysId];
            }
            else
            {
                ICAEDatabase db = obj.getDatabase();
                ICAEFactory factory = db.getFactory();
                ICAEIdentity identity = factory.createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", csysId);
                ICAEObject retObj = obj.getObjectById(identity);
                // With no database object for this id, CoordinateSystem returns null.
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
