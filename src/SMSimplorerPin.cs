using System;
using Melmedex.Common.Interop.CAERepObjects;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents a Simplorer Pin.
    /// </summary>
    public class SMSimplorerPin : SMObject
    {
        private string caption;
        private string dof;
        private string jointType;
        private string mode;
        private uint refJointId;
        private string type;

        /// <summary>
        /// Constructs a SMSimplorerPin object.
        /// </summary>
        public SMSimplorerPin(SMCAERep caerep, ICAEReferenceManager mgr) : base(caerep, mgr) { }

        /// <summary>
        /// Reads the pin object.
        /// </summary>
        /// <param name="pinObj">Input pin object.</param>
        /// <returns>Zero.</returns>
        public override int Read(ICAEObject pinObj)
        {
            // Base fields are read first so the pin-specific values below are layered on top of
            // the common object data.
            base.Read(pinObj);
            // Each GetValue fills its field by reference; the order of the six reads does not
            // matter, since each key is independent.
            GetValue(pinObj, "Caption", ref caption);
            GetValue(pinObj, "DOF", ref dof);
            GetValue(pinObj, "JointType", ref jointType);
            GetValue(pinObj, "Mode", ref mode);
            // RefJointId is the only numeric field here, so the uint overload of GetValue is used
            // for it.
            GetValue(pinObj, "RefJointId", ref refJointId);
            GetValue(pinObj, "Type", ref type);
            // Always returns zero; callers cannot tell from the result whether any of the keys
            // were present.
            return 0;
        }

        /// <summary>
        /// Gets the pin's caption.
        /// </summary>
        public string Caption
        {
            get { return caption; }
        }

        /// <summary>
        /// Gets the pin's degrees of freedom.
        /// </summary>
        public string DOF
        {
            get { return dof; }
        }

        /// <summary>
        /// Gets the joint type of the rigid body that owns this pin.
        /// </summary>
        public string JointType
        {
            get { return jointType; }
        }

        /// <summary>
        /// Gets the pin's mode.
        /// </summary>
        public string Mode
        {
            get { return mode; }
        }

        /// <summary>
        /// Gets the reference joint ID.
        /// </summary>
        public uint RefJointId
        {
            get { return refJointId; }
        }

        /// <summary>
        /// Gets the pin's type.
        /// </summary>
        public string Type
        {
            get { return type; }
        }
    }
}
