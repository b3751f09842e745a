namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Kind of device a screen profile is made for.
    /// </summary>
    public enum ScreenProfileDeviceType
    {
        StandardMonitor,
        Tablet,
        Phone
    }
}
