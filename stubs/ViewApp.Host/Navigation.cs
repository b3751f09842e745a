// Stand-in for the client navigation library (ElleLix.Client.Navigation and .Action): the
// navigation model of a layout or view app, the navigation service contract, the show and hide
// content actions, and the content entries of a screen request. Executing a show or hide action
// hands its content to the view app's show-content service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElleLix.Client.CommonTypes;
using ElleLix.Client.HostConfig;
using ElleLix.Client.Navigation.Action;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Client.Navigation
{
    /// <summary>
    /// The navigation items of a layout or view app.
    /// </summary>
    public class NavigationModel : IDisposable
    {
        public IList<NavigationItem> Items { get; } = new List<NavigationItem>();

        public void Dispose()
        {
            this.Items.Clear();
        }
    }

    public class NavigationItem
    {
        public string Name { get; set; }

        /// <summary>
        /// The id of the shown layout whose panes the item's actions address; null for a layout's
        /// own navigation.
        /// </summary>
        internal string LayoutId { get; set; }

        internal IList<NavigationAction> Actions { get; } = new List<NavigationAction>();
    }

    /// <summary>
    /// The navigation service a service module provides.
    /// </summary>
    public interface INavigationClientExtension
    {
        void LoadViewAppNavigationByContext(string context);

        void UpdateViewAppNavigationContext(string context, bool isReloadNavigation);

        IEnumerable<NavigationAction> GetActions(NavigationItem navigationItem);

        IEnumerable<ScreenContentInfo> GetContentInfoForLayoutAutoFill(string layoutId, string paneName, string owningObject, ILayoutContentInfo contentInfo, bool promptValuesInAutoFillContent);

        NavigationModel LoadNavigationModel(string name, byte[] navigationBlob, IVisualElementReferenceList references, IContentContainer container);

        NavigationModel LoadNavigationModel(string navigationFilePath, IContentContainer container);
    }

    [Serializable]
    public class NavigationException : Exception
    {
        public NavigationException()
        {
        }

        public NavigationException(string message)
            : base(message)
        {
        }

        public NavigationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected NavigationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A content action of a screen request and where its content is placed.
    /// </summary>
    public class ScreenContentInfo
    {
        public NavigationAction ContentAction { get; set; }

        public ActionParameters ContentActionParamters { get; set; } = new ActionParameters();

        public ContentPlacementType ContentPlacementType { get; set; }
    }

    public enum ContentPlacementType
    {
        Fixed,
        AutoFill
    }
}

namespace ElleLix.Client.Navigation.Action
{
    /// <summary>
    /// Shows its content in a pane through the view app's show-content service.
    /// </summary>
    public class ShowContentAction : NavigationAction, INavigationActionContext
    {
        public string UniqueName { get; set; }

        public string PaneName { get; set; }

        public string OwningObject { get; set; }

        /// <summary>
        /// The row of the layout's content table this action shows; -1 for none.
        /// </summary>
        public int ContentIndex { get; set; } = -1;

        public override void Execute(ActionParameters actionParameters)
        {
            ShowContentServiceBridge.Run(this, actionParameters, "ShowInPane", this.PaneName, this.UniqueName, this.OwningObject);
        }
    }

    /// <summary>
    /// Hides its content from the panes that show it through the view app's show-content service.
    /// </summary>
    public class HideContentAction : NavigationAction
    {
        public string PaneName { get; set; }

        public string UniqueName { get; set; }

        public override void Execute(ActionParameters actionParameters)
        {
            ShowContentServiceBridge.Run(this, actionParameters, "HideInPanes", this.PaneName, this.UniqueName, null);
        }
    }

    /// <summary>
    /// Builds the view app's pane parameters from an action and its parameters and calls the
    /// show-content service registered under "ShowContentService". The service and its parameter
    /// type live in the view app assembly, which this library does not reference, so they are
    /// reached by name.
    /// </summary>
    internal static class ShowContentServiceBridge
    {
        private const string ServiceName = "ShowContentService";
        private const string ParametersTypeName = "ShowInPaneParameters";

        internal static void Run(NavigationAction action, ActionParameters actionParameters, string methodName, string paneName, string name, string owningObject)
        {
            var service = HostConfiguration.DependencyResolver?.GetService(ServiceName);
            if (service == null)
            {
                throw new NavigationException("The show-content service is not available.");
            }

            actionParameters = actionParameters ?? new ActionParameters();
            var serviceType = service.GetType();
            var parametersType = serviceType.Assembly.GetType(serviceType.Namespace + "." + ParametersTypeName, throwOnError: true);
            var parameters = Activator.CreateInstance(parametersType);
            Set(parameters, "Content", action.Value);
            Set(parameters, "Pane", paneName);
            // A path such as "Host\Inner" addresses a pane of the layout shown in pane Host.
            Set(parameters, "PanePath", paneName?.IndexOf(PathUtil.Separator) >= 0 ? paneName : null);
            Set(parameters, "Name", name);
            Set(parameters, "OwningObject", owningObject);
            Set(parameters, "LayoutId", actionParameters.TryGetValue("LayoutId", out object layoutId) ? layoutId as string : null);
            if (actionParameters.TryGetValue("ContentFilledMode", out object fillMode) && fillMode is ContentFilledMode)
            {
                Set(parameters, "FillMode", fillMode);
            }

            if (actionParameters.TryGetValue("OverrideChildOwningObject", out object overrideOwner) && overrideOwner is bool)
            {
                Set(parameters, "OverrideChildOwningObject", overrideOwner);
            }

            if (actionParameters.OnInitialize != null)
            {
                // The parameters take a callback on their own display type, which the object
                // callback accepts.
                var property = parametersType.GetProperty("OnInitializeDisplay");
                property?.SetValue(parameters, Delegate.CreateDelegate(property.PropertyType, actionParameters.OnInitialize.Target, actionParameters.OnInitialize.Method));
            }

            bool useOneDispatcher = actionParameters.TryGetValue("UseOneDispatcher", out object oneDispatcher) && oneDispatcher is bool one && one;
            object[] arguments = methodName == "ShowInPane"
                ? new object[] { parameters, useOneDispatcher, null }
                : new object[] { parameters, null };
            var method = serviceType.GetMethods()
                .First(m => m.Name == methodName && m.GetParameters().Length == arguments.Length && m.GetParameters()[0].ParameterType == parametersType);
            try
            {
                method.Invoke(service, arguments);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw new NavigationException(ex.InnerException.Message, ex.InnerException);
            }
        }

        private static void Set(object target, string propertyName, object value)
        {
            var property = target.GetType().GetProperty(propertyName);
            if (property != null && value != null)
            {
                property.SetValue(target, value);
            }
        }
    }
}
