/*
 * Lets the user pick the 2-inch device's screen saver: a clock (mode 0) or one of up to nine
 * stored backgrounds (mode 1). On load it builds a RadioButton thumb named "Thumb_N" for each slot
 * that has thumbnail data, and checks the one matching the saved mode and backgroundOrder. Picking
 * the clock or a thumb records a pending mode and slot and shows the Apply/Cancel area. Apply
 * sends them through a BackgroundWorker, and they are written back to
 * SoltezaDeviceColorScreenPictures.Current only if the send succeeds; Cancel reselects the saved
 * state. Each time the control becomes visible, its thumbs are reloaded from the most recent
 * completed uploads.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System;
using System.Linq;

namespace client
{
    /// <summary>
    /// DeviceScreenSaverControl2inch.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceScreenSaverControl2inch : UserControl
    {
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private bool SetSuccess = false;
        /// <summary>
        /// Pending mode sent on Apply: 0 is the clock, 1 is a background.
        /// </summary>
        private byte ScreenSaverMode = 0;
        /// <summary>
        /// Pending 1-based slot number, parsed from the checked thumb's name.
        /// </summary>
        private byte backgroundIndex = 0;

        public DeviceScreenSaverControl2inch()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(DeviceScreenSaverControl_Loaded);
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

        private void ResetRadioButtons()
        {
            if (SoltezaDeviceColorScreenPictures.Current.screenSaverMode == 0)
            {//时钟模式
                RadioButton_Clock.IsChecked = true;
            }
            else
            {//背景图片
                RadioButton_Background.IsChecked = true;//这一句会继后面循环里将对应的Radio设为true,达到判断单选效果
                // On the first call from Loaded the panel is still empty, so this loop does
                // nothing; the thumb-building loop there checks the matching thumb instead.
                for (int i = 0; i < WrapPanel_Thumbs.Children.Count; i++)
                {
                    RadioButton currRadioButton = WrapPanel_Thumbs.Children[i] as RadioButton;
                    // Matched by name, since an empty earlier slot shifts the loop index.
                    if (currRadioButton.Name == "Thumb_" + SoltezaDeviceColorScreenPictures.Current.backgroundOrder)
                    {
                        currRadioButton.IsChecked = true;
                    }
                }
            }
        }

        void DeviceScreenSaverControl_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化屏保模式以及背景
            backgroundIndex = SoltezaDeviceColorScreenPictures.Current.backgroundOrder;
            //设定初值
            backgroundIndex = (backgroundIndex < 1 || backgroundIndex > 9) ? (byte)1 : backgroundIndex;
            // The control area is hidden after this call, so any check made here leaves it hidden.
            ResetRadioButtons();
            //隐藏底部控制按钮区域
            WrapPanel_Control.Visibility = Visibility.Hidden;
            //加载设备保存的背景图片
            for (int i = 0; i < 9; i++)
            {
                // A null entry gets no thumb, so a later thumb's position in the panel can be
                // lower than its slot number; this is why thumbs are looked up by name.
                byte[] thumbData = SoltezaDeviceColorScreenPictures.Current.ThumbDataArray[i];
                if (thumbData != null)
                {
                    BitmapImage thumbImage;
                    // The raw data is read as 64×64 24-bit RGB, and the GDI bitmap is disposed
                    // once it has been converted to a WPF BitmapImage.
                    using (System.Drawing.Bitmap bitmap = ImageHelper.RawDataToBitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format24bppRgb, thumbData))
                    {
                        thumbImage = ImageHelper.BitmapToBitmapImage(bitmap);
                    }
                    RadioButton radioButton = new RadioButton()
                    {
                        Content = new Image() { Source = thumbImage },
                        GroupName = "RadioGroupThumb",
                        Style = (Style)FindResource("RadioButtonThumb"),
                        Name = "Thumb_" + (i + 1)
                    };
                    // Lays the thumbs out three per row by slot index: the first column has no
                    // left margin, every other column gets 13, and rows after the first get a top
                    // margin of 11. For example, i = 4 gives i % 3 = 1 and i > 2, so Thickness(13,
                    // 11, 0, 0).
                    radioButton.Margin = (i % 3 == 0) ? ((i > 0) ? new Thickness(0, 11, 0, 0) : new Thickness(0)) : ((i > 2) ? new Thickness(13, 11, 0, 0) : new Thickness(13, 0, 0, 0));
                    if (SoltezaDeviceColorScreenPictures.Current.screenSaverMode == 1)
                    {
                        if (SoltezaDeviceColorScreenPictures.Current.backgroundOrder == (i + 1))
                        {
                            // This check is made before the Checked handler is attached, so it
                            // does not run RadioButton_Thumb_Checked or show the control area.
                            radioButton.IsChecked = true;
                        }
                    }
                    radioButton.Checked += RadioButton_Thumb_Checked;
                    this.WrapPanel_Thumbs.Children.Add(radioButton);
                }
            }
        }

        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // A click while a previous send is still running is ignored, since a
            // BackgroundWorker runs one job at a time.
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            SetSuccess = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void RadioButton_Clock_Checked(object sender, RoutedEventArgs e)
        {
            WrapPanel_Control.Visibility = Visibility.Visible;
            ScreenSaverMode = 0;
            //将背景的thumb都设置成false
            for (int i = 0; i < WrapPanel_Thumbs.Children.Count; i++)
            {
                (WrapPanel_Thumbs.Children[i] as RadioButton).IsChecked = false;
            }
        }

        private void RadioButton_Thumb_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            WrapPanel_Control.Visibility = Visibility.Visible;
            ScreenSaverMode = 1;
            //获取背景index
            string[] nameParts = radioButton.Name.Split(new char[] { '_' });
            // For example, "Thumb_7" splits into "Thumb" and "7", giving slot 7.
            backgroundIndex = byte.Parse(nameParts[1]);
            // Checking the Background option keeps the mode choice in step with the selected
            // thumb.
            RadioButton_Background.IsChecked = true;
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and reads the mode and slot that were set on the UI thread
            // before RunWorkerAsync.
            SetSuccess = SoltezaDeviceColorScreen.CurrentDevice.SetScreenSaver(ScreenSaverMode, backgroundIndex);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hidden whatever the result; after a failure the pending choice stays checked, but
            // the saved values are left unchanged.
            WrapPanel_Control.Visibility = Visibility.Hidden;
            //提示操作结果
            if (SetSuccess)
            {
                //记录背景序号
                SoltezaDeviceColorScreenPictures.Current.screenSaverMode = ScreenSaverMode;
                // Saved only after a successful send, so Cancel and later loads show what the
                // device actually holds.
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
            // Rechecks the saved mode and slot, discarding the pending choice.
            ResetRadioButtons();
            WrapPanel_Control.Visibility = Visibility.Hidden;
        }

        private void RadioButton_Background_Checked(object sender, RoutedEventArgs e)
        {
            // Loaded sets this button while WrapPanel_Thumbs is still empty, and a slot without
            // data has no thumb; then no thumb is checked.
            if (this.IsVisible)
            {//必须加这句
                // Uses backgroundIndex, which is either the pending slot or the clamped saved one.
                RadioButton thumb = FindThumb(backgroundIndex);
                if (thumb != null)
                {
                    thumb.IsChecked = true;
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For example, a non-null entry at index 2 refreshes Thumb_3 if slot 3 got a thumb on
            // load; a slot with no thumb is skipped.
            if (this.IsVisible)
            {
                // Each non-null entry refreshes the button of its slot i + 1, if that slot got one
                // on load.
                for (int i = 0; i < SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList.Count; i++)
                {
                    RadioButton thumb = FindThumb(i + 1);
                    if (SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList[i] != null && thumb != null)
                    {
                        //每次显示时重新加载最近一次上传完成的缩略图
                        BitmapImage thumbImage = new BitmapImage();
                        thumbImage.BeginInit();
                        // The image path is BaseDirectory joined directly with the entry's
                        // ThumbPath.
                        thumbImage.UriSource = new Uri(SourcePaths.Current.BaseDirectory + SoltezaDeviceColorScreenPictures.Current.lastUpdateCompletedList[i].ThumbPath, UriKind.RelativeOrAbsolute);
                        thumbImage.EndInit();
                        // Replaces the image built from device data on load.
                        thumb.Content = new Image() { Source = thumbImage };
                    }
                }
            }
        }
    }
}
