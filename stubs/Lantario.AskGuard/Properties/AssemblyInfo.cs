// Stand-in for the Lantario ASK guard program (not the real program).
using System.Reflection;

[assembly: AssemblyTitle("ask_guard")]
[assembly: AssemblyVersion("3.1.1.0")]
[assembly: AssemblyFileVersion("3.1.1.0")]
