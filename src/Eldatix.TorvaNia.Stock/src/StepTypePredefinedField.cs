/*
 * Plain pairing of a step type name with an array of field names.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class StepTypePredefinedField
    {
        public string StepType { get; set; }

        public string[] Fields { get; set; }
    }
}
