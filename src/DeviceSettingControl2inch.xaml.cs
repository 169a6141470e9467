/*
 * Switches the settings view among three panels: info, screen saver and background. Each button
 * handler makes its own Border visible, collapses the other two, and gives its button the
 * ButtonDeviceMenuActive style while resetting the others to ButtonDeviceMenu. After any click,
 * one panel and one highlighted button remain. The Borders and Buttons are named elements declared
 * in the XAML markup.
 */
using System.Windows.Controls;

namespace client
{
    /// <summary>
    /// DeviceSettingControl2inch.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSettingControl2inch : UserControl
    {
        public DeviceSettingControl2inch()
        {
            InitializeComponent();
        }

        private void Button_Setting_Info_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Border_Setting_Info.Visibility = System.Windows.Visibility.Visible;
            Border_Setting_ScreenSaver.Visibility = System.Windows.Visibility.Collapsed;
            Border_Setting_Background.Visibility = System.Windows.Visibility.Collapsed;
            // Styles come from application-wide resources. If a key is absent, the as-cast yields
            // null and the button falls back to its default style.
            Button_Setting_Info.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenuActive"] as System.Windows.Style;
            Button_Setting_ScreenSaver.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenu"] as System.Windows.Style;
            Button_Setting_Background.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenu"] as System.Windows.Style;
        }

        /// <summary>
        /// Each handler sets every Border and Button explicitly, so adding a panel means updating
        /// all three handlers.
        /// </summary>
        private void Button_Setting_ScreenSaver_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Border_Setting_Info.Visibility = System.Windows.Visibility.Collapsed;
            Border_Setting_ScreenSaver.Visibility = System.Windows.Visibility.Visible;
            Border_Setting_Background.Visibility = System.Windows.Visibility.Collapsed;
            Button_Setting_ScreenSaver.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenuActive"] as System.Windows.Style;
            Button_Setting_Info.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenu"] as System.Windows.Style;
            Button_Setting_Background.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenu"] as System.Windows.Style;
        }

        /// <summary>
        /// The order of these assignments does not matter, because WPF lays out the control after
        /// the handler returns.
        /// </summary>
        private void Button_Setting_Background_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Border_Setting_Info.Visibility = System.Windows.Visibility.Collapsed;
            Border_Setting_ScreenSaver.Visibility = System.Windows.Visibility.Collapsed;
            Border_Setting_Background.Visibility = System.Windows.Visibility.Visible;
            Button_Setting_Background.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenuActive"] as System.Windows.Style;
            Button_Setting_ScreenSaver.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenu"] as System.Windows.Style;
            Button_Setting_Info.Style = System.Windows.Application.Current.Resources["ButtonDeviceMenu"] as System.Windows.Style;
        }
    }
}
