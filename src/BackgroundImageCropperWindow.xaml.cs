/*
 * Lets the user pan and zoom a picture inside a 240-unit square canvas. It then saves what the
 * square shows as a 240x240 bitmap and a 64x64 thumbnail, and hands a new Picture entry to the
 * shared picture list. The constructor loads the file, records its aspect ratio and fits it with
 * InitialImage. The zoom slider resizes the image around its centre and computes minLeft and
 * minTop, which the mouse handlers later use to clamp dragging. Dragging is refused at minimum
 * zoom, so a zoom change always sets those bounds before a drag reads them. Confirm renders the
 * full-size file before it shrinks the image for the thumbnail.
 */
using client.Entities;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace client
{
    /// <summary>
    /// 背景图片裁剪弹窗
    /// </summary>
    public partial class BackgroundImageCropperWindow : Window
    {
        /// <summary>
        /// Side of the square crop canvas, also the pixel size of the saved bitmap at 96 dpi.
        /// </summary>
        private static int LENGTH = 240;
        /// <summary>
        /// Side of the thumbnail; thumbnail geometry is the crop geometry multiplied by 64 / 240.
        /// </summary>
        private static int THUMB_LENGTH = 64;
        /// <summary>
        /// Set between a left press on the image and its release; MouseMove pans only while this is
        /// true.
        /// </summary>
        private bool captured;
        private UIElement source;
        /// <summary>
        /// Width divided by height of the loaded bitmap; a value of 1 or more takes the landscape
        /// branches, so a square picture is handled as landscape.
        /// </summary>
        private double sourceScale;
        /// <summary>
        /// Lowest allowed Canvas.Left and Canvas.Top, set only by the zoom handler: negative when
        /// the image overhangs the frame on that axis, or half the gap when it is smaller, which
        /// centres it.
        /// </summary>
        private double minLeft;
        private double minTop;
        /// <summary>
        /// Pointer position in canvas coordinates at the last press or move, so each move applies
        /// only the distance travelled since then.
        /// </summary>
        private double canvasX;
        private double canvasY;
        /// <summary>
        /// Image offset tracked during a drag, clamped before it is written back to the canvas.
        /// </summary>
        private double imageX;
        private double imageY;
        /// <summary>
        /// 图片绑定
        /// </summary>
        /// <param name="fileName">文件名</param>
        public BackgroundImageCropperWindow(string fileName)
        {
            InitializeComponent();
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(fileName, UriKind.Absolute);
            bitmapImage.EndInit();
            int width = bitmapImage.PixelWidth;
            int height = bitmapImage.PixelHeight;
            // A 960x480 picture gives 2 and a 480x960 picture gives 0.5.
            sourceScale = width * 1.0 / height;
            InitialImage();
            // Zoom at which the longer side is shown at its own pixel count; a 960x480 picture
            // gives 960 / 240 = 4. A longer side under 240 stays at the slider's minimum of 1.
            double maximum = Math.Max(1, width >= height ? width * 1.0 / LENGTH : height * 1.0 / LENGTH);
            Slider_Zoom.Maximum = maximum;
            // Ten small steps span the zoom range; when the maximum is 1 the step is 0.
            Slider_Zoom.SmallChange = (maximum - 1) / 10;
            Image_Source.Source = bitmapImage;
        }
        /// <summary>
        /// 图片保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // The current file time is the ID and also the stem of both file names.
            long id = DateTime.Now.ToFileTime();
            string name = id.ToString();
            Picture picture = new Picture()
            {
                ID = id,
                Type = DeviceType.COLOR_SCREEN_ONE_POINT_THREE,
                Name = name,
                Path = string.Format("{0}{1}.bmp", SourcePaths.PICTURE_DIR, name),
                ThumbPath = string.Format("{0}{1}_thumb.bmp", SourcePaths.PICTURE_DIR, name),
                IsEmbed = false
            };
            // Picture keeps paths relative to the base directory; the absolute forms are only used
            // to write the files.
            string path = SourcePaths.Current.BaseDirectory + picture.Path;
            string thumbPath = SourcePaths.Current.BaseDirectory + picture.ThumbPath;
            // 保存背景壁纸
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(LENGTH, LENGTH, 96, 96, PixelFormats.Default);
            // Captures the canvas with its current pan and zoom; anything outside the 240x240 area
            // is cut off.
            renderTargetBitmap.Render(Canvas_Container);
            // The WPF render is encoded to BMP in memory and reopened with System.Drawing, so it
            // can be copied to 24-bit RGB before saving.
            using (MemoryStream stream = new MemoryStream())
            {
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                encoder.Save(stream);
                // Rewind so the Bitmap constructor reads the encoded data from the start.
                stream.Position = 0;
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
                {
                    System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, LENGTH, LENGTH);
                    using (System.Drawing.Bitmap clone = bitmap.Clone(rectangle, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        clone.Save(path);
                    }
                }
            }
            // 显示最终图
            BitmapImage bitmapImage = new BitmapImage(new Uri(path, UriKind.Absolute));
            Image_Cropped.Source = bitmapImage;
            Image_Cropped.Visibility = Visibility.Visible;
            // 保存缩略图
            Size size = new Size(THUMB_LENGTH, THUMB_LENGTH);
            // Offset and size are scaled by 64 / 240 ≈ 0.267 so the thumbnail shows the same crop:
            // an image at left -120 with width 480 becomes left -32 with width 128.
            double ratio = THUMB_LENGTH * 1.0 / LENGTH;
            Canvas.SetLeft(Image_Source, Canvas.GetLeft(Image_Source) * ratio);
            Canvas.SetTop(Image_Source, Canvas.GetTop(Image_Source) * ratio);
            Image_Source.Width *= ratio;
            Image_Source.Height *= ratio;
            // Layout is redone at 64x64 so the render below sees the shrunken image, not the
            // layout from the last screen pass.
            Canvas_Container.Measure(size);
            Canvas_Container.Arrange(new Rect(size));
            RenderTargetBitmap renderTargetBitmapThumb = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Default);
            renderTargetBitmapThumb.Render(Canvas_Container);
            using (MemoryStream stream = new MemoryStream())
            {
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmapThumb));
                encoder.Save(stream);
                stream.Position = 0;
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
                {
                    System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, THUMB_LENGTH, THUMB_LENGTH);
                    using (System.Drawing.Bitmap clone = bitmap.Clone(rectangle, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        clone.Save(thumbPath);
                    }
                }
            }
            // 添加到共享组件
            SoltezaDeviceColorScreenPictures.Current.AddPicture(picture);
            Close();
        }
        /// <summary>
        /// 初始化缩放
        /// </summary>
        private void InitialImage()
        {
            // Fits the whole picture with its longer side at 240 and centres the shorter side:
            // ratio 2 (960x480) gives 240x120 at top 60, and ratio 0.5 gives 120x240 at left 60.
            double top;
            if (sourceScale >= 1)
            {
                Image_Source.Width = LENGTH;
                Image_Source.Height = LENGTH / sourceScale;
                top = (LENGTH - Image_Source.Height) / 2;
                Canvas.SetLeft(Image_Source, 0);
                Canvas.SetTop(Image_Source, top);
            }
            else
            {
                Image_Source.Height = LENGTH;
                Image_Source.Width = LENGTH * sourceScale;
                double left = (LENGTH - Image_Source.Width) / 2;
                Canvas.SetLeft(Image_Source, left);
                Canvas.SetTop(Image_Source, 0);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 放大缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_Zoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // At minimum zoom the fitted layout is restored instead of recomputed, which discards
            // any earlier pan.
            if (Slider_Zoom.Value == Slider_Zoom.Minimum)
            {
                InitialImage();
                return;
            }
            double originWidth = Image_Source.Width;
            double originHeight = Image_Source.Height;
            double toWidth;
            double toHeight;
            // The longer side becomes 240 times the slider value and the other side follows the
            // ratio.
            if (sourceScale >= 1)
            {
                toWidth = LENGTH * e.NewValue;
                toHeight = toWidth / sourceScale;
            }
            else
            {
                toHeight = LENGTH * e.NewValue;
                toWidth = toHeight * sourceScale;
            }
            double originLeft = Canvas.GetLeft(Image_Source);
            double originTop = Canvas.GetTop(Image_Source);
            // Shifting by half the size change keeps the image's centre in place before clamping.
            double left = (originWidth - toWidth) / 2 + originLeft;
            double top = (originHeight - toHeight) / 2 + originTop;
            // For a 960x480 picture going from the fitted 240x120 at (0, 60) to value 2: size
            // 480x240, left (240-480)/2+0 = -120, top (120-240)/2+60 = 0, minLeft -240, minTop 0.
            minLeft = LENGTH - toWidth;
            minTop = LENGTH - toHeight;
            // A positive gap means the image is smaller than the frame on that axis; halving it
            // gives the centred offset, and the clamps below force the offset there. For example,
            // height 180 gives minTop 30 and top 30.
            minLeft = minLeft > 0 ? minLeft / 2 : minLeft;
            minTop = minTop > 0 ? minTop / 2 : minTop;
            // Each offset stays between its minimum and 0, so an image larger than the frame
            // always covers it edge to edge.
            left = left > 0 ? 0 : left;
            left = left < minLeft ? minLeft : left;
            top = top > 0 ? 0 : top;
            top = top < minTop ? minTop : top;
            Image_Source.Width = toWidth;
            Image_Source.Height = toHeight;
            Canvas.SetLeft(Image_Source, left);
            Canvas.SetTop(Image_Source, top);
        }
        /// <summary>
        /// 按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Source_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // No panning at minimum zoom, which also guarantees minLeft and minTop were set before
            // a drag reads them.
            if (Slider_Zoom.Value == Slider_Zoom.Minimum)
            {
                return;
            }
            source = sender as UIElement;
            // Capture keeps move and release events coming to the image even after the pointer
            // leaves it.
            Mouse.Capture(source);
            captured = true;
            canvasX = e.GetPosition(Canvas_Container).X;
            canvasY = e.GetPosition(Canvas_Container).Y;
            imageX = Canvas.GetLeft(source);
            imageY = Canvas.GetTop(source);
        }
        /// <summary>
        /// 松开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Source_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            captured = false;
        }
        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Source_MouseMove(object sender, MouseEventArgs e)
        {
            if (captured)
            {
                double x = e.GetPosition(Canvas_Container).X;
                double y = e.GetPosition(Canvas_Container).Y;
                // Same bounds as the zoom handler, applied to the accumulated offset after every
                // movement.
                imageX += x - canvasX;
                imageX = imageX > 0 ? 0 : imageX;
                imageX = imageX < minLeft ? minLeft : imageX;
                imageY += y - canvasY;
                imageY = imageY > 0 ? 0 : imageY;
                imageY = imageY < minTop ? minTop : imageY;
                // Store this position so the next move adds only the new distance.
                canvasX = x;
                canvasY = y;
                Canvas.SetLeft(source, imageX);
                Canvas.SetTop(source, imageY);
            }
        }
    }
}
