/*
 * Downloads a product's ROM image over HTTPS into the base directory and reports progress in this
 * window. The constructor builds the target path, adds an Authorization header, subscribes the
 * progress and completion handlers, and then starts the download, so both handlers are attached
 * before any event can fire. When the download ends, a cancelled download deletes its partial file
 * and closes the window. A failed download deletes the file and shows the failure panel. A
 * successful one records the path on the current product and deletes older images for the same
 * product ID.
 */
using System;

namespace client
{
    using System.Net;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;
    using client.Entities;
    using System.Linq;
    using System.IO;

    /// <summary>
    /// ROMDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ROMDownloadWindow : Window
    {
        /// <summary>
        /// A single client per window carries the header, raises both events, and is the object
        /// that Cancel stops.
        /// </summary>
        private readonly WebClient webClient = new WebClient();
        private string fileName;
        private Product currProduct;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="product"></param>
        public ROMDownloadWindow(Product product)
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();

            this.currProduct = product;
            // The base directory is joined directly, with no separator added, so it must end with
            // one: base "C:\app\", ID 42, version 3 gives "C:\app\bin-42-3.bin".
            this.fileName = string.Format("{1}bin-{0}-{2}.bin", product.ProductID, SourcePaths.Current.BaseDirectory, product.RomVersion);

            this.webClient.Headers.Add("Authorization", EncryptUtil.GetHttpToken());
            this.webClient.DownloadProgressChanged += this.WebClient_DownloadProgressChanged;
            this.webClient.DownloadFileCompleted += this.WebClient_DownloadFileCompleted;
            this.webClient.DownloadFileAsync(new Uri(PROTOCOL + product.RomUrl), this.fileName);
        }
        /// <summary>
        /// WebClient_DownloadProgressChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // The cast truncates, so 512 of 1024 bytes received shows 50.
            this.ProgressBar_Download.Value = (int)((double)e.BytesReceived / e.TotalBytesToReceive * 100);
        }

        private static string PROTOCOL = "https://";

        /// <summary>
        /// 文件下载完成之后事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                File.Delete(this.fileName);
                this.Close();
                return;
            }

            if (e.Error != null)
            {
                File.Delete(this.fileName);
                this.Border_Fail.Visibility = Visibility.Visible;
                this.Button_Confirm.Visibility = Visibility.Visible;
            }
            else
            {
                this.Border_Completed.Visibility = Visibility.Visible;
                ProductList.CurrentProduct.LocalRomPath = this.fileName;
                ProductList.Current.Save();

                string pattern = string.Format("bin-{0}-*.bin", this.currProduct.ProductID);
                // The new file is excluded by its full path, so with bin-42-3.bin just downloaded,
                // bin-42-2.bin is deleted and bin-42-3.bin is kept.
                string[] filePaths = Directory.GetFiles(SourcePaths.Current.BaseDirectory, pattern).Where(path => path != this.fileName).ToArray();
                foreach (string filePath in filePaths)
                {
                    File.Delete(filePath);
                }

                this.DialogResult = true;
                this.Close();
            }

            // On failure the window stays open, so hiding these leaves only the failure panel and
            // the Confirm button.
            this.Border_Downloading.Visibility = Visibility.Hidden;
            this.Button_Cancel.Visibility = Visibility.Hidden;
        }

        private void Button_Confirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling raises the completion event with Cancelled set, which deletes the partial
            // file and closes the window.
            this.webClient.CancelAsync();
        }
    }
}
