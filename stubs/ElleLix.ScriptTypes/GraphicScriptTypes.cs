// Stand-in for the graphic client's script types: the script-function catalog only passes or
// creates them.
namespace ElleLix.Visualization.GraphicScriptTypes
{
    public static class aaGraphic
    {
        public class GraphicInfo { }

        public class GraphicCollection { }

        public class aaPoint
        {
            public aaPoint() { }
        }
    }

    public static class aaContent
    {
        public class ContentInfo { }
    }
}
