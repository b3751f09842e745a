/*
 * Places content into the windows and panes of a layout hierarchy. It opens top-level layout
 * windows for screens and shows, hides, clears and sorts content in named or best-matching panes.
 * It also reloads open layouts and opens pop-ups. A request starts at ContentLoader, which yields
 * a ContentInfo holding either a Display or a Layout. A target pane is then resolved from an
 * explicit LayoutId, the layout whose default actions are running, the source element, or a search
 * scope across screens, and the pane controller is reached on the target window's dispatcher
 * through WindowManager. Showing a Layout runs its default navigation actions in
 * ExecuteShowActions, which keeps a stack so that nested actions without a LayoutId land in that
 * layout. Name-to-pane and name-to-content maps on each layout let later hides, moves and reorders
 * find named content.
 */
namespace ElleLix.Visualization.Client.Application
{
    using ElleLix.Client.CommonUtil;
    using ElleLix.Client.HostContracts;
    using ElleLix.Client.Navigation;
    using ElleLix.Client.Navigation.Action;
    using ElleLix.Client.ViewApp;
    using ElleLix.Client.ViewApp.CommonTypes;
    using ElleLix.Diagnostics;
    using ElleLix.Visualization.Client.Application.Model;
    using ElleLix.Visualization.Client.Application.Service.Support;
    using ElleLix.Visualization.Client.Application.View;
    using ElleLix.Visualization.Client.Common;
    using ElleLix.Visualization.Layout.Model;
    using ElleLix.Visualization.Layout.Runtime;
    using ElleLix.Visualization.Layout.ViewModel;
    using ElleLix.Visualization.Services.RuntimeData.TableBase;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using ThrowHelper = ElleLix.Visualization.Client.Common.ThrowHelper;

    /// <summary>
    /// Implements shared content service required for viewing and managing shared content.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "TBD: Agree, this needs further refactoring.")]
    [Export("ShowContentService", typeof(ElleLix.Client.HostContracts.IExtension))]
    [Export("ElleLix.Visualization.Client.Application.ShowContentService", typeof(ElleLix.Client.HostContracts.IExtension))]
    public sealed class ShowContentService : IShowContent, ElleLix.Client.HostContracts.IExtension
    {
        #region Fields
        /// <summary>
        /// Guards the Display creation and registration block in ShowContent, so concurrent show
        /// requests build and register their displays one at a time.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Layouts whose default actions are executing, innermost on top. ExecuteShowActions pushes
        /// before running the actions and pops in its finally, so nested runs unwind in order.
        /// While the stack is non-empty, requests without a LayoutId target the top layout.
        /// Recursive-layout and missing-content failures in ShowInPane then become silent returns
        /// or warnings instead of exceptions.
        /// </summary>
        private readonly Stack<Layout> currentLayout = new Stack<Layout>();
        /// <summary>
        /// Value returned by ExtensionTypeName; it equals the first Export contract name on the
        /// class.
        /// </summary>
        private readonly string extensionName = "ShowContentService";
        /// <summary>
        /// Compared with parameters.SearchScope in CanHideSelf to decide whether a hide request
        /// with no selectors refers to the caller itself.
        /// </summary>
        private const int LocalSearchScope = 0;
        /// <summary>
        /// Separator searched for by IsLinkContent; a Layout or Symbol value containing it counts
        /// as linked content.
        /// </summary>
        private const string Dot = ".";
        /// <summary>
        /// Host application; it supplies the navigation and notification services, the galaxy name
        /// passed to PostLoad, the screen profile, the active screen and the preview-mode flag.
        /// </summary>
        private readonly ElleLix.Visualization.Client.Application.View.App app;
        /// <summary>
        /// Filled on the first read of NotificationService and reused afterwards.
        /// </summary>
        private INotificationService notificationService;
        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowContentService" /> class.
        /// </summary>
        /// <param name="app">Application instance.</param>
        [ImportingConstructor]
        public ShowContentService([Import("app")] ElleLix.Visualization.Client.Application.View.App app)
        {
            // The importing constructor builds its own ContentLoader and WindowManager from the
            // app; the second constructor takes both from the caller instead.
            this.app = app;
            this.ContentLoader = new ContentLoader(app);
            this.WindowManager = new WindowManager(app);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowContentService" /> class.
        /// for testing.
        /// </summary>
        /// <param name="app">Application instance.</param>
        /// <param name="contentLoader">Content loader instance.</param>
        /// <param name="windowManager">WindowManager instance.</param>
        public ShowContentService(ElleLix.Visualization.Client.Application.View.App app, IContentLoader contentLoader, IWindowManager windowManager)
        {
            // Collaborators are stored as given, so a caller can supply its own IContentLoader and
            // IWindowManager implementations.
            this.app = app;
            this.ContentLoader = contentLoader;
            this.WindowManager = windowManager;
        }

        /// <summary>
        /// Gets the name of the extension.
        /// </summary>
        /// <value>Extension name.</value>
        public string ExtensionTypeName
        {
            get
            {
                return this.extensionName;
            }
        }

        /// <summary>
        /// Gets the top layouts instances.
        /// </summary>
        public IEnumerable<Layout> TopLayouts
        {
            get
            {
                // Delegates to the window manager; this class keeps no layout list of its own, so
                // the result reflects whatever the window manager holds at the time of the call.
                return this.WindowManager.TopLayouts;
            }
        }

        /// <summary>
        /// Gets or sets the content loader instance.
        /// </summary>
        internal IContentLoader ContentLoader
        {
            // Settable after construction; every content lookup in this class (GetContent and
            // GetTopLevelLayoutInfo) goes through it.
            get;
            set;
        }

        /// <summary>
        /// Gets the window manager instance.
        /// </summary>
        internal IWindowManager WindowManager
        {
            // Every window lookup, layout lookup, layout-id generation and window creation in this
            // class is delegated to this instance.
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether any content is executing from defaultcontent attribute.
        /// </summary>
        /// <value>
        /// <c>true</c> if content is executing; otherwise, <c>false</c>.
        /// </value>
        private bool IsDefaultContentExecuting
        {
            get
            {
                // True while ExecuteShowActions is running for some layout, including nested runs
                // started by layouts shown from those actions.
                return this.currentLayout.Count > 0;
            }
        }

        /// <summary>
        /// Gets the notification service.
        /// </summary>
        private INotificationService NotificationService
        {
            get
            {
                // Resolved lazily from the app, so the service is requested only on first use. A
                // missing registration throws through ThrowHelper, so null is never cached.
                if (this.notificationService == null)
                {
                    this.notificationService = (INotificationService)this.app.GetService(typeof(INotificationService));
                    ThrowHelper.ThrowIfServiceIsNull(this.notificationService);
                }

                return this.notificationService;
            }
        }

        /// <summary>
        /// Shows the content specified by the name in specified screen on the specified pane.
        /// </summary>
        /// <param name="screenInfo"> ScreenInfo instance </param>
        public void ShowScreen(ScreenInfo screenInfo)
        {
            // Declared outside the try so the finally block can dispose the navigation model even
            // when a later step throws. No exception leaves this method: cancellation is swallowed
            // silently, and any other failure is only logged as a warning. That includes the
            // ContentNotFound raised after the window is already shown.
            ContentInfo contentInfo = null;
            try
            {
                ElleLix.Client.CommonUtil.ThrowHelper.ThrowIfArgumentNull(screenInfo, "screenInfo");
                // The cast supplies the ShowOnScreenParameters that the layout and window steps
                // need. The base ScreenInfo still provides the associated contents and the MCP
                // ordering used later.
                var showScreenInfo = screenInfo as ShowScreenInfo;
                var parameters = showScreenInfo.Parameters;
                ElleLix.Client.CommonUtil.ThrowHelper.ThrowIfArgumentNull(parameters, "parameters");
                ElleLix.Client.CommonUtil.ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(parameters.Content, "Content");
                (contentInfo, Screen screen, Layout layout) = this.GetLayoutAndContentInfo(parameters);
                // Returns a pane only when the content has no Layout of its own; in that case
                // layout is replaced by a generated single-pane wrapper. A null pane means the
                // content is itself a layout, so its actions run instead.
                var pane = CreateSinglePaneDefaultDynamicLayout(parameters, ref layout, contentInfo);
                // Applied after the wrapper is created, so start-up layout options also override
                // the defaults of a generated layout.
                OverrideLayoutDefaults(layout, parameters.LayoutOptions);
                // parameters.LayoutId already holds the id generated in GetLayoutAndContentInfo,
                // so the window is registered under that id.
                var window = this.WindowManager.CreateWindowForLayout(layout, contentInfo.NavigationModel, screen, parameters.LayoutId);
                SynchronizationContext layoutUiContext = null;
                // Everything that touches the window runs on its thread: positioning, filling
                // content, capturing the thread's SynchronizationContext, applying bindings, and
                // finally showing and activating.
                ThreadSupport.Invoke(window, () =>
                {
                    SetLayoutWindowUiProperties(parameters, layout, screen, window);
                    if (pane is null)
                    {
                        // Runs the layout's default actions and then the screen's non-AutoFill
                        // associated contents, with MCP reordering wrapped around them.
                        this.ExecuteShowContentAction(screenInfo, contentInfo, layout);
                    }
                    else
                    {
                        this.ShowContent(pane, contentInfo, window, new ShowInPaneParameters());
                    }

                    // Captured inside the invoke so that scripting, started later on the calling
                    // thread, still posts back to the window's UI thread.
                    layoutUiContext = SynchronizationContext.Current;
                    contentInfo?.ContentContainer?.ApplyBindingAndPropertyChanges(layoutUiContext);

                    window.Show();

                    window.Activate();
                });

                Logger.LogCustom(CustomFlags.ShowContent, () => $"From ShowScreen passing layout object for {layout?.Name}");
                // Scripting starts only after the window has been shown. It receives the UI
                // context captured above and the root layout's view, and it is skipped when no
                // container was loaded.
                contentInfo?.ContentContainer?.StartScripting(layoutUiContext, postAction: null, layout?.RootLayout?.View);

                // Checked last, so the window still opens for missing content; the exception
                // raised here is caught below and only logged.
                if (contentInfo.IsMissingContent)
                {
                    throw new ShowContentException(ShowContentFailReason.ContentNotFound);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.LogWarning(() => e.ToString());
            }
            finally
            {
                // The navigation model is needed only while actions run. It is released on
                // success, on failure and on cancellation alike.
                contentInfo?.DisposeNavigationModel();
            }
        }

        /// <summary>
        /// Update the layout for given screen name among other hierarchical layouts.
        /// </summary>
        /// <param name="screenInfo">ScreenInfo instance.</param>
        public void UpdateScreen(ScreenInfo screenInfo)
        {
            // Unlike ShowScreen, this null check sits outside the try, so a null screenInfo throws
            // to the caller. Every failure after it is logged rather than thrown.
            ElleLix.Client.CommonUtil.ThrowHelper.ThrowIfArgumentNull(screenInfo, "screenInfo");
            Window window = null;
            try
            {
                // Keeps hide actions of any placement and show actions that are not AutoFill. A
                // null AssociatedContentList leaves the list null, which skips the action loop
                // while MCP suspend and resume still run.
                var contentsToShowOrHide = screenInfo.AssociatedContentList?.Where(content => (content.ContentAction is ShowContentAction && content.ContentPlacementType != ContentPlacementType.AutoFill) || content.ContentAction is HideContentAction).ToList();

                var screenName = screenInfo.ScreenName;
                // When the screen has no open window, the rest of the update is skipped and
                // nothing changes.
                window = this.WindowManager.GetWindowByScreenName(screenName);
                var layoutId = this.WindowManager.GetLayoutID(screenName);

                if (window != null)
                {
                    try
                    {
                        var layout = this.WindowManager.GetLayout(layoutId);

                        IEnumerable<ContentPaneBase> updatedMcps = null;

                        // MCP change notifications are switched off before any content changes, so
                        // the reordering is applied once at the end instead of after every show or
                        // hide.
                        if (screenInfo.MCPOrderInfo != null)
                        {
                            Logger.LogCustom(CustomFlags.UpdateScreenInfo, () => "Suspend MCP Reordering");
                            var mcpsToOperateUpon = screenInfo.MCPOrderInfo.Select(a => a.MCPName);
                            updatedMcps = SuspendMCPUIChanges(layout, mcpsToOperateUpon);
                        }

                        if (contentsToShowOrHide != null)
                        {
                            // All actions run inside one invoke on the screen window's thread.
                            // RunContentAction catches errors per item, so one failing content
                            // does not stop the others.
                            ThreadSupport.Invoke(window, () =>
                            {
                                foreach (var content in contentsToShowOrHide)
                                {
                                    Logger.LogCustom(CustomFlags.UpdateScreenInfo, () => $"processing the content '{content.ContentAction?.Value}' for screen '{screenName}' showing Layout with Id '{layoutId}'");
                                    RunContentAction(layoutId, content);
                                }
                            });
                        }

                        if (screenInfo.MCPOrderInfo != null)
                        {
                            Logger.LogCustom(CustomFlags.UpdateScreenInfo, () => $"Resume MCP Reordering");
                            // Reorders each suspended MCP to the requested content order and then
                            // switches its notifications back on.
                            ResumeMCPUIChanges(layoutId, screenInfo.MCPOrderInfo, updatedMcps);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogWarning(() => $"Ran into error while showing/hiding/re-ordering contents. {ex.ToString()}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.LogWarning(() => e.ToString());
            }
        }

        /// <summary>
        /// Close the layout for specified screen among other hierarchical layouts.
        /// </summary>
        /// <param name="screenInfo"> ScreenInfo instance </param>
        public void CloseScreen(ScreenInfo screenInfo)
        {
            try
            {
                this.CloseLayout(screenInfo?.LayoutId);
                // A null TopLayouts skips the check. Only an empty sequence after closing shuts
                // the application down.
                if (this.TopLayouts != null && this.TopLayouts.Count() == 0)
                {
                    Logger.LogError(() => Visualization.Client.Application.Properties.Resources.NoTopLevelLayoutsFound_AppShutdownMessage);
                    this.app.CloseApplication();
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning(() => e.ToString());
            }
        }

        /// <summary>
        /// Inserts the layout identifier parameter for auto fill content.
        /// </summary>
        /// <param name="content">Screen Content</param>
        /// <param name="layoutId">LayoutId for the Screen.</param>
        private static void InsertLayoutIdParameter(ScreenContentInfo content, string layoutId)
        {
            // Only AutoFill content is told which layout it belongs to; other placements keep
            // whatever LayoutId their parameters already hold.
            if (content.ContentPlacementType == ContentPlacementType.AutoFill)
            {
                content.ContentActionParamters["LayoutId"] = layoutId;
            }
        }

        /// <summary>
        /// Inserts the parameter requesting a single dispatcher invoke.
        /// </summary>
        /// <param name="contentActionParameters">Action parameters to update.</param>
        private static void InsertUseOneDispatcherParameter(ActionParameters contentActionParameters)
        {
            // Overwrites any existing value, so every content passed through here asks for a
            // single dispatcher invoke.
            contentActionParameters["UseOneDispatcher"] = true;
        }

        /// <summary>
        /// Executes the navigation content action against the given layout.
        /// </summary>
        /// <param name="contentAction">Navigation action.</param>
        /// <param name="actionParameters">Additional Action Parameters.</param>
        /// <param name="layoutName">Name of layout.</param>
        private static void ShowContentLocal(NavigationAction contentAction, ActionParameters actionParameters, string layoutName)
        {
            try
            {
                // Execution errors are caught and logged with the action value and layout name, so
                // callers that loop over many actions carry on with the next one.
                Logger.LogCustom(CustomFlags.ShowScreenInfo, () => $"Processing ShowScreenInfo - showing the content '{contentAction.Value}' on the layout '{layoutName}'");
                contentAction.Execute(actionParameters);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.NavigationAction_Execute_ErrorMessage, contentAction.Value, layoutName, Environment.NewLine, ex.Message));
            }
        }

        /// <summary>
        /// Gets the default content actions.
        /// </summary>
        /// <param name="contentInfo">Content info instance.</param>
        /// <returns>List of default content action.</returns>
        private List<NavigationAction> GetLayoutsDefaultContentActions(ContentInfo contentInfo)
        {
            // Only the first navigation item is consulted. No model, no items, or no registered
            // INavigationClientExtension all yield an empty list, so the caller then runs no
            // default actions.
            var navigationItem = contentInfo.NavigationModel?.Items.FirstOrDefault();

            if (navigationItem != null)
            {
                if (this.app.GetService(typeof(INavigationClientExtension)) is INavigationClientExtension navigationService)
                {
                    return navigationService.GetActions(navigationItem).ToList();
                }
            }

            return new List<NavigationAction>();
        }

        /// <summary>
        /// Shows the content specified by the name in specified layout on the specified pane.
        /// </summary>
        /// <param name="layoutId">Identifier for the layout.</param>
        /// <param name="content">Content.</param>
        private static void RunContentAction(string layoutId, ScreenContentInfo content)
        {
            // Mutates the content's own parameter dictionary before executing it; the LayoutId
            // insert takes effect only for AutoFill content. A failure is logged for this content
            // alone.
            try
            {
                InsertLayoutIdParameter(content, layoutId);
                InsertUseOneDispatcherParameter(content.ContentActionParamters);
                content.ContentAction.Execute(content.ContentActionParamters);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(() => $"Ran into error while processing the content '{content.ContentAction.Value}' {Environment.NewLine} {ex.ToString()}");
            }
        }

        /// <summary>
        /// executes the Show Action.
        /// </summary>
        /// <param name="screenInfo">Screen Info Object</param>
        /// <param name="contentInfo"> Content Info Object</param>
        /// <param name="layout"> Layout Object </param>
        private void ExecuteShowContentAction(ScreenInfo screenInfo, ContentInfo contentInfo, Layout layout)
        {
            // AutoFill contents are left out, so only explicitly placed screen contents run after
            // the default actions.
            var contentsToShow = screenInfo.AssociatedContentList?.Where(screenContentInfo => screenContentInfo.ContentPlacementType != ContentPlacementType.AutoFill).ToList();

            // Invoke the Default Actions
            var defaultNavigationActions = this.GetLayoutsDefaultContentActions(contentInfo);
            // layoutName holds the layout Alias, not its Name. The actions receive it as LayoutId,
            // and ResumeMCPUIChanges uses it to look the layout up again.
            var layoutName = contentInfo.Layout.Alias;
            foreach (NavigationAction action in defaultNavigationActions)
            {
                if (action is ShowContentAction showContentAction)
                {
                    // populating navigation content name with in pane name.
                    var contentName = showContentAction.UniqueName?.ToUpper(CultureInfo.CurrentCulture);
                    // Keys are upper-cased with the current culture, so a UniqueName of trend1 is
                    // stored as TREND1. TryAdd keeps the first pane and content recorded for a
                    // name. ExecuteShowActions instead overwrites entries with AddOrUpdate and
                    // keeps the original case.
                    if (!string.IsNullOrEmpty(contentName))
                    {
                        layout.NamePaneMapper.TryAdd(contentName, showContentAction.PaneName);
                        layout.NameContentMapper.TryAdd(contentName, showContentAction.Value);
                    }
                }

                // Each default action gets its own parameter set carrying the layout alias, or an
                // empty string when the alias is null.
                var actionParams = new ActionParameters { { "LayoutId", layoutName ?? string.Empty } };

                // For screens with default content action
                InsertUseOneDispatcherParameter(actionParams);
                // Marks the action for delayed binding before it executes, as ExecuteShowActions
                // and AutoFillNestedLayout also do.
                action.IsDelayedBinding = true;
                ShowContentLocal(action, actionParams, layoutName);
            }

            try
            {
                // Suspend, show and resume share one try, so an error in any of them is logged and
                // the method returns normally.
                IEnumerable<ContentPaneBase> updatedMcps = null;

                if (screenInfo.MCPOrderInfo != null)
                {
                    Logger.LogCustom(CustomFlags.ShowScreenInfo, () => "Suspend MCP Reordering");
                    var mcpsToOperateUpon = screenInfo.MCPOrderInfo.Select(a => a.MCPName);
                    updatedMcps = SuspendMCPUIChanges(layout, mcpsToOperateUpon);
                }

                if (contentsToShow != null)
                {
                    foreach (var content in contentsToShow)
                    {
                        // The alias is passed as LayoutId, while the layout Name appears only in
                        // log text.
                        InsertLayoutIdParameter(content, contentInfo.Layout.Alias);
                        InsertUseOneDispatcherParameter(content.ContentActionParamters);
                        ShowContentLocal(content.ContentAction, content.ContentActionParamters, contentInfo.Layout.Name);
                    }
                }

                if (screenInfo.MCPOrderInfo != null)
                {
                    Logger.LogCustom(CustomFlags.ShowScreenInfo, () => "Resume MCP Reordering");
                    this.ResumeMCPUIChanges(layoutName, screenInfo.MCPOrderInfo, updatedMcps);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(() => $"Ran into error while showing/hiding/re-ordering contents. {ex.ToString()}");
            }
        }

        /// <summary>
        /// Suspend the UI changes for given mcp names.
        /// </summary>
        /// <param name="layout">layout object</param>
        /// <param name="mcpNamesToGetThePaneInstanceFor">list of mcpNames</param>
        private static IEnumerable<ContentPaneBase> SuspendMCPUIChanges(Layout layout, IEnumerable<string> mcpNamesToGetThePaneInstanceFor)
        {
            // Returns null when no MCP names were given. The sequence comes from a deferred
            // OrderBy query, so ResumeMCPUIChanges re-runs the pane lookup when it enumerates it
            // rather than reading a snapshot.
            IEnumerable<ContentPaneBase> mcps = GetMultiContentPanes(layout, mcpNamesToGetThePaneInstanceFor);
            if (mcps != null)
            {
                foreach (var mcp in mcps)
                {
                    SetDisableMCPChangeNotificationStatus(mcp, status: true);
                }
            }

            return mcps;
        }

        /// <summary>
        /// Resume the suspended UI changes and order the mcp contents as per order provided.
        /// </summary>
        /// <param name="layoutId">Identifier for layout.</param>
        /// <param name="mcpOrderInfos">List of mcp order informations.</param>
        /// <param name="mcpsToOperateUpon">List of mcps to operate upon .</param>
        private void ResumeMCPUIChanges(string layoutId, IEnumerable<MCPOrderInfo> mcpOrderInfos, IEnumerable<ContentPaneBase> mcpsToOperateUpon)
        {
            // A null sequence means SuspendMCPUIChanges had no names, so nothing was suspended and
            // nothing is resumed.
            if (mcpsToOperateUpon != null)
            {
                foreach (var mcp in mcpsToOperateUpon)
                {
                    {
                        // Order info is matched to the pane by exact, case-sensitive MCPName, and
                        // each content path is reduced to its name with PathUtil.GetNameFromPath
                        // before sorting.
                        var orderedContents = mcpOrderInfos.FirstOrDefault(orderInfo => !string.IsNullOrEmpty(orderInfo.MCPName) && string.Equals(orderInfo.MCPName, mcp.Name)).ContentNames.Select(cn => PathUtil.GetNameFromPath(cn));
                        // The log text is built only when logged. For pane M with contents X and
                        // Y, contentOrder grows from empty to " X" to " X Y", and the message
                        // reads "M pane content order: X Y".
                        Logger.LogCustom(CustomFlags.ShowContent, () =>
                        {
                            var contentOrder = string.Empty;

                            foreach (var contentName in orderedContents)
                            {
                                contentOrder = string.Join(" ", contentOrder, contentName);
                            }
                            return string.Join(" pane content order:", mcp.Name, contentOrder);
                        });
                        this.SortMCPContents(layoutId, mcp, orderedContents);
                    }

                    // Notifications are re-enabled only after sorting, whether or not the pane had
                    // content to sort.
                    SetDisableMCPChangeNotificationStatus(mcp, status: false);
                }
            }
        }

        /// <summary>
        /// Enables or disables the change notifications of the mcp.
        /// </summary>
        /// <param name="mcp">Content Pane bse object</param>
        /// <param name="status"> boolean specifying whether mcp UI changes to be disabled</param>
        private static void SetDisableMCPChangeNotificationStatus(ContentPaneBase mcp, bool status)
        {
            (mcp.Controller as IMultiContentPaneController).DisableChangeNotifications = status;
        }

        /// <summary>
        /// Get multicontent pane for given mcp name.
        /// </summary>
        /// <param name="layout">Layout Instance</param>
        /// <param name="mcpNames">MCPName</param>
        /// <returns> Content Pane bse object</returns>
        private static IEnumerable<ContentPaneBase> GetMultiContentPanes(Layout layout, IEnumerable<string> mcpNames)
        {
            // Keeps MultiContentPanes named in the list, sorted by nesting depth (counted as dots
            // in TargetName) and then by TargetName. For example, A.B with one dot comes before
            // A.B.C with two, and A.B comes before A.C at equal depth.
            if (mcpNames != null && mcpNames.Any())
            {
                return layout.GetPanes(p => p is MultiContentPane && mcpNames.Contains(p.Name)).OrderBy(p => p.TargetName.Count(c => c == '.')).ThenBy(p => p.TargetName);
            }

            return null;
        }

        /// <summary>
        /// Sort the MCPs content.
        /// </summary>
        /// <param name="layoutId">Identifier for layout.</param>
        /// <param name="mcp">MCP.</param>
        /// <param name="orderedContents">Ordered Contents.</param>
        private void SortMCPContents(string layoutId, ContentPaneBase mcp, IEnumerable<string> orderedContents)
        {
            // A pane with content is sorted through the public SortContents, which looks the pane
            // up again by layout id and name and dispatches to its window. An empty MCP has its
            // selection cleared instead.
            if (mcp.Controller.HasContent)
            {
                if (orderedContents != null)
                {
                    this.SortContents(layoutId, mcp.Name, orderedContents);
                }
            }
            else if (mcp.Controller is IMultiContentPaneController mcpController)
            {
                mcpController.SelectedItem = null;
            }
        }

        /// <summary>
        /// Shows the content specified by the name in specified layout on the specified pane.
        /// </summary>
        /// <param name="parameters">The actionParameters.</param>
        /// <param name="screenName">Name of the screen.</param>
        public void ShowInPane(ShowInPaneParameters parameters, string screenName)
        {
            // A blank screen name leaves parameters.LayoutId as supplied. A screen with no open
            // layout logs a warning and shows nothing.
            if (!string.IsNullOrWhiteSpace(screenName))
            {
                var layoutId = this.WindowManager.GetLayoutID(screenName);
                if (string.IsNullOrEmpty(layoutId))
                {
                    Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture, ApplicationResources.ShowContentInvalidParameter, "Screen Name", screenName, screenName));
                    return;
                }

                parameters.LayoutId = layoutId;
            }

            this.ShowInPane(parameters);
        }

        /// <summary>
        /// Shows the content specified by the name in specified layout on the specified pane.
        /// </summary>
        /// <param name="content">Name of the content.</param>
        /// <param name="layoutId">Name of the layout.</param>
        /// <param name="pane">Name of the pane.</param>
        public void ShowInPane(string content, string layoutId, string pane)
        {
            // Content and layout id are mandatory. The pane may be null or empty, in which case
            // placement falls back to content-type matching and then the layout's default pane.
            ThrowHelper.ThrowIfArgumentNullOrEmpty(content, "content");
            ThrowHelper.ThrowIfArgumentNullOrEmpty(layoutId, "layoutId");

            ShowInPaneParameters parameters = new ShowInPaneParameters { Content = content, LayoutId = layoutId, Pane = pane };
            this.ShowInPane(parameters);
        }

        /// <summary>
        /// Shows the content specified by the name in specified content on the specified pane.
        /// </summary>
        /// <param name="content">Name of the content.</param>
        /// <param name="source">Source FrameworkElement.</param>
        /// <param name="pane">Name of the pane.</param>
        public void ShowInPane(string content, FrameworkElement source, string pane)
        {
            // No LayoutId is set, so unless default actions are running, placement follows the
            // search scope relative to the source element.
            ThrowHelper.ThrowIfArgumentNullOrEmpty(content, "content");
            ThrowHelper.ThrowIfArgumentNull(source, "source");

            ShowInPaneParameters parameters = new ShowInPaneParameters { Content = content, Pane = pane, Source = source };
            this.ShowInPane(parameters);
        }

        /// <summary>
        /// Shows the content described by the parameters in the matching pane.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="skipDispatcher">if set to <c>true</c> [skip dispatcher].</param>
        /// <param name="content">The content.</param>
        public void ShowInPane(ShowInPaneParameters parameters, bool skipDispatcher = false, object content = null)
        {
            // Loads the content for its owning object, prepares it and resolves a pane.
            // skipDispatcher shows the content on the caller's thread. A content argument that is
            // an ILayoutContent is wired to the loaded container and layout, and together with a
            // LayoutId it also enables auto-fill.
            ThrowHelper.ThrowIfArgumentNull(parameters, "parameters");
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(parameters.Content, "Content");

            Logger.LogCustom(CustomFlags.ShowContent, () => $"ShowInPane to show '{parameters.Content}'");
            ContentInfo contentInfo = this.ContentLoader.GetContent(parameters.Content, parameters.OwningObject);
            this.InitializeContentInfo(parameters, contentInfo, content);
            // Resolution tries the explicit pane (by PanePath or by name) in the LayoutId layout
            // or the running default layout first, then the best pane for the content type.
            var targetPane = this.GetTargetPane(contentInfo, parameters);

            if (targetPane != null)
            {
                Logger.LogCustom(CustomFlags.ShowContent, () => $"Found pane:{targetPane?.Name} for content: {parameters.Content}");
                // Blocks showing a layout inside itself or any of its ancestors. Everything loaded
                // for the rejected content is disposed before the method returns or throws.
                if (!IsAllowedInPane(targetPane, contentInfo))
                {
                    Logger.LogCustom(CustomFlags.ShowContent, () => $"Content: {parameters.Content} not allowed in pane:{targetPane?.Name}");
                    contentInfo.DisposeNavigationModel();
                    contentInfo.Layout?.Dispose();
                    contentInfo?.ContentContainer?.Dispose();

                    // do not throw exception for recursive layouts when the content is of default content actions.
                    // When default actions are defined, an exception should not be thrown for recursive layouts
                    // as the RecursionException instance is getting caught and a warning message is getting logged.
                    if (this.IsDefaultContentExecuting)
                    {
                        return;
                    }

                    throw new ShowContentException(ShowContentFailReason.RecursiveLayout);
                }

                // Runs on the target window's thread unless skipDispatcher is set. A layout
                // without a window shows nothing, except for the designer layout id.
                this.ShowContentInPane(targetPane, contentInfo, parameters, skipDispatcher);

                // Auto-fill runs only for loaded layout content and never in ShowGraphic mode.
                // FillMode ShowContent fills regardless of LayoutId; any other mode needs both a
                // non-empty LayoutId and a non-null content argument.
                if (parameters.FillMode != ContentFilledMode.ShowGraphic && !(contentInfo.ContentContainer is null) && (parameters.FillMode == ContentFilledMode.ShowContent || (!string.IsNullOrEmpty(parameters.LayoutId) && !(content is null))))
                {
                    this.AutoFillNestedLayout(parameters, contentInfo, targetPane);
                }
            }
            else
            {
                // Nothing could host the content, so the loaded layout is released; the
                // missing-content check below still runs.
                contentInfo.Layout?.Dispose();
                Logger.LogCustom(CustomFlags.ShowContent, () => $"No target pane found for content: {parameters.Content}");
            }

            // Checked after placement, so a missing item may already have been handed to a pane.
            // During default-action execution only a warning naming the current layout is logged;
            // otherwise ContentNotFound is thrown.
            if (contentInfo.IsMissingContent)
            {
                if (this.IsDefaultContentExecuting)
                {
                    Logger.LogWarning(() => $"Failed to load default content '{parameters.Content}' of pane '{parameters.Pane}' in layout '{this.currentLayout.Peek().Name}'");
                    return;
                }

                throw new ShowContentException(ShowContentFailReason.ContentNotFound);
            }
        }

        /// <summary>
        /// Initializes the content information.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="contentInfo">The content information.</param>
        /// <param name="content">The content.</param>
        private void InitializeContentInfo(ShowInPaneParameters parameters, ContentInfo contentInfo, object content)
        {
            // Skipped entirely when nothing was loaded into a container. The child owning-object
            // override is forced on in ShowContent mode when an owning object is given; otherwise
            // it follows parameters.OverrideChildOwningObject.
            if (!(contentInfo?.ContentContainer is null))
            {
                if (parameters.FillMode == ContentFilledMode.ShowContent && !string.IsNullOrEmpty(parameters.OwningObject))
                {
                    contentInfo.OverrideChildContentsOwningObject = true;
                }
                else
                {
                    contentInfo.OverrideChildContentsOwningObject = parameters.OverrideChildOwningObject;
                }

                // Gives a caller-supplied content object the container and layout that were just
                // loaded for it.
                if (content is ILayoutContent layoutContent)
                {
                    layoutContent.LayoutContainer = contentInfo.ContentContainer;
                    layoutContent.Layout = contentInfo.Layout;
                }

                // PostLoad runs after the override flag is set, using the app's galaxy name and
                // the requested content name.
                contentInfo.ContentContainer?.PostLoad(this.app.GalaxyName, parameters.Content);
            }
        }

        /// <summary>
        /// Get the layout path for the given content info.
        /// </summary>
        /// <param name="layout">layout object</param>
        /// <param name="panePath">pane path to be built</param>
        /// <returns>Pane path for the given content.</returns>
        private Tuple<string, string> GetPanePath(Layout layout, string panePath)
        {
            // Walks from a nested layout up to its top-level layout, prepending one segment per
            // hosting pane, and returns the top layout's Alias with the path. Example: layout X in
            // pane Inner of layout Y, where Y is item 2 of MCP Outer in top layout T, gives T's
            // alias and Outer&2\Inner. GetNestedPane parses this format back.
            if (layout?.HostPane == null)
            {
                return new Tuple<string, string>(layout?.Alias, panePath);
            }

            ContentPaneBase pane = layout.HostPane;
            string name = pane?.Name;
            // When the host pane sits inside a multi-content item, the segment names the MCP plus
            // the item index, and the walk continues from the MCP rather than from the item.
            if (pane.Parent is IMultiContentItem item)
            {
                var multiContentPane = (item as IHasParent<MultiContentPane>)?.Parent;
                var index = (multiContentPane?.Controller as IMultiContentPaneController)?.FindItemIndexForContent(layout);
                name = $"{multiContentPane?.Name}&{index}";
                pane = multiContentPane;
            }

            if (!string.IsNullOrEmpty(panePath))
            {
                panePath = $"{name}\\{panePath}";
            }
            else
            {
                panePath = name;
            }

            return this.GetPanePath(pane.Layout, panePath);
        }

        /// <summary>
        /// Autofill screen content.
        /// </summary>
        /// <param name="parameters">parameters object</param>
        /// <param name="contentInfo">Content info object</param>
        /// <param name="targetPane">Content pane base object</param>
        private void AutoFillNestedLayout(ShowInPaneParameters parameters, ContentInfo contentInfo, ContentPaneBase targetPane)
        {
            // The pane name sent to auto-fill depends on the mode. In ShowContent mode it is the
            // full path from the top layout, which also rewrites parameters.LayoutId to the top
            // layout's alias. For an MCP it is the pane name plus &index. Otherwise it is the
            // plain pane name, or empty when no target pane is passed, as from ShowPopupContent.
            string paneName = targetPane != null ? targetPane.Name : string.Empty;
            if (parameters.FillMode == ContentFilledMode.ShowContent)
            {
                var layoutPaneTuple = this.GetPanePath(contentInfo.Layout, string.Empty);
                parameters.LayoutId = layoutPaneTuple.Item1;
                paneName = layoutPaneTuple.Item2;
            }
            else if (targetPane is MultiContentPane)
            {
                var index = (targetPane.Controller as IMultiContentPaneController)?.FindItemIndexForContent(contentInfo.Layout);
                paneName += $"&{index}";
            }

            // An explicit owning object wins; the content's own owning object is used only when
            // none was passed.
            var owningObject = parameters.OwningObject;
            if (string.IsNullOrEmpty(owningObject) && !string.IsNullOrEmpty(contentInfo.OwningObject))
            {
                owningObject = contentInfo.OwningObject;
            }

            // Prompt values are requested for the ShowContent and ShowGraphic fill modes only.
            bool showPromptValues = false;
            if (parameters.FillMode == ContentFilledMode.ShowContent || parameters.FillMode == ContentFilledMode.ShowGraphic)
            {
                showPromptValues = true;
            }

            // Without a registered navigation extension, no auto-fill happens and no error is
            // raised.
            if (this.app.GetService(typeof(INavigationClientExtension)) is INavigationClientExtension navigationService)
            {
                Logger.LogCustom(CustomFlags.LayoutAutoFill, () => $"Calling Layout autofill for Layout = {contentInfo?.Layout?.Name} in pane = {paneName} with owning object = {owningObject}");
                var autoFillContents = navigationService.GetContentInfoForLayoutAutoFill(parameters.LayoutId, paneName, owningObject, contentInfo, promptValuesInAutoFillContent: showPromptValues);
                foreach (var autoFillContent in autoFillContents)
                {
                    bool canExecute = true;
                    // Each returned content runs unless it carries a CanExecute parameter set to
                    // false. The value is cast to bool, so it has to be stored as a boolean.
                    if (autoFillContent.ContentActionParamters.ContainsKey("CanExecute"))
                    {
                        canExecute = (bool)autoFillContent.ContentActionParamters["CanExecute"];
                    }

                    if (canExecute)
                    {
                        autoFillContent.ContentAction.IsDelayedBinding = true;
                        autoFillContent.ContentAction?.Execute(autoFillContent.ContentActionParamters);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the content without host.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void ShowOnScreen(ShowOnScreenParameters parameters)
        {
            // Follows the same flow as ShowScreen for a layout started directly. When the content
            // is a layout, only its own default actions run, with no screen contents and no MCP
            // ordering. Failures propagate to the caller, while the finally block still disposes
            // the navigation model.
            ThrowHelper.ThrowIfArgumentNull(parameters, "parameters");
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(parameters.Content, "Content");

            (ContentInfo contentInfo, Screen screen, Layout layout) = this.GetLayoutAndContentInfo(parameters);
            var pane = CreateSinglePaneDefaultDynamicLayout(parameters, ref layout, contentInfo);
            OverrideLayoutDefaults(layout, parameters.LayoutOptions);
            var window = this.WindowManager.CreateWindowForLayout(layout, contentInfo.NavigationModel, screen, parameters.LayoutId);
            SynchronizationContext layoutUiContext = null;

            try
            {
                ThreadSupport.Invoke(window, () =>
                {
                    SetLayoutWindowUiProperties(parameters, layout, screen, window);
                    if (pane is null)
                    {
                        // false and null mean no single-dispatcher request and no
                        // display-initialization callback.
                        this.ExecuteShowActions(contentInfo, false, null);
                    }
                    else
                    {
                        this.ShowContent(pane, contentInfo, window, new ShowInPaneParameters());
                    }

                    layoutUiContext = SynchronizationContext.Current;
                    contentInfo?.ContentContainer?.ApplyBindingAndPropertyChanges(layoutUiContext);

                    window.Show();

                    window.Activate();
                });

                Logger.LogCustom(CustomFlags.ShowContent, () => $"From ShowOnScreen passing layout object for {layout?.Name}");
                contentInfo?.ContentContainer?.StartScripting(layoutUiContext, postAction: null, layout?.RootLayout?.View);

                // Thrown after the window is shown and scripting has started; the finally block
                // still releases the navigation model.
                if (contentInfo.IsMissingContent)
                {
                    throw new ShowContentException(ShowContentFailReason.ContentNotFound);
                }
            }
            finally
            {
                // Disposing the Navigation Model
                contentInfo.DisposeNavigationModel();
            }
        }

        /// <summary>
        /// Computes the window bounds on the target screen. The defaults are centered at the
        /// layout's desired size. LayoutOptions supply the position and relative placement, and
        /// replace the size only when RelativeSize is Custom. The size is then raised to minimums:
        /// Screen.MinTitlebarWidth by 35 with a title bar, otherwise 2 by 2, so a 0 by 0 request
        /// without a title bar becomes 2 by 2.
        /// </summary>
        private static void SetLayoutWindowUiProperties(ShowOnScreenParameters parameters, Layout layout, Screen screen, AcfWindow window)
        {
            var relativePosition = LayoutRelativePosition.Center;
            Point position = default;
            var relativeSize = ElleLix.Visualization.Client.Application.WindowManager.GetDesiredSize(layout);

            if (parameters.LayoutOptions != null)
            {
                relativePosition = parameters.LayoutOptions.RelativePosition;
                position = parameters.LayoutOptions.Position;
                if (parameters.LayoutOptions.RelativeSize == LayoutRelativeSize.Custom)
                {
                    relativeSize = parameters.LayoutOptions.Size;
                }
            }

            // In case overridden at the STD side check for minimum width and height.
            if (layout.HasTitleBar)
            {
                // From Platform, We can't set the window width/height smaller than these values
                // even we do so, Window will take care of minimum width / height
                // to make sure it is not smaller.
                relativeSize.Width = Math.Max(relativeSize.Width, Screen.MinTitlebarWidth);
                relativeSize.Height = Math.Max(relativeSize.Height, 35);
            }
            else
            {
                // What ever we input 2 gets applied, in some rare cases 0 size causes white screen.
                // to avoid this we maintain some minimum size.
                relativeSize.Width = Math.Max(relativeSize.Width, 2); // 2 pixels
                relativeSize.Height = Math.Max(relativeSize.Height, 2); // 2 pixels
            }

            // Bounds are resolved against the chosen screen's monitor and applied before the
            // window is shown, since callers run this first inside the window's dispatcher.
            var restoredBounds = ElleLix.Visualization.Client.Application.WindowManager.GetRestoredBounds(relativeSize, screen.Monitor, relativePosition, position);
            window.SetPosition(restoredBounds);
        }

        /// <summary>
        /// Wraps plain content in a generated layout so it can be shown like a screen layout;
        /// returns null and leaves layout untouched when the content already has one. Sizes come
        /// from the display, using 500 when NaN, rounded up and clamped to 10..10000. For example,
        /// 1234.2 gives 1235, 3 gives 10, and 20000 gives 10000.
        /// </summary>
        private static ContentPane CreateSinglePaneDefaultDynamicLayout(ShowOnScreenParameters parameters, ref Layout layout, ContentInfo contentInfo)
        {
            if (layout is null)
            {
                var display = contentInfo.Display;

                int width = double.IsNaN(display.Width) ? 500 : (int)Math.Ceiling(display.Width);
                int height = double.IsNaN(display.Height) ? 500 : (int)Math.Ceiling(display.Height);
                width = Math.Max(10, Math.Min(width, 10000)); // 10x10 to 10000x10000 is a sane size
                height = Math.Max(10, Math.Min(height, 10000));

                // Dynamically create a layout to wrap this content
                layout = new Layout(width, height) { Name = parameters.Content };
                // Init creates the single content pane, which is named Pane1 and excluded from
                // auto-fill. Pane options are then applied and throw when the opacity option is
                // outside 0..1.
                var pane = layout.Init();
                pane.Name = "Pane1";
                pane.CanAutoFill = false;
                OverridePaneDefaults(pane, parameters.PaneOptions);
                return pane;
            }

            return null;
        }

        /// <summary>
        /// Loads the content as a top-level layout, runs PostLoad and resolves the screen. A named
        /// screen is matched with a current-culture, case-insensitive comparison; otherwise the
        /// profile's first screen is used, and First throws if the profile has none. An unknown
        /// name throws ScreenNotFound. parameters.LayoutId is replaced by the id WindowManager
        /// generates from it, so callers must read it after this call.
        /// </summary>
        private (ContentInfo ContentInfo, Screen screen, Layout layout) GetLayoutAndContentInfo(ShowOnScreenParameters parameters)
        {
            var contentInfo = this.ContentLoader.GetTopLevelLayoutInfo(parameters.Content);
            contentInfo.ContentContainer?.PostLoad(this.app.GalaxyName, parameters.Content);
            Screen screen = !string.IsNullOrEmpty(parameters.Screen)
                ? this.app.Definition.ScreenProfile.Screens.FirstOrDefault(s =>
                    s.Name.Equals(parameters.Screen, StringComparison.CurrentCultureIgnoreCase))
                : this.app.Definition.ScreenProfile.Screens.First();
            if (screen is null)
            {
                throw new ShowContentException(ShowContentFailReason.ScreenNotFound);
            }

            parameters.LayoutId = this.WindowManager.GenerateLayoutId(parameters.LayoutId);
            var layout = contentInfo.Layout;
            return (contentInfo, screen, layout);
        }

        /// <summary>
        /// Reload all the new layouts.
        /// </summary>
        /// <param name="token">Token of the cancellation source for this operation</param>
        public void ReloadLayouts(CancellationToken token)
        {
            // Rebuilds every top-level layout from freshly loaded definitions. Cancellation is
            // checked before starting and before each layout, and it is rethrown. Any other error
            // is logged and stops the remaining layouts. newLayoutContentInfo is reset to null
            // after each successful reload, so the finally only disposes the model of a layout
            // that failed part-way.
            ContentInfo newLayoutContentInfo = null;

            try
            {
                token.ThrowIfCancellationRequested();

                foreach (Layout existingLayout in this.WindowManager.TopLayouts)
                {
                    // Clear the maps at TopLayout level
                    existingLayout.NamePaneMapper.Clear();
                    // Together with the line above, drops the names recorded by the old layout's
                    // actions; the reload's default actions fill both maps again.
                    existingLayout.NameContentMapper.Clear();

                    token.ThrowIfCancellationRequested();
                    // The definition is looked up by the existing layout's Name; the reloaded
                    // layout keeps the old one's Alias, screen and window.
                    newLayoutContentInfo = this.ContentLoader.GetTopLevelLayoutInfo(existingLayout.Name);

                    this.ReloadLayout(existingLayout, newLayoutContentInfo, token);
                    newLayoutContentInfo.DisposeNavigationModel();
                    newLayoutContentInfo = null;
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(() => ex.ToString());
            }
            finally
            {
                // Disposing the Navigation Model
                newLayoutContentInfo?.DisposeNavigationModel();
            }
        }

        private void ReloadLayout(Layout existingLayout, ContentInfo newLayoutContentInfo, CancellationToken token)
        {
            // Replaces one open layout with its reloaded definition in the same window. When the
            // definition no longer yields a layout, a single-pane replacement copying the old
            // window settings is built, and the loaded content is shown in its pane. Otherwise the
            // layout's default actions run again.
            newLayoutContentInfo.ContentContainer?.PostLoad(this.app.GalaxyName, existingLayout.Name);

            var newLayout = newLayoutContentInfo.Layout;
            bool isMissingLayout = false;
            ContentPane pane = null;

            if (newLayout is null)
            {
                (newLayout, pane) = CreateNewLayout(existingLayout);
                isMissingLayout = true;
            }

            // Copied so the new layout keeps the identity the old one was registered under; the
            // alias is also the id passed to UpdateLayoutAndWindow.
            newLayout.Alias = existingLayout.Alias;
            newLayout.ActualScreen = existingLayout.ActualScreen;

            token.ThrowIfCancellationRequested();
            var layoutId = existingLayout.Alias;
            var sourceWindow = this.WindowManager.GetTopWindow(existingLayout);
            this.WindowManager.UpdateLayoutAndWindow(newLayout, newLayoutContentInfo.NavigationModel, layoutId);
            SynchronizationContext context = null;
            try
            {
                // Swapping the layout into the window and capturing the UI context both happen on
                // the window's dispatcher. With no window, context stays null and no swap runs. A
                // canceled invoke is swallowed, and the token check that follows decides whether
                // to stop.
                sourceWindow?.Dispatcher.Invoke(() =>
                {
                    sourceWindow?.ReloadLayout(newLayout);
                    context = SynchronizationContext.Current;

                    if (isMissingLayout)
                    {
                        this.ShowContent(pane, newLayoutContentInfo, sourceWindow, new ShowInPaneParameters());
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            token.ThrowIfCancellationRequested();

            // An existing layout gets its default content back by re-running the default actions
            // on the window thread, each requesting one dispatcher invoke, and then applying
            // bindings with the captured context.
            if (!isMissingLayout)
            {
                try
                {
                    // Fire the default actions again when layout already exist.
                    sourceWindow?.Dispatcher.Invoke(() =>
                        {
                            this.ExecuteShowActions(newLayoutContentInfo, useOneDispatcherInvoke: true);
                            newLayoutContentInfo.ContentContainer?.ApplyBindingAndPropertyChanges(context);
                        });
                }
                catch (OperationCanceledException)
                {
                }
            }

            Logger.LogCustom(CustomFlags.ShowContent, () => $"From ReloadLayouts passing layout object for {newLayout?.Name}");
            // Scripting starts for every reloaded layout using the captured context, with
            // TriggerScriptReady handed over as the post action.
            newLayoutContentInfo.ContentContainer?.StartScripting(
                context,
                postAction: () =>
            {
                newLayout.TriggerScriptReady();
            },
                newLayout?.RootLayout?.View);
        }

        /// <summary>
        /// Reload all layout contents.
        /// </summary>
        /// <param name="token">Token of the cancellation source for this operation</param>
        public void ReloadLayoutsContent(CancellationToken token)
        {
            // Reloading content is the same operation as reloading the layouts; both go through
            // ReloadLayouts.
            this.ReloadLayouts(token);
        }

        /// <summary>
        /// Shows the content specified by the name in a popup window.
        /// </summary>
        /// <param name="content">Contents to be displayed</param>
        /// <param name="parameters">popup window parameters</param>
        public void ShowPopupContent(string content, ShowPopupContentParameters parameters)
        {
            // Pop-ups always use the ShowGraphic fill mode, which ExecuteShowActions forwards to
            // the layout's actions and which rules out ShowInPane-style auto-fill paths.
            ThrowHelper.ThrowIfArgumentNullOrEmpty(content, "content");
            ThrowHelper.ThrowIfArgumentNull(parameters, "parameters");
            ContentInfo contentInfo = this.ContentLoader.GetContent(content, parameters.OwningObject);
            contentInfo.FillMode = ContentFilledMode.ShowGraphic;
            contentInfo?.ContentContainer?.PostLoad(this.app.GalaxyName, content);

            // Because events triggered from the view directly (instead of the ViewModel/Model)
            // can occur on an AcfWindow (since UI objects are created on one)
            // Show Content should be initiated from the calling window to prevent threading/
            // context errors from occuring.
            var sourceLayout = this.WindowManager.GetSourceLayout(parameters.Source);
            // A source outside any known layout ends the request silently after the navigation
            // model is released.
            if (sourceLayout is null)
            {
                contentInfo.DisposeNavigationModel();
                return;
            }

            // The pop-up's logical parent is the source's window. The window itself is created on
            // the root window's dispatcher, found through the top layout on the source's screen
            // when that screen is known.
            var popUpSourceWindow = this.WindowManager.GetTopWindow(sourceLayout);
            var primaryScreenName = sourceLayout.RootLayout.ActualScreen;
            var rootLayout = sourceLayout;
            if (!string.IsNullOrEmpty(primaryScreenName))
            {
                rootLayout = this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName).RootLayout;
            }

            var rootWindow = this.WindowManager.GetTopWindow(rootLayout);
            // Without a root window the pop-up cannot be created, so the request ends silently.
            if (rootWindow is null)
            {
                contentInfo.DisposeNavigationModel();
                return;
            }

            try
            {
                // ShowDialog blocks inside this invoke until the pop-up closes, so for modal
                // pop-ups the missing-content check and disposal below run only after that.
                rootWindow.Dispatcher.Invoke(() =>
            {
                var layout = contentInfo.Layout;
                var navigationModel = contentInfo.NavigationModel;
                ContentPane pane = null;
                // Plain content is wrapped in a generated layout sized from parameters.Location,
                // truncated to whole pixels. The layout starts in the normal state, stays out of
                // the taskbar and is placed on the source root's screen.
                if (layout is null)
                {
                    // Dynamically create a layout to wrap this content
                    layout = new Layout((int)parameters.Location.Width, (int)parameters.Location.Height)
                    {
                        InitialState = LayoutState.Normal,
                        HasTitleBar = parameters.HasTitleBar,
                        CanResize = parameters.CanResize,
                        CanToggleFullScreen = false,
                        DisplayInTaskbar = false,
                        ActualScreen = sourceLayout.RootLayout.ActualScreen
                    };

                    pane = layout.Init();
                }

                if (!string.IsNullOrEmpty(parameters.Title))
                {
                    layout.Title = parameters.Title;
                }

                // An explicit owning object replaces the content's own and is forced onto its
                // child contents.
                if (!string.IsNullOrEmpty(parameters.OwningObject))
                {
                    contentInfo.OwningObject = parameters.OwningObject;
                    contentInfo.OverrideChildContentsOwningObject = true;
                }

                // Title mode is forced to Minimal for every pop-up, after any title override.
                layout.TitleMode = TitleMode.Minimal;
                var window = this.WindowManager.CreatePopupWindow(parameters, rootWindow, layout, navigationModel);
                window.PopUpParent = popUpSourceWindow;

                // A layout pop-up runs its default actions, auto-fills, applies bindings and
                // starts scripting, all on the root window's thread; plain content goes into the
                // generated pane instead.
                if (pane is null)
                {
                    this.ExecuteShowActions(contentInfo);
                    SynchronizationContext context = SynchronizationContext.Current;

                    if (!(contentInfo?.ContentContainer is null))
                    {
                        // ShowGraphic mode keeps the pop-up layout's alias as LayoutId and uses an
                        // empty pane name for auto-fill.
                        this.AutoFillNestedLayout(new ShowInPaneParameters { OwningObject = contentInfo.OwningObject, LayoutId = contentInfo.Layout.Alias, FillMode = ContentFilledMode.ShowGraphic }, contentInfo, null);

                        Logger.LogCustom(CustomFlags.ShowContent, () => $"Applying overrides for the content in layout which is triggered from ShowGraphic:{layout?.Name}");
                        contentInfo.ContentContainer.ApplyBindingAndPropertyChanges(context);

                        Logger.LogCustom(CustomFlags.ShowContent, () => $"From ShowContent passing layout object for {layout?.Name}");
                        contentInfo.ContentContainer.StartScripting(
                            context,
                            postAction: () =>
                        {
                            layout.TriggerScriptReady();
                        },
                            layout?.RootLayout?.View);
                    }
                }
                else
                {
                    // Plain content is shown in the generated pane, passing the caller's
                    // display-initialization callback through.
                    this.ShowContent(pane, contentInfo, window, new ShowInPaneParameters { OnInitializeDisplay = parameters.OnInitializeDisplay });
                }

                if (parameters.IsModal)
                {
                    window.ShowDialog();
                }
                else
                {
                    window.Show();
                }
            });

            if (contentInfo.IsMissingContent)
                {
                throw new ShowContentException(ShowContentFailReason.ContentNotFound);
                }
            }
            finally
            {
                // Disposing the Navigation Model
                contentInfo.DisposeNavigationModel();
            }
        }

        /// <summary>
        /// Clears the content in the specified layout.
        /// </summary>
        /// <param name="layoutId">Layout identifier.</param>
        /// <param name="pane">Pane name.</param>
        public void ClearAllContent(string layoutId, string pane)
        {
            // Both arguments are required here; the private overload also accepts a source display
            // in place of a layout id.
            ThrowHelper.ThrowIfArgumentNullOrEmpty(layoutId, "layoutId");
            ThrowHelper.ThrowIfArgumentNullOrEmpty(pane, "pane");

            this.ClearAllContent(layoutId, pane, sourceDisplay: null);
        }

        /// <summary>
        /// Clears the content at specified pane in given layout.
        /// </summary>
        /// <param name="layoutId">Layout identifier.</param>
        /// <param name="pane">Pane name.</param>
        /// <param name="skipDispatcher">If value is true then method will not ensure access.</param>
        /// <param name="panePath">Pane path for the pane which needs to be cleared.</param>
        public void ClearPane(string layoutId, string pane, bool skipDispatcher = false, string panePath = "")
        {
            // skipDispatcher clears on the calling thread. A non-empty panePath locates the pane
            // through nested layouts instead of by name.
            ThrowHelper.ThrowIfArgumentNullOrEmpty(layoutId, "layoutId");
            ThrowHelper.ThrowIfArgumentNullOrEmpty(pane, "pane");

            this.ClearPane(layoutId, pane, sourceDisplay: null, skipDispatcher, panePath);
        }

        /// <summary>
        /// Clears the content at specified pane for given display element.
        /// </summary>
        /// <param name="pane">Pane name.</param>
        /// <param name="sourceDisplay">Source display element.</param>
        public void ClearPane(string pane, View.Display sourceDisplay)
        {
            // The pane is looked up in the layout whose default actions are running, or else in
            // the layout hosting the display's element.
            ThrowHelper.ThrowIfArgumentNullOrEmpty(pane, "pane");
            ThrowHelper.ThrowIfArgumentNull(sourceDisplay, "sourceDisplay");
            ThrowHelper.ThrowIfArgumentNull(sourceDisplay.FrameworkElement, "FrameworkElement");

            this.ClearPane(layoutId: null, pane, sourceDisplay);
        }

        /// <summary>
        /// Gets the pane hosting the specified display.
        /// </summary>
        /// <param name="display">Display element.</param>
        /// <returns>Reference to the pane or null.</returns>
        public ContentPane GetPaneForDisplay(View.Display display)
        {
            ThrowHelper.ThrowIfArgumentNull(display, "display");

            // Reads the pane directly from the display; no layout lookup is involved.
            return display.Pane;
        }

        /// <summary>
        /// Gets the panes on all layouts in all windows whose type matches the specified type.
        /// </summary>
        /// <param name="predicate">Considers only panes which matches the predicate.</param>
        public IEnumerable<ContentPane> GetAllPanes(Func<ContentPane, bool> predicate)
        {
            // Searches every open top-level layout. The caller's predicate is applied only to
            // panes that are ContentPane, and the results are cast to ContentPane.
            return this.WindowManager.TopLayouts.SelectMany(layout =>
            {
                return layout.GetPanes(p => p is ContentPane pane && predicate(pane), true);
            }).Cast<ContentPane>();
        }

        /// <summary>
        /// Gets the panes on all layouts in all windows whose type matches the specified type.
        /// </summary>
        /// <param name="predicate">Considers only panes which matches the predicate.</param>
        public IEnumerable<ContentPaneBase> AllTopLevelPanes(Func<ContentPaneBase, bool> predicate)
        {
            // Unlike GetAllPanes, panes of every type are considered and GetPanes is called
            // without its second argument.
            return this.WindowManager.TopLayouts.SelectMany(layout =>
            {
                return layout.GetPanes(predicate);
            });
        }

        /// <summary>
        /// Gets the content type of the specified content, or null if content is missing.
        /// </summary>
        /// <param name="contentName">Name of the content.</param>
        /// <returns>Type of the content.</returns>
        public string GetContentType(string contentName)
        {
            // Loads the content only to read its type. The navigation model and container are
            // released immediately, and missing content yields null rather than a type.
            ThrowHelper.ThrowIfArgumentNull(contentName, "contentName");
            ContentInfo contentInfo = this.ContentLoader.GetContent(contentName);
            contentInfo.DisposeNavigationModel();
            contentInfo?.ContentContainer?.Dispose();

            if (contentInfo.IsMissingContent)
            {
                return null;
            }

            return contentInfo.ContentType;
        }

        /// <summary>
        /// Finds the window with the specified name.
        /// </summary>
        /// <param name="name">Name of the window.</param>
        /// <returns>Reference to the window, if found, else null.</returns>
        public Window FindWindow(string name)
        {
            return this.WindowManager.FindWindow(name);
        }

        /// <summary>
        /// Hides the content specified by the name in specified layout in the specified pane.
        /// </summary>
        /// <param name="parameters">The actionParameters.</param>
        /// <param name="screenName">screen name</param>
        public void HideInPanes(ShowInPaneParameters parameters, string screenName)
        {
            // A hide request with no content, pane, type, name or screen, in the local scope,
            // hides the caller itself and stops here.
            if (this.CanHideSelf(parameters, screenName))
            {
                return;
            }

            Logger.LogCustom(CustomFlags.HideContent, () => $"HideInPane to hide '{parameters.Content}'");

            // A screen name pins the search to that screen's layout; an unknown screen logs a
            // warning and hides nothing.
            if (!string.IsNullOrWhiteSpace(screenName))
            {
                var layoutId = this.WindowManager.GetLayoutID(screenName);
                if (!string.IsNullOrEmpty(layoutId))
                {
                    parameters.LayoutId = layoutId;
                }
                else
                {
                    Logger.LogWarning(() => $"No Screen is matched for screen name '{screenName}' for Hide");
                    return;
                }
            }

            // Get all the matching panes, if search scope is applicable match can be made on Name
            // else search will be done on content, pane, contentType and Name.
            List<ContentPaneBase> matchingPanes = this.MatchingPanesForSearchScope(parameters);

            // For a match by Name, GetMatchingPanesForHide has already removed the name-to-pane
            // entry; the loop below removes the name-to-content entry.
            if (matchingPanes != null && matchingPanes.Count > 0)
            {
                foreach (var pane in matchingPanes)
                {
                    string contentName = parameters.Content;
                    // When a Name is given, its recorded content replaces parameters.Content as
                    // the item to clear, and the name-to-content entry is removed. A pane whose
                    // layout records no content under that Name has nothing to clear.
                    if (!string.IsNullOrEmpty(parameters.Name))
                    {
                        if (!pane.Layout.NameContentMapper.TryRemove(parameters.Name, out contentName))
                        {
                            continue;
                        }
                    }

                    // An empty contentName, which happens when neither Name nor Content is set,
                    // clears the whole pane.
                    this.ClearPane(pane, contentName);
                }
            }
            else
            {
                // Misses by Name are not reported here; GetMatchingPanesForHide logs them when it
                // had a layout to search.
                if (string.IsNullOrWhiteSpace(parameters.Name))
                {
                    Logger.LogWarning(() => $"Content '{parameters.Content}' with Name '{parameters.Name}', Pane Name '{parameters.Pane}', Content Type '{parameters.ContentType}' and search scope '{parameters.SearchScope}' is not matched for Hide");
                }
            }
        }

        /// <summary>
        /// Executes the default content actions of the layout.
        /// </summary>
        /// <param name="contentInfo">Content info instance.</param>
        /// <param name="useOneDispatcherInvoke">If set to <c>true</c> the actions request a single dispatcher invoke.</param>
        /// <param name="onInitializeDisplay">Callback invoked when a display gets initialized.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "parameters")]
        internal void ExecuteShowActions(ContentInfo contentInfo, bool useOneDispatcherInvoke = false, Action<View.Display> onInitializeDisplay = null)
        {
            // The layout is pushed before the try and popped in its finally, so the stack stays
            // balanced on an early return and on exceptions. While it is on top, actions that show
            // content without a LayoutId resolve to this layout.
            ThrowHelper.ThrowIfArgumentNull(contentInfo, "contentInfo");
            this.currentLayout.Push(contentInfo.Layout);
            var stopWatch = new Stopwatch();
            try
            {
                // A layout without navigation items has no default actions, so the stopwatch is
                // never started in that case.
                if (contentInfo.NavigationModel == null || !contentInfo.NavigationModel.Items.Any())
                {
                    return;
                }

                stopWatch.Start();
                Logger.LogCustom(CustomFlags.ShowDefContentCallup, () => $"Started execution of default actions for Layout {contentInfo.Layout.Name}");
                var navigationItem = contentInfo.NavigationModel.Items.First();
                // Only the first navigation item's actions run, and nothing runs when the
                // navigation extension is not registered.
                if (navigationItem != null && this.app.GetService(typeof(INavigationClientExtension)) is INavigationClientExtension navigationService)
                {
                    foreach (var action in navigationService.GetActions(navigationItem))
                    {
                        if (action is ShowContentAction contentAction)
                        {
                            var uniqueName = contentAction.UniqueName;
                            if (contentInfo.Layout != null && !string.IsNullOrEmpty(uniqueName))
                            {
                                // AddOrUpdate makes the latest action for a UniqueName win, and
                                // keys keep their original case.
                                contentInfo.Layout.NamePaneMapper.AddOrUpdate(uniqueName, contentAction.PaneName, (a, b) => contentAction.PaneName);
                                contentInfo.Layout.NameContentMapper.AddOrUpdate(uniqueName, contentAction.Value, (a, b) => contentAction.Value);
                            }

                            // The parent's owning object is pushed onto the action in two cases:
                            // the parent forces it and the action is not linked content, or the
                            // action has none and the parent has one. Example: with a forced
                            // override, a Layout action whose value is Area1.Pump keeps its own
                            // owning object.
                            if ((contentInfo.OverrideChildContentsOwningObject && !IsLinkContent(contentAction)) || (string.IsNullOrEmpty(contentAction.OwningObject) && !string.IsNullOrEmpty(contentInfo.OwningObject)))
                            {
                                contentAction.OwningObject = contentInfo.OwningObject;
                            }
                        }

                        var layoutName = contentInfo.Layout.Name;
                        var layoutId = contentInfo.Layout.Alias;
                        try
                        {
                            Logger.LogCustom(CustomFlags.ShowContent, () => $"Executing the default content with name '{action.Value}' on the layout '{layoutName}'");
                            // The OnInitialize callback forwards only Display instances to
                            // onInitializeDisplay; other initialized content is ignored.
                            var actionParams = new ActionParameters
                            {
                                OnInitialize = initializedContent =>
                                {
                                    if (initializedContent is View.Display display)
                                    {
                                        onInitializeDisplay?.Invoke(display);
                                    }
                                },
                            };
                            actionParams.Add("LayoutId", layoutId ?? string.Empty);
                            // ContentFilledMode is added only for ShowGraphic, so actions in other
                            // modes receive no such key.
                            if (contentInfo.FillMode == ContentFilledMode.ShowGraphic)
                            {
                                actionParams.Add("ContentFilledMode", contentInfo.FillMode);
                            }

                            actionParams.Add("OverrideChildOwningObject", contentInfo.OverrideChildContentsOwningObject);
                            if (useOneDispatcherInvoke)
                            {
                                InsertUseOneDispatcherParameter(actionParams);
                            }

                            action.IsDelayedBinding = true;
                            action.Execute(actionParams);
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged per action with the action value and layout
                            // name, so the remaining default actions still run.
                            Logger.LogWarning(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.NavigationAction_Execute_ErrorMessage, action.Value, layoutName, Environment.NewLine, ex));
                        }
                    }

                    Logger.LogCustom(CustomFlags.ShowDefContentCallup, () => $"Completed showing default actions for  Layout {contentInfo.Layout.Name} - Total time taken: {stopWatch.Elapsed}");
                    stopWatch.Stop();
                }
            }
            finally
            {
                this.currentLayout.Pop();
                stopWatch.Stop();
            }
        }

        /// <summary>
        /// Determines whether the show content action refers to a linked layout or symbol.
        /// </summary>
        /// <param name="showContentAction">Show content action.</param>
        /// <returns><c>true</c> if the content is linked; otherwise, <c>false</c>.</returns>
        private static bool IsLinkContent(ShowContentAction showContentAction)
        {
            // Categories are compared case-sensitively. Example: category Symbol with value
            // Area1.Pump is linked, while value Pump, or category layout in lower case, is not. A
            // null or empty value is never linked.
            if (string.Equals(showContentAction.ContentCategory, "Layout") || string.Equals(showContentAction.ContentCategory, "Symbol"))
            {
                if (!string.IsNullOrEmpty(showContentAction.Value))
                {
                    return showContentAction.Value.Contains(Dot);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the best matching pane for the given content type.
        /// </summary>
        /// <param name="contentType">Content type.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Matching pane or null.</returns>
        internal ContentPaneBase GetBestMatchingPane(string contentType, ShowInPaneParameters parameters)
        {
            // Uses the layout from LayoutId or the running default layout; with neither, it falls
            // back to the search-scope lookup. Within a layout, a pane declaring the content type
            // beats a wildcard "*" pane, and an empty content type skips both. A Name mapped to a
            // pane can then supply or displace the choice, and the layout's DefaultPane is the
            // last resort.
            ContentPaneBase targetPane = null;
            Logger.LogCustom(CustomFlags.ShowContent, () => $"Finding layout without source for content:{parameters.Content}");
            var layout = this.GetTargetLayoutWithoutSource(parameters);
            if (layout is null)
            {
                Logger.LogCustom(CustomFlags.ShowContent, () => $"No layout found without source, finding matching pane for content:{parameters.Content}");
                return this.GetBestMatchingPaneForEmptyLayout(parameters, contentType);
            }

            if (!string.IsNullOrEmpty(contentType))
            {
                Logger.LogCustom(CustomFlags.ShowContent, () => $"Found layout: {layout.Name} for content:{parameters.Content}. Finding pane...");
                targetPane = GetBestMatchingPane(layout, p => p.ContentTypes != "*" && p.IsContentTypeAllowedInPane(contentType));
                if (targetPane is null)
                {
                    targetPane = GetBestMatchingPane(layout, p => p.ContentTypes == "*");
                }
            }

            targetPane = this.ValidatePaneWithNameMatchingPane(parameters.Name, targetPane, layout);
            if (targetPane is null)
            {
                targetPane = layout.DefaultPane;
            }

            return targetPane;
        }

        /// <summary>
        /// Gets the best matching pane when no target layout is known, using the search scope.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="contentType">Content type.</param>
        /// <returns>Matching pane or null.</returns>
        internal ContentPaneBase GetBestMatchingPaneForEmptyLayout(ShowInPaneParameters parameters, string contentType)
        {
            // Tries, in order, the named pane within the scope, the best pane for the content type
            // within the scope, and finally the scope layout's DefaultPane. A pane found by name
            // or type is still checked against the Name mappings of its own layout.
            ContentPaneBase targetPane = null;
            var searchScope = parameters.SearchScope;
            if (!string.IsNullOrEmpty(parameters.Pane))
            {
                targetPane = this.MatchingPaneForPaneName(parameters.Pane, searchScope, parameters.Source);
            }

            if (targetPane is null && !string.IsNullOrEmpty(contentType))
            {
                targetPane = this.MatchingPaneForContentType(contentType, searchScope, parameters.Source);
            }

            if (targetPane is null)
            {
                // Read up front because the PrimaryScreen case compares each top layout's
                // ActualScreen against it.
                string primaryScreenName = this.app.ScreenProfile.Primary.Name;
                Layout targetLayout = null;
                switch (searchScope)
                {
                    case SearchScope.Local:
                        targetLayout = this.WindowManager.GetSourceLayout(parameters.Source);
                        break;
                    case SearchScope.AllScreens:
                    case SearchScope.Window:
                        targetLayout = this.WindowManager.GetSourceLayout(parameters.Source)?.RootLayout;
                        break;
                    case SearchScope.PrimaryScreen:
                        targetLayout = this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName)?.RootLayout;
                        break;
                }

                // A Name mapped in the scope layout makes that mapped pane win over DefaultPane.
                // Any other scope value leaves targetLayout null, and the method returns null.
                if (targetLayout != null)
                {
                    targetPane = this.ValidatePaneWithNameMatchingPane(parameters.Name, targetPane, targetLayout);
                    if (targetPane is null)
                    {
                        Logger.LogCustom(CustomFlags.ShowContent, () => $"Found pane: {targetLayout.DefaultPane?.Name} in search scope: {searchScope}");
                        return targetLayout.DefaultPane;
                    }
                }
            }
            else
            {
                targetPane = this.ValidatePaneWithNameMatchingPane(parameters.Name, targetPane, targetPane.Layout);
            }

            return targetPane;
        }

        /// <summary>
        /// Looks a pane up by name within the scope. Local searches only the source's own layout;
        /// Window and PrimaryScreen search the root layout of the source or of the primary screen.
        /// AllScreens tries the source's root, then the primary screen's root, then every other
        /// screen in ActualScreen order, returning the first hit. A miss in any scope logs a
        /// warning.
        /// </summary>
        private ContentPaneBase MatchingPaneForPaneName(string paneName, SearchScope searchScope, FrameworkElement source)
        {
            ContentPaneBase targetPane = null;
            string primaryScreenName = this.app.ScreenProfile.Primary.Name;
            Layout targetLayout = null;
            switch (searchScope)
            {
                case SearchScope.Local:
                    targetLayout = this.WindowManager.GetSourceLayout(source);
                    break;
                case SearchScope.AllScreens:
                    var sourceLayout = this.WindowManager.GetSourceLayout(source)?.RootLayout;
                    if (sourceLayout != null)
                    {
                        targetPane = sourceLayout.FindPane(paneName);
                    }

                    if (targetPane is null)
                    {
                        targetPane = this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName)?.RootLayout?.FindPane(paneName);
                    }

                    if (targetPane != null)
                    {
                        return targetPane;
                    }

                    // Screens already tried, the primary one and the source's, are excluded from
                    // the remaining search.
                    var otherScreenLayouts = this.TopLayouts.Where(l => l.ActualScreen != primaryScreenName && l.ActualScreen != sourceLayout?.ActualScreen).OrderBy(l => l.ActualScreen);
                    foreach (var otherScreenLayout in otherScreenLayouts)
                    {
                        targetPane = otherScreenLayout.RootLayout.FindPane(paneName);
                        if (targetPane != null)
                        {
                            return targetPane;
                        }
                    }

                    break;
                case SearchScope.Window:
                    targetLayout = this.WindowManager.GetSourceLayout(source)?.RootLayout;
                    break;
                case SearchScope.PrimaryScreen:
                    targetLayout = this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName)?.RootLayout;
                    break;
            }

            if (targetLayout != null)
            {
                targetPane = targetLayout.FindPane(paneName);
            }

            if (targetPane is null)
            {
                Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture, ApplicationResources.ShowContentInvalidParameter, "Pane Name", paneName, paneName));
            }

            return targetPane;
        }

        /// <summary>
        /// Picks the best pane for the content type in the scope layout, preferring panes that
        /// declare the type over wildcard panes. Unlike the pane-name search, PrimaryScreen here
        /// searches the primary top layout itself rather than its RootLayout. AllScreens delegates
        /// to a cross-screen search.
        /// </summary>
        private ContentPaneBase MatchingPaneForContentType(string contentType, SearchScope searchScope, FrameworkElement source)
        {
            string primaryScreenName = this.app.ScreenProfile.Primary.Name;
            Layout targetLayout = null;
            ContentPaneBase targetPane = null;
            switch (searchScope)
            {
                case SearchScope.Local:
                    targetLayout = this.WindowManager.GetSourceLayout(source);
                    break;
                case SearchScope.AllScreens:
                    return this.GetPaneForAllScreenSearchScopeForContentType(primaryScreenName, contentType, source);
                case SearchScope.Window:
                    targetLayout = this.WindowManager.GetSourceLayout(source)?.RootLayout;
                    break;
                case SearchScope.PrimaryScreen:
                    targetLayout = this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName);
                    break;
            }

            if (targetLayout != null)
            {
                targetPane = GetBestMatchingPane(targetLayout, p => p.ContentTypes != "*" && p.IsContentTypeAllowedInPane(contentType));
                if (targetPane is null)
                {
                    return GetBestMatchingPane(targetLayout, p => p.ContentTypes == "*");
                }
            }

            return targetPane;
        }

        /// <summary>
        /// Type-specific panes are searched across all screens before any wildcard pane, so a typed
        /// pane on another screen wins over a wildcard pane on the source's screen.
        /// </summary>
        private ContentPaneBase GetPaneForAllScreenSearchScopeForContentType(string primaryScreenName, string contentType, FrameworkElement source)
        {
            var sourceLayout = this.WindowManager.GetSourceLayout(source)?.RootLayout;
            var targetPane = this.GetPaneForMatchingContentType(sourceLayout, primaryScreenName, contentType);
            if (targetPane is null)
            {
                targetPane = this.GetPaneForMatchingAnyContentType(sourceLayout, primaryScreenName);
            }

            return targetPane;
        }

        /// <summary>
        /// Wildcard search in screen order: the source's root, then the primary top layout, then
        /// the remaining screens sorted by ActualScreen.
        /// </summary>
        private ContentPaneBase GetPaneForMatchingAnyContentType(Layout sourceLayout, string primaryScreenName)
        {
            ContentPaneBase targetPane = null;
            if (sourceLayout != null)
            {
                targetPane = GetBestMatchingPane(sourceLayout, p => p.ContentTypes == "*");
            }

            if (targetPane is null)
            {
                targetPane = GetBestMatchingPane(this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName), p => p.ContentTypes == "*");
                if (targetPane is null)
                {
                    var otherScreenLayouts = this.TopLayouts.Where(l => l.ActualScreen != primaryScreenName && l.ActualScreen != sourceLayout?.ActualScreen).OrderBy(l => l.ActualScreen);
                    foreach (var otherScreenLayout in otherScreenLayouts)
                    {
                        targetPane = GetBestMatchingPane(otherScreenLayout, p => p.ContentTypes == "*");
                        if (targetPane != null)
                        {
                            return targetPane;
                        }
                    }
                }
            }

            return targetPane;
        }

        /// <summary>
        /// Uses the same screen order as the wildcard search, but only panes that declare the
        /// content type and are not wildcard.
        /// </summary>
        private ContentPaneBase GetPaneForMatchingContentType(Layout sourceLayout, string primaryScreenName, string contentType)
        {
            ContentPaneBase targetPane = null;
            if (sourceLayout != null)
            {
                targetPane = GetBestMatchingPane(sourceLayout, p => p.ContentTypes != "*" && p.IsContentTypeAllowedInPane(contentType));
            }

            if (targetPane is null)
            {
                targetPane = GetBestMatchingPane(this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName), p => p.ContentTypes != "*" && p.IsContentTypeAllowedInPane(contentType));
                if (targetPane is null)
                {
                    var otherScreenLayouts = this.TopLayouts.Where(l => l.ActualScreen != primaryScreenName && l.ActualScreen != sourceLayout?.ActualScreen).OrderBy(l => l.ActualScreen);
                    foreach (var otherScreenLayout in otherScreenLayouts)
                    {
                        targetPane = GetBestMatchingPane(otherScreenLayout, p => p.ContentTypes != "*" && p.IsContentTypeAllowedInPane(contentType));
                        if (targetPane != null)
                        {
                            return targetPane;
                        }
                    }
                }
            }

            return targetPane;
        }

        /// <summary>
        /// Activates primary layout - layout containing TaskBar.
        /// </summary>
        public void ActivatePrimaryLayout()
        {
            // Activates the window of the active screen, or of the primary screen when none is
            // active. No window means nothing happens, and a canceled invoke is ignored.
            var window = this.WindowManager.GetWindowByScreenName(string.IsNullOrWhiteSpace(this.app.ActiveScreenName) ? this.app.ScreenProfile.Primary.Name : this.app.ActiveScreenName);
            if (window != null)
            {
                try
                {
                    window.Dispatcher.Invoke(() => window.Activate());
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Referece to the owning window.
        /// </summary>
        /// <param name="content">Content</param>
        /// <returns>Referece to the layout or null</returns>
        internal AcfWindow GetOwningWindow(FrameworkElement content)
        {
            // Maps an element to the top window of the layout containing it; an element outside
            // any known layout gives null.
            Layout layout = this.WindowManager.GetSourceLayout(content);
            if (layout != null)
            {
                return this.WindowManager.GetTopWindow(layout);
            }

            return null;
        }

        /// <summary>
        /// Gets the window of the layout assigned to primary screen.
        /// </summary>
        /// <returns>Window or null</returns>
        internal Window GetPrimaryScreenWindow()
        {
            // Screen names are compared ordinally, ignoring case, and the window is found by the
            // layout's Name. The first matching layout decides the result even when its window is
            // not found.
            foreach (Layout layout in this.TopLayouts)
            {
                if (layout != null && string.Equals(layout.ActualScreen, this.app.ScreenProfile.Primary.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return this.WindowManager.FindWindow(layout.Name);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets first top layout's window if no top layout is associated with primary screen.
        /// </summary>
        /// <returns>Window or null</returns>
        internal Window GetFirstOrDefaultWindow()
        {
            // Returns the window of the first top layout that has one, in TopLayouts order.
            foreach (Layout layout in this.TopLayouts)
            {
                if (layout != null)
                {
                    Window window = this.WindowManager.FindWindow(layout.Name);

                    if (window != null)
                    {
                        return window;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Close the window for specified screen name.
        /// </summary>
        /// <param name="layoutId">Name of the screen for window need to be closed</param>
        public void CloseLayout(string layoutId)
        {
            // Closing goes entirely through the window manager; CloseScreen adds the check for the
            // last window on top of this.
            this.WindowManager.CloseLayout(layoutId);
        }

        /// <summary>
        /// Overrides the layout defaults with options provided at startup.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="options">The options.</param>
        private static void OverrideLayoutDefaults(Layout layout, ShowOnScreenLayoutOptions options)
        {
            // Without options the layout keeps its own settings. With options, every one of these
            // ten properties is replaced, including Title, even when the option holds its default
            // value.
            if (options == null)
            {
                return;
            }

            layout.AutoHideSlideInPanes = options.AutoHideSlideInPanes;
            layout.Background = options.Background;
            layout.CanResize = options.CanResize;
            layout.CanToggleFullScreen = options.CanToggleFullScreen;
            layout.DisplayInTaskbar = options.DisplayInTaskbar;
            layout.HasTitleBar = options.HasTitleBar;
            layout.KioskMode = options.KioskMode;
            layout.InitialState = options.InitialState;
            layout.Title = options.Title;
            layout.TitleMode = options.TitleMode;
        }

        /// <summary>
        /// Overrides the pane defaults with options provided at startup.
        /// </summary>
        /// <param name="contentPane">content pane</param>
        /// <param name="options">The options.</param>
        private static void OverridePaneDefaults(ContentPane contentPane, ShowOnScreenPaneOptions options)
        {
            if (options == null)
            {
                return;
            }

            // Only check opacity because the other are fine with garbage.
            if (options.Opacity < 0 || options.Opacity > 1)
            {
                // Example: an opacity of 1.5 or -0.1 throws here, before any pane property is
                // changed, while 0 and 1 are accepted.
                throw new ArgumentOutOfRangeException("options", "Pane opacity is out of range.");
            }

            contentPane.Background = options.Background;
            contentPane.Opacity = options.Opacity;
            contentPane.Padding = options.Padding;
            contentPane.DisplayMode = options.DisplayMode;
            contentPane.InteractionMode = options.InteractionMode;
            contentPane.HorizontalScrollBarVisibility = options.HorizontalScrollBarVisibility;
            contentPane.VerticalScrollBarVisibility = options.VerticalScrollBarVisibility;
            contentPane.ContentAlignment = options.ContentAlignment;
            contentPane.ShowZoomControl = options.ShowZoomControl;
        }

        /// <summary>
        /// Determines whether the content can be shown in the specified pane.
        /// </summary>
        /// <param name="targetPane">The target pane.</param>
        /// <param name="contentInfo">The content information.</param>
        /// <returns>
        ///   <c>true</c> if the content is allowed in the specified pane; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAllowedInPane(ContentPaneBase targetPane, ContentInfo contentInfo)
        {
            // Content without a layout is always allowed. Otherwise the walk climbs from the
            // target pane's layout through each host pane to the top. It rejects the content if
            // any layout on the way has the same defining name, or the same Name when no defining
            // name is set. Example: showing Main in a pane of Detail, which sits inside Main,
            // fails at the second step.
            if (contentInfo.Layout == null)
            {
                return true;
            }

            Layout currentLayout = targetPane.Layout;
            while (currentLayout != null)
            {
                // Non-Designer content can define the layout name in several different ways:
                // 1. In the Parameters from within the attribute
                // 2. In the Parameters from loading the graphic files at runtime
                // 3. by specifying the name or alias using the PaneName attribute property or KeyWords
                // Each definition of the layout should be unique.  We need to ensure that the definining
                // layout name is used when checking for legal nesting.
                string contentLayoutName = !string.IsNullOrEmpty(contentInfo.Layout.DefiningLayoutName) ? contentInfo.Layout.DefiningLayoutName : contentInfo.Layout.Name;
                string layoutName = !string.IsNullOrEmpty(currentLayout.DefiningLayoutName) ? currentLayout.DefiningLayoutName : currentLayout.Name;
                if (layoutName == contentLayoutName)
                {
                    return false;
                }

                currentLayout = currentLayout.HostPane?.Layout;
            }

            return true;
        }

        private static ContentPaneBase GetBestMatchingPane(Layout layout, Func<ContentPaneBase, bool> pred)
        {
            // Candidate panes are sorted shallowest first by the dot count in TargetName, then by
            // TargetName, so every later tie-break prefers the outermost pane. OrderByDescending
            // is stable, so MCPs with equal AvailableContentCount keep this depth order.
            var allPanes = layout.GetPanes(pred, true).OrderBy(p => p.TargetName.Count(c => c == '.')).ThenBy(p => p.TargetName).ToList();

            // look for an empty pane
            var pane = allPanes.FirstOrDefault(p => !p.Controller.HasContent);
            if (pane is null)
            {
                // look for the mcp with the most available content
                pane = allPanes.OfType<MultiContentPane>().OrderByDescending(mcp => mcp.Controller.AvailableContentCount).FirstOrDefault();
                if (pane is null)
                {
                    // look for the first content pane
                    pane = allPanes.OfType<ContentPane>().FirstOrDefault(p => p.Controller.HasContent);
                }
            }

            return pane;
        }

        /// <summary>
        /// Puts a Display or a Layout into the pane through its controller and returns what was
        /// shown, or null when the recursion check rejects it. A Name given in the parameters is
        /// recorded against this pane and the content name, overwriting earlier entries, so later
        /// hides and moves can find it.
        /// </summary>
        private ElleLix.Visualization.Layout.ViewModel.IContentPaneContent ShowContent(ContentPaneBase targetPane, ContentInfo contentInfo, AcfWindow window, ShowInPaneParameters parameters)
        {
            IContentPaneContent content = null;

            if (!IsAllowedInPane(targetPane, contentInfo))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(parameters.Name))
            {
                targetPane.Layout.NamePaneMapper.AddOrUpdate(parameters.Name, targetPane.Name, (a, b) => targetPane.Name);
                var contentName = ContentName(contentInfo);
                targetPane.Layout.NameContentMapper.AddOrUpdate(parameters.Name, contentName, (a, b) => contentName);
            }

            if (contentInfo.Display != null)
            {
                var display = contentInfo.Display;

                // Locking between 2 shows for same mcp can come in, as this uses UI thread,
                // so decorated with a lock
                lock (this.lockObject)
                {
                    // In ShowContent fill mode the display gets an empty owning object instead of
                    // the caller's.
                    var owningObject = parameters.OwningObject;
                    if (parameters.FillMode == ContentFilledMode.ShowContent)
                    {
                        owningObject = string.Empty;
                    }

                    var createdDisplay = new View.Display(display, null, window, this.app, null, contentOverrides: parameters.ContentOverrides, displayName: parameters.ContentDisplayName, owningObject: owningObject);
                    // A pane path marks the display as filled into a layout.
                    if (!string.IsNullOrEmpty(parameters.PanePath))
                    {
                        createdDisplay.FilledMode = ContentFilledMode.Layout;
                    }

                    // The callback sees the display before property overrides are applied and
                    // before it is added to the pane.
                    parameters.OnInitializeDisplay?.Invoke(createdDisplay);

                    // Apply any specified custom property overrides in the Layout
                    ApplyLayoutPropertyOverrides(targetPane.Layout.ContentContainer as ITableContainer, createdDisplay);
                    content = createdDisplay;

                    // For Slidein pane we should not be adding content in script aware content list as they are not
                    // processed in locator so as a results Appearance scripts are not evaluated.

                    // Slide in pane supports single content pane only. 'Controller.ShowContent' calls the TargetPane.Add
                    if (!(targetPane.Parent is SlideInPane))
                    {
                        // -1 means no content index. It is replaced by the action's ContentIndex
                        // only when the element supports initial runtime properties, the same
                        // condition ApplyLayoutPropertyOverrides checks.
                        int contentIndex = -1;
                        if (createdDisplay.NavigationActionContext is ShowContentAction showNavigationAction && createdDisplay.FrameworkElement is IInitialRuntimeProperties)
                        {
                            contentIndex = showNavigationAction.ContentIndex;
                        }

                        targetPane.Layout.ContentContainer?.AddScriptAwareContent(createdDisplay.FrameworkElement as IScriptAware, targetPane.Name, contentIndex);
                    }
                }
            }
            else
            {
                // A layout inherits the caller's owning object only when it has none of its own.
                if (string.IsNullOrEmpty(contentInfo.OwningObject))
                {
                    contentInfo.OwningObject = parameters.OwningObject;
                }

                content = contentInfo.Layout;
            }

            // Runs on whatever thread called this method; callers reach it through the window's
            // dispatcher, except on the skipDispatcher and designer paths.
            targetPane.Controller.ShowContent(content, parameters.ContentId, parameters.ActivateContent);

            // Only layouts run default actions; a display is complete once it has been handed to
            // the controller.
            if (content is Layout layout)
            {
                this.ShowLayoutDefaultActions(targetPane, contentInfo, layout);
            }

            return content;
        }

        /// <summary>
        /// Runs after the controller has shown the layout. Default actions come first, then
        /// bindings with the current thread's context, then registration with the parent layout's
        /// script-aware contents (skipped inside slide-in panes), and finally scripting.
        /// </summary>
        private void ShowLayoutDefaultActions(ContentPaneBase targetPane, ContentInfo contentInfo, Layout layout)
        {
            // Invoke DefaultContent actions
            this.ExecuteShowActions(contentInfo);
            var context = SynchronizationContext.Current;

            if (!(contentInfo?.ContentContainer is null))
            {
                Logger.LogCustom(CustomFlags.ShowContent, () => $"Applying overrides for the content in layout:{layout?.Name}");
                contentInfo.ContentContainer.ApplyBindingAndPropertyChanges(context);

                if (!(targetPane.Parent is SlideInPane))
                {
                    targetPane.Layout.ContentContainer?.AddScriptAwareContent(layout, targetPane.Name);
                }

                Logger.LogCustom(CustomFlags.ShowContent, () => $"From ShowContent passing layout object for {layout?.Name}");
                contentInfo.ContentContainer.StartScripting(
                    context,
                    postAction: () =>
                {
                    layout.TriggerScriptReady();
                },
                    layout?.RootLayout?.View);
            }
        }

        /// <summary>
        /// Gets the name from ContentInitializationInfo based on whether its a Display of the content started a subLayout.
        /// </summary>
        /// <param name="contentInfo">The content information.</param>
        /// <returns> Name of the content.</returns>
        private static string ContentName(ContentInfo contentInfo)
        {
            // Names are recorded under the display's name for plain content and under the layout's
            // name for layout content.
            if (contentInfo.Display == null)
            {
                return contentInfo.Layout.Name;
            }
            else
            {
                return contentInfo.Display.Name;
            }
        }

        /// <summary>
        /// Applies any specified custom property overrides in the Layout.
        /// </summary>
        /// <param name="tableContainer">Runtime table container instance for the Layout.</param>
        /// <param name="display">Display instance for the content to show.</param>
        private static void ApplyLayoutPropertyOverrides(ITableContainer tableContainer, View.Display display)
        {
            // Subscribes the content-table entry's DisplayControlLoadedEventHandler to the
            // element's DisplayControlLoaded event. It acts only for ShowContentAction displays
            // whose element supports initial runtime properties, with an index of 0 or more that
            // is below the table's item count. For example, index 3 in a three-item table is
            // skipped. A missing table container only logs a warning.
            if (display.NavigationActionContext is ShowContentAction showNavigationAction)
            {
                if (display.FrameworkElement is IInitialRuntimeProperties contentObject)
                {
                    if (tableContainer == null)
                    {
                        Logger.LogWarning(() => $"For display {display.DisplayName} of ShowContent is null");
                        return;
                    }

                    var index = showNavigationAction.ContentIndex;
                    if (index == -1)
                    {
                        return;
                    }

                    Logger.LogCustom(CustomFlags.CustomPropertyLayoutOverride, () => $"Applying custom property override for display {display.DisplayName}");
                    var notifyContentTable = tableContainer.GetTable(TableType.ContentTable) as INotifyable;
                    if (notifyContentTable != null)
                    {
                        if (notifyContentTable is DataTable<ElleLix.Client.ViewApp.CommonTypes.Content> contentTable && (index < (contentTable?.ItemCount ?? 0)))
                        {
                            // Get the targeted content and hold a reference to it.
                            Content content = contentTable != null ? contentTable.GetItem(index) : null;

                            // DisplayControlLoaded may raise synchronously or asynchornously based on the availability of FrameworkElement.
                            // we dont need to do anything else in UnBind because these contents gets cleared to get delted.
                            if (content != null)
                            {
                                contentObject.DisplayControlLoaded += content.DisplayControlLoadedEventHandler;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the content in the specified pane.
        /// </summary>
        /// <param name="targetPane">The target pane.</param>
        /// <param name="contentInfo">The content information.</param>
        /// <param name="parameters">Actions parameters.</param>
        /// <param name="skipDispatcher">If value is true then content will be shown on the same thread as the caller.</param>
        private void ShowContentInPane(ContentPaneBase targetPane, ContentInfo contentInfo, ShowInPaneParameters parameters, bool skipDispatcher = false)
        {
            // A layout without a top window gets content only for the designer layout id; in any
            // other case the method returns without showing anything.
            var targetWindow = this.WindowManager.GetTopWindow(targetPane.Layout);
            if (targetWindow == null)
            {
                // For designer scenario showing one layout in another layout
                // can return window as null. Since this scenario is coming in because Designer original content
                // is forcibly assigned to the new layout.
                if (parameters.LayoutId == "$Designer")
                {
                    this.ShowContent(targetPane, contentInfo, targetWindow, parameters);
                }

                return;
            }

            // skipDispatcher is for callers that are already on the window's thread.
            if (skipDispatcher)
            {
                this.ShowContentAndActivate(targetPane, contentInfo, parameters, targetWindow);
            }
            else
            {
                ThreadSupport.Invoke(targetWindow, () =>
                {
                    this.ShowContentAndActivate(targetPane, contentInfo, parameters, targetWindow);
                });
            }
        }

        private void ShowContentAndActivate(ContentPaneBase targetPane, ContentInfo contentInfo, ShowInPaneParameters parameters, AcfWindow targetWindow)
        {
            IContentPaneContent paneContent = this.ShowContent(targetPane, contentInfo, targetWindow, parameters);
            // Null content means the recursion check refused it. In preview mode the content is
            // shown without taking focus or activating the window.
            if (paneContent != null && !this.app.IsInPreviewMode)
            {
                paneContent.Focus();
                targetWindow.Activate();
                targetWindow.RestoreIfMinimized();
            }
        }

        private ContentPaneBase GetTargetPane(ContentInfo contentInfo, ShowInPaneParameters parameters)
        {
            // The explicit pane is looked up only in the LayoutId layout or the layout running
            // default actions, ignoring Source. If that lookup fails, the search continues by
            // content type.
            if (!string.IsNullOrEmpty(parameters.Pane))
            {
                var namedPaneWoutSource = this.GetNamedPaneWithoutSource(parameters);
                if (namedPaneWoutSource is not null)
                {
                    namedPaneWoutSource = ValidatePaneWithNameMatchingPane(parameters.Name, namedPaneWoutSource, namedPaneWoutSource.Layout);
                    return namedPaneWoutSource;
                }
            }

            // An explicit ContentType overrides the loaded content's own type.
            string contentType = string.IsNullOrEmpty(parameters.ContentType) ? contentInfo.ContentType : parameters.ContentType;

            // Missing content with no type has nowhere to go, so null is returned and ShowInPane
            // disposes the layout and reports the missing content.
            if (contentInfo.IsMissingContent && string.IsNullOrEmpty(contentType))
            {
                return null;
            }

           Logger.LogCustom(CustomFlags.ShowContent, () => $"Pane name not specified for content: {parameters.Content} which has content type: {parameters.ContentType}, layout id: {parameters.LayoutId}, search scope: {parameters.SearchScope}, source: {parameters.Source}. Finding best matching pane...");
           return this.GetBestMatchingPane(contentType, parameters);
        }

        /// <summary>
        /// Like GetNamedPaneWithoutSource, but it may also find the layout from the source element;
        /// the clear and sort operations use it. A LayoutId that matches no layout throws
        /// LayoutNotFound.
        /// </summary>
        private ContentPaneBase GetNamedPane(ShowInPaneParameters parameters)
        {
            var layout = this.GetTargetLayout(parameters);
            ContentPaneBase targetPane = null;

            if (layout != null)
            {
                if (!string.IsNullOrEmpty(parameters.PanePath))
                {
                    targetPane = this.GetNestedPane(layout, parameters.PanePath);
                }
                else
                {
                    targetPane = layout.FindPane(parameters.Pane);
                }

                if (targetPane == null)
                {
                    Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture, ApplicationResources.ShowContentInvalidParameter, "Pane Name", parameters.Pane, parameters.Pane));
                }
            }

            return targetPane;
        }

        private Layout GetTargetLayout(ShowInPaneParameters parameters)
        {
            Layout layout = null;

            if (!string.IsNullOrEmpty(parameters.LayoutId))
            {
                layout = this.WindowManager.GetLayout(parameters.LayoutId);

                if (layout is null)
                {
                    throw new ShowContentException(ShowContentFailReason.LayoutNotFound);
                }
            }
            else
            {
                // If we are currently executing ContentActions then that means
                // we have a 1:14 Layout and declared content action without LayoutId
                // pointer, so this should translate to the Current TopLevelLayout.
                if (this.currentLayout.Count > 0)
                {
                    return this.currentLayout.Peek();
                }
                else if (parameters.Source != null)
                {
                    // Reached only when no default actions are running and no LayoutId was given.
                    layout = this.WindowManager.GetSourceLayout(parameters.Source);
                }
            }

            return layout;
        }

        private ContentPaneBase GetNamedPaneWithoutSource(ShowInPaneParameters parameters)
        {
            var layout = this.GetTargetLayoutWithoutSource(parameters);
            ContentPaneBase targetPane = null;

            if (layout is not null)
            {
                if (!string.IsNullOrEmpty(parameters.PanePath))
                {
                    targetPane = this.GetNestedPane(layout, parameters.PanePath);
                }
                else
                {
                    targetPane = layout.FindPane(parameters.Pane);
                }

                if (targetPane is null)
                {
                    Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture, ApplicationResources.ShowContentInvalidParameter, "Pane Name", parameters.Pane, parameters.Pane));
                }
            }

            return targetPane;
        }

        /// <summary>
        /// Resolves a path of backslash-separated segments, each a pane name optionally followed by
        /// &amp;index and &amp;contentId. Example: M&amp;2\P1 finds pane M, takes item 2 of its
        /// multi-content controller, and if that item is a Layout resolves P1 inside it. With
        /// M&amp;2&amp;abc the item is found by content id abc instead. A segment without &amp;
        /// reads a single-content pane's content, and a non-Layout item gives null.
        /// </summary>
        private ContentPaneBase GetNestedPane(Layout layout, string panePath)
        {
            var index = panePath.IndexOf('\\');
            string paneName = index != -1 ? panePath.Substring(0, index) : panePath;

            string[] paneNameDetails = paneName?.Split('&');
            int itemId = -1;
            var contentId = string.Empty;
            if (paneNameDetails != null && paneNameDetails.Length > 1)
            {
                paneName = paneNameDetails[0];
                // An unparsable index falls back to -1, which treats the pane as single-content.
                if (!int.TryParse(paneNameDetails[1], out itemId))
                {
                    itemId = -1;
                }

                if (paneNameDetails != null && paneNameDetails.Length > 2)
                {
                    contentId = paneNameDetails[2];
                }
            }

            var targetPane = layout.FindPane(paneName);
            // The last segment returns its pane directly; any &index on it is ignored.
            if (index == -1)
            {
                return targetPane;
            }

            IContentPaneContent content = null;
            if (itemId != -1)
            {
                var controller = targetPane?.Controller as IMultiContentPaneController;
                if (!string.IsNullOrEmpty(contentId))
                {
                    content = controller?.FindItemWithContentId(contentId);
                }
                else
                {
                    content = controller?.GetContent(itemId);
                }
            }
            else
            {
                content = (targetPane?.Controller as ISingleContentPaneController)?.Content;
            }

            if (content is Layout contentLayout)
            {
                return this.GetNestedPane(contentLayout, panePath.Substring(index + 1));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Without a LayoutId only the running default layout is used; the source element is never
        /// consulted. An unknown id throws LayoutNotFound.
        /// </summary>
        private Layout GetTargetLayoutWithoutSource(ShowInPaneParameters parameters)
        {
            Layout layout = null;

            if (!string.IsNullOrEmpty(parameters.LayoutId))
            {
                layout = this.WindowManager.GetLayout(parameters.LayoutId);

                if (layout is null)
                {
                    throw new ShowContentException(ShowContentFailReason.LayoutNotFound);
                }
            }
            else if (this.currentLayout.Count > 0)
            {
                return this.currentLayout.Peek();
            }

            return layout;
        }

        /// <summary>
        /// Clears the named pane by calling ClearContent with an empty name. A layout without a
        /// window is cleared only for the designer layout id; otherwise nothing happens.
        /// </summary>
        private void ClearPane(string layoutId, string pane, View.Display sourceDisplay, bool skipDispatcher = false, string panePath = "")
        {
            FrameworkElement source = null;
            if (sourceDisplay != null)
            {
                source = sourceDisplay.FrameworkElement;
            }

            ContentPaneBase targetPane = this.GetNamedPane(new ShowInPaneParameters { LayoutId = layoutId, Pane = pane, Source = source, PanePath = panePath });
            if (targetPane is null)
            {
                return;
            }

            AcfWindow targetWindow = this.WindowManager.GetTopWindow(targetPane.Layout);
            if (targetWindow is null && layoutId == "$Designer")
            {
                targetPane.Controller.ClearContent(string.Empty);
                return;
            }

            if (targetWindow is not null)
            {
                if (skipDispatcher)
                {
                    targetPane.Controller.ClearContent(string.Empty);
                }
                else
                {
                    ThreadSupport.Invoke(targetWindow, () => targetPane.Controller.ClearContent(string.Empty));
                }
            }
        }

        /// <summary>
        /// Clears the content at specified pane in given layout.
        /// </summary>
        /// <param name="layoutId">Layout identifier.</param>
        /// <param name="pane">Pane name.</param>
        /// <param name="contentNames">List of content names.</param>
        /// <param name="panePath">pane path for the pane.</param>
        /// <param name="skipDispatcher"> True if content needs to be cleared in same dispatcher context.</param>
        public void ClearPane(string layoutId, string pane, IEnumerable<string> contentNames, string panePath, bool skipDispatcher = false)
        {
            // Removes the listed items through the pane's controller. When the pane is not found
            // nothing is logged; when it has no window the trace is written but nothing is
            // removed.
            ThrowHelper.ThrowIfArgumentNull(layoutId, "layoutId");
            ThrowHelper.ThrowIfArgumentNull(pane, "pane");
            ThrowHelper.ThrowIfArgumentNull(contentNames, "contentNames");

            ContentPaneBase targetPane = this.GetNamedPane(new ShowInPaneParameters { LayoutId = layoutId, Pane = pane, Source = null, PanePath = panePath });
            if (targetPane is null)
            {
                return;
            }

            AcfWindow targetWindow = this.WindowManager.GetTopWindow(targetPane.Layout);

            Logger.LogTrace(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.ClearMultiContentPane, pane, layoutId));

            if (targetWindow != null)
            {
                if (skipDispatcher)
                {
                    targetPane.Controller.RemoveItem(contentNames);
                }
                else
                {
                    ThreadSupport.Invoke(targetWindow, () => targetPane.Controller.RemoveItem(contentNames));
                }
            }
        }

        /// <summary>
        /// Sort the contents from the Multi Content pane.
        /// </summary>
        /// <param name="layoutId">Layout identifier.</param>
        /// <param name="pane">Pane name.</param>
        /// <param name="contentNames">List of content names.</param>
        public void SortContents(string layoutId, string pane, IEnumerable<string> contentNames)
        {
            // Sorting always runs on the window's dispatcher; there is no skipDispatcher option
            // here.
            ThrowHelper.ThrowIfArgumentNull(layoutId, "layoutId");
            ThrowHelper.ThrowIfArgumentNull(pane, "pane");
            ThrowHelper.ThrowIfArgumentNull(contentNames, "contentNames");

            ContentPaneBase targetPane = this.GetNamedPane(new ShowInPaneParameters { LayoutId = layoutId, Pane = pane, Source = null });
            if (targetPane is null)
            {
                return;
            }

            AcfWindow targetWindow = this.WindowManager.GetTopWindow(targetPane.Layout);

            Logger.LogTrace(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.SortMultiContentPaneContent, pane, layoutId));

            if (targetWindow != null)
            {
                ThreadSupport.Invoke(targetWindow, () => targetPane.Controller.SortContents(contentNames));
            }
        }

        /// <summary>
        /// Resolves the pane from the layout id or the source display, then clears all of its
        /// content.
        /// </summary>
        private void ClearAllContent(string layoutId, string pane, View.Display sourceDisplay)
        {
            FrameworkElement source = null;
            if (sourceDisplay != null)
            {
                source = sourceDisplay.FrameworkElement;
            }

            ContentPaneBase targetPane = this.GetNamedPane(new ShowInPaneParameters { LayoutId = layoutId, Pane = pane, Source = source });
            if (targetPane is null)
            {
                return;
            }

            this.ClearPane(targetPane);
        }

        /// <summary>
        /// Clear the content in the specified layout.
        /// </summary>
        /// <param name="targetPane">Pane for which the content needs to be cleared.</param>
        /// <param name="contentName">Content name to be cleared from the pane.</param>
        public void ClearPane(ContentPaneBase targetPane, string contentName = "")
        {
            // An empty name clears all content and any other name clears only that content; both
            // run on the window's thread, and a pane without a window is left alone.
            AcfWindow targetWindow = this.WindowManager.GetTopWindow(targetPane.Layout);

            if (targetWindow != null)
            {
                if (string.IsNullOrEmpty(contentName))
                {
                    ThreadSupport.Invoke(targetWindow, () => targetPane.Controller.ClearAllContent());
                }
                else
                {
                    ThreadSupport.Invoke(targetWindow, () => targetPane.Controller.ClearContent(contentName));
                }
            }
        }

        /// <summary>
        /// Create new layout object for the reloaded layout.
        /// </summary>
        /// <param name="existingLayout">Existing layout instance.</param>
        /// <returns>New layout instance.</returns>
        private static (Layout Layout, ContentPane Pane) CreateNewLayout(Layout existingLayout)
        {
            // Copies the size, the window flags and the Name, but not the Alias or screen;
            // ReloadLayout sets those afterwards.
            var replacementLayout = new Layout(existingLayout.Width, existingLayout.Height)
            {
                InitialState = existingLayout.InitialState,
                HasTitleBar = existingLayout.HasTitleBar,
                CanResize = existingLayout.CanResize,
                CanToggleFullScreen = existingLayout.CanToggleFullScreen,
                DisplayInTaskbar = existingLayout.DisplayInTaskbar,
                Name = existingLayout.Name
            };

            var pane = replacementLayout.Init();
            return (replacementLayout, pane);
        }

        /// <summary>
        /// Get the matching panes for the given search scope.
        /// </summary>
        /// <param name="parameters">parameters object</param>
        /// <returns>List of matching ContentPaneBase object</returns>
        private List<ContentPaneBase> MatchingPanesForSearchScope(ShowInPaneParameters parameters)
        {
            // A layout from LayoutId or the running default layout limits the search to that one
            // layout. Otherwise the scope decides between the source layout, the source's root,
            // the primary screen's root, or every top layout's root for AllScreens. The result can
            // be null when the scope layout is missing.
            var matchingPanes = new List<ContentPaneBase>();
            var targetLayout = this.GetTargetLayoutWithoutSource(parameters);
            if (targetLayout is not null)
            {
                matchingPanes = GetMatchingPanesForHide(parameters, targetLayout);
                return matchingPanes;
            }

            string primaryScreenName = this.app.ScreenProfile.Primary.Name;

            switch (parameters.SearchScope)
            {
                case SearchScope.Local:
                    targetLayout = this.WindowManager.GetSourceLayout(parameters.Source);
                    matchingPanes = GetMatchingPanesForHide(parameters, targetLayout);
                    break;
                case SearchScope.AllScreens:
                    foreach (var topLayout in this.TopLayouts)
                    {
                        if (topLayout != null && topLayout.RootLayout != null)
                        {
                            var matchedPanes = GetMatchingPanesForHide(parameters, topLayout.RootLayout);
                            if (matchedPanes != null)
                            {
                                matchingPanes.AddRange(matchedPanes);
                            }
                        }
                    }

                    break;
                case SearchScope.Window:
                    targetLayout = this.WindowManager.GetSourceLayout(parameters.Source)?.RootLayout;
                    matchingPanes = GetMatchingPanesForHide(parameters, targetLayout);
                    break;
                case SearchScope.PrimaryScreen:
                    targetLayout = this.TopLayouts.FirstOrDefault(l => l.ActualScreen == primaryScreenName);
                    matchingPanes = GetMatchingPanesForHide(parameters, targetLayout?.RootLayout);
                    break;
            }

            return matchingPanes;
        }

        /// <summary>
        /// Determines whether hide content action resolved to hide self or not.
        /// </summary>
        private bool CanHideSelf(ShowInPaneParameters parameters, string screenName)
        {
            // Every selector empty, no screen, and a scope equal to LocalSearchScope means the
            // request refers to the caller. The caller is hidden, and returning true stops
            // HideInPanes.
            if (string.IsNullOrEmpty(parameters.Pane) && string.IsNullOrEmpty(parameters.Content) && string.IsNullOrEmpty(parameters.ContentType) && string.IsNullOrEmpty(parameters.Name) && string.IsNullOrEmpty(screenName) && parameters.SearchScope == LocalSearchScope)
            {
                Logger.LogCustom(CustomFlags.HideContent, () => "HideSelf");
                this.HideSelf(parameters.Source);
                return true;
            }

            return false;
        }

        private void HideSelf(FrameworkElement source)
        {
            // A source inside a display removes that display from its pane by display name.
            // Otherwise the source's layout removes itself from its host pane. A top-level layout
            // has no host pane, so only a warning is logged.
            var display = View.App.GetDisplay(source);

            // display would be null in case of designer
            if (display != null)
            {
                // hide self of panes belonging to from designer.
                this.ClearPane(display.Pane, display.DisplayName);
            }
            else
            {
                var layout = this.WindowManager.GetSourceLayout(source);

                // hide self of layout instances.
                ContentPane pane = layout.HostPane;
                if (pane != null)
                {
                    this.ClearPane(pane, layout.Name);
                }
                else
                {
                    Logger.LogWarning(() => $"Layout '{layout.Name}' is a Top Level Layout and can not be closed for HideSelf");
                }
            }
        }

        /// <summary>
        /// Looks the name up in the layout's name-to-pane map and returns the first pane carrying
        /// the recorded pane name, or null.
        /// </summary>
        private static ContentPaneBase GetNameMatchingPane(string name, Layout targetLayout)
        {
            ContentPaneBase targetPane = null;

            if (!string.IsNullOrEmpty(name))
            {
                string localPaneName;
                if (targetLayout.NamePaneMapper.TryGetValue(name, out localPaneName))
                {
                    targetPane = targetLayout?.GetPanes(p => p.Name == localPaneName).FirstOrDefault();
                }
            }

            return targetPane;
        }

        /// <summary>
        /// Gets the matching panes for hide.
        /// </summary>
        /// <param name="parameters">Hide Parameters</param>
        /// <param name="targetLayout">The layout to search on for matching panes.</param>
        /// <returns>List of matching panes.</returns>
        private static List<ContentPaneBase> GetMatchingPanesForHide(ShowInPaneParameters parameters, Layout targetLayout)
        {
            // With a Name and a layout, the match uses the name-to-pane map only, and a successful
            // match removes that entry; a missed name logs a warning and returns null or an empty
            // list. Without a Name, a pane must match the content, the pane name and the content
            // type at once.
            List<ContentPaneBase> matchingPanes = null;
            var name = parameters.Name;
            var contentName = parameters.Content;
            var paneName = parameters.Pane;
            var contentType = parameters.ContentType;

            if (!string.IsNullOrEmpty(name) && targetLayout != null)
            {
                string localPaneName;
                if (targetLayout.NamePaneMapper.TryGetValue(name, out localPaneName))
                {
                    matchingPanes = targetLayout?.GetPanes(p => p.Name == localPaneName).ToList();
                    if (matchingPanes != null && matchingPanes.Count > 0)
                    {
                        targetLayout.NamePaneMapper.TryRemove(name, out _);
                        return matchingPanes;
                    }
                }

                Logger.LogWarning(() => $"No Content is matched for Name '{name}' to Hide in Layout '{targetLayout.Name}'.");
                return matchingPanes;
            }

            matchingPanes = targetLayout?.GetPanes(
                p => p.Controller.ContainsContent(contentName, true)
                    && p.ContainsPaneName(paneName, true)
                    && p.ContainsContentType(contentType, true)).ToList();
            return matchingPanes;
        }

        /// <summary>
        /// Keeps a Name bound to one pane. With no target, the pane mapped to the name is returned.
        /// When the name maps to a different pane, the content recorded for it is removed from the
        /// map and cleared there, so the named content moves. Example: Trend shown in Left and then
        /// targeted to Right clears Trend from Left and returns Right.
        /// </summary>
        private ContentPaneBase ValidatePaneWithNameMatchingPane(string name, ContentPaneBase targetPane, Layout targetLayout)
        {
            if (!string.IsNullOrEmpty(name))
            {
                ContentPaneBase nameMatchingPane = GetNameMatchingPane(name, targetLayout);
                if (targetPane == null)
                {
                    // return name matching pane (can be null)
                    return nameMatchingPane;
                }

                if (nameMatchingPane != null && nameMatchingPane.Name != targetPane.Name)
                {
                    if (targetLayout.NameContentMapper.TryRemove(name, out string content))
                    {
                        this.ClearPane(nameMatchingPane, content);
                    }
                }
            }

            return targetPane;
        }
    }
}
