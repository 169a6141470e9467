/*
 * Shows a 64x64 thumbnail inside the control and re-raises the control's own click handler as the
 * public Click event. On load, raw 24-bit RGB bytes are taken from a shared array at position
 * Index, converted to a BitmapImage, kept and shown. Setting Pic instead loads an image file built
 * from the base directory plus the picture's thumb path. SetToRawImage clears Pic and shows the
 * kept raw image again.
 */
using client.Entities;
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace client
{
    /// <summary>
    /// BackgroundSelectButtonControl.xaml 的交互逻辑
    /// </summary>
    public partial class BackgroundSelectButtonControl : UserControl
    {

        /// <summary>
        /// Index picks the entry read from the shared thumbnail array on load, so it must be set
        /// before Loaded fires; it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), 
            typeof(BackgroundSelectButtonControl), new PropertyMetadata(0));

        public int Index { get { return (int)GetValue(IndexProperty); } set { SetValue(IndexProperty, value); } }

        public static readonly DependencyProperty PicProperty = DependencyProperty.Register("Pic", typeof(Picture),
            typeof(BackgroundSelectButtonControl), new PropertyMetadata(new PropertyChangedCallback(OnPicPropertyChanged)));
        public Picture Pic { get { return (Picture)GetValue(PicProperty); } set {  SetValue(PicProperty, value); } }
        /// <summary>
        /// A null new value leaves the current image on screen, which is why SetToRawImage assigns
        /// the source itself after clearing Pic.
        /// </summary>
        private static void OnPicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            
            BackgroundSelectButtonControl control = d as BackgroundSelectButtonControl;
            Picture pic = e.NewValue as Picture;
            if (pic != null)
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The thumb path is appended to the base directory as a plain string, so any
                // needed separator must already be part of one of them.
                bitmapImage.UriSource = new Uri(SourcePaths.Current.BaseDirectory + pic.ThumbPath, UriKind.RelativeOrAbsolute);
                bitmapImage.EndInit();

                control.Image_Thumb.Source = bitmapImage;
            }
        }

        public event RoutedEventHandler Click;
        /// <summary>
        /// Stays null if no thumbnail bytes were found on load; SetToRawImage would then show no
        /// image.
        /// </summary>
        private BitmapImage rawBitmapImage;
        public BackgroundSelectButtonControl()
        {
            InitializeComponent();
            Loaded += BackgroundSelectButtonControl_Loaded;
        }

        private void BackgroundSelectButtonControl_Loaded(object sender, RoutedEventArgs e)
        {
            byte[] thumbData = SoltezaDeviceColorScreenPictures.Current.ThumbDataArray[Index];
            // When there are no bytes at Index, the image source is left unchanged.
            if (thumbData != null)
            {
                // The size is fixed at 64x64 at 3 bytes per pixel, so the data is read as 64*64*3
                // = 12288 bytes.
                System.Drawing.Bitmap bitmap = ImageHelper.RawDataToBitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format24bppRgb, thumbData);
                rawBitmapImage = ImageHelper.BitmapToBitmapImage(bitmap);
                Image_Thumb.Source = rawBitmapImage;
            }
        }

        public void SetToRawImage()
        {
            this.Pic = null;
            Image_Thumb.Source = this.rawBitmapImage;
          
        }

        /// <summary>
        /// Handlers receive this control as the sender, not the sender of the original click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if(Click != null)
            {
                Click(this, e);
            }
        }
    }
}
