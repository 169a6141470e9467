/*
 * A label with a link: the Text property's callback copies each new value into the label's
 * content, and the Source callback parses its string into a Uri on the hyperlink. Clicking the
 * hyperlink raises RequestNavigate, whose handler passes that URI's string to Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

namespace client
{
    /// <summary>
    /// TextBlockLinkControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextBlockLinkControl : UserControl
    {
        #region Text 依赖属性
        /// <summary>
        /// The callback runs only when the value changes, so the label keeps its XAML content until
        /// Text gets a non-empty value.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text),
                typeof(string), typeof(TextBlockLinkControl), new PropertyMetadata("", OnTextPropertyChanged));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }


        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TextBlockLinkControl).Label_Text.Content = (string)e.NewValue;
        }
        #endregion

        #region Source 依赖属性
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source),
                typeof(string), typeof(TextBlockLinkControl), new PropertyMetadata("", OnSourcePropertyChanged));

        public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }


        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TextBlockLinkControl).Hyperlink_Link.NavigateUri = new Uri((string)e.NewValue);
        }
        #endregion
        public TextBlockLinkControl()
        {
            // Builds Label_Text and Hyperlink_Link, which both property callbacks write to.
            InitializeComponent();
        }

        private void Hyperlink_Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }
    }
}
