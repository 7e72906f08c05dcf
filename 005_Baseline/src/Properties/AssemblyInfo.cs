using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Baseline.UI")]
[assembly: AssemblyProduct("Baseline")]
[assembly: AssemblyVersion("6.0.0.0")]
[assembly: AssemblyFileVersion("6.0.0.0")]
// The menus, commands and the tool are COM classes that ArcMap creates by ProgID.
[assembly: ComVisible(true)]
