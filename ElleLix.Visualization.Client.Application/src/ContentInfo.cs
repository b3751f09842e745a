using System;
using ElleLix.Client.Navigation;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Client.Application.View;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Client.Application
{
   /// <summary>
   /// Provides required content information by LayoutManager to render Layout/Display
   /// </summary>
   public sealed class ContentInfo : ILayoutContentInfo
   {
      #region constants
      /// <summary>
      /// Placeholder XAML bound to DisplayName. The xmlns names this assembly and its View
      /// namespace, so renaming either stops the placeholder from loading.
      /// </summary>
      private const string MissingContentXaml =
          "<app:ContentMessageControl ContentName=\"{Binding DisplayName}\" " +
          "xmlns:app=\"clr-namespace:ElleLix.Visualization.Client.Application.View;assembly=ElleLix.Visualization.Client.Application\" />";

      private const string MissingTopLevelLayoutXaml =
          "<app:ContentMessageControl ContentName=\"{Binding DisplayName}\" Title=\"Layout Not Available\" Message=\"This screen should display a layout named\"\r\n" +
          "                    xmlns:app=\"clr-namespace:ElleLix.Visualization.Client.Application.View;assembly=ElleLix.Visualization.Client.Application\" />";
      #endregion

      /// <summary>
      /// Used by the Workspace to load the content from an unexpected missing content or when content could not be found.
      /// </summary>
      /// <param name="missingContent">the identifier for the missing content</param>
      /// <param name="isMissingLayout"> true when content is a layout</param>
      /// <seealso cref="Display"/>
      public ContentInfo(string missingContent, bool isMissingLayout = false)
      {
         // This is the only constructor that marks content as missing. Layout and NavigationModel
         // stay null here.
         Display = new Model.Display() { Name = missingContent };
         Display.XamlElement = isMissingLayout ? MissingTopLevelLayoutXaml : MissingContentXaml;
         IsMissingContent = true;
      }

      /// <summary>
      /// Constructs the content infor for a XAML Display
      /// </summary>
      /// <param name="display">the Display object to provide XAML and resources</param>
      public ContentInfo(Model.Display display)
      {
         Display = display;
      }

      /// <summary>
      /// Constructs the content infor for a Layout
      /// </summary>
      /// <param name="layout">the layout to be loaded</param>
      /// <param name="navigationModel">The navigation model for this layout</param>
      public ContentInfo(Layout.Model.Layout layout, NavigationModel navigationModel)
      {
         Layout = layout;
         NavigationModel = navigationModel;
      }

      /// <summary>
      /// Constructs the content infor for a Layout
      /// </summary>
      /// <param name="layout">the layout to be loaded</param>
      /// <param name="navigationModel">The navigation model for this layout</param>
      /// <param name="contentContainer">The owning content container</param>
      public ContentInfo(Layout.Model.Layout layout, NavigationModel navigationModel, IContentContainer contentContainer)
      {
         Layout = layout;
         NavigationModel = navigationModel;
         ContentContainer = contentContainer;
      }

      /// <summary>
      /// The content type of the layout or visual content
      /// </summary>
      /// <seealso cref="ILayoutContentInfo"/>
      public string ContentType
      {
         get
         {
            // Layout takes precedence over Display, and with neither set the result is an empty
            // string.
            if (Layout != null)
            {
               return Layout.ContentType;
            }

            return Display != null ? Display.ContentType : string.Empty;
         }
      }
      /// <summary>
      /// Gets the find mode when loading the content
      /// </summary>
      /// <remarks>This property is used only when loading IAppContent</remarks>
      public ContentFilledMode FillMode
      {
         // Starts as ContentFilledMode.Default unless a caller sets it.
         get;
         set;
      } = ContentFilledMode.Default;

      /// <summary>
      /// Gets the layout <see cref="ILayoutContentInfo.Layout"/> to be loaded
      /// </summary>
      /// <seealso cref="ILayoutContentInfo"/>
      public Layout.Model.Layout Layout
      {
         get;
         internal set;
      }

      /// <summary>
      /// Gets the Display to loaded
      /// </summary>
      /// <seealso cref="Display"/>
      /// <seealso cref="ILayoutContentInfo"/>
      public Model.Display Display
      {
         get;
      }

      /// <summary>
      /// Gets the layoutNavigationModel layout and the navigation handlers
      /// that are defined in this model
      /// </summary>
      /// <seealso cref="NavigationModel"/>
      /// <seealso cref="ILayoutContentInfo"/>
      public NavigationModel NavigationModel
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets the layout navigation model for this layout
      /// </summary>
      /// <seealso cref="ILayoutContentInfo"/>
      public object LayoutNavigationModel
      {
         get
         {
            // Returns the same object as NavigationModel, typed as object for ILayoutContentInfo.
            return NavigationModel;
         }
      }

      /// <summary>
      /// Gets the owning object for child content of this layout
      /// </summary>
      /// <seealso cref="ILayoutContentInfo"/>
      public string OwningObject
      {
         get;
         set;
      }

      /// <summary>
      /// Gets a value indicating whether all children of this content should be set to this content's owning object
      /// </summary>
      /// <seealso cref="ILayoutContentInfo"/>
      public bool OverrideChildContentsOwningObject
      {
         get;
         set;
      }

      /// <summary>
      /// Gets a reference of the owning content container
      /// </summary>
      public IContentContainer ContentContainer
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets a value indicating whether the content is a missing content
      /// </summary>
      /// <seealso cref="ContentInfo(System.String,bool)"/>
      public bool IsMissingContent { get; }
      /// <summary>
      /// Gets or sets a value indicating whether layout should be loaded minimal animation fidelity.
      /// </summary>
      /// <seealso cref="ILayoutContentInfo"/>
      public bool IsMinimalVersion { get; set; }

      /// <summary>
      /// Gets the layout model for this layout
      /// </summary>
      public object LayoutModel
      {
         // Returns the same object as Layout, typed as object.
         get { return Layout; }
      }

      /// <summary>
      /// clears the NavigationModel objects to release references
      /// </summary>
      public void DisposeNavigationModel()
      {
          if(NavigationModel != null)
          {
              // A navigation model that is not IDisposable is kept, not cleared. Only a disposed
              // model is set to null, so a second call does not dispose it again.
              if (NavigationModel is IDisposable disposable)
              {
                  disposable.Dispose();
                  NavigationModel = null;
              }
          }
      }
   }
}
