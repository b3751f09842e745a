// Stand-in for the global style configuration: the operating mode the styles are read in.
namespace ElleLix.GlobalSettings.GDCTypes
{
    public static class GDCConfig
    {
        /// <summary>0 configuration, 1 runtime.</summary>
        public static int OperatingMode { get; set; } = 1;
    }
}
