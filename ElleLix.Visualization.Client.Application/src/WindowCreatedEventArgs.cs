/*
 * Event data that hands event handlers the WPF HwndSource of a newly created window, set once in
 * the constructor and read-only afterwards.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace ElleLix.Visualization.Client.Application
{
   /// <summary>
   /// Holds window creation event args.
   /// </summary>
   public class WindowCreatedEventArgs : EventArgs
   {
      public WindowCreatedEventArgs(HwndSource hWndSource)
      {
         HwndSource = hWndSource;
      }

      public HwndSource HwndSource
      {
         get;
      }

   }
}
