// Stand-in for the third-party docking controls: a dock site with auto-hide tool window containers
// on its four edges, whose popup opens when a tool window is activated and closes on request,
// raising the dock site's popup events. Plain WPF content controls otherwise.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockSite : ContentControl
    {
        public DockSite()
        {
            this.PrimaryDockHost = new DockHost(this);
            this.AutoHideLeftContainers = new ToolWindowContainerCollection(this);
            this.AutoHideRightContainers = new ToolWindowContainerCollection(this);
            this.AutoHideTopContainers = new ToolWindowContainerCollection(this);
            this.AutoHideBottomContainers = new ToolWindowContainerCollection(this);
        }

        public event EventHandler<DockingWindowEventArgs> WindowAutoHidePopupOpened;

        public event EventHandler<DockingWindowEventArgs> WindowAutoHidePopupClosed;

        public ToolWindowContainerCollection AutoHideLeftContainers { get; }

        public ToolWindowContainerCollection AutoHideRightContainers { get; }

        public ToolWindowContainerCollection AutoHideTopContainers { get; }

        public ToolWindowContainerCollection AutoHideBottomContainers { get; }

        public DockHost PrimaryDockHost { get; }

        internal void OnAutoHidePopupOpened(DockingWindow window)
        {
            this.WindowAutoHidePopupOpened?.Invoke(this, new DockingWindowEventArgs(window));
        }

        internal void OnAutoHidePopupClosed(DockingWindow window)
        {
            this.WindowAutoHidePopupClosed?.Invoke(this, new DockingWindowEventArgs(window));
        }
    }

    public class DockHost
    {
        private readonly DockSite dockSite;
        private DockingWindow popupWindow;

        internal DockHost(DockSite dockSite)
        {
            this.dockSite = dockSite;
        }

        public bool IsAutoHidePopupOpen => this.popupWindow != null;

        /// <summary>
        /// animate and focusDocument are ignored in this stub: the popup closes at once and the
        /// closed event fires synchronously. In the library, these arguments control the closing
        /// animation and whether focus moves to a document.
        /// </summary>
        public void CloseAutoHidePopup(bool animate, bool focusDocument)
        {
            var window = this.popupWindow;
            if (window != null)
            {
                this.popupWindow = null;
                this.dockSite.OnAutoHidePopupClosed(window);
            }
        }

        internal void OpenAutoHidePopup(DockingWindow window)
        {
            if (this.popupWindow != window)
            {
                this.CloseAutoHidePopup(false, false);
                this.popupWindow = window;
                this.dockSite.OnAutoHidePopupOpened(window);
            }
        }
    }

    public class Workspace : ContentControl
    {
    }

    public class DockingWindow : ContentControl
    {
        public bool CanClose { get; set; }

        public bool CanDock { get; set; }

        public bool CanDragTab { get; set; }

        public bool CanFloat { get; set; }

        public bool HasTitleBar { get; set; }

        internal ToolWindowContainer Container { get; set; }

        /// <summary>
        /// Activating an auto-hidden window opens the auto-hide popup of its dock site.
        /// </summary>
        public void Activate()
        {
            // In this stub, Activate only opens the auto-hide popup, and only for a window whose
            // container sits in a dock site's auto-hide collection; otherwise it does nothing. The
            // library's Activate also activates and focuses docked windows.
            this.Container?.DockSite?.PrimaryDockHost.OpenAutoHidePopup(this);
        }
    }

    public class ToolWindow : DockingWindow
    {
    }

    public class ToolWindowContainer : ContentControl
    {
        public ToolWindowContainer()
        {
            this.Windows = new DockingWindowCollection(this);
        }

        public DockingWindowCollection Windows { get; }

        internal DockSite DockSite { get; set; }
    }

    public class DockingWindowCollection : Collection<DockingWindow>
    {
        private readonly ToolWindowContainer container;

        internal DockingWindowCollection(ToolWindowContainer container)
        {
            this.container = container;
        }

        protected override void InsertItem(int index, DockingWindow item)
        {
            item.Container = this.container;
            base.InsertItem(index, item);
        }
    }

    public class ToolWindowContainerCollection : Collection<ToolWindowContainer>
    {
        private readonly DockSite dockSite;

        internal ToolWindowContainerCollection(DockSite dockSite)
        {
            this.dockSite = dockSite;
        }

        protected override void InsertItem(int index, ToolWindowContainer item)
        {
            item.DockSite = this.dockSite;
            base.InsertItem(index, item);
        }
    }

    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            this.Window = window;
        }

        public DockingWindow Window { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.Docking.Primitives
{
    public class AutoHideTabStrip : ItemsControl
    {
    }
}

namespace ActiproSoftware.Windows.Controls
{
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
