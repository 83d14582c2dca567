/*
 * Reads a contact pair definition. The first scoping entry gives the contact side and the second
 * gives the target side. Each scope name is resolved through the reference manager into
 * references, and the names are also kept so faces can be looked up later. The contact type and
 * RBD detection strings become integer codes, and friction is read only for frictional types.
 * Restitution and the optional Pinball child's settings are read last, and any value not matched
 * or not read keeps its constructor default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Melmedex.Common.Interop.MelvirenCoreObjects;



using Melmedex.Common.Interop.CAERepObjects;
using Melmedex.SolverManager;


namespace Melmedex.SolverManager.ServerLib
{
    public class SMContact : SMObject
    {
        private double _restFactor;
        /// <summary>
        /// Contact type code: 0 is the default or an unrecognised type, and 1–6 are assigned in
        /// Read from NoSeperation through ForcedFrictionalSliding.
        /// </summary>
        private int _cType;
        private string _pinballType;
        private double _pinballRadius;
        private double _pinballFactor;
        private double _frictionCoefficient;
        private List<ICAEReference> _contact = new List<ICAEReference>();
        private List<ICAEReference> _target = new List<ICAEReference>();
        private List<string> _contactScope = new List<string>();
        private List<string> _targetScope = new List<string>();
        /// <summary>
        /// 0 ProgramControlled, 1 GeometryBased, 2 MeshBased.
        /// </summary>
        private int _cRBDContactDetection = 0;

        public SMContact(SMCAERep caerep, Melmedex.Common.Interop.CAERepObjects.ICAEReferenceManager mgr)
            : base(caerep, mgr)
        {
            _pinballRadius = 0;
            _pinballType = "ProgramControlled";
            _restFactor = 1.0;
            _cType = 0;
            _frictionCoefficient = 0;
            _cRBDContactDetection = 0;
        }

        override public int Read(Melmedex.Common.Interop.CAERepObjects.ICAEObject contact)
        {

            ICAEPropertyValue scoping = contact.getProperty("Scoping");

            base.Read(contact);

            ICAEVector vector = scoping.ValueByVector;
            uint size = vector.Count;
            // The scoping vector is 1-based: entry 1 is the contact side and entry 2 the target;
            // any later entries are resolved and enumerated, but their references and names are
            // kept nowhere.
            for (uint i = 1; i <= size; i++)
            {
                String refName = (vector[i]).ToString();
                ICAEScoping s = RefMgr.Scope(refName);
                // This is a direct cast, so the resolved scope must implement IMelvirenEnumerable
                // or an InvalidCastException is thrown.
                IMelvirenEnumerable en = (IMelvirenEnumerable)s;
                IMelvirenEnumerator enumerator = en.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ICAEReference reference = (ICAEReference)enumerator.Current;
                    if (i == 1)
                    {
                        // The lists are never cleared, so reading the same object twice appends
                        // the references a second time.
                        _contact.Add(reference);

                    }
                    else if (i == 2)
                    {
                        _target.Add(reference);

                    }
                }
                // A scope name is added once, however many references it yields.
                if (i == 1)
                    _contactScope.Add(refName);
                else if (i == 2)
                    _targetScope.Add(refName);


            }
            String cType = "";
            GetValue(contact, "Type", ref cType);
            // Comparisons are exact and case-sensitive, including the spelling NoSeperation; an
            // unmatched string leaves _cType unchanged, which is 0 on a first read.
            if (cType == "NoSeperation")
                _cType = 1;
            else if (cType == "Frictionless")
                _cType = 2;
            else if (cType == "Rough")
                _cType = 3;
            else if (cType == "Bonded")
                _cType = 4;
            else if (cType == "Frictional")
            {
                _cType = 5;
                // The friction coefficient is read only for codes 5 and 6; other types keep the
                // default 0.
                GetValue(contact, "FrictionCoefficient", ref _frictionCoefficient);
            }
            else if (cType == "ForcedFrictionalSliding")
            {
                _cType = 6;
                GetValue(contact, "FrictionCoefficient", ref _frictionCoefficient);
            }
            String rbdType = "";
            GetValue(contact, "RBDContactDetection", ref rbdType);
            // An unmatched string leaves the detection code unchanged.
            if (rbdType== "ProgramControlled")
                _cRBDContactDetection = 0;
            else if (rbdType == "GeometryBased")
                _cRBDContactDetection = 1;
            else if (rbdType == "MeshBased")
                _cRBDContactDetection = 2;
            GetValue(contact, "Restitution", ref _restFactor);
            // Without a Pinball child, the type stays ProgramControlled and the radius and factor
            // stay 0.
            ICAEObject caePinball = contact.getObjectByType("Pinball");
            if (caePinball != null)
            {
                GetValue(caePinball, "Type", ref _pinballType);
                // Only the value matching the pinball type is read; for example, type Radius fills
                // PinballRadius and leaves PinballFactor at 0.
                if (_pinballType == "Radius")
                    GetValue(caePinball, "Radius", ref _pinballRadius);
                if (_pinballType == "Factor")
                    GetValue(caePinball, "Factor", ref _pinballFactor);
            }
            return 0;
        }
        public int ContactType { get { return _cType; } }
        public int RBDContactDetection { get { return _cRBDContactDetection; } }
        public double RestitutionFactor { get { return _restFactor; } }
        public string PinballType { get { return _pinballType; } }
        public double PinballRadius { get { return _pinballRadius; } }
        public double PinballFactor { get { return _pinballFactor; } }
        public double FrictionCoefficient { get { return _frictionCoefficient; } }
        /// <summary>
        /// The read-only wrapper is a view over the live list, so it reflects any later Read.
        /// </summary>
        public ReadOnlyCollection<ICAEReference> Source
        {
            get { return _contact.AsReadOnly(); }
        }
        public ReadOnlyCollection<ICAEReference> Target
        {
            get { return _target.AsReadOnly(); }
        }
        /// <summary>
        /// Faces are looked up again from the scope names on every get.
        /// </summary>
        public ReadOnlyCollection<ICAEFace> ContactFaces
        {
            get
            {
                // Faces are gathered scope by scope in the order the names were stored; empty
                // names and scopes that do not resolve are skipped.
                List<ICAEFace> contacts = new List<ICAEFace>();
                foreach (string name in _contactScope)
                {

                    if (name.Length > 0)
                    {
                        ICAEScoping s = RefMgr.Scope(name);
                        if (s != null)
                        {
                            // Faces are indexed from 0 here, unlike the 1-based scoping vector in
                            // Read.
                            for (uint i = 0; i < s.Faces.Count; i++)
                            {
                                contacts.Add(s.Faces[i]);
                            }
                        }

                    }
                }
                return contacts.AsReadOnly();
            }
        }
        /// <summary>
        /// Builds the target-side face list from the stored target scope names, rebuilding it on
        /// every get.
        /// </summary>
        public ReadOnlyCollection<ICAEFace> TargetsFaces
        {
            get
            {
                List<ICAEFace> targets = new List<ICAEFace>();
                foreach (string name in _targetScope)
                {

                    if (name.Length > 0)
                    {
                        ICAEScoping s = RefMgr.Scope(name);

                        for (uint i = 0; i < s.Faces.Count; i++)
                        {
                            targets.Add(s.Faces[i]);
                        }
                    }

                }
                return targets.AsReadOnly();
            }
        }

    }

}
