/*
 * Maps an integer unit-system code to a unit system name string, returning null for any code it
 * does not know.
 */
namespace Melmedex.SolverManager.ServerLib
{
    public static class SMUnitHelper
    {
        public static string EDAUnitSystem(int unitSystem)
        {

            switch (unitSystem)
            {
                // Codes 0 and 11 share one name. Codes 5 to 8 and 10 give the DS_SOLV_ forms,
                // while 1 to 4 and 9 give plain names.
                case 0:
                case 11:
                    return "DS_SOLV_MKS";
                case 5:
                    return "DS_SOLV_CGS";
                case 1:
                    return "CGS";
                case 6:
                    return "DS_SOLV_NMM";
                case 2:
                    return "Newton millimeter";
                case 7:
                    return "DS_SOLV_BFT";
                case 3:
                    return "English Engineering";
                case 8:
                    return "DS_SOLV_BIN";
                case 4:
                    return "US Engineering";
                case 10:
                    return "DS_SOLV_UMKS";
                case 9:
                    return "microMKS";
                // Any other code, such as 12 or -1, gives null, so callers must handle a missing
                // name.
                default:
                    return null;
            }
        }
    }
}
