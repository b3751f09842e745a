// Stand-in for the view-app common types (ElleLix.Client.ViewApp.CommonTypes): the content
// container of a layout or view app and its factory, the runtime-property contract of shown
// content, the content table row, and the enums of content requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ElleLix.Visualization.Layout.Runtime;

namespace ElleLix.Client.ViewApp.CommonTypes
{
    /// <summary>
    /// The bindings, properties and scripts that come with a layout or with the view app.
    /// </summary>
    public interface IContentContainer : IDisposable
    {
        void SetOwningObject(string owningObject);

        void Load(Stream stream, bool loadMinimalVersion);

        void PostLoad(string galaxyName, string contentName);

        void ApplyBindingAndPropertyChanges(SynchronizationContext context);

        void StartScripting(SynchronizationContext context, Action postAction, object rootView);

        void AddScriptAwareContent(IScriptAware content, string paneName, int contentIndex = -1);
    }

    public interface IContentContainerFactory
    {
        IContentContainer CreateContentContainer();

        IContentContainer CreateViewappContentContainer();
    }

    /// <summary>
    /// Content that takes an owning object and initial custom property values before it loads.
    /// </summary>
    public interface IInitialRuntimeProperties
    {
        string OwningObject { get; set; }

        IDictionary<string, IPropertyValue> InitialCustomPropertyValues { get; set; }

        event EventHandler DisplayControlLoaded;
    }

    /// <summary>
    /// A row of a layout's content table; its overrides are applied once the shown control loads.
    /// </summary>
    public class Content
    {
        public event EventHandler ControlLoaded;

        public void DisplayControlLoadedEventHandler(object sender, EventArgs e)
        {
            this.ControlLoaded?.Invoke(sender, e);
        }
    }

    public enum ContentFilledMode
    {
        Default,
        ShowContent,
        ShowGraphic,
        Layout
    }

    public enum ContentType
    {
        Legacy,
        Symbol,
        Layout
    }

    public enum SearchScope
    {
        Local = 0,
        Window,
        PrimaryScreen,
        AllScreens
    }
}
