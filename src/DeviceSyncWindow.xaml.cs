/*
 * Reads a device's system info and background thumbnails on a background thread while showing
 * progress, then records the device in the device list or shows a failure view. The constructor
 * wires up the worker and starts it at once, so syncing begins as soon as the window is created.
 * DoWork fills the version, UID, mode and order fields and sets syncSuccess. RunWorkerCompleted
 * reads them back on the UI thread after the worker has finished writing them.
 */
namespace client
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using client.Entities;

    /// <summary>
    /// DeviceSyncWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceSyncWindow : Window
    {
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private int version;
        private string UID;
        private byte screenSaverMode;
        private byte backgroundOrder;
        /// <summary>
        /// Stays false unless every step of DoWork succeeds. If DoWork throws, it is never set, so
        /// the completion handler takes the failure path.
        /// </summary>
        private bool syncSuccess;

        public DeviceSyncWindow()
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();

            // Needed for the ReportProgress calls in DoWork; without it they throw
            // InvalidOperationException.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int progress = 0;
            // Each of the three return paths below calls EndUpdate, so the device is released
            // whether sync fails at system info, fails at a thumbnail or finishes.
            SoltezaDeviceColorScreen.CurrentDevice.BeginUpdate();
            // 同步系統資訊
            if (SoltezaDeviceColorScreen.CurrentDevice.RequestSysInfo(true, out this.version, out this.UID, out this.screenSaverMode, out this.backgroundOrder))
            {
                progress += 10;
                worker.ReportProgress(progress);
            }
            else
            {
                this.syncSuccess = false;
                SoltezaDeviceColorScreen.CurrentDevice.EndUpdate();
                return;
            }

            // 同步圖片縮圖
            SoltezaDeviceColorScreenPictures.Current.screenSaverMode = this.screenSaverMode;
            SoltezaDeviceColorScreenPictures.Current.backgroundOrder = this.backgroundOrder;
            // Thumbnails are requested with 1-based indices but stored 0-based. When
            // CurrentBackgroundTotal is 0 the loop is skipped, and sync still succeeds after the
            // system info step.
            for (int i = 1; i <= SoltezaDeviceColorScreen.CurrentDevice.CurrentBackgroundTotal; i++)
            {
                SoltezaDeviceColorScreenPictures.Current.ThumbDataArray[i - 1] = SoltezaDeviceColorScreen.CurrentDevice.RequestThumb(true, (byte)i);
                if (SoltezaDeviceColorScreenPictures.Current.ThumbDataArray[i - 1] == null)
                {
                    this.syncSuccess = false;
                    SoltezaDeviceColorScreen.CurrentDevice.EndUpdate();
                    return;
                }
                else
                {
                    // Integer division spreads the remaining 90 percent across the thumbnails.
                    // With 7 backgrounds each one adds 12, ending at 10 + 84 = 94, so the bar can
                    // stop short of 100.
                    progress += 90 / SoltezaDeviceColorScreen.CurrentDevice.CurrentBackgroundTotal;
                    worker.ReportProgress(progress);
                }
            }
            SoltezaDeviceColorScreen.CurrentDevice.EndUpdate();
            this.syncSuccess = true;
            Thread.Sleep(10);
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, so the progress bar can be set directly.
            this.ProgressBar_Sync.Value = e.ProgressPercentage;
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.syncSuccess)
            {
                // A known UID is updated in place and saved, while an unknown one becomes a new
                // entry with a connect count of 1. Either way it becomes the current device before
                // the window closes.
                Device device = DeviceList.Current.FindByUID(UID);
                if (device == null)
                {
                    device = new Device
                    {
                        UID = this.UID,
                        VendorID = ProductList.CurrentProduct.VendorID,
                        ProductID = ProductList.CurrentProduct.ProductID,
                        Model = ProductList.CurrentProduct.Model,
                        Version = this.version,
                        LastConnected = DateTime.Now,
                        ConnectTimes = 1
                    };
                    DeviceList.CurrentDevice = device;
                    DeviceList.Current.AddDevice(device);
                }
                else
                {
                    device.ConnectTimes++;
                    device.Version = this.version;
                    device.LastConnected = DateTime.Now;
                    DeviceList.CurrentDevice = device;
                    DeviceList.Current.Save();
                }
                this.Close();
            }
            else
            {
                this.Border_Synchronizing.Visibility = Visibility.Hidden;
                this.Border_Fail.Visibility = Visibility.Visible;
                // On failure, a device built from the current product with no UID or version still
                // becomes current. The close button is then revealed so the user can dismiss the
                // window.
                DeviceList.CurrentDevice = new Device
                {
                    VendorID = ProductList.CurrentProduct.VendorID,
                    ProductID = ProductList.CurrentProduct.ProductID,
                    Model = ProductList.CurrentProduct.Model,
                    LastConnected = DateTime.Now,
                    ConnectTimes = 1
                };
                this.Border_Button.Visibility = Visibility.Visible;
            }
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
