using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("VendingMachines.Tests")]
