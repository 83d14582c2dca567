// Stand-in for the CAE host's unit system adaptor and unit converter (CAERep object model).
using System;

namespace Melmedex.Common.Interop.CAERepObjects
{
    public class CAERepUnitSystemAdaptorDS : ICAERepUnitSystemAdaptorDS
    {
        public void getUnits(int category, int unitSystem, out string unitName)
        {
            throw new NotSupportedException("[geometry-mesh] is not resolved yet");
        }
    }

    public class CAERepUnits
    {
        public void Convert(double value, string fromUnit, string toUnit, string quantity, ref double result)
        {
            throw new NotSupportedException("[geometry-mesh] is not resolved yet");
        }
    }
}
