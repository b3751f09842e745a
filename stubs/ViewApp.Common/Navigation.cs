// Stand-in for the client navigation library: a navigation action (the content it names and the
// category of that content) and the helpers for its backslash-separated content paths.
namespace ElleLix.Client.Navigation
{
    public static class PathUtil
    {
        public const char Separator = '\\';

        /// <summary>The path less its last part; empty for a path of one part.</summary>
        public static string GetParentPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            int index = path.LastIndexOf(Separator);
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        public static string BuildPath(string parentPath, string name)
        {
            if (string.IsNullOrEmpty(parentPath))
            {
                return name;
            }

            return parentPath.TrimEnd(Separator) + Separator + name;
        }

        /// <summary>The last part of the path; the path itself for a path of one part.</summary>
        public static string GetNameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            int index = path.LastIndexOf(Separator);
            return index < 0 ? path : path.Substring(index + 1);
        }
    }
}

namespace ElleLix.Client.Navigation.Action
{
    public class NavigationAction
    {
        /// <summary>The content the action names (a path or a display identifier).</summary>
        public string Value { get; set; }

        /// <summary>The category of that content, for example "DisplayModule".</summary>
        public string ContentCategory { get; set; }

        /// <summary>Whether the content binds its data after it is shown.</summary>
        public bool IsDelayedBinding { get; set; }

        /// <summary>Runs the action; the base action has nothing to run.</summary>
        public virtual void Execute(ActionParameters actionParameters)
        {
        }
    }
}
