#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Melmedex.Common.Interop.MelvirenCoreObjects;
using Melmedex.Common.Interop.CAERepObjects;

#endregion Using directives

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// This class reads and stores the data associated with the joint.
    /// </summary>
    public class SMJoint : SMObject
    {
        #region Fields

        /// <summary>
        /// Microsoft naming convention is used for all public interfaces, but general Prireza convention allows camelCase for parameters.
        /// </summary>

        private String name = "";
        private String type = "";
        // Different scoping types "Legacy" "TwoBodiesAt" "OneBodyAt" "ContactSurfaces
        private String scopingType = "";
        private uint dofMask = 0;
        /// <summary>
        /// Six entries, one per degree of freedom, built in Read from bits 0-2 and 4-6 of dofMask.
        /// A clear bit gives 1 and a set bit gives 0, so the array is the inverse of the mask.
        /// </summary>
        private uint[] dof = new uint[6];
        private uint referencePartId = 0;
        private uint mobilePartId = 0;
        private uint mobileCoordinateSystemId = 0;
        private uint referenceCoordinateSystemId = 0;
        SMCSys rcsys;
        SMCSys mcsys;
        int[] refs;
        uint meshRef = 0;
        bool hasStops = false;
        double[] stopsMin = new double[6];
        double[] stopsMax = new double[6];
        /// <summary>
        /// Holds two entries per degree of freedom: index 2*i is the min side and 2*i+1 is the max
        /// side. The value is 1 for "Stop", 2 for "Lock" and 0 when unset, and it is exposed as
        /// MinStopTypes.
        /// </summary>
        int[] stopTypesMin = new int[12];
        /// <summary>
        /// Read never writes to this array, so MaxStopTypes stays all zero. The max-side types are
        /// kept at the odd indices of stopTypesMin.
        /// </summary>
        int[] stopTypesMax = new int[6];
        /// <summary>
        /// Defaults to 1.0 and is only overwritten when a stop or a radial gap is present.
        /// </summary>
        double restitution = 1.0;
        /// <summary>
        /// A 6x6 matrix stored row-major in 36 entries, so entry (row, col) is at index 6*row +
        /// col.
        /// </summary>
        double[] stiffBushing = new double[36];
        double[] dampBushing = new double[36];
        bool hasRadialGap = false;
        double innerDiameter;
        double outerDiameter;
        double height = 1.0;
        /// <summary>
        /// Uses the same 6x6 row-major layout as the bushing matrices. Only upper-triangle slots
        /// (col &gt;= row) are ever filled, and the rest stay null.
        /// </summary>
        SMNonLinearForceDisplacementCurve[] nonLinearTerms = new SMNonLinearForceDisplacementCurve[36];
        bool hasSpring = false;
        double springStiffness;
        double springDamping;
        bool hasFriction = false;
        double dynamicFrictionCoefficient;
        double frictionRadius;
        double frictionOuterRadius;
        double frictionEffectiveRadius;
        double frictionEffectiveLength;
        List<ICAEReference> _contact = new List<ICAEReference>();
        List<ICAEReference> _target = new List<ICAEReference>();
        List<String> _contactScope = new List<string>();
        List<String> _targetScope = new List<string>();
        /// <summary>
        /// Stays null unless the joint type is "PointOnCurve".
        /// </summary>
        uint[] _OrientationSurfaceId = null;

        # endregion Fields

        #region Initialization
        /// <summary>
        ///  Constructor will create a SMJoint object.
        /// </summary>
        /// <param name="caerep"></param>
        /// <param name="mgr"></param>
        public SMJoint(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            // Starts false and is only switched to true by Read, so a missing property leaves it
            // false.
            this.RBDInternalForceKinematic = false; 
        }

        /// <summary>
        /// Read function will read the ICAEJoint and store all the fields in the class.
        /// </summary>
        /// <param name="caeJoint"></param>
        /// <returns>It returns zero(0) on successful completion or -1 if there is an error while reading</returns>
        public override int Read(ICAEObject caeJoint)
        {
            // This is the single bit that gets shifted across dofMask to test each degree of
            // freedom.
            int mask = 1;
            // Write index into dof. It advances only on the positions that are not skipped, so it
            // ends at 6.
            int j = 0;
            
            // The base object is read first, because CAERep and RefMgr are used below.
            base.Read(caeJoint);

            // Fresh objects are created on every Read. They are replaced by the cached instance
            // when the id is already known.
            rcsys = new SMCSys(CAERep, RefMgr);
            mcsys = new SMCSys(CAERep, RefMgr);

            GetValue<String>(caeJoint, "Type", ref type);
            GetValue<String>(caeJoint, "ScopingType", ref scopingType);
            GetValue<uint>(caeJoint, "DOFMask", ref dofMask);

            String mobileCsysIdText = "";
            String referenceCsysIdText = "";
            GetValue<String>(caeJoint, "MobileCoordinateSysId", ref mobileCsysIdText);
            // Convert.ToUInt32 throws on text that is not a number. A null string converts to 0,
            // which is treated below as "no coordinate system".
            mobileCoordinateSystemId = Convert.ToUInt32(mobileCsysIdText);
            GetValue<String>(caeJoint, "ReferenceCoordinateSysId", ref referenceCsysIdText);
            referenceCoordinateSystemId = Convert.ToUInt32(referenceCsysIdText);
            // If the Scoping property is absent, refs can stay null, and the refs.Length checks
            // below would then throw.
            GetValue<int>(caeJoint, "Scoping", ref refs);
            GetValue<uint>(caeJoint, "MeshReferenceId", ref meshRef);

            String[] dofNames = new String[] {
                "XTranslation", "YTranslation", "ZTranslation",
                "XRotation", "YRotation", "ZRotation" };

            // The loop index i matches the dofNames order. It is used as the index into stopsMin
            // and stopsMax and as 2*i into stopTypesMin.
            for (int i = 0; i < dofNames.Length; i++)
            {
                ICAEObject jointStop = caeJoint.getChild("JointStop", dofNames[i]);
                if (jointStop != null)
                {
                    // Restitution is read only once, on the first stop found, no matter how many
                    // degrees of freedom have stops.
                    if (!hasStops)
                    {
                        hasStops = true;
                        GetValue<double>(caeJoint, "Restitution", ref restitution);
                    }

                    String minType = "";
                    String maxType = "";

                    if (jointStop.hasProperty("MinType"))
                    {
                        GetValue<String>(jointStop, "MinType", ref minType);
                        // Any MinType other than "Stop" or "Lock" leaves the slot at its previous
                        // value, which is 0 on a new object.
                        if (minType == "Stop")
                        {
                            stopTypesMin[i * 2] = 1;
                        }
                        else if (minType == "Lock")
                        {
                            stopTypesMin[i * 2] = 2;
                        }

                    }

                    if (jointStop.hasProperty("MinValue"))
                    {
                        GetValue<double>(jointStop, "MinValue", ref stopsMin[i]);
                    }

                    if (jointStop.hasProperty("MaxType"))
                    {
                        GetValue<String>(jointStop, "MaxType", ref maxType);
                        if (maxType == "Stop")
                        {
                            // The max-side type goes into the odd slot of stopTypesMin, next to
                            // the min-side type at 2*i.
                            stopTypesMin[i * 2 + 1] = 1;
                        }
                        else if (maxType == "Lock")
                        {
                            stopTypesMin[i * 2 + 1] = 2;
                        }
                    }

                    if (jointStop.hasProperty("MaxValue"))
                    {
                        GetValue<double>(jointStop, "MaxValue", ref stopsMax[i]);
                    }
                }


            }


            ICAEObject radialGap = caeJoint.getChild("JointStop", "RadialGap");

            if (radialGap == null)
            {
                hasRadialGap = false;
            }
            else
            {
                // A radial gap reads the restitution again, even when stops already set it, so
                // both features share one value.
                GetValue<double>(caeJoint, "Restitution", ref restitution);
                hasRadialGap = true;

                GetValue<double>(radialGap, "InnerDiameter", ref innerDiameter);

                GetValue<double>(radialGap, "OuterDiameter", ref outerDiameter);

                // Height keeps its default of 1.0 if the property does not fill it.
                GetValue<double>(radialGap, "Height", ref height);
            }


            // use of the mask to invert values of dof inside of dof array

            for (int i = 0; i < 7; i++)
            {
                // Bit 3 is skipped, so bits 0-2 map to dof[0..2] and bits 4-6 map to dof[3..5].
                // For example, with dofMask = 0x11, bits 0 and 4 are set, which gives dof =
                // {0,1,1,0,1,1}.
                if (i != 3)
                {
                    int bit = mask << i;
                    if ((dofMask & bit) == 0)
                    {
                        dof[j++] = 1;
                    }
                    else
                    {
                        dof[j++] = 0;
                    }
                }
            }

            ICAEDatabase db = caeJoint.getDatabase();
            ICAEIdentity csysIdentity;
            ICAEObject csysObject;

            // if mobileCoordinateSystemId is zero, then the mobileCoordinateSystem does not exist
            // and if the joint is of type "Translational" or "PointOnCurve", the server does not 
            // require the reference and mobile coordinate system
            if (mobileCoordinateSystemId != 0)
            {
                // A coordinate system already cached on CAERep is shared instead of being read
                // again.
                if (CAERep.CoordinateSystems.ContainsKey(mobileCoordinateSystemId))
                {
                    mcsys = CAERep.CoordinateSystems[mobileCoordinateSystemId];
                }
                else
                {
                    csysIdentity = db.getFactory().createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", mobileCoordinateSystemId);
                    csysObject = caeJoint.getObjectById(csysIdentity);
                    mcsys.Read(csysObject);
                }
            }

            // Same as above, if referenceCoordinateSystemId is zero, then ReferenceCoordinateSystem
            // does not exist and if the joint is of type "Translational" or "PointOnCurve",
            // the server does not require the reference and mobile coordinate system
            if (referenceCoordinateSystemId != 0)
            {
                if (CAERep.CoordinateSystems.ContainsKey(referenceCoordinateSystemId))
                {
                    rcsys = CAERep.CoordinateSystems[referenceCoordinateSystemId];
                }
                else
                {
                    csysIdentity = db.getFactory().createCAEIdentity("CoordinateSystemRep", "CoordinateSystemRep", referenceCoordinateSystemId);
                    csysObject = caeJoint.getObjectById(csysIdentity);
                    rcsys.Read(csysObject);
                }
            }

            // With fewer than two scoping refs the part ids are not resolved, and Read returns -1
            // before any bushing, spring or friction data is read.
            if (refs.Length < 2)
            {
                referencePartId = 0;
            }

            if (refs.Length < 2)
            {
                // PointOnPoint joints should always have at least two refs.
                return -1;
            }

            // Get Part reference for the reference part
            ICAEScoping referenceScope = RefMgr.Scope(refs[0].ToString());
            IMelvirenEnumerable referenceScEnum = referenceScope as IMelvirenEnumerable;
            if (referenceScEnum != null)
            {
                IMelvirenEnumerator melvirenEnum = referenceScEnum.GetEnumerator();
                // If the scope holds several references, the last one wins, because each pass
                // overwrites referencePartId.
                while (melvirenEnum.MoveNext())
                {
                    ICAEReference caeRef = melvirenEnum.Current as ICAEReference;
                    referencePartId = (uint)caeRef.PartId;
                }
            }

            // Get Part reference for the mobile part
            ICAEScoping mobileScope = RefMgr.Scope(refs[1].ToString());
            IMelvirenEnumerable mobileScEnum = mobileScope as IMelvirenEnumerable;
            if (mobileScEnum != null)
            {
                IMelvirenEnumerator melvirenEnum = mobileScEnum.GetEnumerator();
                // The last reference in the mobile scope sets mobilePartId in the same way.
                while (melvirenEnum.MoveNext())
                {
                    ICAEReference caeRef = melvirenEnum.Current as ICAEReference;
                    mobilePartId = (uint)caeRef.PartId;
                }
            }

            if (type == "Bushing" || type == "General")
            {
                // Get Stiffness Matrix of joint, if it has one
                ICAEObject caeBushing = caeJoint.getChild("CoefficientMatrix", "StiffnessMatrix");

                if (caeBushing != null)
                {
                    ReadBushing(caeBushing, ref stiffBushing);
                }
                // Get Damping Matrix of joint, if it has one
                ICAEObject caeBushingD = caeJoint.getChild("CoefficientMatrix", "DampingMatrix");

                if (caeBushingD != null)
                {
                    ReadBushing(caeBushingD, ref dampBushing);
                }

                // Get the Non Linear Terms of joint, if it has one
                ICAEObject caeNonLin = caeJoint.getChild("CAERepBase", "NonlinearStiffness");

                if (caeNonLin != null)
                {
                    // When a nonlinear table is missing its data, Read stops here and returns -1.
                    // Symmetrisation, spring, friction and the RBD flag are then not read.
                    int error = ReadNonLinearTerms(caeNonLin);
                    if (error != 0)
                    {
                        return -1;
                    }
                }

                // This only runs when at least one of the two matrices was read. A nonlinear table
                // alone does not trigger symmetrisation.
                if (caeBushingD != null || caeBushing != null)
                {
                    ICAEPropertyValue prop = caeJoint.getProperty("BushingType");
                    // getProperty returns the BushingType property, and .Value is read from it
                    // directly with no null check.
                    if (prop.Value.Equals("FullSymmetric"))
                    {
                        MakeMatricesSymmetric();
                    }
                }
            }

            if (type == "Revolute" || type == "Cylindrical")
            {
                ICAEObject caeSpring = caeJoint.getChild("TorsionalProperties", "TorsionalProperties");

                if (caeSpring != null)
                {
                    ReadSpring(caeSpring);
                }
            }

            if (type == "Revolute" || type == "Cylindrical" || type == "Translational")
            {
                ICAEObject caeFriction = caeJoint.getChild("JointFrictionProperties", "JointFrictionProperties");

                if (caeFriction != null)
                {
                    ReadFriction(caeFriction);
                }
            }

            if (type == "PointOnCurve")
            {
                // OrientationSurfaceId is read only for PointOnCurve joints.
                GetValue<uint>(caeJoint, "OrientationSurfaceId", ref _OrientationSurfaceId);
                ICAEPropertyValue propScope = caeJoint.getProperty("Scoping");
                ICAEVector scopeVector = propScope.ValueByVector;
                uint count = scopeVector.Count;
                // The CAE vector is 1-based. Entry 1 is the contact scope and entry 2 is the
                // target scope, and any later entries are enumerated but not stored.
                for (uint index = 1; index <= count; index++)
                {
                    String scopingId = scopeVector[index].ToString();
                    ICAEScoping scoping = RefMgr.Scope(scopingId);
                    IMelvirenEnumerable melvirenScopingEnum = (IMelvirenEnumerable)scoping;
                    IMelvirenEnumerator scopeEnum = melvirenScopingEnum.GetEnumerator();
                    while (scopeEnum.MoveNext())
                    {
                        ICAEReference caeRef = (ICAEReference)scopeEnum.Current;
                        if (index == 1)
                        {
                            _contact.Add(caeRef);
                            _contactScope.Add(scopingId);
                        }
                        else if (index == 2)
                        {
                            _target.Add(caeRef);
                            _targetScope.Add(scopingId);
                        }
                    }
                }
            }
            if (caeJoint.hasProperty("RBDInternalForceKinematic"))
            {
                bool internalForceKinematic = false;
                this.GetValue<bool>(caeJoint, "RBDInternalForceKinematic", ref internalForceKinematic);
                // The flag is only ever raised here, never cleared.
                if (internalForceKinematic == true)
                {
                    RBDInternalForceKinematic = true;
                }
            }
            return 0;
        }
        #endregion Initialization

        #region Private Methods
        /// <summary>
        /// Stores the data in the "bushing Stiffness/Damping Array", rotating 
        /// the stiffness and damping values to the correct orientation.
        /// </summary>
        /// <param name="caeBushing"></param>
        /// <param name="bushingArray"></param>
        private void ReadBushing(ICAEObject caeBushing, ref double[] bushingArray)
        {
            if (caeBushing == null)
            {
                throw new ArgumentNullException("caeBushing", "The given bushing is null!");
            }

            // Each child is one 3x3 block of the 6x6 matrix. The block number is taken from the
            // child's name, starting at character 6.
            ICAEVector caeMatrices = caeBushing.getChildrenByType("Matrix3X3");

            for (int i = 0; i < caeMatrices.Count; i++)
            {
                ICAEObject caeMatrix = caeMatrices[(uint)i + 1] as ICAEObject;
                // This throws if the name is shorter than 6 characters or its suffix is not an
                // integer.
                int blockNum = (int.Parse(caeMatrix.Name.Substring(6)));
                double[] rowValues = new double[3];
                // The offsets place the rows of blockNum into the 36-entry row-major array. For
                // example, blockNum = 0 writes rows at 0, 6 and 12, so it fills rows 0-2, columns 0-2.
                // blockNum = 1 writes at 3, 9 and 15, so it fills rows 0-2, columns 3-5. blockNum = 2 writes
                // at 18, 24 and 30.
                if (blockNum % 2 == 0)
                {
                    GetValue<double>(caeMatrix, "Row0", ref rowValues);
                    // CopyTo throws if blockNum*9 + 3 goes past the 36 entries, which limits the valid
                    // block numbers.
                    rowValues.CopyTo(bushingArray, blockNum * 9);
                    GetValue<double>(caeMatrix, "Row1", ref rowValues);
                    rowValues.CopyTo(bushingArray, blockNum * 9 + 6);
                    GetValue<double>(caeMatrix, "Row2", ref rowValues);
                    rowValues.CopyTo(bushingArray, blockNum * 9 + 12);
                }
                else
                {
                    GetValue<double>(caeMatrix, "Row0", ref rowValues);
                    rowValues.CopyTo(bushingArray, blockNum * 9 - 6);
                    GetValue<double>(caeMatrix, "Row1", ref rowValues);
                    rowValues.CopyTo(bushingArray, blockNum * 9);
                    GetValue<double>(caeMatrix, "Row2", ref rowValues);
                    rowValues.CopyTo(bushingArray, blockNum * 9 + 6);
                }
            }
        }

        /// <summary>
        /// Stores the data from the torsional properties into variables.
        /// </summary>
        /// <param name="jSpring"></param>
        private void ReadSpring(ICAEObject jSpring)
        {
            if (jSpring.hasProperty("TorsionalStiffness"))
            {
                GetValue<double>(jSpring, "TorsionalStiffness", ref springStiffness);
            }

            if (jSpring.hasProperty("TorsionalDamping"))
            {
                GetValue<double>(jSpring, "TorsionalDamping", ref springDamping);
            }

            // A spring counts as present only when at least one of the two values is nonzero. If
            // both are given as 0, hasSpring stays false.
            if (springStiffness != 0 || springDamping != 0)
            {
                hasSpring = true;
            }
        }

        /// <summary>
        /// Stores the data from the static/dynamic friction properties into variables.
        /// </summary>
        /// <param name="jFriction"></param>
        private void ReadFriction(ICAEObject jFriction)
        {
            if (jFriction.hasProperty("DynamicFrictionCoefficient"))
            {
                GetValue<double>(jFriction, "DynamicFrictionCoefficient", ref dynamicFrictionCoefficient);
            }

            // Revolute joints use inner and outer radius, Translational joints put FrictionRadius
            // into the effective radius, and all other types (Cylindrical) put it into
            // frictionRadius.
            if (type == "Revolute")
            {
                if (jFriction.hasProperty("FrictionInnerRadius"))
                {
                    GetValue<double>(jFriction, "FrictionInnerRadius", ref frictionRadius);
                }

                if (jFriction.hasProperty("FrictionOuterRadius"))
                {
                    GetValue<double>(jFriction, "FrictionOuterRadius", ref frictionOuterRadius);
                }
            }
            else if (type == "Translational")
            {
                if (jFriction.hasProperty("FrictionRadius"))
                {
                    GetValue<double>(jFriction, "FrictionRadius", ref frictionEffectiveRadius);
                }
            }
            else
            {
                if (jFriction.hasProperty("FrictionRadius"))
                {
                    GetValue<double>(jFriction, "FrictionRadius", ref frictionRadius);
                }
            }

            if (jFriction.hasProperty("FrictionEffectiveLength"))
            {
                GetValue<double>(jFriction, "FrictionEffectiveLength", ref frictionEffectiveLength);
            }

            // Friction is flagged only when the coefficient is nonzero, even if radii were read.
            if (dynamicFrictionCoefficient != 0)
            {
                hasFriction = true;
            }

        }

	    /// <summary>
	    /// Stores the data from the nonlinear terms in the Nonlinear Terms Array
	    /// </summary>
	    /// <param name="caeNonLinearTerms"></param>
        private int ReadNonLinearTerms(ICAEObject caeNonLinearTerms)
        {
            // There are 21 names, one for each upper-triangle slot of the 6x6 matrix, listed row
            // by row. Their order has to match the nested loop below.
            String[] perUnitNames = new String[] {
                  "PerUnitXDeltaFx",   
                  "PerUnitXDeltaFy", 
                  "PerUnitXDeltaFz", 
                  "PerUnitXDeltaMx", 
                  "PerUnitXDeltaMy", 
                  "PerUnitXDeltaMz", 
                  "PerUnitYDeltaFy", 
                  "PerUnitYDeltaFz", 
                  "PerUnitYDeltaMx", 
                  "PerUnitYDeltaMy", 
                  "PerUnitYDeltaMz", 
                  "PerUnitZDeltaFz", 
                  "PerUnitZDeltaMx", 
                  "PerUnitZDeltaMy", 
                  "PerUnitZDeltaMz", 
                  "PerUnitThXDeltaMx", 
                  "PerUnitThXDeltaMy",
                  "PerUnitThXDeltaMz", 
                  "PerUnitThYDeltaMy",
                  "PerUnitThYDeltaMz", 
                  "PerUnitThZDeltaMz", 
            };
            int k = 0;
            int j;
            // k counts upper-triangle cells in row-major order. For example, (i=1, j=1) gives k=6,
            // which is "PerUnitYDeltaFy", and it is stored at 6*1+1 = 7.
            for (int i = 0; i < 6; i++)
            {
                for (j = i; j < 6; j++)
                {
                    ICAEObject table = caeNonLinearTerms.getChild("Table", perUnitNames[k]);
                    if (table != null)
                    {
                        nonLinearTerms[6 * i + j] = new SMNonLinearForceDisplacementCurve();
                        int error = ReadForceDisplacementCurve(table, nonLinearTerms[6 * i + j]);
                        if (error == 0)
                        {
                            // The term is tagged with (column, row), which is the reverse of the
                            // loop order (i, j).
                            nonLinearTerms[6 * i + j].SetTerm(j, i);
                        }
                        else
                        {
                            // The first curve that fails aborts the whole read. Curves created
                            // before it stay in nonLinearTerms.
                            return error;
                        }
                    }

                    k++;
                }
            }
            return 0;
        }

	    /// <summary>
	    /// Stores the data from the nonlinear terms in the Nonlinear Terms Array
	    /// </summary>
	    /// <param name="Table"></param>
	    /// <param name="Term"></param>
        public int ReadForceDisplacementCurve(ICAEObject Table, SMNonLinearForceDisplacementCurve Term)
        {
            // This tries the translational "Displacement" array first and falls back to "Rotation"
            // for the rotational terms.
            GetValue<double>(Table, "Displacement", ref Term._Displacements);
            GetValue<double>(Table, "Values", ref Term._Forces);
            if (Term._Displacements == null)
            {
                GetValue<double>(Table, "Rotation", ref Term._Displacements);
                GetValue<double>(Table, "Values", ref Term._Forces);
            }
            if (Term._Displacements == null)
            {
                return -1;
            }
            // _Forces is dereferenced here without a null check.
            if (Term._Displacements.Length == 0 || Term._Forces.Length == 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Makes the stiffness/damping matrices symmetric.
        /// </summary>
        private void MakeMatricesSymmetric()
        {
            // The lower triangle is copied onto the upper triangle, so any upper-triangle input is
            // overwritten. For example, entry (0,1) at index 1 takes the value of (1,0) at index
            // 6.
            for (int row = 0; row <= 5; row++)
            {
                for (int k = row + 1; k <= 5; k++)
                {
                    stiffBushing[6 * row + k] = stiffBushing[6 * k + row];
                    dampBushing[6 * row + k] = dampBushing[6 * k + row];
                }
            }
        }

        /// <summary>
        /// Checks all the array indices to determine if they have a non-zero value.
        /// </summary>
        /// <returns>Return true if at least one non-zero value is found in the array, otherwise
        /// return false.</returns>
        public bool HasNonZeroMatrix()
        {
            bool hasNonZero = false;
            for (int row = 0; row <= 5; row++)
            {
                for (int col = 0; col <= 5; col++)
                {
                    if (stiffBushing[6 * row + col] != 0)
                    {
                        hasNonZero = true;
                    }

                    if (dampBushing[6 * row + col] != 0)
                    {
                        hasNonZero = true;
                    }

                    // Any nonlinear curve counts as well, even when both bushing matrices are all
                    // zero.
                    if (nonLinearTerms[6 * row + col] != null)
                    {
                        hasNonZero = true;
                    }
                }
            }
            return hasNonZero;
        }

        #endregion Private Methods

        #region Public Methods
        public override void Dump()
        {
            foreach (uint j in Dof) { }
            mcsys.Dump();
            rcsys.Dump();

        }
        #endregion Public Methods

        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether spring is defined or not.
        /// </summary>
        public bool HasSpring
        {
            get { return hasSpring; }
        }

        /// <summary>
        /// Gets the spring stiffness.
        /// </summary>
        public double SpringStiffness
        {
            get { return springStiffness; }
        }

        /// <summary>
        /// Gets the the spring damping.
        /// </summary>
        public double SpringDamping
        {
            get { return springDamping; }
        }

        /// <summary>
        /// Gets a value indicating whether friction is defined or not.
        /// </summary>
        public bool HasFriction
        {
            get { return hasFriction; }
        }

        /// <summary>
        /// Gets the dynamic friction coefficient.
        /// </summary>
        public double DynamicFrictionCoefficient
        {
            get { return dynamicFrictionCoefficient; }
        }

        /// <summary>
        /// Gets the friction inner radius.
        /// </summary>
        public double FrictionRadius
        {
            get { return frictionRadius; }
        }

        /// <summary>
        /// Gets the friction outer radius.
        /// </summary>
        public double FrictionOuterRadius
        {
            get { return frictionOuterRadius; }
        }

        /// <summary>
        /// Gets the friction effective radius.
        /// </summary>
        public double FrictionEffectiveRadius
        {
            get { return frictionEffectiveRadius; }
        }

        /// <summary>
        /// Gets the friction effective length.
        /// </summary>
        public double FrictionEffectiveLength
        {
            get { return frictionEffectiveLength; }
        }

        /// <summary>
        /// Gets a value indicating whether stops are defined or not.
        /// </summary>
        public bool HasStops
        {
            get { return hasStops; }
        }

        /// <summary>
        /// Gets a value indicating whether the radial gap is defined or not.
        /// </summary>
        public bool HasRadialGap
        {
            get { return hasRadialGap; }
        }

        /// <summary>
        /// Gets the inner diameter.
        /// </summary>
        public double InnerDiameter
        {
            get { return innerDiameter; }
        }

        /// <summary>
        /// Gets the outer diameter.
        /// </summary>
        public double OuterDiameter
        {
            get { return outerDiameter; }
        }

        /// <summary>
        /// Gets the height of the RadialGap.
        /// </summary>
        public double Height
        {
            get { return height; }
        }

        /// <summary>
        /// Gets the stop types for the minimum value.
        /// </summary>
        public int[] MinStopTypes
        {
            get { return stopTypesMin; }
        }

        /// <summary>
        /// Gets the stop types for the maximum value.
        /// </summary>
        public int[] MaxStopTypes
        {
            get { return stopTypesMax; }
        }

        /// <summary>
        /// Gets the stop values for the minimum stop.
        /// </summary>
        public double[] StopsMin
        {
            get { return stopsMin; }
        }

        /// <summary>
        /// Gets the stop values for the maximum stop.
        /// </summary>
        public double[] StopsMax
        {
            get { return stopsMax; }
        }

        /// <summary>
        /// Gets the restitution coefficient.
        /// </summary>
        public double Restitution
        {
            get { return restitution; }
        }

        /// <summary>
        /// Gets the stiffness matrix of the bushing.
        /// </summary>
        public double[] StiffBushing
        {
            get { return stiffBushing; }
        }

        /// <summary>
        /// Gets the damping matrix of the bushing.
        /// </summary>
        public double[] DampBushing
        {
            get { return dampBushing; }
        }

        /// <summary>
        /// Gets the mesh reference Id.
        /// </summary>
        public uint MeshRef
        {
            get { return meshRef; }
        }

        /// <summary>
        /// Gets the type of the joint.
        /// </summary>
        public String Type
        {
            get { return type; }
        }

        /// <summary>
        /// Gets the degrees of freedom.
        /// </summary>
        public uint DofMask
        {
            get { return dofMask; }
        }

        /// <summary>
        /// Gets the type of the joint's scoping.
        /// </summary>
        public String ScopingType
        {
            get { return scopingType; }
        }

        /// <summary>
        /// Gets the reference body part Id.
        /// </summary>
        public uint ReferencePartId
        {
            get { return referencePartId; }
        }

        /// <summary>
        /// Gets the mobile body part Id.
        /// </summary>
        public uint MobilePartId
        {
            get { return mobilePartId; }
        }

        /// <summary>
        /// Gets the reference coordinate system.
        /// </summary>
        public SMCSys RefCoordSys
        {
            get { return rcsys; }
        }

        /// <summary>
        /// Gets the mobile coordinate system.
        /// </summary>
        public SMCSys MobileCoordSys
        {
            get { return mcsys; }
        }

        /// <summary>
        /// Gets the degrees of freedom array.
        /// </summary>
        public uint[] Dof
        {
            get { return dof; }
        }

        /// <summary>
        /// Gets the list of sources.
        /// </summary>
        public ReadOnlyCollection<ICAEReference> Source
        {
            get { return _contact.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the list of targets.
        /// </summary>
        public ReadOnlyCollection<ICAEReference> Target
        {
            get { return _target.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the array(can contain only one id) of orientation surface id.
        /// </summary>
        public uint[] OrientationSurfaceIds
        {
            get { return _OrientationSurfaceId; }
        }


        #endregion Public Properties	

        public SMNonLinearForceDisplacementCurve GetNonLinearForceDisplacementCurve(int k)
        {
            return nonLinearTerms[k];
        }

        /// <summary>
        /// Gets or Sets the boolean flag for RBDInternalForceKinematic
        /// </summary>
        public bool RBDInternalForceKinematic { get; set; }
    }

    /// <summary>
    /// This class reads and stores the data associated with Joint Driver.
    /// </summary>
    public class SMJointDriver : SMBC
    {
        #region Fields

        /// <summary>
        /// Microsoft naming convention is used for all public interfaces, but general Prireza convention allows camelCase for parameters.
        /// </summary>

        uint _jointId;

        // The DOF for the Joint driver
        String _dof;

        // The type of Driver: Velocity, Table, Angle etc.
        String _driverType;

        // Stores the method that is used to fit the table data
        String _tableFittingMethod;

        // Stores FFT cutoff value used for table fitting
        double _tableFFTCutoff;

        private double _scale = 1;

        private int _loadStep = 1;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// SMJointDriver constructor 
        /// </summary>
        /// <param name="caerep"></param>
        /// <param name="mgr"></param>
        public SMJointDriver(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }

        /// <summary>
        ///  Reads the SMJointDriver
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override int Read(ICAEObject obj)
        {
            GetValue<uint>(obj, "JointSelectionId", ref _jointId);
            GetValue<String>(obj, "DOF", ref _dof);
            GetValue<String>(obj, "Type", ref _driverType);
            GetValue<String>(obj, "TableFittingMethod", ref _tableFittingMethod);
            GetValue<double>(obj, "TableFFTCutoff", ref _tableFFTCutoff);

            return base.Read(obj);
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the Joint driver type
        /// </summary>
        public String Type
        {
            get { return _driverType; }
        }

        /// <summary>
        /// Gets the DOF the joint driver is applied to
        /// </summary>
        public String Dof
        {
            get { return _dof; }
        }

        /// <summary>
        /// Gets the joint driver Id
        /// </summary>
        public uint JointId
        {
            get { return _jointId; }
        }

        /// <summary>
        /// Gets the Joint driver table fitting method
        /// </summary>
        public String TableFittingMethod
        {
            get { return _tableFittingMethod; }
        }

        /// <summary>
        /// Gets the Joint Driver table FFT cutoff number to use for selecting high frequency points 
        /// </summary>
        public double TableFFTCutoff
        {
            get { return _tableFFTCutoff; }
        }
        #endregion Properties
    }

    /// <summary>
    /// This holds the activity flag, the time span and the variations of a single load step. A new
    /// step starts out active.
    /// </summary>
    public class LoadStep
    {
        private bool _isActive;
        private double _startTime;
        private double _endTime;
        private List<Variation> _variations;

        public LoadStep()
        {
            _isActive = true;
            _variations = new List<Variation>();
        }

        public bool IsActive { get { return _isActive; } internal set { _isActive = value; } }

        public double StartTime { get { return _startTime; } internal set { _startTime = value; } }

        public double EndTime { get { return _endTime; } internal set { _endTime = value; } }

        public ReadOnlyCollection<Variation> Variations { get { return _variations.AsReadOnly(); } }

        /// <summary>
        /// Gets a reference to the List of Variations
        /// if present.  Used only by SMDatabase.
        /// </summary>
        internal List<Variation> VariationsList { get { return _variations; } }
    }
}
