/*
 * Reads a spring-damper connection: damping, and longitudinal stiffness either as one value or as
 * a force-displacement table. It also reads the torsional values, the preload, the spring type and
 * behavior, and the two ends. Each end is given both as a remote point id and as a scoping id.
 * Point ids are resolved through the CAERep RemotePoints dictionary, and scoping ids are turned
 * into part ids through the reference manager. Read returns -1 only when a nonlinear stiffness
 * table exists but has no displacements or no forces.
 */
using System;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;

namespace Melmedex.SolverManager.ServerLib
{
    public class SMSpringDamper : SMObject
    {
        private uint _mobilePointId;
        private uint _referencePointId;
        private double _longitudinalStiffness;
        private double _longitudinalDamping;
        private double _rotationalStiffness;
        private double _rotationalDamping;
        private double _preloadLength;
        private double _preloadTorque;
        private double _preloadRotation;
        private double _preloadLoad;
        private string _preloadType;
        private string _springType;
        private uint _referencePartId;
        private uint _mobilePartId;
        private int[] _scopingIds;
        private SMPoint _refPoint;
        private SMPoint _mobilePoint;
        private uint _meshRefId;
        private double _initialCondition;
        private string _springBehavior;
        private double[] _Displacements;
        private double[] _Forces;
        /// <summary>
        /// True when stiffness comes from the NonlinearStiffness table instead of the
        /// LongitudinalStiffness property.
        /// </summary>
        private bool _bHasNonLinearStiffness;

        public SMSpringDamper(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);

            GetValue<double>(obj, "LongitudinalDamping", ref _longitudinalDamping);
            // Reset before the branch, so a spring using the table reports 0 as its scalar
            // stiffness.
            _longitudinalStiffness = 0.0;
            // The scalar property takes precedence when present; the table is only looked at when
            // it is missing.
            if (HasProperty(obj, "LongitudinalStiffness"))
            {
                _bHasNonLinearStiffness = false;
                GetValue<double>(obj, "LongitudinalStiffness", ref _longitudinalStiffness);
            }
            else
            {
                // With neither the property nor the table, stiffness stays 0 and the nonlinear
                // flag keeps its earlier value, false on a new object.
                ICAEObject nlstiffnessObject = obj.getChild("Table", "NonlinearStiffness");
                if (nlstiffnessObject != null)
                {
                    _bHasNonLinearStiffness = true;
                    // Reads the same table child again and makes Read fail when either array is
                    // empty.
                    int nRetVal = ReadForceDisplacementCurve(obj);
                    if (nRetVal != 0)
                        return -1;
                }
            }

            GetValue<double>(obj, "TorsionalStiffness", ref _rotationalStiffness);
            GetValue<double>(obj, "TorsionalDamping", ref _rotationalDamping);
            GetValue<uint>(obj, "MobileMelvirenPoint", ref _mobilePointId);
            GetValue<uint>(obj, "ReferenceMelvirenPoint", ref _referencePointId);
            GetValue<string>(obj, "PreloadType", ref _preloadType);
            GetValue<string>(obj, "Type", ref _springType);
            // At least two ids are expected: index 0 for the reference side and index 1 for the
            // mobile side.
            GetValue<int>(obj, "Scoping", ref _scopingIds);
            GetValue<uint>(obj, "MeshReferenceId", ref _meshRefId);
            // Only the preload matching PreloadType is read and copied into _initialCondition. For
            // example, type "Torque" with PreloadTorque 12.5 gives InitialCondition 12.5 and
            // leaves the other preload fields unchanged. Any other type leaves InitialCondition as
            // it was.
            if (this._preloadType == "Length")
            {
                this.GetValue<double>(obj, "PreloadLength", ref _preloadLength);
                this._initialCondition = this._preloadLength;
            }
            else if (this._preloadType == "Torque")
            {
                this.GetValue<double>(obj, "PreloadTorque", ref _preloadTorque);
                this._initialCondition = this._preloadTorque;
            }
            else if (this._preloadType == "Rotation")
            {
                this.GetValue<double>(obj, "PreloadRotation", ref _preloadRotation);
                this._initialCondition = this._preloadRotation;
            }
            else if (this._preloadType == "Load")
            {
                this.GetValue<double>(obj, "PreloadLoad", ref _preloadLoad);
                this._initialCondition = this._preloadLoad;
            }

            // Point id 0 means no remote point and gives an empty SMPoint; a nonzero id is taken
            // from RemotePoints, which must already contain that key.
            if (this._referencePointId == 0)
            {
                this._refPoint = new SMPoint(this.CAERep, base.RefMgr);
            }
            else
            {
                this._refPoint = this.CAERep.RemotePoints[this._referencePointId];
            }
            if (this._mobilePointId == 0)
            {
                this._mobilePoint = new SMPoint(this.CAERep, base.RefMgr);
            }
            else
            {
                this._mobilePoint = this.CAERep.RemotePoints[this._mobilePointId];
            }

            // The scoping id is looked up by its string form; a result that is not enumerable is
            // skipped, leaving the part id unchanged.
            IMelvirenEnumerable en = RefMgr.Scope(this._scopingIds[0].ToString()) as IMelvirenEnumerable;
            IMelvirenEnumerator enu;
            ICAEReference newRef;

            if (en != null)
            {
                enu = en.GetEnumerator();
                // Walks every reference and keeps the last one's part id, so references to parts 4
                // and then 7 give 7.
                while (enu.MoveNext())
                {
                    newRef = (enu.Current as ICAEReference);
                    this._referencePartId = (uint)newRef.PartId;
                }
            }

            // Same lookup for the mobile side, using the second scoping id.
            en = RefMgr.Scope(this._scopingIds[1].ToString()) as IMelvirenEnumerable;
            if (en != null)
            {
                enu = en.GetEnumerator();
                while (enu.MoveNext())
                {
                    newRef = (enu.Current as ICAEReference);
                    this._mobilePartId = (uint)newRef.PartId;
                }
            }

            // SpringBehavior is read only for "Longitudinal" springs; for other types it stays
            // null.
            if (this._springType == "Longitudinal")
            {
                GetValue<string>(obj, "SpringBehavior", ref _springBehavior);
            }

            return 0;
        }

        public uint MeshReferenceId
        {
            get
            {
                return this._meshRefId;
            }
        }

        public SMPoint MobilePoint
        {
            get
            {
                return this._mobilePoint;
            }
        }

        public SMPoint ReferencePoint
        {
            get
            {
                return this._refPoint;
            }
        }

        public string SpringType
        {
            get
            {
                return this._springType;
            }
        }

        public string PreloadType
        {
            get
            {
                return this._preloadType;
            }
        }

        /// <summary>
        /// Returns the scalar stiffness, which is 0 when the spring uses the nonlinear table.
        /// </summary>
        public double LongitudanalStiffness
        {
            get
            {
                return this._longitudinalStiffness;
            }
        }

        public double LongitudinalDamping
        {
            get
            {
                return this._longitudinalDamping;
            }
        }

        public double RotationalStiffness
        {
            get
            {
                return this._rotationalStiffness;
            }
        }

        public double RotationalDamping
        {
            get
            {
                return this._rotationalDamping;
            }
        }

        public uint ReferencePartId
        {
            get
            {
                return this._referencePartId;
            }
        }

        public uint MobilePartId
        {
            get
            {
                return this._mobilePartId;
            }
        }

        public double PreloadLength
        {
            get
            {
                return this._preloadLength;
            }
        }

        public double PreloadTorque
        {
            get
            {
                return this._preloadTorque;
            }
        }

        public double PreloadRotation
        {
            get
            {
                return this._preloadRotation;
            }
        }

        /// <summary>
        /// Holds the value of whichever preload matched PreloadType.
        /// </summary>
        public double InitialCondition
        {
            get
            {
                return this._initialCondition;
            }
        }

        public string SpringBehavior
        {
            get
            {
                return this._springBehavior;
            }
        }

        /// <summary>
        /// Public and callable on its own; it fetches the NonlinearStiffness child again and
        /// expects it to exist.
        /// </summary>
        public int ReadForceDisplacementCurve(ICAEObject obj)
        {
            ICAEObject nlstiffnessObject = obj.getChild("Table", "NonlinearStiffness");
            this.GetValue<double>(nlstiffnessObject, "Displacement", ref this._Displacements);
            this.GetValue<double>(nlstiffnessObject, "Values", ref this._Forces);
            // Either array being empty gives -1; the two lengths are not compared with each other.
            if ((this._Displacements.Length == 0) || (this._Forces.Length == 0))
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public double[] Displacements
        {
            get
            {
                return this._Displacements;
            }
            // The internal setter lets other code in this assembly replace the table arrays after
            // Read.
            internal set
            {
                this._Displacements = value;
            }
        }

        public double[] Forces
        {
            get
            {
                return this._Forces;
            }
            internal set
            {
                this._Forces = value;
            }
        }
    }
}
