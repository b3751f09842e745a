using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicObjects.Logger
{
    /// <summary>
    /// Each flag is registered once, when the class is first touched; the id is used to filter
    /// custom log messages.
    /// </summary>
    internal static class CustomFlags
    {
        internal static readonly int ObjectWizard = Diagnostics.Logger.LogRegisterCustomFlag("ObjectWizard");
        internal static readonly int Conversion = Diagnostics.Logger.LogRegisterCustomFlag("Conversion");
        internal static readonly int ViewAppReference = Diagnostics.Logger.LogRegisterCustomFlag( "ResolveViewAppReference" );
    }
} // namespace ElleLix.Visualization.GraphicObjects.Logger
