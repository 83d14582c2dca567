/*
 * Holds compile-time constants for the version, product name and release type, with the version
 * given in integer, string and double forms.
 */
namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Because these values are const, assemblies that read them compile the values in, so those
    /// assemblies must be rebuilt after any change here.
    /// </summary>
    public static class VersionInfo
    {
        public const string STRCOPYRIGHT = "Copyright 2017";
        public const int VER    = 182;

        public const string STRVER = "182";
        public const double PROVER = 18.2;
        public const string STRPRODVER = "18.2";

        public const string STRPRODNAME = "MELMEDEX Workbench Products";
        public const string STRVVER     = "v182";

        public const string STRPRODTYPE = "RELEASE";
    }
}
