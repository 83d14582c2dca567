// Stand-in for the CAE host's CAERep COM object model: identities, 1-based vectors and property
// values of the stand-in's model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAEIdentity : ICAEIdentity
    {
        internal CAEIdentity(string typeName, string name, uint id)
        {
            TypeName = typeName;
            Name = name;
            Id = id;
        }

        internal string TypeName { get; private set; }
        internal string Name { get; private set; }
        internal uint Id { get; private set; }
    }

    /// <summary>A 1-based vector.</summary>
    public class CAEVector : ICAEVector
    {
        readonly List<object> items = new List<object>();

        public uint Count
        {
            get { return (uint)items.Count; }
        }

        public object this[uint index]
        {
            get { return items[(int)index - 1]; }
        }

        public void add(object item)
        {
            items.Add(item);
        }
    }

    public class CAEPropertyValue : ICAEPropertyValue
    {
        internal CAEPropertyValue(object value, string quantity, string unit)
        {
            Value = value;
            Quantity = quantity;
            Unit = unit;
        }

        public object Value { get; set; }

        public ICAEVector ValueByVector
        {
            get { return Value as ICAEVector; }
        }

        internal string Quantity { get; private set; }
        internal string Unit { get; private set; }

        internal CAEPropertyValue Copy()
        {
            return new CAEPropertyValue(Value, Quantity, Unit);
        }

        /// <summary>Reads a Property element: type string, double, int, uint or bool, or an array of
        /// these ("double[]") with one Item element per value.</summary>
        internal static CAEPropertyValue Read(XmlElement element)
        {
            string type = element.GetAttribute("type");
            object value;
            if (type.EndsWith("[]")) {
                CAEVector vector = new CAEVector();
                foreach (XmlNode item in element.SelectNodes("Item"))
                    vector.add(Parse(type.Substring(0, type.Length - 2), item.InnerText));
                value = vector;
            }
            else {
                value = Parse(type, element.InnerText);
            }
            return new CAEPropertyValue(value, element.GetAttribute("quantity"), element.GetAttribute("unit"));
        }

        internal static object Parse(string type, string text)
        {
            switch (type) {
                case "":
                case "string":
                    return text;
                case "double":
                    return double.Parse(text, CultureInfo.InvariantCulture);
                case "int":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "uint":
                    return uint.Parse(text, CultureInfo.InvariantCulture);
                case "bool":
                    return XmlConvert.ToBoolean(text.Trim().ToLowerInvariant());
                default:
                    throw new FormatException("Unknown property type: " + type);
            }
        }
    }
}
