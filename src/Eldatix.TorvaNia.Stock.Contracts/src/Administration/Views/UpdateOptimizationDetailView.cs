/*
 * Carries an Id, its Version and a SafetyStock value for an optimization detail.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class UpdateOptimizationDetailView
    {
        public string Id { get; set; }
        public int Version { get; set; }
        public int SafetyStock { get; set; }
    }
}
