/*
 * Reads a point load boundary condition: its part, location, coordinate system and a follower-load
 * flag. The steps match the point driver reader. The part id comes from the first scoping
 * reference and the location from the Coordinates of the Location point child. The coordinate
 * system comes from the CAERep cache or is read from the database, and the FollowerLoad flag is
 * read last. Unlike the driver, it does not keep the coordinate system id.
 */
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;
namespace Melmedex.SolverManager.ServerLib
{
    public class SMPointLoad : SMBC
    {

        private uint partId;
        private SMCSys coordinateSystem;
        private double[] location;
        private bool followerLoad;

        public SMPointLoad(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            // Allocated up front, so Location returns three zeros before Read runs.
            location = new double[3];
        }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);
            // One-element array for GetValue; only index 0, the scoping name, is used.
            string[] scName = new string[1];
            GetValue<string>(obj, "Scoping", ref scName);

            ICAEScoping sc = RefMgr.Scope(scName[0]);
            IMelvirenEnumerator en = (sc as IMelvirenEnumerable).GetEnumerator();
            // Only the first reference of the scoping supplies the part id.
            en.MoveNext();

            ICAEReference newRef = en.Current as ICAEReference;
            this.partId = (uint)newRef.PartId;

            ICAEObject locObj = obj.getChild("DSGePoint3d", "Location");

            GetValue<double>(locObj, "Coordinates", ref location);

            uint csysId = 0;
            GetValue<uint>(obj, "RefCoordSysId", ref csysId);
            // A cached system is shared. Otherwise a new SMCSys is read from the database object
            // with this id, or the field stays null if there is no such object.
            if (CAERep.CoordinateSystems.ContainsKey(csysId ))
            {
                coordinateSystem = CAERep.CoordinateSystems[csysId];
            }
            else
            {
                ICAEDatabase db = obj.getDatabase();
                ICAEFactory factory = db.getFactory();
                ICAEIdentity identity = factory.createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", csysId);
                ICAEObject retObj = obj.getObjectById(identity);
                if (retObj != null)
                {
                    coordinateSystem = new SMCSys(CAERep, RefMgr);
                    coordinateSystem.Read(retObj);
                }
            }

            // Read last and independent of the lookups above.
            GetValue<bool>(obj, "FollowerLoad", ref followerLoad);

            return 0;
        }

        public uint PartId
        {
            get { return this.partId; }
        }

        public double[] Location
        {
            get { return this.location; }
        }

        public SMCSys CoordinateSystem
        {
            get { return this.coordinateSystem; }
        }

        public bool FollowerLoad
        {
            get { return this.followerLoad; }
        }
    }
}
