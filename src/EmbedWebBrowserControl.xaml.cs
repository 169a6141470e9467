/*
 * Wraps a WebBrowser whose page is set through the Source dependency property, so the address can
 * be bound from XAML. Each change of Source navigates to the new URL with a time stamp appended.
 * Once a page loads, a script hides its scrollbars and right-click menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Threading;

namespace client
{
    /// <summary>
    /// EmbedWebBrowserControl.xaml 的交互逻辑
    /// </summary>
    public partial class EmbedWebBrowserControl : UserControl
    {
        // 依赖属性
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(EmbedWebBrowserControl), new PropertyMetadata("", OnSourcePropertyChanged));

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Runs only when Source actually changes, so the default empty string causes no navigation
        /// until a value is set.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 给url加上时间戳，时间戳消除浏览器缓存
            (d as EmbedWebBrowserControl).WebBrowser_Contact.Source = new Uri(e.NewValue as string + "?_=" + DateTime.Now.ToFileTime());
        }

        public EmbedWebBrowserControl()
        {
            InitializeComponent();
        }

        private void WebBrowser_Contact_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // 禁止滚动栏，禁用右击菜单
            string script = @"
                document.body.style.overflow = 'hidden';
                document.documentElement.style.overflow = 'hidden';
                window.document.oncontextmenu = function(){ return false; }
                ";
            WebBrowser webBrowser = sender as WebBrowser;
            // Calling execScript through InvokeScript runs the script inside the loaded page.
            webBrowser.InvokeScript("execScript", new Object[] { script, "JavaScript" });
            Thread.Sleep(100);
            webBrowser.Height = 460;
        }
    }
}
