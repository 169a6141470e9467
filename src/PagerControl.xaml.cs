using System;
using System.Windows;
using System.Windows.Controls;

namespace client
{
    /// <summary>
    /// Previous and next buttons over the pages 1 to Total; the handler of SelectPage sets Curr.
    /// </summary>
    public partial class PagerControl : UserControl
    {
        public static readonly DependencyProperty TotalProperty = DependencyProperty.Register("Total", typeof(int),
            typeof(PagerControl), new PropertyMetadata(0, OnPagePropertyChanged));

        public int Total { get { return (int)GetValue(TotalProperty); } set { SetValue(TotalProperty, value); } }

        public static readonly DependencyProperty CurrProperty = DependencyProperty.Register("Curr", typeof(int),
            typeof(PagerControl), new PropertyMetadata(1, OnPagePropertyChanged));

        public int Curr { get { return (int)GetValue(CurrProperty); } set { SetValue(CurrProperty, value); } }

        public static readonly RoutedEvent SelectPageEvent = EventManager.RegisterRoutedEvent("SelectPage",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PagerControl));

        public event RoutedEventHandler SelectPage
        {
            add { AddHandler(SelectPageEvent, value); }
            remove { RemoveHandler(SelectPageEvent, value); }
        }

        public PagerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This runs for both Total and Curr, so the label always reads "Curr / Total", e.g. "2 /
        /// 3". WPF does not call it for the default values.
        /// </summary>
        private static void OnPagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both properties are registered on PagerControl, so d is always a PagerControl here.
            PagerControl pager = d as PagerControl;
            pager.TextBlock_Page.Text = string.Format("{0} / {1}", pager.Curr, pager.Total);
        }

        private void RaiseSelectPage(int page)
        {
            // Max is applied last, so the page is never below 1, even when Total is 0. Next on
            // page 3 of 3 gives 3 again. The event is raised even if the page is unchanged.
            page = Math.Max(1, Math.Min(Total, page));
            // The control never sets Curr itself. A SelectPage handler has to do it, or the label
            // stays as it is.
            RaiseEvent(new SelectPageEventArgs(page) { RoutedEvent = SelectPageEvent });
        }

        private void Button_Previous_Click(object sender, RoutedEventArgs e)
        {
            RaiseSelectPage(Curr - 1);
        }

        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            RaiseSelectPage(Curr + 1);
        }
    }
}
