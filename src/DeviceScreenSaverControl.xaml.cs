/*
 * Lets the user pick the device's screen saver: the clock (mode 0) or one of up to nine background
 * slots (mode 1, slots 1 to 9). On load it adds one thumb radio button per slot that has 64x64
 * 24-bit thumb data, and checks the stored choice. Checking the clock or a thumb only records a
 * pending mode and slot in fields and shows the Apply/Cancel panel. Apply sends them to the device
 * on a background worker, and the shared picture state is updated only when the device reports
 * success. Cancel restores the radio buttons from that shared state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Threading;

namespace client
{
    /// <summary>
    /// DeviceScreenSaverControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceScreenSaverControl : UserControl
    {
        /// <summary>
        /// Set in DoWork and read in RunWorkerCompleted; Apply resets it to false before each run
        /// so an earlier success is never reused.
        /// </summary>
        bool SetSuccess = false;

        /// <summary>
        /// Pending selection, sent by Apply: 0 selects the clock and any other value the
        /// background. It is copied to the shared state only after a successful send.
        /// </summary>
        byte ScreenSaverMode;
        byte backgroundIndex;

        /// <summary>
        /// One worker per control, so only one device send can be in flight at a time.
        /// </summary>
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        
        public DeviceScreenSaverControl()
        {
            InitializeComponent();

            this.Loaded += DeviceScreenSaverControl_Loaded;

            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// The thumb of a 1-based slot, found by its name "Thumb_N", since slots without data get
        /// no thumb; null when the slot has none.
        /// </summary>
        private RadioButton FindThumb(int slot)
        {
            return WrapPanel_Thumbs.Children.OfType<RadioButton>().FirstOrDefault(r => r.Name == "Thumb_" + slot);
        }

        /// <summary>
        /// Restores the selection from the shared stored state, not from the pending fields. The
        /// IsChecked changes fire the Checked handlers, which resync ScreenSaverMode and
        /// backgroundIndex and make the control panel visible, so callers hide the panel
        /// afterwards.
        /// </summary>
        private void ResetRadioButtons()
        {
            if (SoltezaDeviceColorScreenPictures.Current.screenSaverMode == 0)
            {
                RadioButton_Clock.IsChecked = true;
            }
            else
            {
                RadioButton_Background.IsChecked = true;
                for (var i = 0; i < WrapPanel_Thumbs.Children.Count; i++)
                {
                    var radioButton = WrapPanel_Thumbs.Children[i] as RadioButton;
                    // Thumbs with no data are skipped, so the slot is matched by name, not by
                    // panel index.
                    if (radioButton.Name == "Thumb_" + SoltezaDeviceColorScreenPictures.Current.backgroundOrder)
                    {
                        radioButton.IsChecked = true;
                    }
                }
            }
        }

        private void DeviceScreenSaverControl_Loaded(object sender, RoutedEventArgs e)
        {
            backgroundIndex = SoltezaDeviceColorScreenPictures.Current.backgroundOrder;
            // Clamps to the 1..9 range so the thumb lookup names a real slot; out-of-range stored
            // values fall back to the first background.
            backgroundIndex = (backgroundIndex < 1 || backgroundIndex > 9) ? (byte)1 : backgroundIndex;
            // Runs before any thumb exists, so only the Clock or Background button is set here;
            // the stored thumb is checked in the loop below.
            ResetRadioButtons();
            // Hidden after ResetRadioButtons because the Checked handlers it fires show the panel.
            WrapPanel_Control.Visibility = Visibility.Hidden;
            for (var i = 0; i < 9; i++)
            {
                var thumbData = SoltezaDeviceColorScreenPictures.Current.ThumbDataArray[i];
                if (thumbData != null)
                {
                    BitmapImage thumbImage;
                    // The System.Drawing bitmap is disposed once it has been turned into the
                    // BitmapImage the thumb keeps.
                    using (var bitmap = ImageHelper.RawDataToBitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format24bppRgb, thumbData))
                    {
                        thumbImage = ImageHelper.BitmapToBitmapImage(bitmap);
                    }
                    var radioButton = new RadioButton
                    {
                        Content = new Image
                        {
                            Source = thumbImage
                        },
                        GroupName = "RadioGroupThumb",
                        Style = (Style)FindResource("RadioButtonThumb"),
                        Name = "Thumb_" + (i + 1)
                    };
                    // Margins come from the slot index as a three-column grid: a 13 px left gap
                    // for columns after the first and a 13 px top gap for rows after the first.
                    // For example, i = 4 gives column 1 and (13,13,0,0), and i = 3 gives column 0
                    // and (0,13,0,0).
                    var column = i % 3;
                    Thickness marginThickness;
                    if (column == 0)
                    {
                        if (i > 0)
                            marginThickness = new Thickness(0, 13, 0, 0);
                        else
                            marginThickness = new Thickness(0);
                    }
                    else
                    {
                        if (i > 2)
                            marginThickness = new Thickness(13, 13, 0, 0);
                        else
                            marginThickness = new Thickness(13, 0, 0, 0);
                    }
                    radioButton.Margin = marginThickness;
                    // Checked before the handler is attached, so the initial selection does not
                    // run RadioButton_Thumb_Checked or show the panel.
                    if (SoltezaDeviceColorScreenPictures.Current.screenSaverMode == 1
                        && SoltezaDeviceColorScreenPictures.Current.backgroundOrder == i + 1)
                    {
                        radioButton.IsChecked = true;
                    }

                    radioButton.Checked += RadioButton_Thumb_Checked;

                    WrapPanel_Thumbs.Children.Add(radioButton);
                }
            }
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // Device communication runs off the UI thread; pressing Apply again while it runs
            // is ignored.
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            SetSuccess = false;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Clears every thumb so that none stays marked while clock mode is pending.
        /// backgroundIndex keeps its value and is sent with mode 0.
        /// </summary>
        private void RadioButton_Clock_Checked(object sender, RoutedEventArgs e)
        {
            WrapPanel_Control.Visibility = Visibility.Visible;
            ScreenSaverMode = 0;
            for (var i = 0; i < WrapPanel_Thumbs.Children.Count; i++)
            {
                var radioButton = WrapPanel_Thumbs.Children[i] as RadioButton;
                radioButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Derives the slot from the button name. "Thumb_7" splits into "Thumb" and "7", giving
        /// backgroundIndex 7.
        /// </summary>
        private void RadioButton_Thumb_Checked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            WrapPanel_Control.Visibility = Visibility.Visible;
            ScreenSaverMode = 1;
            var nameParts = radioButton.Name.Split('_');
            backgroundIndex = byte.Parse(nameParts[1]);
            // This fires RadioButton_Background_Checked, which looks up the same slot and checks
            // the thumb that is already checked.
            RadioButton_Background.IsChecked = true;
        }

        /// <summary>
        /// Runs on a worker thread. If SetScreenSaver throws, the BackgroundWorker passes the
        /// exception on to completion, SetSuccess stays false, and the failure message is shown.
        /// </summary>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SetSuccess = SoltezaDeviceColorScreen.CurrentDevice.SetScreenSaver(ScreenSaverMode, backgroundIndex);
        }

        /// <summary>
        /// Runs back on the UI thread because the worker was started from a UI event, so it can
        /// change controls and the shared state.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WrapPanel_Control.Visibility = Visibility.Hidden;

            if (SetSuccess)
            {
                SoltezaDeviceColorScreenPictures.Current.screenSaverMode = ScreenSaverMode;
                SoltezaDeviceColorScreenPictures.Current.backgroundOrder = backgroundIndex;
                MessageWindow.Show((string)this.FindResource("Message_Success"));
            }
            else
            {
                MessageWindow.Show((string)this.FindResource("Message_Fail"));
            }
        }

        /// <summary>
        /// Undoes the pending choice by re-reading the stored state; hiding must come after the
        /// reset, which shows the panel again.
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            ResetRadioButtons();
            WrapPanel_Control.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Also runs when the user clicks Background directly. It checks the thumb of the current
        /// backgroundIndex, whose Checked handler then sets mode 1.
        /// </summary>
        private void RadioButton_Background_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
                // The panel holds only thumbs with data, and none yet while Loaded runs; with no
                // thumb for the slot nothing is checked.
                var thumb = FindThumb(backgroundIndex);
                if (thumb != null)
                {
                    thumb.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Fires on both show and hide but only acts on show. It replaces thumb images with the
        /// files listed in lastUpdateCompletedList.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                for (var i = 0; i < SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList.Count; i++)
                {
                    var picture = SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList[i];
                    // Entry i is slot i + 1; a slot that got no thumb on load is passed over.
                    var thumb = FindThumb(i + 1);

                    if (picture != null && thumb != null)
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // The path is plain string concatenation, so ThumbPath must fit directly
                        // after BaseDirectory.
                        bitmap.UriSource = new Uri(SourcePaths.Current.BaseDirectory + picture.ThumbPath, UriKind.RelativeOrAbsolute);
                        bitmap.EndInit();
                        thumb.Content = new Image
                        {
                            Source = bitmap
                        };
                    }
                }
            }
        }
    }
}
