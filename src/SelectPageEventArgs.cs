/*
 * Routed event data carrying the page number chosen for selection, fixed at construction.
 */
using System.Windows;

namespace client
{
    public class SelectPageEventArgs : RoutedEventArgs
    {
        int _page;

        internal SelectPageEventArgs(int page)
        {
            _page = page;
        }

        public int Page
        {
            get { return _page; }
        }
    }
}
