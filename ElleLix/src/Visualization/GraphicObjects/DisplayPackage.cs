using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.GraphicObjects
{
    /// <summary>
    /// The package the configuration host loads for a display: its definition goes into a display
    /// container.
    /// </summary>
    public class DisplayPackage : CommonSymbolDisplayPackage
    {
        public DisplayPackage()
        {
            m_containerType = aaContainerType.Display;
        }
    }
}
