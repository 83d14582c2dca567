// Stand-in for the CAE host's unit system adaptor and unit converter (CAERep object model), on
// the units table of Melmedex.Core.Units.
using Melmedex.Core.Units;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAERepUnitSystemAdaptorDS : ICAERepUnitSystemAdaptorDS
    {
        /// <summary>Quantity names by enumCAERepCategories.</summary>
        static readonly string[] Quantities = { "Length" };

        /// <summary>Unit systems by the solver's unit system index (SMUnitHelper.EDAUnitSystem).</summary>
        static readonly string[] UnitSystems = { "DS_SOLV_MKS", "CGS", "Newton millimeter", "English Engineering",
            "US Engineering", "DS_SOLV_CGS", "DS_SOLV_NMM", "DS_SOLV_BFT", "DS_SOLV_BIN", "microMKS", "DS_SOLV_UMKS", "DS_SOLV_MKS" };

        public void getUnits(int category, int unitSystem, out string unitName)
        {
            unitName = UnitsManager.GetQuantityUnitForUnitSystem(UnitSystems[unitSystem], Quantities[category]);
        }
    }

    public class CAERepUnits
    {
        public void Convert(double value, string fromUnit, string toUnit, string quantity, ref double result)
        {
            result = UnitsManager.ConvertUnit(value, fromUnit, toUnit, quantity);
        }
    }
}
