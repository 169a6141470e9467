/*
 * Switches the device settings view among three panels (info, screen saver and background), each
 * driven by its own menu button. Every click handler shows its own panel and hides the other two.
 * It also gives its own button the active menu style and resets the other two to the plain style.
 * After any click, exactly one panel is visible and one button is highlighted.
 */
namespace client
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// DeviceSettingControl.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceSettingControl : UserControl
    {
        public DeviceSettingControl()
        {
            InitializeComponent();
        }

        private void Button_Setting_Info_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the layout space of the unselected panels, so the
            // control's size does not change when switching.
            this.Border_Setting_Info.Visibility = Visibility.Visible;
            this.Border_Setting_ScreenSaver.Visibility = Visibility.Hidden;
            this.Border_Setting_Background.Visibility = Visibility.Hidden;
            // The styles are looked up in application-level resources, so the keys
            // ButtonDeviceMenuActive and ButtonDeviceMenu must be defined there. All three
            // handlers use the same pair of keys.
            this.Button_Setting_Info.Style = (Style)Application.Current.Resources["ButtonDeviceMenuActive"];
            this.Button_Setting_ScreenSaver.Style = (Style)Application.Current.Resources["ButtonDeviceMenu"];
            this.Button_Setting_Background.Style = (Style)Application.Current.Resources["ButtonDeviceMenu"];
        }

        private void Button_Setting_ScreenSaver_Click(object sender, RoutedEventArgs e)
        {
            this.Border_Setting_Info.Visibility = Visibility.Hidden;
            this.Border_Setting_ScreenSaver.Visibility = Visibility.Visible;
            this.Border_Setting_Background.Visibility = Visibility.Hidden;
            this.Button_Setting_Info.Style = (Style)Application.Current.Resources["ButtonDeviceMenu"];
            this.Button_Setting_ScreenSaver.Style = (Style)Application.Current.Resources["ButtonDeviceMenuActive"];
            this.Button_Setting_Background.Style = (Style)Application.Current.Resources["ButtonDeviceMenu"];
        }

        private void Button_Setting_Background_Click(object sender, RoutedEventArgs e)
        {
            this.Border_Setting_Info.Visibility = Visibility.Hidden;
            this.Border_Setting_ScreenSaver.Visibility = Visibility.Hidden;
            this.Border_Setting_Background.Visibility = Visibility.Visible;
            this.Button_Setting_Info.Style = (Style)Application.Current.Resources["ButtonDeviceMenu"];
            this.Button_Setting_ScreenSaver.Style = (Style)Application.Current.Resources["ButtonDeviceMenu"];
            this.Button_Setting_Background.Style = (Style)Application.Current.Resources["ButtonDeviceMenuActive"];
        }
    }
}
