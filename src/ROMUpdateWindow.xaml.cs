/*
 * Writes a ROM image to the connected device on a BackgroundWorker while the window shows progress
 * and the result. The constructor stores the bytes and the recovery flag, subscribes the handlers,
 * and starts the worker at once. The worker switches the device into update mode unless in
 * recovery, then waits for the HID device to appear and sends the data, passing itself along so
 * progress can be reported. The updateSuccess flag is written on the worker thread and read in the
 * completion handler after the worker has finished. The completion handler then shows either
 * success or failure.
 */
using System;

namespace client
{
    using System.Threading;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;
    using client.Entities;
    using HidSharp;

    /// <summary>
    /// ROMUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ROMUpdateWindow : Window
    {
        private byte[] fileBytes;
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private bool updateSuccess = false;
        private bool recoveryMode = false;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="bytes"></param>
        public ROMUpdateWindow(byte[] bytes, bool recoveryMode)
        {
            this.recoveryMode = recoveryMode;
            this.fileBytes = bytes;
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();

            // ReportProgress throws unless this is set, and SendROMData receives the worker to
            // report progress.
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.DoWork += this.backgroundWorker_DoWork;
            this.backgroundWorker.ProgressChanged += this.backgroundWorker_ProgressChanged;
            this.backgroundWorker.RunWorkerCompleted += this.backgroundWorker_RunWorkerCompleted;
            this.backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // In recovery mode the short-circuit skips BeginROMUpdate and goes straight to
            // flashing.
            if (this.recoveryMode || SoltezaDeviceColorScreen.CurrentDevice.BeginROMUpdate())
            {
                SoltezaDeviceColorScreen.CurrentDevice.IsUpdatingROM = true;
                Thread.Sleep(1000);

                HidDevice hidDevice = null;
                // Up to three searches, sleeping only after a miss. The worst case is about four
                // seconds including the first pause.
                for (int i = 0; i < 3; i++)
                {
                    hidDevice = HIDUtil.SearchDevice();
                    if (hidDevice != null)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }

                // If no device is found, updateSuccess stays false and the failure panel is shown.
                if (hidDevice != null)
                {
                    this.updateSuccess = SoltezaDeviceColorScreen.CurrentDevice.SendROMData(this.fileBytes, this.backgroundWorker);
                }
            }
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ProgressBar_Sync.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// 同步完成后事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.updateSuccess)
            {
                this.Border_Completed.Visibility = Visibility.Visible;
                // LastUpdated is stamped and saved only after a successful transfer.
                DeviceList.CurrentDevice.LastUpdated = DateTime.Now;
                DeviceList.Current.Save();
            }
            else
            {
                this.Border_Fail.Visibility = Visibility.Visible;
                this.ProgressBar_Sync.Visibility = Visibility.Hidden;
            }

            this.Border_Synchronizing.Visibility = Visibility.Hidden;
            // The button panel appears on both success and failure, so the user can always close
            // the window.
            this.Border_Button.Visibility = Visibility.Visible;
        }

        private void Button_Confirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
