using System;
using System.Windows;
using System.Windows.Controls;
using HidSharp;

namespace client
{
    /// <summary>
    /// The main window: finds the device, shows its page, and the About and web pages.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string WEB_PAGE = "http://vendor.example/";
        private readonly MenuState menuState = new MenuState();
        /// <summary>
        /// The device whose page is shown, so that a change of other USB devices keeps its page.
        /// </summary>
        private string shownDevicePath;

        public MainWindow()
        {
            InitializeComponent();
            menuState.PropertyChanged += MenuState_PropertyChanged;
            menuState.CurrentMenu = "Device";
            Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowDevice();
            HidSharp.DeviceList.Local.Changed += HidDeviceList_Changed;
        }

        /// <summary>
        /// Raised on HidSharp's thread; a ROM update searches for the restarting device itself.
        /// </summary>
        private void HidDeviceList_Changed(object sender, DeviceListChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!SoltezaDeviceColorScreen.CurrentDevice.IsUpdatingROM)
                {
                    ShowDevice();
                }
            }));
        }

        private void ShowDevice()
        {
            HidDevice device = HIDUtil.SearchDevice();
            if (device == null)
            {
                shownDevicePath = null;
                Border_Device.Child = TextBlock_Connect;
            }
            else if (device.DevicePath != shownDevicePath)
            {
                shownDevicePath = device.DevicePath;
                // A new page for each connection, so that its Loaded handler syncs the device.
                if (SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType == DeviceType.COLOR_SCREEN_TWO)
                {
                    Border_Device.Child = new DeviceControl2inch();
                }
                else
                {
                    Border_Device.Child = new DeviceControl();
                }
            }
        }

        private void Button_Menu_Click(object sender, RoutedEventArgs e)
        {
            menuState.CurrentMenu = (string)((Button)sender).Tag;
        }

        private void MenuState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Border_Device.Visibility = menuState.CurrentMenu == "Device" ? Visibility.Visible : Visibility.Collapsed;
            StackPanel_About.Visibility = menuState.CurrentMenu == "About" ? Visibility.Visible : Visibility.Collapsed;
            EmbedWebBrowserControl_Web.Visibility = menuState.CurrentMenu == "Web" ? Visibility.Visible : Visibility.Collapsed;
            if (menuState.CurrentMenu == "Web" && EmbedWebBrowserControl_Web.Source != WEB_PAGE)
            {
                EmbedWebBrowserControl_Web.Source = WEB_PAGE;
            }
        }
    }
}
