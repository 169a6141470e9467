/*
 * Each time the control loads, it clears the shared picture state and opens a DeviceSyncWindow
 * modally. Unloading the control closes that window.
 */
using System.Windows;
using System.Windows.Controls;

namespace client {
    /// <summary>
    /// 2.2inch
    /// </summary>
    public partial class DeviceControl2inch : UserControl
    {
        private DeviceSyncWindow deviceSyncWindow;

        /// <summary>
        /// 2.2inch
        /// </summary>
        public DeviceControl2inch()
        {
            InitializeComponent();

            this.Loaded += DeviceControl_Loaded;
            this.Unloaded += DeviceControl_Unloaded;
        }

        private void DeviceControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The field is null until the first Loaded.
            if (deviceSyncWindow != null)
            {
                deviceSyncWindow.Close();
            }
        }

        private void DeviceControl_Loaded(object sender, RoutedEventArgs e)
        {
            SoltezaDeviceColorScreenPictures.Current.Reset();

            deviceSyncWindow = new DeviceSyncWindow();
            // ShowDialog blocks this Loaded handler until the sync window closes.
            deviceSyncWindow.ShowDialog();
        }
    }
}
