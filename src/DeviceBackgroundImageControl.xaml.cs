/*
 * Shows nine thumbnail buttons for the device's color-screen backgrounds and handles choosing,
 * cancelling and applying replacements. Clicking a button stores its index in
 * SoltezaDeviceColorScreenPictures.Current and opens a modal selector. When the selector closes
 * with a positive updateCount, Cancel and Apply appear and the clicked thumb shows its pending
 * picture from updateList. Cancel, and an apply whose updateResult is false, clear the pending
 * list and rebuild the thumbs from lastUpdateCompletedList.
 */
using System.Windows.Controls;
using System.Windows;
using System;

namespace client
{
    /// <summary>
    /// DeviceBackgroundImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceBackgroundImageControl : UserControl
    {
        /// <summary>
        /// Holds the open selector so Unloaded can close it; it is cleared again when that window
        /// closes.
        /// </summary>
        private BackgroundSelectorWindow currBackgroundSelectorWindow = null;

        public DeviceBackgroundImageControl()
        {
            InitializeComponent();
            //创建9个背景按钮
            for (int i = 0; i < 9; i++)
            {
                // Buttons are added in index order, so a button's Index equals its position in
                // WrapPanel_Thumbs.Children, which the handlers below rely on.
                BackgroundSelectButtonControl button = new BackgroundSelectButtonControl() { Index = i };
                button.Click += this.Button_Click;
                this.WrapPanel_Thumbs.Children.Add(button);
            }
            this.Unloaded += new RoutedEventHandler(DeviceBackgroundImageControl_Unloaded);
        }

        void DeviceBackgroundImageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (currBackgroundSelectorWindow != null)
            {
                // Closing raises Closed, which runs backgroundSelectorWindow_Closed and resets the
                // field to null.
                currBackgroundSelectorWindow.Close();
            }
        }

        void backgroundSelectorWindow_Closed(object sender, EventArgs e)
        {
            currBackgroundSelectorWindow = null;
            if (SoltezaDeviceColorScreenPictures.Current.updateCount > 0)
            {
                this.Button_Cancel.Visibility = Visibility.Visible;
                this.Button_Apply.Visibility = Visibility.Visible;
                //设定对应序号的对象显示更新的图片
                int index = SoltezaDeviceColorScreenPictures.Current.CurrIndex;
                // CurrIndex was set in Button_Click before the dialog opened, so this picks the
                // thumb the user clicked.
                BackgroundSelectButtonControl updateButton = this.WrapPanel_Thumbs.Children[index] as BackgroundSelectButtonControl;
                updateButton.Pic = SoltezaDeviceColorScreenPictures.Current.updateList[index];
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            BackgroundSelectButtonControl button = sender as BackgroundSelectButtonControl;
            // Stored before the dialog opens so the Closed handler knows which thumb to refresh.
            SoltezaDeviceColorScreenPictures.Current.CurrIndex = button.Index;
            //弹出图片选择窗口
            BackgroundSelectorWindow backgroundSelectorWindow = new BackgroundSelectorWindow();
            currBackgroundSelectorWindow = backgroundSelectorWindow;
            backgroundSelectorWindow.Closed += this.backgroundSelectorWindow_Closed;
            backgroundSelectorWindow.ShowDialog();
        }

        private void ResetBackgroundThumbs()
        {
            //清除待更新图片列表
            SoltezaDeviceColorScreenPictures.Current.ClearUpdateList();
            //以目前设备上的图片作为显示预览
            var currList = SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList;
            SoltezaDeviceColorScreenPictures.Current.updateCount = 0;
            // Entry i goes to the button at position i, so the list must not hold more than nine
            // entries; a null entry puts that button back to its raw image.
            for (int i = 0; i < currList.Count; i++)
            {
                BackgroundSelectButtonControl currButton = this.WrapPanel_Thumbs.Children[i] as BackgroundSelectButtonControl;
                if (currList[i] == null)
                {
                    currButton.SetToRawImage();
                }
                else
                {
                    currButton.Pic = currList[i];
                }
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Button_Cancel.Visibility = Visibility.Collapsed;
            this.Button_Apply.Visibility = Visibility.Collapsed;
            //显示上一次更新的图片列表
            ResetBackgroundThumbs();
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            //弹出更新窗口
            BackgroundUpdateWindow backgroundUpdateWindow = new BackgroundUpdateWindow();
            backgroundUpdateWindow.Closed += this.UpdateWindow_Closed;
            backgroundUpdateWindow.ShowDialog();
        }

        private void UpdateWindow_Closed(object sender, EventArgs e)
        {
            //清除待更新图片列表
            SoltezaDeviceColorScreenPictures.Current.ClearUpdateList();
            SoltezaDeviceColorScreenPictures.Current.updateCount = 0;
            // Only a failed update reverts the preview; on success the thumbs keep the pictures
            // just sent.
            if (!SoltezaDeviceColorScreenPictures.Current.updateResult)
            {
                //清除当前预览
                ResetBackgroundThumbs();
            }
            this.Button_Cancel.Visibility = Visibility.Collapsed;
            this.Button_Apply.Visibility = Visibility.Collapsed;
        }
    }
}
