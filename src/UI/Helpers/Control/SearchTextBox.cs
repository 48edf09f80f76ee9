/*
 * Routed event args and handler delegate for search-text changes, carrying no extra data.
 */
using System.Windows;
using System.Windows.Controls;

namespace OFD_Prisabex.UI.Helpers.Control
{
    public delegate void SearchTextChangedEventHandler(object sender, SearchTextChangedEventArgs e);

    public class SearchTextChangedEventArgs : RoutedEventArgs
    {
    }
}
