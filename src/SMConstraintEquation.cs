/*
 * Reads a linear constraint equation: a caption, a constant, and one term per CEDOFTerm child.
 * Each term yields a degree-of-freedom code, a coefficient and a joint id. These are stored at the
 * same index in three parallel arrays, so entry k of Dofs, Coefficients and JointsIds together
 * describe term k.
 */
using Melmedex.Common.Interop.CAERepObjects;


namespace Melmedex.SolverManager.ServerLib
{
    public class SMConstraintEquation : SMObject
    {
        string caption;
        double constant;
        /// <summary>
        /// After Read, this equals the length of each of the three term arrays.
        /// </summary>
        uint iNumberOfTerms;
        /// <summary>
        /// Degree-of-freedom codes 0–11, in the order set by the switch in Read.
        /// </summary>
        uint[] iDofs;
        double[] dCoefs;
        uint[] iJointIds;
        string motiontype;

        public SMConstraintEquation(SMCAERep caerep, Melmedex.Common.Interop.CAERepObjects.ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            iDofs = null;
            dCoefs = null;
            iJointIds = null;
            iNumberOfTerms = 0;
            motiontype = "Velocity";
        }

        override public int Read(Melmedex.Common.Interop.CAERepObjects.ICAEObject CntEqObj)
        {
            base.Read(CntEqObj);
            GetValue(CntEqObj, "Caption", ref caption);
            GetValue(CntEqObj, "Constant", ref constant);
            ICAEVector caeTermobjs = CntEqObj.getChildrenByType("CEDOFTerm");
            // The arrays are sized to the child count, so an equation with no terms gets empty
            // arrays rather than null.
            iNumberOfTerms = caeTermobjs.Count;
            iDofs = new uint[iNumberOfTerms];
            dCoefs = new double[iNumberOfTerms];
            iJointIds = new uint[iNumberOfTerms];
            // The child vector is indexed from 1, so term nChild goes to array slot nChild - 1;
            // for example, the first child fills slot 0.
            for (uint nChild = 1; nChild <= caeTermobjs.Count; nChild++)
            {
                ICAEObject caeTerm = caeTermobjs[nChild] as ICAEObject;
                uint sel = 0;

                // Velocities VX–VZ map to 0–2, OmegaX–Z to 3–5, AX–AZ to 6–8 and DOmegaX–Z to
                // 9–11.
                switch (caeTerm.Name)
                {
                    case "VX":
                        sel = 0;
                        break;
                    case "VY":
                        sel = 1;
                        break;
                    case "VZ":
                        sel = 2;
                        break;
                    case "OmegaX":
                        sel = 3;
                        break;
                    case "OmegaY":
                        sel = 4;
                        break;
                    case "OmegaZ":
                        sel = 5;
                        break;
                    case "AX":
                        sel = 6;
                        break;
                    case "AY":
                        sel = 7;
                        break;
                    case "AZ":
                        sel = 8;
                        break;
                    case "DOmegaX":
                        sel = 9;
                        break;
                    case "DOmegaY":
                        sel = 10;
                        break;
                    case "DOmegaZ":
                        sel = 11;
                        break;
                    // An unrecognised name leaves sel at 0, the same code as VX.
                    default:
                        break;
                }
                iDofs[nChild - 1] = sel;
                ICAEPropertyValue val = caeTerm.getProperty("Coefficient");
                // This unboxes directly, so the stored value must be a boxed double; any other
                // boxed type throws InvalidCastException.
                dCoefs[nChild - 1] = (double)val.Value;
                ICAEPropertyValue jointIdVal = caeTerm.getProperty("JointId");
                // This unboxing likewise needs a boxed uint exactly.
                iJointIds[nChild - 1] = (uint)jointIdVal.Value;
            }
            return 0;
        }
        public string Caption
        { get { return caption; }
        }
        public uint NumberOfTerms
        { get { return iNumberOfTerms; }
        }
        /// <summary>
        /// Despite its name, this is a property returning the constant read from Constant.
        /// </summary>
        public double GetConstant
        { get { return constant; }
        }
        public double[] Coefficients
        { get { return dCoefs; }
        }
        public uint[] JointsIds
        { get { return iJointIds; }
        }
        public uint[] Dofs
        { get { return iDofs; }
        }



        }

}
