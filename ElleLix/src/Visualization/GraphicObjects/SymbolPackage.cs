using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.GraphicObjects
{
    /// <summary>
    /// The package the configuration host loads for a symbol: its definition goes into a symbol
    /// container.
    /// </summary>
    public class SymbolPackage : CommonSymbolDisplayPackage
    {
        public SymbolPackage()
        {
            m_containerType = aaContainerType.Symbol;
        }
    }
}
