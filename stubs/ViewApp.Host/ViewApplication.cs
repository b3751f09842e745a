// Stand-in for the view-app host contract (ElleLix.Client.ViewApp): the ViewApplication base that
// the runtime's App derives from, the content request the host's show/hide API takes, its result,
// and the enums and exit event the runtime uses.
using System;
using System.Collections.Generic;
using System.Windows;
using ElleLix.Client.ViewApp.CommonTypes;
using Prism.Events;

namespace ElleLix.Client.ViewApp
{
    public abstract class ViewApplication
    {
        public abstract string AppDataPath { get; }

        public abstract string ApplicationName { get; }

        public abstract string ApplicationRootFolder { get; }

        public abstract string GalaxyNodeName { get; }

        public abstract string GalaxyName { get; }

        public abstract bool IsInPreviewMode { get; }

        public abstract bool IsInDesignMode { get; }

        public abstract void CloseViewApplication();

        public abstract Result ShowContent(ContentInfo contentInfo);

        public abstract Result HideContent(ContentInfo contentInfo);

        public abstract void CloseLayout(object control);

        public abstract void SetLayoutState(object control, WindowState layoutState);

        public abstract void ActivateSlideInPane(object control, SlideInPanePosition slideInPanePosition);

        public abstract object GetService(string type);

        public abstract object GetService(Type type);
    }

    /// <summary>
    /// The outcome of a host API call and its message.
    /// </summary>
    public sealed class Result
    {
        public Result(bool success, string message)
        {
            this.Success = success;
            this.Message = message;
        }

        public bool Success { get; }

        public string Message { get; }
    }

    /// <summary>
    /// A request to show or hide content through the host API.
    /// </summary>
    public class ContentInfo
    {
        public string ContentName { get; set; }

        public string PaneName { get; set; }

        public string ContentType { get; set; }

        public SearchScope SearchScope { get; set; }

        public object Source { get; set; }

        public string Name { get; set; }

        public string OwningObject { get; set; }

        public IDictionary<string, IPropertyValue> PropertyOverrides { get; set; }
    }

    public enum SlideInPanePosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum StartupMode
    {
        Normal,
        ReadOnly,
        LiveMode
    }

    /// <summary>
    /// Published when the view application exits.
    /// </summary>
    public class ViewAppExitEvent : PubSubEvent
    {
    }
}
