/*
 * Holds a beam cross-section's area, the second moments Iyy, Iyz and Izz, and a source name, all
 * read from a CAE object. Read runs the base read first, then copies each named property into its
 * field. The getters only expose those fields, so they keep their defaults until Read is called.
 */
using Melmedex.Common.Interop.CAERepObjects;


namespace Melmedex.SolverManager.ServerLib
{
    public class SMBeamCrossSection : SMObject
    {
        private double _Area;
        private double _Iyy;
        private double _Iyz;
        private double _Izz;
        private string _sourceName;

        public SMBeamCrossSection(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }

        public override int Read(ICAEObject beamCrossSectionObject)
        {
            base.Read(beamCrossSectionObject);

            // Each value is fetched by its property name; Read returns 0 on every path shown.
            GetValue<double>(beamCrossSectionObject, "Area", ref _Area);
            GetValue<double>(beamCrossSectionObject, "Iyy", ref _Iyy);
            GetValue<double>(beamCrossSectionObject, "Iyz", ref _Iyz);
            GetValue<double>(beamCrossSectionObject, "Izz", ref _Izz);
            GetValue<string>(beamCrossSectionObject, "SourceName", ref _sourceName);
            return 0;
        }

        public double Area
        {
            get { return _Area; }
        }
        public double Iyy
        {
            get { return _Iyy; }
        }
        public double Iyz
        {
            get { return _Iyz; }
        }
        public double Izz
        {
            get { return _Izz; }
        }
        public string SourceName
        {
            get { return _sourceName; }
        }
    }
}
