// Stand-in for the client navigation library's navigation service (INavigationClientExtension),
// in a plain format of its own. A navigation file (a layout's "Layout\<layout>.aaNav", the view
// app's "ViewApp\App.aaNav") starts with the two length-prefixed sections that the runtime skips
// before the content container (a 32-bit little-endian byte count, then the bytes); the first
// holds the navigation as UTF-8 XML, and a layout blob's navigation portion holds the same XML:
//   <Navigation>
//     <Item Name="Alarms" Layout="Main">
//       <ShowContent Content="AlarmView" Pane="Pane1" Name="Alarm" OwningObject="Tank1" />
//       <HideContent Content="Trend" Pane="Pane2" Name="" />
//     </Item>
//   </Navigation>
// Layout (optional) is the id of a shown layout whose panes the item's actions address; a
// layout's own navigation needs none, and its first item holds the layout's default content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ElleLix.Client.Navigation.Action;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Client.Navigation
{
    /// <summary>
    /// Reads navigation models from a view app's folder, and selects the view app's navigation
    /// items by context, executing their actions.
    /// </summary>
    public class NavigationClient : INavigationClientExtension
    {
        private readonly string viewAppRootPath;
        private NavigationModel viewAppNavigation;

        public NavigationClient(string viewAppRootPath)
        {
            this.viewAppRootPath = viewAppRootPath;
        }

        public void LoadViewAppNavigationByContext(string context)
        {
            this.UpdateViewAppNavigationContext(context, true);
        }

        /// <summary>
        /// Executes the actions of the item named by the context, or of the first item when the
        /// context is empty; the view app's navigation is read first when asked or not read yet.
        /// </summary>
        public void UpdateViewAppNavigationContext(string context, bool isReloadNavigation)
        {
            if (this.viewAppNavigation == null || isReloadNavigation)
            {
                this.viewAppNavigation = this.LoadNavigationModel(Path.Combine(this.viewAppRootPath, "ViewApp", "App.aaNav"), null);
            }

            var item = string.IsNullOrEmpty(context)
                ? this.viewAppNavigation.Items.FirstOrDefault()
                : this.viewAppNavigation.Items.FirstOrDefault(i => string.Equals(i.Name, context, StringComparison.OrdinalIgnoreCase));
            if (item == null && !string.IsNullOrEmpty(context))
            {
                throw new NavigationException("The view app's navigation has no item '" + context + "'.");
            }

            foreach (var action in item?.Actions ?? new List<NavigationAction>())
            {
                action.Execute(new ActionParameters { ["LayoutId"] = item.LayoutId });
            }
        }

        public IEnumerable<NavigationAction> GetActions(NavigationItem navigationItem)
        {
            return navigationItem.Actions;
        }

        /// <summary>
        /// The show-content actions of the layout's navigation into its panes that can auto-fill,
        /// addressed from the layout of layoutId through the pane that hosts the layout, if any.
        /// </summary>
        public IEnumerable<ScreenContentInfo> GetContentInfoForLayoutAutoFill(string layoutId, string paneName, string owningObject, ILayoutContentInfo contentInfo, bool promptValuesInAutoFillContent)
        {
            var model = contentInfo?.LayoutNavigationModel as NavigationModel;
            return (model?.Items ?? new List<NavigationItem>()).SelectMany(i => i.Actions).OfType<ShowContentAction>()
                .Where(a => contentInfo.Layout?.FindPane(a.PaneName)?.CanAutoFill != false)
                .Select(a => new ScreenContentInfo
                {
                    ContentAction = new ShowContentAction
                    {
                        Value = a.Value,
                        ContentCategory = a.ContentCategory,
                        UniqueName = a.UniqueName,
                        PaneName = string.IsNullOrEmpty(paneName) ? a.PaneName : PathUtil.BuildPath(paneName, a.PaneName),
                        OwningObject = string.IsNullOrEmpty(a.OwningObject) ? owningObject : a.OwningObject
                    },
                    ContentActionParamters = new ActionParameters { ["LayoutId"] = layoutId },
                    ContentPlacementType = ContentPlacementType.AutoFill
                }).ToList();
        }

        public NavigationModel LoadNavigationModel(string name, byte[] navigationBlob, IVisualElementReferenceList references, IContentContainer container)
        {
            return Read(name, navigationBlob);
        }

        /// <summary>
        /// A missing file, or one without the navigation section, gives a model with no items.
        /// </summary>
        public NavigationModel LoadNavigationModel(string navigationFilePath, IContentContainer container)
        {
            if (!File.Exists(navigationFilePath))
            {
                return new NavigationModel();
            }

            var file = File.ReadAllBytes(navigationFilePath);
            var length = file.Length < 4 ? 0 : BitConverter.ToInt32(file, 0);
            if (length < 0 || length > file.Length - 4)
            {
                throw new NavigationException("The navigation section of '" + navigationFilePath + "' is cut short.");
            }

            return Read(navigationFilePath, file.Skip(4).Take(length).ToArray());
        }

        private static NavigationModel Read(string source, byte[] navigation)
        {
            var model = new NavigationModel();
            if (navigation == null || navigation.Length == 0)
            {
                return model;
            }

            try
            {
                foreach (var element in XDocument.Load(new MemoryStream(navigation)).Root.Elements("Item"))
                {
                    var item = new NavigationItem { Name = (string)element.Attribute("Name"), LayoutId = (string)element.Attribute("Layout") };
                    foreach (var action in element.Elements())
                    {
                        item.Actions.Add(ReadAction(action));
                    }

                    model.Items.Add(item);
                }
            }
            catch (XmlException ex)
            {
                throw new NavigationException("The navigation of '" + source + "' is not valid.", ex);
            }

            return model;
        }

        private static NavigationAction ReadAction(XElement action)
        {
            switch (action.Name.LocalName)
            {
                case "ShowContent":
                    return new ShowContentAction
                    {
                        Value = (string)action.Attribute("Content"),
                        PaneName = (string)action.Attribute("Pane"),
                        UniqueName = (string)action.Attribute("Name"),
                        OwningObject = (string)action.Attribute("OwningObject")
                    };
                case "HideContent":
                    return new HideContentAction
                    {
                        Value = (string)action.Attribute("Content"),
                        PaneName = (string)action.Attribute("Pane"),
                        UniqueName = (string)action.Attribute("Name")
                    };
                default:
                    throw new NavigationException("Unknown navigation action '" + action.Name.LocalName + "'.");
            }
        }
    }
}
