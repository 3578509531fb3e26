using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Eldatix.TorvaNia.VendingMachines.Module")]
