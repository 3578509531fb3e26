/*
 * Builds a handler chain by making each newly added command the successor of the current tail.
 * FirstCommand is where execution starts and LastCommand is where the next command attaches.
 * ToString walks the links and joins the type names with "->".
 */
namespace Eldatix.AP.Common.Commands.CommandPipelineConnectors
{
    using global::System;
    using global::System.Collections.Generic;

    public class CommandSuccessorConnector
    {
        public ICommandHandler LastCommand { get; private set; }
        public ICommandHandler FirstCommand { get; private set; }

        /// <summary>
        /// The predicate is evaluated once, while building, not each time the chain runs.
        /// </summary>
        public virtual void Add(ICommandHandler command, Func<bool> ifPredicateValid)
        {
            if (ifPredicateValid())
            {
                Add(command);
            }
        }

        public virtual void Add(ICommandHandler command)
        {
            // Adding A then B makes A the head and B its successor, which gives "A->B".
            if (FirstCommand == null)
            {
                FirstCommand = command;
                LastCommand = command;
                return;
            }
            LastCommand.SetSuccessor(command);
            LastCommand = command;
        }

        /// <summary>
        /// Splices another connector's whole chain after this tail without going through the
        /// virtual Add, so a subclass override is not applied to the included commands.
        /// </summary>
        public void Add(CommandSuccessorConnector include)
        {
            if (FirstCommand == null)
            {
                FirstCommand = include.FirstCommand;
                LastCommand = include.LastCommand;
                return;
            }
            LastCommand.SetSuccessor(include.FirstCommand);
            LastCommand = include.LastCommand;
        }

        public override string ToString()
        {
            var names = new List<string>();
            CommandNames(FirstCommand, names);
            return string.Join("->", names.ToArray());
        }

        private void CommandNames(ICommandHandler command, List<string> names)
        {
            if (command != null)
            {
                names.Add(command.GetType().Name);
                CommandNames((ICommandHandler)command.Successor, names);
            }
        }
    }
}
