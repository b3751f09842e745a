/*
 * Holds a fixed set of internal string names, each equal to its field name except
 * ShowContentSynchronizationCurrentActivity, whose value has a hyphen between its two parts. They
 * are static readonly fields, read at run time rather than inlined as constants.
 */
namespace ElleLix.Visualization.Client.Application
{
    static class CustomFlags
    {
        internal static readonly string ShowContent = "ShowContent";
        internal static readonly string ShowDefContentCallup = "ShowDefContentCallup";
        internal static readonly string Splashscreen = "Splashscreen";
        internal static readonly string ACFLoad = "ACFLoad";
        internal static readonly string CustomPropertyLayoutOverride = "CustomPropertyLayoutOverride";
        /// <summary>
        /// The value differs from the field name by a hyphen before CurrentActivity, so matching on
        /// the field name text would fail.
        /// </summary>
        internal static readonly string ShowContentSynchronizationCurrentActivity = "ShowContentSynchronization-CurrentActivity";
        internal static readonly string CloseScreenInfo = "CloseScreenInfo";
        internal static readonly string ShowScreenInfo = "ShowScreenInfo";
        internal static readonly string UpdateScreenInfo = "UpdateScreenInfo";
        internal static readonly string HideContent = "HideContent";
        internal static readonly string SlideinPaneDispatcher = "SlideinPaneDispatcher";
        internal static readonly string LayoutAutoFill = "LayoutAutoFill";
    }
}
