// Model/App.cs imports these namespaces; none of their types is part of this assembly's build, so
// they are declared empty here.
namespace ElleLix.Visualization.Client.Application.Model.SharedLib
{
}

namespace ElleLix.Visualization.Client.Application.Model.CustomScreenProfiles
{
}
