/*
 * Carries only the id passed when a stock optimization simulation is started.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class StockOptimizationSimulationStartParams
    {
        public string Id { get; set; }
    }
}
