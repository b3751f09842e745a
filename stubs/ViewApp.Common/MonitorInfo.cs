// Stand-in for the client common library's MonitorInfo. The real one asks the operating system
// for the attached monitors; here the host (or a test) sets Monitors to the monitors it has.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleLix.Visualization.Client.Common
{
    public sealed class MonitorInfo
    {
        private static IList<MonitorInfo> monitors = new List<MonitorInfo>();

        public MonitorInfo(string name, Rect monitorArea, Rect workArea, bool isPrimary)
        {
            Name = name;
            MonitorArea = monitorArea;
            WorkArea = workArea;
            IsPrimary = isPrimary;
        }

        /// <summary>The monitors attached; never null.</summary>
        public static IList<MonitorInfo> Monitors
        {
            get => monitors;
            set => monitors = value ?? new List<MonitorInfo>();
        }

        /// <summary>The primary monitor, or null when none is known.</summary>
        public static MonitorInfo PrimaryMonitor => Monitors.FirstOrDefault(m => m.IsPrimary);

        public string Name { get; }

        /// <summary>The whole monitor in virtual-screen coordinates.</summary>
        public Rect MonitorArea { get; }

        /// <summary>The monitor less the taskbar.</summary>
        public Rect WorkArea { get; }

        public bool IsPrimary { get; }

        /// <summary>
        /// The monitor that holds the centre of the rectangle, else the one it overlaps most; null
        /// when it lies on none.
        /// </summary>
        public static MonitorInfo GetMonitor(Rect bounds)
        {
            var centre = new Point(bounds.X + (bounds.Width / 2), bounds.Y + (bounds.Height / 2));
            return Monitors.FirstOrDefault(m => m.MonitorArea.Contains(centre))
                ?? Monitors
                    .Select(m => new { Monitor = m, Overlap = Rect.Intersect(m.MonitorArea, bounds) })
                    .Where(x => !x.Overlap.IsEmpty && x.Overlap.Width * x.Overlap.Height > 0)
                    .OrderByDescending(x => x.Overlap.Width * x.Overlap.Height)
                    .Select(x => x.Monitor)
                    .FirstOrDefault();
        }

        /// <summary>
        /// The monitor of a window, from its Left, Top, ActualWidth and ActualHeight (read by
        /// name, so this library needs no window type); null when it lies on none.
        /// </summary>
        public static MonitorInfo GetMonitor(object window)
        {
            if (window == null)
            {
                return null;
            }

            double Read(string name) => System.Convert.ToDouble(window.GetType().GetProperty(name)?.GetValue(window) ?? 0d, System.Globalization.CultureInfo.InvariantCulture);
            return GetMonitor(new Rect(Read("Left"), Read("Top"), Read("ActualWidth"), Read("ActualHeight")));
        }

        /// <summary>
        /// Re-reads the monitors after a display or work-area change. Here they are the ones the
        /// host set, so there is nothing to re-read.
        /// </summary>
        public static void Refresh()
        {
        }
    }
}
