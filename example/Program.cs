namespace Melmedex.SolverManager.Example
{
    static class Program
    {
        static void Main(string[] args)
        {
        }
    }
}
