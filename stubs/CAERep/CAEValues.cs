// Stand-in for the CAE host's CAERep COM object model: identities, 1-based vectors, property
// values and property maps of the stand-in's model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Melmedex.Common.Interop.MelvirenCoreObjects;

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

    /// <summary>A 1-based vector, also the host's 1-based string collection.</summary>
    public class CAEVector : ICAEVector, IMelvirenBSTRColl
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

        /// <summary>Writes the value into a Property element in the format that Read reads.</summary>
        internal void Write(XmlElement element)
        {
            ICAEVector vector = ValueByVector;
            if (vector == null) {
                element.SetAttribute("type", TypeOf(Value));
                element.InnerText = Format(Value);
            }
            else {
                element.SetAttribute("type", (vector.Count == 0 ? "string" : TypeOf(vector[1])) + "[]");
                for (uint i = 1; i <= vector.Count; i++)
                    element.AppendChild(element.OwnerDocument.CreateElement("Item")).InnerText = Format(vector[i]);
            }
            if (!string.IsNullOrEmpty(Quantity))
                element.SetAttribute("quantity", Quantity);
            if (!string.IsNullOrEmpty(Unit))
                element.SetAttribute("unit", Unit);
        }

        static string TypeOf(object value)
        {
            if (value is double)
                return "double";
            if (value is int)
                return "int";
            if (value is uint)
                return "uint";
            return value is bool ? "bool" : "string";
        }

        static string Format(object value)
        {
            if (value is double)
                return XmlConvert.ToString((double)value);
            if (value is bool)
                return XmlConvert.ToString((bool)value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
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

    /// <summary>The properties of an object by name (1-based).</summary>
    public class CAEPropertyMap : ICAEPropertyMap
    {
        readonly List<string> names = new List<string>();
        readonly List<ICAEPropertyValue> values = new List<ICAEPropertyValue>();

        internal void Add(string name, ICAEPropertyValue value)
        {
            names.Add(name);
            values.Add(value);
        }

        public uint Count
        {
            get { return (uint)names.Count; }
        }

        public void getItem(uint index, ref string name, ref object value)
        {
            name = names[(int)index - 1];
            value = values[(int)index - 1];
        }
    }
}
