/*
 * Declares two routed commands, ZoomIn and ZoomOut, for elements to bind to and handle.
 */
using System.Windows.Input;

namespace JSD100MA.DefaultSkin.Controls
{
    public static class Commands
    {
        public static readonly RoutedCommand ZoomIn = new RoutedCommand();
        public static readonly RoutedCommand ZoomOut = new RoutedCommand();
    }
}
