using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Scope = "namespace", Target = "ElleLix.Visualization.Client.Application", Justification = "Too cross cutty to refactor now")]
