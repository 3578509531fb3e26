namespace Eldatix.AP.Common.Commands.CommandPipelineConnectors
{
    using global::System;
    using global::System.Diagnostics;

    /// <summary>
    /// Chain builder that, besides linking each added command, replaces its execute decorator so
    /// the command's own work runs between a Stopwatch start and stop.
    /// </summary>
    public class TimeMeasurementLogDebugTraceCommandConnector : CommandSuccessorConnector
    {
        public override void Add(ICommandHandler command)
        {
            base.Add(command);
            command.OnExecuteDecorator = Measure;
        }

        private void Measure(Action method, IExecCommand param)
        {
            Stopwatch measureWatch = new Stopwatch();
            measureWatch.Start();
            // Only OnExecute is wrapped, so successors fall outside the measured span.
            method();
            measureWatch.Stop();
        }
    }
}
