/*
 * Holds validation error messages; a result is valid exactly when it has no errors.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Deployment.Contract
{
    public class ValidationResult
    {
        public ValidationResult()
        {
            this.Errors = new string[0];
        }

        public ValidationResult(IEnumerable<string> errors)
        {
            // Copies the sequence into an array once, and treats null as no errors.
            this.Errors = errors?.ToArray() ?? new string[0];
        }

        public string[] Errors { get; }

        public bool IsValid => !this.Errors.Any();
    }
}
