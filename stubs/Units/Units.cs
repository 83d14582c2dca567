// Stand-in for the product's units library (Melmedex.Core.Units): one small table of unit
// systems, quantities and units.
using System;
using System.Collections.ObjectModel;

namespace Melmedex.Core.Units
{
    public class Quantity
    {
        public Quantity(double value, string unit)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }

        public double Value { get; private set; }
        public string Unit { get; private set; }
        public bool HasUnit { get { return !string.IsNullOrEmpty(Unit); } }

        public Quantity ConvertUnit(string unit)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }

        public Quantity ConvertToUnitSystem(string unitSystem, string quantityName)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }
    }

    public static class UnitsManager
    {
        public static string GetQuantityUnitForUnitSystem(string unitSystem, string quantityName)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }

        public static ReadOnlyCollection<string> GetQuantityNamesForUnit(string unit)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }

        public static double ConvertUnit(double value, string fromUnit, string toUnit, string quantityName)
        {
            throw new NotSupportedException("[units-materials] is not resolved yet");
        }
    }
}
