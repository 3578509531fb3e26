// Stand-in for the Lantario TB_control program (not the real program): its version as the adapter checks it.
using System.Reflection;

[assembly: AssemblyTitle("TB_control")]
[assembly: AssemblyVersion("2.5.0.0")]
[assembly: AssemblyFileVersion("2.5.0.0")]
