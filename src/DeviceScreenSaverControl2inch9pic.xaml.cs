/*
 * Lets the user choose the device's screen saver: mode 0 is the clock, mode 1 shows one of nine
 * backgrounds, picked from thumbnail radio buttons named Thumb_1 to Thumb_9. On Loaded, thumbs are
 * built from the raw thumbnail data for the slots that have it, and the last confirmed choice is
 * checked. Changing the selection fills ScreenSaverMode and backgroundIndex and shows the
 * Apply/Cancel panel. Apply sends both to the device on a BackgroundWorker and, on success, copies
 * them into the shared screenSaverMode and backgroundOrder. Cancel checks the confirmed choice
 * again. Whenever the control becomes visible, thumbs are reloaded from the image files of
 * lastUpdateCompletedList.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.ComponentModel;
using client.Entities;

namespace client
{
    /// <summary>
    /// DeviceScreenSaverControl2inch9pic.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceScreenSaverControl2inch9pic : UserControl
    {
        /// <summary>
        /// Runs the device call off the UI thread; its DoWork and RunWorkerCompleted handlers are
        /// attached once in the constructor.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Written by DoWork and read in RunWorkerCompleted, since DoWork sets no e.Result.
        /// </summary>
        private bool SetSuccess;

        /// <summary>
        /// Pending mode chosen on screen, sent on Apply: 0 after the clock is checked, 1 after a
        /// thumbnail is checked.
        /// </summary>
        private byte ScreenSaverMode;
        /// <summary>
        /// Pending 1-based background slot, taken from the number in the checked thumb's name.
        /// </summary>
        private byte backgroundIndex;

        public DeviceScreenSaverControl2inch9pic()
        {
            InitializeComponent();

            this.Loaded += DeviceScreenSaverControl_Loaded;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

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
        /// Restores the selection to the last mode and background confirmed by the device; a
        /// thumbnail is checked when its name carries backgroundOrder.
        /// </summary>
        private void ResetRadioButtons()
        {
            // Mode 0 checks the clock; any other stored mode checks Background and then the thumb
            // whose name matches backgroundOrder, if one exists.
            if (SoltezaDeviceColorScreenPictures.Current.screenSaverMode == 0)
            {
                RadioButton_Clock.IsChecked = true;
            }
            else
            {
                RadioButton_Background.IsChecked = true;
                for (int i = 0; i < WrapPanel_Thumbs.Children.Count; i++)
                {
                    RadioButton radioButton = WrapPanel_Thumbs.Children[i] as RadioButton;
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

            // An out-of-range stored order falls back to the first background, so later lookups of
            // backgroundIndex stay within the nine slots.
            if (backgroundIndex < 1 || backgroundIndex > 9)
            {
                backgroundIndex = 1;
            }

            ResetRadioButtons();

            // Checking radio buttons during the reset can raise their Checked handlers, which show
            // the panel; hiding it afterwards keeps it closed until the user changes something.
            WrapPanel_Control.Visibility = Visibility.Hidden;

            // Slot i gets the name Thumb_{i + 1}; a slot with null data gets no button, so later
            // code finds thumbs by name, not by position.
            for (int i = 0; i < 9; i++)
            {
                byte[] thumbData = SoltezaDeviceColorScreenPictures.Current.ThumbDataArray[i];
                if (thumbData != null)
                {
                    BitmapImage thumbImage;
                    using (System.Drawing.Bitmap bitmap = ImageHelper.RawDataToBitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format24bppRgb, thumbData))
                    {
                        thumbImage = ImageHelper.BitmapToBitmapImage(bitmap);
                    }

                    RadioButton radioButton = new RadioButton();
                    radioButton.Content = new System.Windows.Controls.Image { Source = thumbImage };
                    radioButton.GroupName = "RadioGroupThumb";
                    radioButton.Style = FindResource("RadioButtonThumb") as Style;
                    radioButton.Name = $"Thumb_{i + 1}";
                    // Lays the thumbs out three per row with 13-unit gaps: a row's first thumb has
                    // no left margin, and any thumb after the first row has a top margin. For
                    // example, i = 4 gives Thickness(13, 13, 0, 0).
                    if (i % 3 == 0)
                    {
                        if (i > 0)
                        {
                            radioButton.Margin = new Thickness(0, 13, 0, 0);
                        }
                        else
                        {
                            radioButton.Margin = new Thickness(0);
                        }
                    }
                    else
                    {
                        if (i > 2)
                        {
                            radioButton.Margin = new Thickness(13, 13, 0, 0);
                        }
                        else
                        {
                            radioButton.Margin = new Thickness(13, 0, 0, 0);
                        }
                    }
                    // Only the background-mode selection is checked here; with the clock mode no
                    // thumb starts checked.
                    if (SoltezaDeviceColorScreenPictures.Current.screenSaverMode == 1 && SoltezaDeviceColorScreenPictures.Current.backgroundOrder == (i + 1))
                    {
                        radioButton.IsChecked = true;
                    }
                    // Attached after IsChecked is set, so the initial check does not run
                    // RadioButton_Thumb_Checked and the panel stays hidden.
                    radioButton.Checked += new RoutedEventHandler(RadioButton_Thumb_Checked);

                    WrapPanel_Thumbs.Children.Add(radioButton);
                }
            }
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // The device call runs off the UI thread; the Apply and Cancel panel is hidden again
            // when the work completes, and a click before then is ignored.
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            // Reset before each run, so if the device call throws and never assigns SetSuccess,
            // the completion still reports failure instead of an earlier result.
            SetSuccess = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void RadioButton_Clock_Checked(object sender, RoutedEventArgs e)
        {
            WrapPanel_Control.Visibility = Visibility.Visible;
            ScreenSaverMode = 0;

            // Thumbs are grouped only among themselves by RadioGroupThumb, so they are cleared
            // here by hand.
            for (int i = 0; i < WrapPanel_Thumbs.Children.Count; i++)
            {
                RadioButton radioButton = WrapPanel_Thumbs.Children[i] as RadioButton;
                radioButton.IsChecked = false;
            }
        }

        private void RadioButton_Thumb_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;

            WrapPanel_Control.Visibility = Visibility.Visible;
            ScreenSaverMode = 1;
            string[] nameParts = radioButton.Name.Split(new char[] { '_' });
            // For example, "Thumb_7" splits into "Thumb" and "7", giving backgroundIndex 7.
            backgroundIndex = Byte.Parse(nameParts[1]);
            // The thumb is already checked when this runs, so RadioButton_Background_Checked finds
            // it checked and raises no second Checked event.
            RadioButton_Background.IsChecked = true;
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and touches no UI; the pending mode and slot are read when
            // this line runs.
            SetSuccess = SoltezaDeviceColorScreen.CurrentDevice.SetScreenSaver(ScreenSaverMode, backgroundIndex);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hidden after success and failure alike; only success changes the shared state, so a
            // later Cancel returns to the choice the device confirmed.
            WrapPanel_Control.Visibility = Visibility.Hidden;

            if (SetSuccess)
            {
                SoltezaDeviceColorScreenPictures.Current.screenSaverMode = ScreenSaverMode;
                SoltezaDeviceColorScreenPictures.Current.backgroundOrder = backgroundIndex;
                MessageWindow.Show(FindResource("Message_Success") as string);
            }
            else
            {
                MessageWindow.Show(FindResource("Message_Fail") as string);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            ResetRadioButtons();
            WrapPanel_Control.Visibility = Visibility.Hidden;
        }

        private void RadioButton_Background_Checked(object sender, RoutedEventArgs e)
        {
            // The visibility check keeps initial loading from selecting a thumbnail that is not
            // shown yet. The thumbnail is found by its slot's name; with none, nothing is checked.
            if (this.IsVisible)
            {
                RadioButton radioButton = FindThumb(backgroundIndex);
                if (radioButton != null)
                {
                    // Checking the thumb raises RadioButton_Thumb_Checked, which sets
                    // ScreenSaverMode to 1 and shows the panel.
                    radioButton.IsChecked = true;
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Reloads thumbnails from the same lastUpdateCompletedList the background image
                // controls restore from, so pictures applied there show here too.
                for (int i = 0; i < SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList.Count; i++)
                {
                    // Entry i is slot i + 1; a slot that got no thumbnail on load is passed over.
                    RadioButton radioButton = FindThumb(i + 1);
                    if (SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList[i] != null && radioButton != null)
                    {
                        BitmapImage thumbImage = new BitmapImage();
                        thumbImage.BeginInit();
                        // ThumbPath is appended directly to BaseDirectory, so it must be written
                        // to follow that directory.
                        thumbImage.UriSource = new Uri(SourcePaths.Current.BaseDirectory + SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList[i].ThumbPath, UriKind.RelativeOrAbsolute);
                        thumbImage.EndInit();

                        radioButton.Content = new System.Windows.Controls.Image { Source = thumbImage };
                    }
                }
            }
        }
    }
}
