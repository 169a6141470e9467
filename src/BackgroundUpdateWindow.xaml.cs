/*
 * Runs on a BackgroundWorker as soon as the window is constructed, sending each non-null picture
 * in the shared update list to the current device as a main image followed by its thumbnail.
 * ProgressChanged moves the bar as each image is sent, and RunWorkerCompleted shows either the
 * fail or the completed panel. The updateFail field carries a device rejection from the worker
 * thread to the completion handler, and only a clean run sets the shared updateResult to true.
 */
using client.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;

namespace client
{
    /// <summary>
    /// 升级窗口
    /// </summary>
    public partial class BackgroundUpdateWindow : Window
    {
        /// <summary>
        /// Written on the worker thread and read in RunWorkerCompleted, which runs only after
        /// DoWork has returned.
        /// </summary>
        private bool updateFail = false;

        /// <summary>
        /// 后台升级工作
        /// </summary>
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// 发送图片
        /// </summary>
        /// <returns></returns>
        public BackgroundUpdateWindow()
        {
            Owner = Application.Current.MainWindow;

            InitializeComponent();

            // Without this, the ReportProgress calls in DoWork would throw
            // InvalidOperationException.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            // All three handlers are attached before the start, so the upload begins before the
            // window is even shown.
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int total = 0;
            int index = 0;
            int percent = 0;

            //开始更新前清除上次更新状态
            SoltezaDeviceColorScreenPictures.Current.updateResult = false;

            //统计需要更新总数
            List<Picture> pictureList = SoltezaDeviceColorScreenPictures.Current.updateList;
            // Null entries are not counted, so a list [a, null, b] gives total 2, which is then
            // doubled to 4 sends.
            for (int i = 0; i < pictureList.Count; i++)
            {
                if (pictureList[i] != null)
                {
                    total++;
                }
            }
            //主图+缩略图，*2计算总量
            total = total * 2;

            // If every entry is null, total stays 0, but no progress is computed because the
            // division happens only inside the non-null branch.
            SoltezaDeviceColorScreen.CurrentDevice.BeginUpdate();
            try
            {
                for (int i = 0; i < pictureList.Count; i++)
                {
                    if (pictureList[i] != null)
                    {
                        //主图
                        byte[] rawData;
                        // Path is appended to the base directory as plain text. If a file is
                        // missing, the exception passes through the finally block and reaches the
                        // completion handler as e.Error.
                        using (Bitmap bitmap = new Bitmap(SourcePaths.Current.BaseDirectory + pictureList[i].Path))
                        {
                            rawData = ImageHelper.ImageToRawData(bitmap);
                        }

                        // The slot number is the list position plus one, so a null entry leaves a
                        // gap instead of shifting later pictures. The byte cast wraps positions
                        // above 254.
                        if (!SoltezaDeviceColorScreen.CurrentDevice.UpdateImage(true, (byte)(i + 1), rawData))
                        {
                            updateFail = true;
                            //失败退出
                            break;
                        }

                        index++;
                        // With total 4, the first main image gives 1 / 4 * 100 = 25.
                        percent = (int)((double)index / total * 100);
                        backgroundWorker.ReportProgress(percent);

                        //缩略图
                        using (Bitmap bitmap = new Bitmap(SourcePaths.Current.BaseDirectory + pictureList[i].ThumbPath))
                        {
                            rawData = ImageHelper.ImageToRawData(bitmap);
                        }

                        if (!SoltezaDeviceColorScreen.CurrentDevice.UpdateThumb(true, (byte)(i + 1), rawData))
                        {
                            updateFail = true;
                            //失败退出
                            break;
                        }

                        //发送成功放入未保存完成队列统计
                        SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList[i] = pictureList[i];

                        index++;
                        percent = (int)((double)index / total * 100);
                        backgroundWorker.ReportProgress(percent);
                    }
                }
            }
            finally
            {
                // Reached after a rejected send breaks the loop, and when an exception escapes.
                SoltezaDeviceColorScreen.CurrentDevice.EndUpdate();
            }
        }

        /// <summary>
        /// 进度改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, which lets the progress
            // bar be changed directly.
            ProgressBar_Sync.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// 升级完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Border_Synchronizing.Visibility = Visibility.Collapsed;
            // A thrown exception arrives as e.Error and a rejected send as updateFail. In either
            // case updateResult keeps the false it was given at the start of DoWork.
            if (updateFail || e.Error != null)
            {
                Border_Fail.Visibility = Visibility.Visible;
            }
            else
            {
                //无错误通知成功
                SoltezaDeviceColorScreenPictures.Current.updateResult = true;
                Border_Completed.Visibility = Visibility.Visible;
            }

            // The button that closes the window appears only once the work has finished.
            Border_Button.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 确认退出
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Confirm_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
