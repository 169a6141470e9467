/*
 * Each time the control is loaded, it resets the shared picture data and shows a DeviceSyncWindow
 * modally. On unload it closes the last window it opened, if there is one.
 */
using System.Windows;
using System.Windows.Controls;

namespace client
{
    /// <summary>
    /// DeviceControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceControl : UserControl
    {
        private DeviceSyncWindow deviceSyncWindow;

        public DeviceControl()
        {
            InitializeComponent();
            this.Loaded += DeviceControl_Loaded;
            this.Unloaded += DeviceControl_Unloaded;
        }

        private void DeviceControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null!=deviceSyncWindow)
            {
                deviceSyncWindow.Close();
            }
        }

        /// <summary>
        /// 加载以后重置图片数据，并以对话框显示同步界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceControl_Loaded(object sender, RoutedEventArgs e)
        {
            SoltezaDeviceColorScreenPictures.Current.Reset();
            deviceSyncWindow = new DeviceSyncWindow();
            // ShowDialog blocks, so this Loaded handler returns only after the dialog has been
            // closed.
            deviceSyncWindow.ShowDialog();
        }
    }
}
