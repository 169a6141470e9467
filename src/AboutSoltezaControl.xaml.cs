/*
 * Builds the about panel's link row from the current product list: for each distinct product model
 * it adds a styled text block holding a hyperlink to that product's web address. Clicking a link
 * hands the address to the operating system to open.
 */
using client.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace client
{
    /// <summary>
    /// Interaction logic for AboutSoltezaControl.xaml
    /// </summary>
    public partial class AboutSoltezaControl : UserControl
    {
        public AboutSoltezaControl()
        {
            InitializeComponent();
            this.Loaded += AboutSoltezaControl_Loaded;
        }

        private void AboutSoltezaControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Holds the models already shown. When several products share a model, only the first
            // one's WebUrl is linked.
            List<string> list = new List<string>();
            for (int i = 0; i < ProductList.Current.List.Count; i++)
            {
                Product p = ProductList.Current.List[i];
                if (!list.Contains(p.Model))
                {
                    Run run = new Run(p.Model);
                    // The Uri constructor throws on a malformed or relative WebUrl, which would
                    // stop the rest of the row from being built.
                    Hyperlink hyperlink = new Hyperlink(run) { NavigateUri = new Uri(ProductList.Current.List[i].WebUrl) };
                    hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                    TextBlock textBlock = new TextBlock() { Style = (Style)this.FindResource("LinkTextBlock") };
                    textBlock.Inlines.Add(hyperlink);
                    this.WrapPanel_Links.Children.Add(textBlock);
                    list.Add(p.Model);
                }
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passing a URL string to Process.Start lets the shell open it with the default
            // handler.
            Process.Start(e.Uri.ToString());
        }
    }
}
