// Stand-in for the product's units library (Melmedex.Core.Units): one small table of unit
// systems, quantities and units.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Melmedex.Core.Units
{
    /// <summary>A value with its unit.</summary>
    public class Quantity
    {
        public Quantity(double value, string unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; private set; }
        public string Unit { get; private set; }
        public bool HasUnit { get { return !string.IsNullOrEmpty(Unit); } }

        /// <summary>The value in another unit of the same quantity.</summary>
        public Quantity ConvertUnit(string unit)
        {
            ReadOnlyCollection<string> targetNames = UnitsManager.GetQuantityNamesForUnit(unit);
            foreach (string name in UnitsManager.GetQuantityNamesForUnit(Unit))
                if (targetNames.Contains(name))
                    return new Quantity(UnitsManager.ConvertUnit(Value, Unit, unit, name), unit);
            throw new ArgumentException("Cannot convert " + Unit + " to " + unit, "unit");
        }

        /// <summary>The value in the unit that the unit system gives the quantity.</summary>
        public Quantity ConvertToUnitSystem(string unitSystem, string quantityName)
        {
            string unit = UnitsManager.GetQuantityUnitForUnitSystem(unitSystem, quantityName);
            return new Quantity(UnitsManager.ConvertUnit(Value, Unit, unit, quantityName), unit);
        }
    }

    /// <summary>The table of unit systems, quantities and units.</summary>
    public static class UnitsManager
    {
        static readonly string[] SystemNames = { "SI", "CGS", "Newton millimeter", "microMKS", "English Engineering", "US Engineering" };

        /// <summary>The solver systems: the system above at the same place, with temperatures in
        /// C (metric) or F and angles in rad.</summary>
        static readonly string[] SolverSystemNames = { "DS_SOLV_MKS", "DS_SOLV_CGS", "DS_SOLV_NMM", "DS_SOLV_UMKS", "DS_SOLV_BFT", "DS_SOLV_BIN" };

        /// <summary>Each quantity's unit in the systems of SystemNames, in that order.</summary>
        static readonly Dictionary<string, string[]> SystemUnits = new Dictionary<string, string[]> {
            { "Length", new[] { "m", "cm", "mm", "um", "ft", "in" } },
            { "Mass", new[] { "kg", "g", "kg", "kg", "slug", "lbm" } },
            { "Time", new[] { "s", "s", "s", "s", "s", "s" } },
            { "Temperature", new[] { "K", "K", "K", "K", "F", "F" } },
            { "Angle", new[] { "rad", "deg", "deg", "deg", "deg", "deg" } },
            { "Force", new[] { "N", "dyne", "N", "uN", "lbf", "lbf" } },
            { "Pressure", new[] { "Pa", "dyne cm^-2", "MPa", "MPa", "lbf ft^-2", "psi" } },
            { "Density", new[] { "kg m^-3", "g cm^-3", "kg mm^-3", "kg um^-3", "slug ft^-3", "lbm in^-3" } },
            { "Heat Transfer Coefficient", new[] { "W m^-2 K^-1", "W cm^-2 K^-1", "W mm^-2 K^-1", "pW um^-2 K^-1", "BTU s^-1 ft^-2 F^-1", "BTU s^-1 in^-2 F^-1" } },
            { "Dimensionless", new[] { "", "", "", "", "", "" } }
        };

        const double Ft = 0.3048, In = 0.0254, Lbm = 0.45359237, Lbf = 4.4482216152605, Slug = Lbf / Ft, Btu = 1055.05585262;

        /// <summary>Quantity, unit, factor and offset: value in the SI unit = value * factor + offset.</summary>
        static readonly UnitEntry[] Units = {
            Unit("Length", "m", 1), Unit("Length", "cm", 1e-2), Unit("Length", "mm", 1e-3), Unit("Length", "um", 1e-6),
            Unit("Length", "ft", Ft), Unit("Length", "in", In),
            Unit("Mass", "kg", 1), Unit("Mass", "g", 1e-3), Unit("Mass", "slug", Slug), Unit("Mass", "lbm", Lbm),
            Unit("Time", "s", 1),
            Unit("Temperature", "K", 1), Unit("Temperature", "C", 1, 273.15), Unit("Temperature", "F", 5.0 / 9, 459.67 * 5 / 9),
            Unit("Angle", "rad", 1), Unit("Angle", "deg", Math.PI / 180),
            Unit("Force", "N", 1), Unit("Force", "dyne", 1e-5), Unit("Force", "uN", 1e-6), Unit("Force", "lbf", Lbf),
            Unit("Pressure", "Pa", 1), Unit("Pressure", "dyne cm^-2", 0.1), Unit("Pressure", "MPa", 1e6),
            Unit("Pressure", "lbf ft^-2", Lbf / (Ft * Ft)), Unit("Pressure", "psi", Lbf / (In * In)),
            Unit("Density", "kg m^-3", 1), Unit("Density", "g cm^-3", 1e3), Unit("Density", "kg mm^-3", 1e9),
            Unit("Density", "kg um^-3", 1e18), Unit("Density", "slug ft^-3", Slug / (Ft * Ft * Ft)), Unit("Density", "lbm in^-3", Lbm / (In * In * In)),
            Unit("Heat Transfer Coefficient", "W m^-2 K^-1", 1), Unit("Heat Transfer Coefficient", "W cm^-2 K^-1", 1e4),
            Unit("Heat Transfer Coefficient", "W mm^-2 K^-1", 1e6), Unit("Heat Transfer Coefficient", "pW um^-2 K^-1", 1),
            Unit("Heat Transfer Coefficient", "BTU s^-1 ft^-2 F^-1", Btu * 1.8 / (Ft * Ft)),
            Unit("Heat Transfer Coefficient", "BTU s^-1 in^-2 F^-1", Btu * 1.8 / (In * In)),
            Unit("Dimensionless", "", 1)
        };

        static UnitEntry Unit(string quantityName, string unit, double factor, double offset = 0)
        {
            return new UnitEntry { QuantityName = quantityName, Name = unit, Factor = factor, Offset = offset };
        }

        class UnitEntry
        {
            public string QuantityName, Name;
            public double Factor, Offset;
        }

        /// <summary>The unit of the quantity in the unit system.</summary>
        public static string GetQuantityUnitForUnitSystem(string unitSystem, string quantityName)
        {
            string[] units;
            if (quantityName == null || !SystemUnits.TryGetValue(quantityName, out units))
                throw new ArgumentException("Unknown quantity: " + quantityName, "quantityName");
            int index = Array.IndexOf(SystemNames, unitSystem);
            if (index >= 0)
                return units[index];
            index = Array.IndexOf(SolverSystemNames, unitSystem);
            if (index < 0)
                throw new ArgumentException("Unknown unit system: " + unitSystem, "unitSystem");
            if (quantityName == "Temperature")
                return index < 4 ? "C" : "F";
            return quantityName == "Angle" ? "rad" : units[index];
        }

        /// <summary>The quantities measured in the unit.</summary>
        public static ReadOnlyCollection<string> GetQuantityNamesForUnit(string unit)
        {
            List<string> names = new List<string>();
            foreach (UnitEntry entry in Units)
                if (entry.Name == unit)
                    names.Add(entry.QuantityName);
            if (names.Count == 0)
                throw new ArgumentException("Unknown unit: " + unit, "unit");
            return names.AsReadOnly();
        }

        /// <summary>The value converted from one unit of the quantity to another.</summary>
        public static double ConvertUnit(double value, string fromUnit, string toUnit, string quantityName)
        {
            UnitEntry from = Find(fromUnit, quantityName), to = Find(toUnit, quantityName);
            if (from == to)
                return value;
            return (value * from.Factor + from.Offset - to.Offset) / to.Factor;
        }

        static UnitEntry Find(string unit, string quantityName)
        {
            foreach (UnitEntry entry in Units)
                if (entry.QuantityName == quantityName && entry.Name == unit)
                    return entry;
            throw new ArgumentException("Unknown unit of " + quantityName + ": " + unit, "unit");
        }
    }
}
