/*
 * Runs the CloseSlideInPaneCommand of the nearest SlideInHostWindow ancestor, passing the trigger
 * parameter, when the trigger fires.
 */
using System.Windows;
using System.Windows.Interactivity;
using ElleLix.Diagnostics;
using System;

namespace ElleLix.Visualization.Client.Application.View
{
    class CloseSlideInPaneCommandAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Held weakly, so this action does not keep the host window alive.
        /// </summary>
        private WeakReference<SlideInHostWindow> hostWindowWeakRef;
        protected override void Invoke(object parameter)
        {
            SlideInHostWindow hostWindow = null;
            if (this.hostWindowWeakRef == null)
            {
                hostWindow = this.AssociatedObject.FindVisualAncestor<SlideInHostWindow>();
                if (hostWindow == null)
                {
                    // Nothing is cached, so the next call searches again.
                    return;
                }

                this.hostWindowWeakRef = new WeakReference<SlideInHostWindow>(hostWindow);
            }

            // Later calls take the host from the weak reference and do nothing once it has been
            // collected.
            if(hostWindow != null || this.hostWindowWeakRef.TryGetTarget(out hostWindow))
            {
                hostWindow.CloseSlideInPaneCommand.Execute(parameter);
            }
            
        }
    }
}
