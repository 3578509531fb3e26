/*
 * Collects the error and warning messages of one load and turns them into a result. Errors decide
 * success, while warnings are only reported.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.CD.Configuration
{
    public sealed class CDConfigurationContext
    {
        public List<string> Errors { get; } = new List<string>();

        public List<string> Warnings { get; } = new List<string>();
    
        public CDConfigurationResult ToResult()
        {
            return new CDConfigurationResult(Errors, Warnings);
        }

        public CDConfigurationResult<T> ToResult<T>(T value)
        {
            return new CDConfigurationResult<T>(value, Errors, Warnings);
        }

        /// <summary>
        /// Optional messages are dropped. Only the Warning and Required levels are recorded.
        /// </summary>
        public void AddMessage(MandatoryLevel mandatoryLevel, string message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (mandatoryLevel == MandatoryLevel.Required)
            {
                Errors.Add(message);
            }
            else if (mandatoryLevel == MandatoryLevel.Warning)
            {
                Warnings.Add(message);
            }
        }
    }
}
