/*
 * Wraps a caller-supplied action as a pipeline command, so logging can sit between other commands;
 * executing it simply invokes the action.
 */
using System;
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class LogCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly Action _action;

        #endregion Fields

        #region Constructor

        public LogCommand(Action logAction)
        {
            _action = logAction;
        }

        #endregion Constructor

        #region Implementation

        protected override void OnExecute()
        {
            _action();
        }

        #endregion Implementation
    }
}
