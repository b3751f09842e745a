using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ElleLix.Client.CommonUtil;
using ElleLix.Visualization.Client.Application.View;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;
using ElleLix.Visualization.Layout.View;

namespace ElleLix.Visualization.Client.Application.View
{
   /// <summary>
   /// Interaction logic for SlideInWindow.xaml
   /// </summary>
   public partial class SlideInWindow : UserActivityWindow
   {
      /// <summary>
      /// Specifies the identifier for the <see cref="AnimatedWidth"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty AnimatedWidthProperty = DependencyProperty.Register(
          "AnimatedWidth", typeof(double), typeof(SlideInWindow), 
          new PropertyMetadata(default(double),
              new PropertyChangedCallback(AnimatedWidthPropertyChanged)));

      /// <summary>
      /// Specifies the identifier for the <see cref="AnimatedHeight"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty AnimatedHeightProperty = DependencyProperty.Register(
          "AnimatedHeight", typeof(double), typeof(SlideInWindow),
          new PropertyMetadata(default(double),
              new PropertyChangedCallback(AnimatedHeightPropertyChanged)));

      /// <summary>
      /// Shared by the slide-in and slide-out animations, so opening and closing take the same
      /// time.
      /// </summary>
      private const int SlideInAnimationDuration = 150; // milliseconds

      internal event EventHandler SlideInClosed;

      private readonly SlideInPane slideInPane;
      private readonly Layout.Model.Layout layout;
      private readonly Window parentWindow;
      private readonly FrameworkElement parentRootElement;

      private bool slideInActive = false;
      private bool slideInAnimationInProgress = false;

      private DoubleAnimation slideInAnimation;
      private DoubleAnimation slideOutAnimation;

      private SlideInState slideInState;

      /// <summary>
      /// Initializes a new instance of the <see cref="SlideInWindow"/> class. 
      /// </summary>
      /// <param name="slideInPane">The layout pane to show in the window.</param>
      /// <param name="layout">The layout being shown in the parent window.</param>
      /// <param name="parentWindow">The parent window.</param>
      internal SlideInWindow(SlideInPane slideInPane, Layout.Model.Layout layout, Window parentWindow)
      {
         this.slideInPane = slideInPane;
         this.layout = layout;
         this.parentWindow = parentWindow;
         // The parent window's content must be a FrameworkElement, because the pane size and
         // window position are derived from its actual size and screen position.
         this.parentRootElement = parentWindow.Content as FrameworkElement;

         this.InitializeComponent();

         // Opening always starts from zero, even if a close is still running. The target is set in
         // OpenSlideIn from the current parent size.
         this.slideInAnimation = new DoubleAnimation() { From = 0, Duration = TimeSpan.FromMilliseconds(SlideInAnimationDuration) };
         this.slideInAnimation.Completed += new EventHandler(this.SlideInAnimation_Completed);

         // Closing always ends at zero. The start value is set in CloseSlideIn from the current
         // window size.
         this.slideOutAnimation = new DoubleAnimation() { To = 0, Duration = TimeSpan.FromMilliseconds(SlideInAnimationDuration) };
         this.slideOutAnimation.Completed += new EventHandler(this.SlideOutAnimation_Completed);

         // The content keeps its full pane size while the window is smaller, so this alignment
         // decides which side of it is visible during the animation.
         this.SetAlignmentForSliding();

         // AllowsTransparency can only be set before the window is first shown, so it is decided
         // here rather than in InitializeAndShow.
         if (this.slideInPane.HasTransparentPane)
         {
            this.AllowsTransparency = true;
            this.Background = System.Windows.Media.Brushes.Transparent;
         }
         else
         {
            var background = new System.Windows.Media.SolidColorBrush(this.slideInPane.Layout.Background);
            background.Freeze();
            this.Background = background;
         }

         App.Application?.RaiseWindowCreated(this);
         // Pairs the created notification with a closed notification for every window constructed.
         this.Closed += (s, e) => { App.Application?.RaiseWindowClosed(this); };
      }

      /// <summary>
      /// Occurs when the <see cref="SlideInState"/> property value changes.
      /// </summary>
      public event EventHandler SlideInStateChanged;

      /// <summary>
      /// Gets or sets the animated width of the window.
      /// </summary>
      public double AnimatedWidth
      {
         get { return (double)GetValue(AnimatedWidthProperty); }
         set { SetValue(AnimatedWidthProperty, value); }
      }

      /// <summary>
      /// Gets or sets the animated height of the window.
      /// </summary>
      public double AnimatedHeight
      {
         get { return (double)GetValue(AnimatedHeightProperty); }
         set { SetValue(AnimatedHeightProperty, value); }
      }

      /// <summary>
      /// Gets the state of the sliding window.
      /// </summary>
      public SlideInState SlideInState
      {
         get
         {
            return this.slideInState;
         }

         private set
         {
            // Raises the change event on every assignment, even when the state is unchanged.
            this.slideInState = value;
            this.SlideInStateChanged?.Invoke(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Gets the split direction of the slide-in bar.
      /// </summary>
      internal PaneSplitDirection SlideInEdge
      {
         get
         {
            return this.slideInPane.Edge;
         }
      }

      /// <summary>
      /// Gets the calculated width of the slide-in pane, based on the layout and parent window.
      /// </summary>
      private double SlideInPaneWidth
      {
         get
         {
            // Scales the pane's layout width to the parent's rendered width and rounds up. For
            // example, 250 of a 1000-wide layout in a 1366-wide window gives ceil(341.5) = 342.
            return Math.Ceiling(this.slideInPane.Width * this.parentRootElement.ActualWidth / this.layout.Width);
         }
      }

      /// <summary>
      /// Gets the calculated height of the slide-in pane, based on the layout and parent window.
      /// </summary>
      private double SlideInPaneHeight
      {
         get
         {
            return Math.Ceiling(this.slideInPane.Height * this.parentRootElement.ActualHeight / this.layout.Height);
         }
      }

      private bool IsSlideInHorizontal
      {
         get
         {
            return this.SlideInEdge == PaneSplitDirection.Right || this.SlideInEdge == PaneSplitDirection.Left;
         }
      }

      private bool IsSlideInVertical
      {
         get
         {
            return this.SlideInEdge == PaneSplitDirection.Down || this.SlideInEdge == PaneSplitDirection.Up;
         }
      }

      /// <summary>
      /// Initialize the slide-in window setting up its child elements and its position, then shows the slide-in window.
      /// </summary>
      internal void InitializeAndShow()
      {
         // Owner is set before Show so the window stays above the parent and is minimized with it.
         this.Owner = this.parentWindow;

         // We need to set the model in the data context (after we move it to the SlideInWindow) since two-way binding is setup on the SplitterView and SlideInPane.(Width / Height) -
         // both of which do not require the SlideInWindow to be created.
         this.rootElement.Children.Add(new LayoutRuntimeView() { Model = this.slideInPane });

         // Size and position are set before Show so the window does not first appear at a default
         // place.
         this.UpdateDimensionsBasedOnMainWindow();

         // Shown and then hidden at once, so it is created and positioned but stays invisible
         // until OpenSlideIn.
         this.Show();

         this.Visibility = Visibility.Hidden;
         App.Application.RaiseWindowShown(this);
      }

      /// <summary>
      /// Starts the slide-in animation to open the slide-in window and display its pane.
      /// </summary>
      internal void OpenSlideIn()
      {
         this.Visibility = Visibility.Visible;
         DependencyProperty animatedProperty;

         // Any edge other than Left or Right animates the height.
         if (this.IsSlideInHorizontal)
         {
            // The target is recomputed on every open, so a parent resize since the last open is
            // taken into account.
            this.slideInAnimation.To = this.SlideInPaneWidth;
            animatedProperty = AnimatedWidthProperty;
         }
         else
         {
            this.slideInAnimation.To = this.SlideInPaneHeight;
            animatedProperty = AnimatedHeightProperty;
         }

         this.SlideInState = SlideInState.Opening;

         // Keeps UpdateDimensionsBasedOnMainWindow from resetting the content size while the
         // window grows.
         this.slideInAnimationInProgress = true;
         this.BeginAnimation(animatedProperty, this.slideInAnimation);
      }

      /// <summary>
      /// Starts the slide-out animation to close the slide-in window and clear its pane.
      /// </summary>
      internal void CloseSlideIn()
      {
         DependencyProperty animatedProperty;
         if (this.IsSlideInHorizontal)
         {            
            // Starts from the current size, so closing during an unfinished open slides back from
            // wherever the window is.
            this.slideOutAnimation.From = this.Width;
            animatedProperty = AnimatedWidthProperty;
         }
         else
         {
            this.slideOutAnimation.From = this.Height;
            animatedProperty = AnimatedHeightProperty;
         }

         this.SlideInState = SlideInState.Closing;

         this.slideInAnimationInProgress = true;
         this.BeginAnimation(animatedProperty, this.slideOutAnimation);
      }

      /// <summary>
      /// Update the width and height of the slide-in window, 
      /// based on its pane width and height and the current width and height of the parent window.
      /// </summary>
      internal void UpdateDimensionsBasedOnMainWindow()
      {
         // During an animation only the window is resized and moved, and the content's fixed size
         // is left alone.
         if (!this.slideInAnimationInProgress)
         {
            this.rootElement.Width = this.SlideInPaneWidth;
            this.rootElement.Height = this.SlideInPaneHeight;
            this.rootElement.Margin = new Thickness();
         }

         // Size must come first, because UpdateLocation uses the new Width and Height for the Up
         // and Left edges.
         this.UpdateSize();
         this.UpdateLocation();
      }

      /// <inheritoc/>
      protected override void OnPreviewKeyDown(KeyEventArgs e)
      {
         // Alt+F4 and Alt+Space are swallowed, so the window cannot be closed, nor its system menu
         // opened, from the keyboard.
         if ((e.Key == Key.System) &&
            (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt)))
         {
            if ((e.SystemKey == Key.F4) || (e.SystemKey == Key.Space))
            {
               e.Handled = true;
            }
         }

         // Escape only raises SlideInClosed and is not marked handled, so the base handler still
         // receives it.
         if (e.Key == Key.Escape)
         {
            this.RaiseSlideInClosed();
         }

         base.OnPreviewKeyDown(e);
      }

      private void RaiseSlideInClosed()
      {
         this.SlideInClosed?.Invoke(this, EventArgs.Empty);
      }

      private void SlideInAnimation_Completed(object sender, EventArgs e)
      {
         this.slideInAnimationInProgress = false;
         // From now on UpdateSize gives the window its full size along the slide axis instead of
         // zero.
         this.slideInActive = true;

         if (this.IsSlideInHorizontal)
         {
            if (this.AnimatedWidth != this.SlideInPaneWidth)
            {
               this.AnimatedWidth = this.SlideInPaneWidth;
            }
         }
         else
         {
            if (this.AnimatedHeight != this.SlideInPaneHeight)
            {
               this.AnimatedHeight = this.SlideInPaneHeight;
            }
         }
        
         this.SlideInState = SlideInState.Open;        
      }

      private void SlideOutAnimation_Completed(object sender, EventArgs e)
      {
         // Hidden rather than closed, so the same window can be opened again with OpenSlideIn.
         this.Visibility = Visibility.Hidden;
         
         this.slideInAnimationInProgress = false;
         this.slideInActive = false;

         this.SlideInState = SlideInState.Closed;
      }

      private void SetAlignmentForSliding()
      {
         if (this.slideInPane.Edge == PaneSplitDirection.Right)
         {
            this.rootElement.HorizontalAlignment = HorizontalAlignment.Right;
         }
         else if (this.slideInPane.Edge == PaneSplitDirection.Left)
         {
            this.rootElement.HorizontalAlignment = HorizontalAlignment.Left;
         }
         else if (this.slideInPane.Edge == PaneSplitDirection.Down)
         {
            this.rootElement.VerticalAlignment = VerticalAlignment.Bottom;
         }
         else if (this.slideInPane.Edge == PaneSplitDirection.Up)
         {
            this.rootElement.VerticalAlignment = VerticalAlignment.Top;
         }
      }

      private void UpdateSize()
      {
         // Until the pane has slid in, the size along the slide axis stays zero. For example, a
         // Left or Right pane gets Width 0 but its full height. Properties are written only when
         // they differ.
         if (this.Width != this.SlideInPaneWidth)
         {
            if (this.slideInActive || this.IsSlideInVertical)
            {
               this.Width = this.SlideInPaneWidth;
            }
            else
            {
               this.Width = 0;
            }
         }

         if (this.Height != this.SlideInPaneHeight)
         {
            if (this.slideInActive || this.IsSlideInHorizontal)
            {
               this.Height = this.SlideInPaneHeight;
            }
            else
            {
               this.Height = 0;
            }
         }
      }

      private void UpdateLocation()
      {
         var positionOnPrimaryScreen = ScreenHelper.ToDesktopPosition(this.parentRootElement);

         // Up and Left panes are anchored at the parent's bottom or right edge. With the parent at
         // Y 100, 800 high, and the window 200 high, Top becomes 700. Right and Down panes start
         // at the parent's top-left corner.
         if (this.slideInPane.Edge == PaneSplitDirection.Up)
         {
            positionOnPrimaryScreen.Y = positionOnPrimaryScreen.Y + this.parentRootElement.ActualHeight - this.Height;
         }
         else if (this.slideInPane.Edge == PaneSplitDirection.Left)
         {
            positionOnPrimaryScreen.X = positionOnPrimaryScreen.X + this.parentRootElement.ActualWidth - this.Width;
         }

         if (this.Left != positionOnPrimaryScreen.X)
         {
            this.Left = positionOnPrimaryScreen.X;
         }

         if (this.Top != positionOnPrimaryScreen.Y)
         {
            this.Top = positionOnPrimaryScreen.Y;
         }
      }

      private static void AnimatedWidthPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
      {
         var @this = dependencyObject as SlideInWindow;
         double oldWidth = @this.Width;
         @this.Width = (double)eventArgs.NewValue;
         // For a Left pane the right edge stays put: growing from 100 to 150 moves Left 50 to the
         // left.
         if (@this.SlideInEdge == PaneSplitDirection.Left)
         {
            @this.Left -= (@this.Width - oldWidth);
         }
      }

      private static void AnimatedHeightPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
      {
         var @this = dependencyObject as SlideInWindow;
         double oldHeight = @this.Height;
         @this.Height = (double)eventArgs.NewValue;
         // For an Up pane the bottom edge stays put, so the window grows upward.
         if (@this.SlideInEdge == PaneSplitDirection.Up)
         {
            @this.Top -= (@this.Height - oldHeight);
         }
      }
   }
}
