// Stand-in for the view-app common types' IPropertyValue: a value that overrides a property of
// shown content.
namespace ElleLix.Client.ViewApp.CommonTypes
{
    public interface IPropertyValue
    {
    }
}
