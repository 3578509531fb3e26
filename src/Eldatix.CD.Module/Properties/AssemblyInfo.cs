using System.Runtime.CompilerServices;

// The module runtime creates the context, registers services and calls the entry point.
[assembly: InternalsVisibleTo("Eldatix.CD.Module.Runtime")]
