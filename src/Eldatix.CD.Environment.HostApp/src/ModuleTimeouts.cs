/*
 * Holds one timeout for each module status the host waits for.
 */
using System;
using Eldatix.CD.Configuration;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class ModuleTimeouts
    {
        public TimeSpan Initialized { get; set; }
        public TimeSpan Started { get; set; }
        public TimeSpan Starting { get; set; }
        public TimeSpan Stopped { get; set; }
        public TimeSpan Stopping { get; set; }

        /// <summary>
        /// Applies one value to all five statuses; DynamicModule passes 60 minutes.
        /// </summary>
        public ModuleTimeouts(TimeSpan defaultTimeout)
        {
            Initialized = defaultTimeout;
            Started = defaultTimeout;
            Starting = defaultTimeout;
            Stopping = defaultTimeout;
            Stopped = defaultTimeout;
        }

        /// <summary>
        /// Starts from one minute for every status, then takes Initialized, Started and Stopped
        /// from the environment, so Starting and Stopping stay at one minute.
        /// </summary>
        public ModuleTimeouts(CDEnvironmentInfo environmentInfo)
            : this(TimeSpan.FromMinutes(1))
        {
            if (environmentInfo == null)
                throw new ArgumentNullException("environmentInfo");

            Initialized = environmentInfo.ModuleInitializeTimeout;
            Started = environmentInfo.ModuleStartTimeout;
            Stopped = environmentInfo.ModuleStopTimeout;
        }
    }
}
