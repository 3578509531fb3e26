using System;

namespace Eldatix.CD.Environment.Contracts
{
    [Serializable]
    public enum ModuleStatus
    {
        /// <summary>
        /// None is the zero default. Members cross the pipe by name, so renaming one breaks peers
        /// using the old name.
        /// </summary>
        None,

        Initialized,
        Starting,
        Started,

        Stopping,
        Stopped,

        Faulted,
        RestartScheduled,

        /// <summary>
        /// The environment host's view: the module failed. From Failed a restart is scheduled
        /// (Faulted) or the module stays down.
        /// </summary>
        Failed
    }
}
