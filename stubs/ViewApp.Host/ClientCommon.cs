// Stand-in for the WPF part of the client common library (ElleLix.Visualization.Client.Common):
// native window helpers, screen positions, a relay command, the show-content error, small
// helpers and the visual element reference list of a layout or view app.
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using ElleLix.Client.Navigation;

namespace ElleLix.Visualization.Client.Common
{
    public static class NativeMethods
    {
        public const int WM_MOVE = 0x0003;
        public const int WM_SETTINGCHANGE = 0x001A;
        public const int WM_DISPLAYCHANGE = 0x007E;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_THEMECHANGED = 0x031A;
        public const int SC_SIZE_MASK = 0xFFF0;
        public const int SC_RESTORE = 0xF120;
        public const int SPI_SETWORKAREA = 0x002F;
        public const int WS_SYSMENU = 0x00080000;
        public const int MFS_GRAYED = 0x00000003;
        public const int MFS_DISABLED = 0x00000003;
        private const int GWL_STYLE = -16;

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Adds and removes window style bits of a window.
        /// </summary>
        public static void UpdateWindowStyle(IntPtr hWnd, int stylesToAdd, int stylesToRemove)
        {
            int style = GetWindowLong(hWnd, GWL_STYLE);
            SetWindowLong(hWnd, GWL_STYLE, (style | stylesToAdd) & ~stylesToRemove);
        }

        /// <summary>
        /// Swallows the theme-changed message on the calling thread, so a theme switch does not
        /// restyle the layouts. Returns the filter, which the caller keeps alive.
        /// </summary>
        public static Delegate AddSuppressThemeChangedHook()
        {
            ThreadMessageEventHandler filter = (ref MSG msg, ref bool handled) =>
            {
                if (msg.message == WM_THEMECHANGED)
                {
                    handled = true;
                }
            };
            ComponentDispatcher.ThreadFilterMessage += filter;
            return filter;
        }
    }

    public static class ScreenHelper
    {
        /// <summary>
        /// The desktop position, in device-independent units, of a point of the element.
        /// </summary>
        public static Point ToDesktopPosition(FrameworkElement element, double x = 0, double y = 0)
        {
            ThrowHelper.ThrowIfArgumentNull(element, "element");
            var position = element.PointToScreen(new Point(x, y));
            var source = PresentationSource.FromVisual(element);
            if (source?.CompositionTarget != null)
            {
                position = source.CompositionTarget.TransformFromDevice.Transform(position);
            }

            return position;
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute)
        {
            ThrowHelper.ThrowIfArgumentNull(execute, "execute");
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Creates the command on first use and keeps it in the given field.
        /// </summary>
        public static ICommand Create(ref ICommand command, Action execute)
        {
            return command ?? (command = new RelayCommand(execute));
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => this.execute();
    }

    public enum ShowContentFailReason
    {
        ContentNotFound,
        RecursiveLayout,
        LayoutNotFound,
        ScreenNotFound,
        LayoutIdAlreadyInUse
    }

    [Serializable]
    public class ShowContentException : Exception
    {
        public ShowContentException(ShowContentFailReason reason)
            : base(string.Format(CultureInfo.InvariantCulture, "The content could not be shown: {0}.", reason))
        {
            this.Reason = reason;
        }

        protected ShowContentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            this.Reason = (ShowContentFailReason)info.GetInt32("Reason");
        }

        public ShowContentFailReason Reason { get; }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Reason", (int)this.Reason);
        }
    }

    public static class CommonHelper
    {
        /// <summary>
        /// The smallest width of a popup window, from the "PopupWindowMinWidth" app setting (50).
        /// </summary>
        public static double PopupWindowMinWidth => ReadSetting("PopupWindowMinWidth", 50);

        /// <summary>
        /// The smallest height of a popup window, from the "PopupWindowMinHeight" app setting (35).
        /// </summary>
        public static double PopupWindowMinHeight => ReadSetting("PopupWindowMinHeight", 35);

        /// <summary>
        /// The display name of a content path: its last part. "Folder\Pump1.Faceplate" gives
        /// "Pump1.Faceplate".
        /// </summary>
        public static string GetDisplayNameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            int index = path.LastIndexOf(PathUtil.Separator);
            return index < 0 ? path : path.Substring(index + 1);
        }

        private static double ReadSetting(string key, double defaultValue)
        {
            return double.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }
    }

    public interface IVisualElementReferenceList
    {
        Tuple<int, string, bool> GetReference(int index);
    }

    /// <summary>
    /// The versioned names of the visual elements a layout or view app refers to, each with a flag
    /// telling whether the reference is in use.
    /// </summary>
    public class VisualElementReferenceList : IVisualElementReferenceList
    {
        private readonly string[] names;
        private readonly bool[] flags;

        public VisualElementReferenceList(string[] names, bool[] flags)
        {
            ThrowHelper.ThrowIfArgumentNull(names, "names");
            ThrowHelper.ThrowIfArgumentNull(flags, "flags");
            if (names.Length != flags.Length)
            {
                throw new ArgumentException("Each name needs one flag.", "flags");
            }

            this.names = names;
            this.flags = flags;
        }

        /// <summary>
        /// The index, versioned name and flag of a reference.
        /// </summary>
        public Tuple<int, string, bool> GetReference(int index)
        {
            return Tuple.Create(index, this.names[index], this.flags[index]);
        }

        public string[] ToArray()
        {
            return this.names.ToArray();
        }
    }
}

namespace ElleLix.Client.CommonTypes
{
    /// <summary>
    /// The context a display was shown from (the navigation action that showed it).
    /// </summary>
    public interface INavigationActionContext
    {
    }
}

namespace ElleLix.Visualization.LayoutsMetadata
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// Layout metadata kept by the host: the visual element references of each layout by name.
    /// </summary>
    public static class LayoutMetadataCache
    {
        private static readonly ConcurrentDictionary<string, IList<string>> Verls = new ConcurrentDictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);

        public static void SetVerl(string layoutName, IList<string> references)
        {
            Verls[layoutName] = references;
        }

        /// <summary>
        /// The references of a layout; null when none are known.
        /// </summary>
        public static IEnumerable<string> GetVerl(string layoutName)
        {
            return Verls.TryGetValue(layoutName, out IList<string> references) ? references : null;
        }
    }
}

namespace ElleLix.Visualization.Services.RuntimeData.TableBase
{
    using System.Collections.Generic;

    public enum TableType
    {
        ContentTable
    }

    /// <summary>
    /// A container of runtime data tables (a layout's content container).
    /// </summary>
    public interface ITableContainer
    {
        object GetTable(TableType tableType);
    }

    /// <summary>
    /// A table that notifies of changes to its items.
    /// </summary>
    public interface INotifyable
    {
    }

    public class DataTable<T> : INotifyable
    {
        private readonly List<T> items = new List<T>();

        public int ItemCount => this.items.Count;

        public void AddItem(T item) => this.items.Add(item);

        public T GetItem(int index) => this.items[index];
    }
}
