// Stand-in solver proxy plug-in: solver proxies are plug-ins of other products.
namespace Melmedex.SolverManager.StandInSolver
{
}
