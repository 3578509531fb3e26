// Stand-in for the Lantario ASK control program (not the real program).
using System.Reflection;

[assembly: AssemblyTitle("ASK_askcontrol")]
[assembly: AssemblyVersion("3.1.1.0")]
[assembly: AssemblyFileVersion("3.1.1.0")]
