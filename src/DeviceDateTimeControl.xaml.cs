/*
 * Sets the device clock, either to the PC's current time on a background thread or through a modal
 * manual-entry dialog. On the automatic path, SetDateTime runs on the worker and its boolean
 * result goes into SetSuccess. The completed handler then runs on the UI thread and shows a
 * success or failure message taken from resources.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

namespace client
{
    /// <summary>
    /// DeviceDateTimeControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceDateTimeControl : UserControl
    {
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private bool SetSuccess = false;

        public DeviceDateTimeControl()
        {
            InitializeComponent();
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Clicking again while a send is still running is ignored, since the worker takes one job
        /// at a time.
        /// </summary>
        private void Button_DateTime_Auto_Click(object sender, RoutedEventArgs e)
        {
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            // Reset first, so if SetDateTime throws, the completed handler reports failure instead
            // of an earlier run's result.
            SetSuccess = false;
            backgroundWorker.RunWorkerAsync();
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // DateTime.Now is read on the worker thread, so the time sent is the moment of
            // sending, not of the click.
            SetSuccess = SoltezaDeviceColorScreen.CurrentDevice.SetDateTime(DateTime.Now);
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //提示操作结果
            if (SetSuccess)
            {
                MessageWindow.Show(FindResource("Message_Success") as string);
            }
            else
            {
                MessageWindow.Show(FindResource("Message_Fail") as string);
            }
        }

        private void Button_DateTime_Manual_Click(object sender, RoutedEventArgs e)
        {
            DeviceDateTimeWindow deviceDateTimeWindow = new DeviceDateTimeWindow();
            // Modal; this control reads no result from the dialog.
            deviceDateTimeWindow.ShowDialog();
        }
    }
}
