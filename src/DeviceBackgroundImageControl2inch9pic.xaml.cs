/*
 * Same flow as the twelve-slot background control, but with nine thumbnail buttons: picking a
 * thumb stores its index in SoltezaDeviceColorScreenPictures.Current and opens the selector
 * dialog, and the thumb is refreshed from updateList once the dialog closes. Apply opens the
 * update dialog and Cancel discards the pending pictures. Both buttons appear only when
 * updateCount is above zero. When the pending pictures are discarded, or an update reports
 * failure, the thumbs are rebuilt from lastUpdateCompletedList.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace client
{
    /// <summary>
    /// DeviceBackgroundImageControl2inch9pic.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceBackgroundImageControl2inch9pic : UserControl
    {
        /// <summary>
        /// Holds the open selector dialog only between Button_Click and its Closed handler, so
        /// Unloaded has something to close if this control is removed while the dialog is open.
        /// </summary>
        BackgroundSelectorWindow2inch currBackgroundSelectorWindow = null;

        public DeviceBackgroundImageControl2inch9pic()
        {
            InitializeComponent();

            // A button's Index matches its position among the children, so Children[i] is always
            // the thumb for slot i.
            for (int i = 0; i < 9; i++)
            {
                BackgroundSelectButtonControl backgroundSelectButtonControl = new BackgroundSelectButtonControl();
                backgroundSelectButtonControl.Index = i;
                backgroundSelectButtonControl.Click += new RoutedEventHandler(Button_Click);
                WrapPanel_Thumbs.Children.Add(backgroundSelectButtonControl);
            }

            
            this.Unloaded += DeviceBackgroundImageControl_Unloaded;
        }

        private void DeviceBackgroundImageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (currBackgroundSelectorWindow != null)
            {
                currBackgroundSelectorWindow.Close();
            }
        }

        /// <summary>
        /// The selector window writes its choice into the shared SoltezaDeviceColorScreenPictures
        /// state; this handler only reads it back after the window has closed.
        /// </summary>
        void backgroundSelectorWindow_Closed(object sender, EventArgs e)
        {
            currBackgroundSelectorWindow = null;
            if (SoltezaDeviceColorScreenPictures.Current.updateCount > 0)
            {
                Button_Cancel.Visibility = Visibility.Visible;
                Button_Apply.Visibility = Visibility.Visible;
                // Button_Click stored this index before opening the dialog; e.g. clicking the
                // third thumb stores 2, and Children[2] then gets updateList[2].
                int updatedIndex = SoltezaDeviceColorScreenPictures.Current.CurrIndex;
                (WrapPanel_Thumbs.Children[updatedIndex] as BackgroundSelectButtonControl).Pic = SoltezaDeviceColorScreenPictures.Current.updateList[updatedIndex];
            }
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            BackgroundSelectButtonControl backgroundSelectButtonControl = sender as BackgroundSelectButtonControl;
            // Must be set before the dialog opens, since the Closed handler uses it to pick the
            // thumb and the updateList entry.
            SoltezaDeviceColorScreenPictures.Current.CurrIndex = backgroundSelectButtonControl.Index;

            BackgroundSelectorWindow2inch backgroundSelectorWindow = new BackgroundSelectorWindow2inch();
            currBackgroundSelectorWindow = backgroundSelectorWindow;
            backgroundSelectorWindow.Closed += new EventHandler(backgroundSelectorWindow_Closed);
            // Modal: this call returns only after the dialog has closed and
            // backgroundSelectorWindow_Closed has run.
            backgroundSelectorWindow.ShowDialog();
        }

        private void ResetBackgroundThumbs()
        {
            SoltezaDeviceColorScreenPictures.Current.ClearUpdateList();
            List<Entities.Picture> savedPictures = SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList;
            SoltezaDeviceColorScreenPictures.Current.updateCount = 0;
            // Indexes the thumbs by the saved list's positions, so the list may hold at most nine
            // entries; null entries restore the raw image, others set Pic.
            for (int i = 0; i < savedPictures.Count; i++)
            {
                BackgroundSelectButtonControl backgroundSelectButtonControl = WrapPanel_Thumbs.Children[i] as BackgroundSelectButtonControl;
                if (savedPictures[i] == null)
                {
                    backgroundSelectButtonControl.SetToRawImage();
                }
                else
                {
                    backgroundSelectButtonControl.Pic = savedPictures[i];
                }
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Button_Cancel.Visibility = Visibility.Collapsed;
            Button_Apply.Visibility = Visibility.Collapsed;
            ResetBackgroundThumbs();
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            BackgroundUpdateWindow backgroundUpdateWindow = new BackgroundUpdateWindow();
            backgroundUpdateWindow.Closed += new EventHandler(UpdateWindow_Closed);
            backgroundUpdateWindow.ShowDialog();
        }

        private void UpdateWindow_Closed(object sender, EventArgs e)
        {
            SoltezaDeviceColorScreenPictures.Current.ClearUpdateList();
            SoltezaDeviceColorScreenPictures.Current.updateCount = 0;
            // The pending list and count are cleared whether the update succeeded or not; on
            // failure the thumbs also revert to the last completed pictures, on success they stay
            // as applied.
            if (!SoltezaDeviceColorScreenPictures.Current.updateResult)
            {
                ResetBackgroundThumbs();
            }
            Button_Cancel.Visibility = Visibility.Collapsed;
            Button_Apply.Visibility = Visibility.Collapsed;
        }
    }
}
