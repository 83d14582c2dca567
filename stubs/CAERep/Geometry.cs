// Stand-in for the CAE host's geometry representation and part manager (CAERep object model,
// DSPartMgr): parts with their transforms, read from the stand-in's model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Melmedex.Common.Interop.DSPartMgr;
using Melmedex.Common.Interop.MelvirenCoreObjects;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEGeometryRep : CAEObject, ICAEGeometryRep
    {
        readonly PmPartMgr partManager;

        internal CAEGeometryRep(CAEDatabase database, XmlElement element) : base(database, element)
        {
            partManager = new PmPartMgr(element);
        }

        public object PartManager
        {
            get { return partManager; }
        }
    }

    /// <summary>The Part elements (id, transform) of a GeometryRep element.</summary>
    class PmPartMgr : IPmPartMgr
    {
        readonly Dictionary<uint, IPmPart> parts = new Dictionary<uint, IPmPart>();

        internal PmPartMgr(XmlElement element)
        {
            foreach (XmlElement part in element.SelectNodes("Part"))
                parts.Add(uint.Parse(part.GetAttribute("id"), CultureInfo.InvariantCulture),
                    new PmPart(new MelvirenTransform(part.GetAttribute("transform"))));
        }

        /// <summary>Throws KeyNotFoundException for an unknown id.</summary>
        public IPmPart get_PartById(uint partId)
        {
            return parts[partId];
        }
    }

    class PmPart : IPmPart
    {
        internal PmPart(IMelvirenTransform transform)
        {
            Transform = transform;
        }

        public IMelvirenTransform Transform { get; private set; }
    }

    /// <summary>A 3x4 matrix read from 12 numbers row by row; column 3 is the translation.</summary>
    class MelvirenTransform : IMelvirenTransform
    {
        readonly double[] at = new double[12];

        internal MelvirenTransform(string text)
        {
            string[] items = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < at.Length; i++)
                at[i] = double.Parse(items[i], CultureInfo.InvariantCulture);
        }

        public double get_At(int row, int col)
        {
            return at[row * 4 + col];
        }
    }
}
