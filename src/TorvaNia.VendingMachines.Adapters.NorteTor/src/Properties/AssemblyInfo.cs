using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("VendingAdapters.Tests")]
