/*
 * Routed event arguments carrying the old and new TimeSpan of a time change; the constructor sets
 * only the routed event, so both times stay zero until assigned.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace JSD100MA.DefaultSkin.Controls {
    public class TimeSelectedChangedRoutedEventArgs : System.Windows.RoutedEventArgs {
        
        public System.TimeSpan NewTime {
            get;
            set;
        }
        
        public System.TimeSpan OldTime {
            get;
            set;
        }
        
        public TimeSelectedChangedRoutedEventArgs(System.Windows.RoutedEvent routedEvent) : 
                base(routedEvent) {
        }
    }
}
