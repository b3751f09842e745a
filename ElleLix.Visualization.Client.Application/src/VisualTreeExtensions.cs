namespace ElleLix.Visualization.Client.Application
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Walks the visual tree and runs work on an element's thread.
    /// </summary>
    internal static class VisualTreeExtensions
    {
        /// <summary>
        /// Finds the nearest ancestor of the type that matches; null when there is none.
        /// </summary>
        internal static T FindVisualAncestor<T>(this DependencyObject element, Func<T, bool> predicate = null) where T : DependencyObject
        {
            var parent = element == null ? null : GetParent(element);
            while (parent != null)
            {
                if (parent is T match && (predicate == null || predicate(match)))
                {
                    return match;
                }

                parent = GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// Finds the first descendant of the type that matches, depth first; null when there is none.
        /// </summary>
        internal static T FindVisualChild<T>(this DependencyObject element, Func<T, bool> predicate = null) where T : DependencyObject
        {
            int count = element is Visual ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match && (predicate == null || predicate(match)))
                {
                    return match;
                }

                var descendant = child.FindVisualChild(predicate);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the function on the element's thread and returns its result.
        /// </summary>
        internal static T Invoke<T>(this DispatcherObject element, Func<T> function)
        {
            return element.Dispatcher.CheckAccess() ? function() : element.Dispatcher.Invoke(function);
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            // Elements outside the visual tree (a window's logical children, content elements)
            // are walked through their logical parent.
            return element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        }
    }
}
