/*
 * Outcome of a load: the errors and warnings it produced, with success meaning there are no errors
 * at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Configuration
{
    public class CDConfigurationResult
    {
        public bool Success => !Errors.Any();

        public IReadOnlyCollection<string> Errors { get; }

        public IReadOnlyCollection<string> Warnings { get; }

        internal CDConfigurationResult(IEnumerable<string> errors, IEnumerable<string> warnings)
        {
            if (errors == null) throw new ArgumentNullException(nameof(errors));
            if (warnings == null) throw new ArgumentNullException(nameof(warnings));
            // The inputs are copied, so later additions to the context's lists do not change this
            // result.
            Errors = errors.ToList().AsReadOnly();
            Warnings = warnings.ToList().AsReadOnly();
        }
    }
}
