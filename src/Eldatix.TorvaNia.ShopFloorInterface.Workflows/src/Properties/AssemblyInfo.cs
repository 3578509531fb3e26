using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Synchronization.Tests")]
