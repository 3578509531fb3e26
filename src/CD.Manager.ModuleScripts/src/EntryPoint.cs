/*
 * One script entry point read from a manifest. It holds the script type, a timestamp used for
 * ordering, the host that runs it and its owning manifest. Assigning ExeHost keeps that host's
 * EntryPoint back-reference in step.
 */
using System;

namespace Eldatix.CD.Manager.ModuleScripts
{
    internal class EntryPoint : IEntryPoint
    {
        private IExecutionHost _executionHost;

        public EntryPoint(ScriptType type)
        {
            Type = type;
        }

        public ScriptType Type { get; }

        public DateTime ExecutionOrder { get; set; }

        public IExecutionHost ExeHost
        {
            get
            {
                return _executionHost;
            }

            set
            {
                // The old host is detached first and the new one attached afterwards. Assigning
                // null only detaches. Any host assigned must be a concrete ExecutionHost, or the
                // cast in SetEntryPoint throws.
                SetEntryPoint(null);
                _executionHost = value;
                SetEntryPoint(this);
            }
        }

        public IManifest Manifest { get; set; }

        private void SetEntryPoint(IEntryPoint entryPoint)
        {
            if (_executionHost != null)
            {
                ((ExecutionHost)_executionHost).EntryPoint = entryPoint;
            }
        }
    }
}
