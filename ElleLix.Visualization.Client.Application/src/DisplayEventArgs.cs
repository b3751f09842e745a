/*
 * Event arguments carrying a settable dictionary of content overrides, mapping string keys to
 * property values; it stays null until a handler or sender assigns it.
 */
using ElleLix.Client.ViewApp.CommonTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ElleLix.Visualization.Client.Application
{
    public class DisplayEventArgs : EventArgs
    {
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "Intentional. We want to be able to set this property of this event args.")]
        public IDictionary<string, IPropertyValue> ContentOverrides { get; set; }
    }
}
