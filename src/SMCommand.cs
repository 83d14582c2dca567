namespace Melmedex.SolverManager.ServerLib
{
    using System;
    using Melmedex.Common.Interop.CAERepObjects;

    /// <summary>
    /// Holds one command entry. Each field is set only if its property is present, so absent ones
    /// keep their defaults: null for the strings and arrays, and 0 for ParentId.
    /// </summary>
    public class SMCommand : SMObject
    {
        private String commandText;
        private String context;
        private UInt32 parentId;
        private Double[] parameters;
        private String[] outputParametersNames;

        /// <summary>
        /// Constructor for SMCommand
        /// </summary>
        /// <param name="caerep">Reference to the parent holding the SMCAERep</param>
        /// <param name="mgr">Reference to the CAEReferenceManager returned by the SMCAERrep</param>
        public SMCommand(SMCAERep caerep, ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
        }

        /// <summary>
        /// Read method to read the CommandsRep object from the SMCAERep
        /// </summary>
        /// <param name="obj">CommandsRep ICAEObject</param>
        /// <returns>Success</returns>
        public override int Read(ICAEObject obj)
        {
            if (obj.hasProperty("Commands"))
            {
                GetValue<String>(obj, "Commands", ref this.commandText);
            }
            if (obj.hasProperty("Context"))
            {
                GetValue<String>(obj, "Context", ref this.context);
            }
            if (obj.hasProperty("ParentName"))
            {
                String sParentId = "";
                GetValue<String>(obj, "ParentName", ref sParentId);
                int parsed;
                // The parent name is parsed as Int32 and then cast. A non-numeric name leaves
                // parentId at 0. A negative number wraps around, so "-1" becomes 4294967295.
                if (Int32.TryParse(sParentId, out parsed))
                {
                    this.parentId = (UInt32)parsed;
                }
            }
            if (obj.hasProperty("Arguments"))
            {
                // This uses the array overload of GetValue, so the arguments are read as a vector
                // of doubles.
                GetValue<Double>(obj, "Arguments", ref this.parameters);
            }
            if (obj.hasProperty("OutputParameters"))
            {
                GetValue<String>(obj, "OutputParameters", ref this.outputParametersNames);
            }
            return 0;
        }

        /// <summary>
        /// get method for the Commands attribute
        /// </summary>
        public String CommandText
        {
            get
            {
                return this.commandText;
            }
        }

        /// <summary>
        /// get method for the Context attribute
        /// </summary>
        public String Context
        {
            get
            {
                return this.context;
            }
        }
        
        /// <summary>
        /// get method for the ParentId attribute
        /// </summary>
        public UInt32 ParentId
        {
            get
            {
                return this.parentId;
            }
        }

        /// <summary>
        /// get method for the Arguments attribute
        /// </summary>
        public Double[] Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// get method for the OutputParameters attribute
        /// </summary>
        public String[] OutputParametersNames
        {
            get
            {
                return this.outputParametersNames;
            }
        }
    }
}
