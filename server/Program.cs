namespace Melmedex.SolverManager.Server
{
    static class Program
    {
        static void Main()
        {
        }
    }
}
