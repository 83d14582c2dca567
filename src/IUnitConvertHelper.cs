/*
 * Declares conversions of quantities into MKS units and back into a user-defined unit system, with
 * angle and temperature options and a readiness flag.
 */
using Melmedex.Core.Units;

namespace Melmedex.SolverManager.ServerLib
{
    public interface IUnitConvertHelper
    {
        Quantity UnitConvertToMKS(double dValue, string quantityName, bool angleInDegrees, bool metricTemperatureInCelsius);
        Quantity UnitConvertToUserDefined(Quantity value, string quantityName, bool angleInDegrees, bool metricTemperatureInCelsius);
        bool IsInitialized { get; }
    }
}
