using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("GraphicScriptFunctions")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("MELNOVO Software, LLC")]
[assembly: AssemblyProduct("InTouch")]
[assembly: AssemblyCopyright("Copyright © 2002-2023 MELNOVO Group Limited and its subsidiaries. All rights reserved.")]
[assembly: AssemblyTrademark("Refer to: https://sw.melnovo.com/legal/trademarks")] 
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.

[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM

[assembly: Guid("f51a9c2a-ebb2-394c-af3a-2a8682b5b831")]
