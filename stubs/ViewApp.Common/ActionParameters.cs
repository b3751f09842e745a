// Stand-in for the client navigation library's ActionParameters: the named values a navigation
// action is executed with, and the callback run on the content it initializes.
using System;
using System.Collections.Generic;

namespace ElleLix.Client.Navigation.Action
{
    public class ActionParameters : Dictionary<string, object>
    {
        /// <summary>Run with each content the action initializes.</summary>
        public Action<object> OnInitialize { get; set; }
    }
}
