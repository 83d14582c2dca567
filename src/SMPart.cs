/*
 * Gathers one part's data for the solver from a CAE object: part id, mass, bounding-box diagonal,
 * principal moments, local frame, a 3x4 world transform and the list of bodies. Read fills these
 * in a fixed order. It takes the coordinate system from the shared CAERep cache when one is known
 * and reads it otherwise, then converts the transform's translation into the solver's length unit.
 * The query methods afterwards scan the bodies to classify the part by geometry type and stiffness
 * behavior.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;
using Melmedex.Common.Interop.DSPartMgr;



namespace Melmedex.SolverManager.ServerLib
{
    public class SMPart : SMObject
    {
        /// <summary>
        /// Set to a fresh SMCSys in Read, then replaced by the cached system when the inertia child
        /// points to one already known.
        /// </summary>
        private SMCSys _csys;

        private double _mass;
        private double _size;

        private uint _bodyId;
        private uint _gId;

        private List<SMBody> _bodies = new List<SMBody>();

        /// <summary>
        /// Copied from the frame's Origin, so the centroid is the origin of the part frame.
        /// </summary>
        private double[] _centroid = new double[3];
        private double[] _principalMassMoments = new double[3];
        /// <summary>
        /// Nine values copied in order from the frame's Rotation array.
        /// </summary>
        private double[] _principalMomentAxes = new double[9];
        private string _materialName = "";
        /// <summary>
        /// Entries 0 to 8 hold the 3x3 rotation row by row, and entries 9 to 11 hold the
        /// translation converted into solver length units.
        /// </summary>
        private double[] _worldXform = new double[12];
        public SMPart(SMCAERep caerep, ICAEReferenceManager  mgr)
            : base(caerep, mgr)
        {
        }

        public override int Read(ICAEObject obj)
        {
            base.Read(obj);
            ICAEPropertyValue gidVal = obj.getProperty("PartId");
            // The PartId value is both kept as gId and used below to fetch the part from the part
            // manager.
            _gId = Convert.ToUInt32(gidVal.Value);

            // Default frame used when the inertia child or its coordinate-system child is absent;
            // its Rotation and Origin are still copied below.
            _csys = new SMCSys(CAERep, RefMgr);


            GetValue<double>(obj, "Mass", ref _mass);
            ICAEObject child = obj.getChild("BodyAttributes", "BodyAttributes");

            // With no BodyAttributes child, _size is not touched and stays 0 on a new object.
            if (child != null)
                GetValue<double>(child, "BoundingBoxDiagonal", ref _size);

            child = obj.getChild("MassMomentOfInertia", "MassMomentOfInertia");
            if (child != null)
            {
                GetValue<double>(child, "Ixx", ref _principalMassMoments[0]);
                GetValue<double>(child, "Iyy", ref _principalMassMoments[1]);
                GetValue<double>(child, "Izz", ref _principalMassMoments[2]);

                ICAEObject csysChild = child.getChild("CoordinateSystemRep", "CoordinateSystemRep");
                if(csysChild != null)
                {
                    // A system already in the CAERep dictionary is shared by reference instead of
                    // being read again.
                    if (CAERep.CoordinateSystems.ContainsKey(csysChild.Id))
                    {
                        this._csys = CAERep.CoordinateSystems[csysChild.Id];
                    }
                    else
                        this._csys.Read(csysChild);
                }
            }
            // Runs on every path, so a part without inertia data still takes the rotation and
            // origin of the default frame.
            for (int i = 0; i < 9; i++)
            {
                _principalMomentAxes[i] = _csys.Rotation[i];
            }

            for (int i = 0; i < 3; i++)
            {
                _centroid[i] = _csys.Origin[i];
            }

            IPmPart gpart = CAERep.PartMgr.get_PartById(_gId);

            string sysUnitName;
            ICAERepUnitSystemAdaptorDS unitAdaptor = new CAERepUnitSystemAdaptorDS();
            // Looks up the name of the length unit in the solver's unit system, which is the
            // target of the conversion below.
            unitAdaptor.getUnits((int)enumCAERepCategories.kePhysicsCategoryLength, Convert.ToInt32(CAERep.SolverControls.UnitSystem), out sysUnitName);

            IMelvirenTransform aTransform = gpart.Transform;
            // Row 0 of the transform goes to entries 0 to 2, row 1 to entries 3 to 5 and row 2 to
            // entries 6 to 8.
            this._worldXform[0] = aTransform.get_At(0, 0);
            this._worldXform[1] = aTransform.get_At(0, 1);
            this._worldXform[2] = aTransform.get_At(0, 2);
            this._worldXform[3] = aTransform.get_At(1, 0);
            this._worldXform[4] = aTransform.get_At(1, 1);
            this._worldXform[5] = aTransform.get_At(1, 2);
            this._worldXform[6] = aTransform.get_At(2, 0);
            this._worldXform[7] = aTransform.get_At(2, 1);
            this._worldXform[8] = aTransform.get_At(2, 2);
            // Column 3 is the translation; its rows 0, 1 and 2 go to entries 9, 10 and 11.
            this._worldXform[9] = aTransform.get_At(0, 3);
            this._worldXform[10] = aTransform.get_At(1, 3);
            this._worldXform[11] = aTransform.get_At(2, 3);
            CAERepUnits units = new CAERepUnits();
            // Only entries 9 to 11 are converted from geometry units to the solver unit, since the
            // rotation entries carry no length.
            for (int i = 9; i < 12; i++)
                units.Convert(this._worldXform[i], CAERep.Geometry.Units, sysUnitName, "Length", ref this._worldXform[i]);

            ICAEVector bodyAttrVec = obj.getChildrenByType("BodyAttributes");
            // The vector is indexed from 1 up to Count inclusive.
            for (uint i = 1; i <= bodyAttrVec.Count; i++)
            {
                ICAEObject body = (ICAEObject)bodyAttrVec[i];
                SMBody nBody;
                ICAEPropertyValue prop = body.getProperty("Thickness");
                // A body with a Thickness property becomes an SMShell; any other body becomes a
                // plain SMBody.
                if (prop != null)
                {
                    nBody = new SMShell(CAERep, RefMgr);
                }
                else
                {
                    nBody = new SMBody(CAERep, RefMgr);
                }
                nBody.Read(body);
                // The list is not cleared in Read, so each call appends its bodies to those
                // already held.
                _bodies.Add(nBody);
            }

            return 0;
        }

        public bool IsMixedDim()
        {
            bool bRes = false;
            // Every body is compared with the first one. A single body gives false, and an empty
            // list makes _bodies[0] throw.
            string geomType = _bodies[0].GeometryType;
            for (int i = 1; i < _bodies.Count; i++)
            {
                string otherGeomType = _bodies[i].GeometryType;
                if (otherGeomType != geomType)
                {
                    bRes = true;
                    break;
                }
            }
            return bRes;
        }

        public bool HasWires()
        {
            bool bRes = false;
            foreach (SMBody body in _bodies)
            {
                string geomType = body.GeometryType;
                // Returns true as soon as any body has the geometry type "Wire".
                if (geomType == "Wire")
                {
                    bRes = true;
                    break;
                }
            }
            return bRes;
        }

        public bool IsFlexible()
        {
            bool bRes = false;
            foreach (SMBody body in _bodies)
            {
                string stiffBehav = body.StiffnessBehavior;
                // Returns true when at least one body is "Deformable".
                if (stiffBehav == "Deformable")
                {
                    bRes = true;
                    break;
                }
            }
            return bRes;
        }

        public bool IsRigid()
        {
            bool bRes = false;
            foreach (SMBody body in _bodies)
            {
                string stiffBehav = body.StiffnessBehavior;
                // Returns true when at least one body is "Rigid", so a part with both kinds of
                // body reports true from IsFlexible and IsRigid alike.
                if (stiffBehav == "Rigid")
                {
                    bRes = true;
                    break;
                }
            }
            return bRes;
        }

        public double Mass
        {
            get { return _mass; }
        }
        public double Size
        {
            get { return _size; }
        }
        public double[] Centroid
        {
            // The array field itself is returned, so changes made by a caller alter this part's
            // state.
            get { return _centroid; }
        }

        public double[] PrincipalMassMoments
        {
            get { return _principalMassMoments; }
        }

        public double[] PrincipalMomentAxes
        {
            get { return _principalMomentAxes; }
        }

        public SMCSys Xform
        {
            get { return this._csys; }
        }

        public double[] WorldXform
        {
            get { return this._worldXform; }
        }
        public uint gId
        {
            get { return this._gId; }
        }
        public ReadOnlyCollection<SMBody> Bodies
        {
            // AsReadOnly wraps the live list, so bodies appended later show through the returned
            // collection.
            get { return this._bodies.AsReadOnly(); }
        }
    }
}
