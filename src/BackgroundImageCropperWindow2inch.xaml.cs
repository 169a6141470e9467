/*
 * Lets the user frame a chosen picture inside a fixed 240 by 320 canvas, then saves that framing
 * as a picture plus a 64 by 64 thumbnail. The constructor loads the file, records its aspect
 * ratio, fits it to the canvas and sizes the zoom slider. The slider handler rescales the image
 * about its centre and computes the pan limits minLeft and minTop, which the mouse handlers use to
 * clamp dragging. Confirm renders the canvas itself, so whatever is visible inside it is what gets
 * saved, then registers the picture and closes.
 */
using client.Entities;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;

namespace client
{
    /// <summary>
    /// BackgroundImageCropperWindow2inch.xaml 的交互逻辑
    /// </summary>
    public partial class BackgroundImageCropperWindow2inch : Window
    {
        /// <summary>
        /// Canvas size in device-independent units. Because rendering uses 96 dpi, these are also
        /// the saved picture's pixel size.
        /// </summary>
        private static int WIDTH = 240;
        private static int HEIGHT = 320;
        /// <summary>
        /// The thumbnail is square, so the 3:4 crop is squashed to fit it.
        /// </summary>
        private static int THUMB_WIDTH = 64;
        private static int THUMB_HEIGHT = 64;

        public BackgroundImageCropperWindow2inch(string fileName)
        {
            InitializeComponent();
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(fileName, UriKind.Absolute);
            bitmapImage.EndInit();
            int imgWidth = bitmapImage.PixelWidth;
            int imgHeight = bitmapImage.PixelHeight;
            // Width over height, e.g. 1000x800 gives 1.25. It must be set before InitialImage,
            // which reads it.
            this.sourceScale = (double)imgWidth / imgHeight;
            this.InitialImage();
            double max;
            if (this.sourceScale >= 1)
            {
                // This is integer division, so the zoom ceiling is a whole number: a
                // 1000-pixel-wide landscape image gives 1000 / 240 = 4.
                max = imgWidth / WIDTH;
            }
            else
            {
                max = imgHeight / HEIGHT;
            }
            // A picture smaller than the canvas gives 0; the ceiling stays at the slider's minimum.
            max = Math.Max(max, 1);
            this.Slider_Zoom.Maximum = max;
            // Splits max - 1 into ten steps, e.g. (4 - 1) / 10 = 0.3. When the ceiling is 1 this
            // is 0.
            this.Slider_Zoom.SmallChange = (max - 1) / 10;
            this.Image_Source.Source = bitmapImage;
        }

        private void Button_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // The file time serves both as the picture's ID and as the base of its two file names.
            long time = DateTime.Now.ToFileTime();
            string name = time.ToString();
            Picture picture = new Picture()
            {
                ID = time,
                Type = DeviceType.COLOR_SCREEN_TWO,
                Name = name,
                Path = string.Format("{0}{1}.bmp", SourcePaths.PICTURE_DIR, name),
                ThumbPath = string.Format("{0}{1}_thumb.bmp", SourcePaths.PICTURE_DIR, name),
                IsEmbed = false
            };
            string filePath = SourcePaths.Current.BaseDirectory + picture.Path;
            string thumbPath = SourcePaths.Current.BaseDirectory + picture.ThumbPath;
            // 流程：
            // 创建原尺寸的RenderTargetBitmap
            RenderTargetBitmap big = new RenderTargetBitmap(WIDTH, HEIGHT, 96d, 96d, PixelFormats.Default);
            // 渲染canvas到原尺寸bitmap
            big.Render(this.Canvas_Container);
            // 原尺寸bitmap编码
            using (MemoryStream bigMs = new MemoryStream())
            {
                // The canvas is drawn at 96 dpi so one unit equals one pixel. The BMP round trip
                // through a memory stream moves the render into System.Drawing, where cloning to
                // 24 bits per pixel drops the alpha channel before saving.
                BmpBitmapEncoder bitmapEncoder = new BmpBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(big));
                bitmapEncoder.Save(bigMs);
                // 写原尺寸文件
                bigMs.Position = 0;
                using (System.Drawing.Bitmap bit = new System.Drawing.Bitmap(bigMs))
                {
                    System.Drawing.Rectangle wholeRectangle = new System.Drawing.Rectangle(0, 0, WIDTH, HEIGHT);
                    using (System.Drawing.Bitmap clone = bit.Clone(wholeRectangle, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        clone.Save(filePath);
                    }
                }
            }
            // 将保存的图片设为图片源
            BitmapImage savedImage = new BitmapImage();
            savedImage.BeginInit();
            savedImage.UriSource = new Uri(filePath, UriKind.Absolute);
            savedImage.EndInit();
            // The cropped file replaces the source, so the thumbnail is drawn from exactly the
            // saved framing rather than from the original picture.
            this.Image_Source.Source = savedImage;
            // 设置缩略图尺寸并渲染canvas到缩略图尺寸bitmap
            Size thumbSize = new Size(THUMB_WIDTH, THUMB_HEIGHT);
            // Resets the position and stretches the image over a 64x64 area so the whole 240x320
            // crop lands in the thumbnail render.
            Image_Source.SetValue(Canvas.LeftProperty, 0.0);
            Image_Source.SetValue(Canvas.TopProperty, 0.0);
            this.Image_Source.Width = THUMB_WIDTH;
            this.Image_Source.Height = THUMB_HEIGHT;
            this.Image_Source.Stretch = Stretch.Fill;
            // 必须执行该行，否则将报错：Source parameter must be valid and nonNULL，并且会造成保存的缩略图底部缺少30个像素而导致缩略图白屏
            this.Canvas_Container.Measure(thumbSize);
            this.Canvas_Container.Arrange(new Rect(thumbSize));
            RenderTargetBitmap thumbBitmap = new RenderTargetBitmap((int)thumbSize.Width, (int)thumbSize.Height, 96d, 96d, PixelFormats.Default);
            thumbBitmap.Render(this.Canvas_Container);
            using (MemoryStream thumbMs = new MemoryStream())
            {
                BmpBitmapEncoder thumbEncoder = new BmpBitmapEncoder();
                thumbEncoder.Frames.Add(BitmapFrame.Create(thumbBitmap));
                thumbEncoder.Save(thumbMs);
                // 写缩略图文件
                thumbMs.Position = 0;
                using (System.Drawing.Bitmap thumbBit = new System.Drawing.Bitmap(thumbMs))
                {
                    System.Drawing.Rectangle thumbRectangle = new System.Drawing.Rectangle(0, 0, THUMB_WIDTH, THUMB_HEIGHT);
                    using (System.Drawing.Bitmap thumbClone = thumbBit.Clone(thumbRectangle, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        thumbClone.Save(thumbPath);
                    }
                }
            }
            // The picture is registered only after both files are written. The window then closes
            // without restoring the canvas layout.
            SoltezaDeviceColorScreenPictures.Current.AddPicture(picture);
            this.Close();
        }

        // 窗口加载时 设置源图片 初始为适应大小
        private void InitialImage()
        {
            // Fits the image by letting its longer relative side fill the canvas and centring the
            // other. A 1000x800 image (1.25) becomes 240x192 with top (320 - 192) / 2 = 64; a
            // 600x1200 image (0.5) becomes 160x320 with left 40.
            if (this.sourceScale >= 1)
            {
                this.Image_Source.Width = WIDTH;
                this.Image_Source.Height = WIDTH / this.sourceScale;
                double top = (HEIGHT - this.Image_Source.Height) / 2;
                Canvas.SetLeft(this.Image_Source, 0);
                Canvas.SetTop(this.Image_Source, top);
            }
            else
            {
                this.Image_Source.Height = HEIGHT;
                this.Image_Source.Width = HEIGHT * this.sourceScale;
                double left = (WIDTH - this.Image_Source.Width) / 2;
                Canvas.SetLeft(Image_Source, left);
                Canvas.SetTop(this.Image_Source, 0);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // 根据滑块Value设置图片大小
        private void Slider_Zoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // At the minimum value the image returns to the fitted layout. minLeft and minTop keep
            // their last values, but dragging is disabled there.
            if (this.Slider_Zoom.Value != this.Slider_Zoom.Minimum)
            {
                double oldWidth = this.Image_Source.Width;
                double oldHeight = this.Image_Source.Height;
                double width;
                double height;
                if (sourceScale >= 1)
                {
                    width = WIDTH * e.NewValue;
                    height = width / this.sourceScale;
                }
                else
                {
                    height = HEIGHT * e.NewValue;
                    width = height * this.sourceScale;
                }
                double left = Canvas.GetLeft(this.Image_Source);
                double top = Canvas.GetTop(this.Image_Source);
                // Keeps the centre fixed. At value 2 a 1.25 image grows to 480x384, so from the
                // fitted 240x192 at (0, 64), newLeft = (240 - 480) / 2 + 0 = -120 and newTop =
                // (192 - 384) / 2 + 64 = -32.
                double newLeft = (oldWidth - width) / 2 + left;
                double newTop = (oldHeight - height) / 2 + top; // 由图片中心点进行缩放 求新的Left Top 坐标
                this.minLeft = WIDTH - width; // 横向：宽尺寸差
                this.minTop = HEIGHT - height; // 纵向：高尺寸差
                // A negative difference is how far the image may slide left or up before exposing
                // the canvas edge, e.g. 240 - 480 = -240. A positive one means the image is
                // smaller than the canvas on that axis, and halving it gives the centring offset,
                // e.g. height 288 gives (320 - 288) / 2 = 16.
                this.minLeft = this.minLeft > 0 ? this.minLeft / 2 : this.minLeft; // 正值 除以2
                this.minTop = this.minTop > 0 ? this.minTop / 2 : this.minTop;
                // 下面是一些边界条件
                newLeft = newLeft > 0 ? 0 : newLeft; // 左边界
                newLeft = newLeft < this.minLeft ? this.minLeft : newLeft; // 右边界
                newTop = newTop > 0 ? 0 : newTop; // 上边界
                newTop = newTop < this.minTop ? this.minTop : newTop; // 下边界
                this.Image_Source.Width = width;
                this.Image_Source.Height = height;
                Canvas.SetLeft(this.Image_Source, newLeft);
                Canvas.SetTop(this.Image_Source, newTop);
            }
            else
            {
                this.InitialImage();
            }
        }

        /// <summary>
        /// captured is true between button down and up, and source is the dragged element. canvasX
        /// and canvasY hold the last mouse position in canvas coordinates, and imageX and imageY
        /// hold the image's current offset.
        /// </summary>
        private bool captured;
        private UIElement source;
        private double sourceScale; // 源图片宽高比
        /// <summary>
        /// These are the lowest allowed Left and Top offsets, set only by the zoom handler and read
        /// by the drag clamp.
        /// </summary>
        private double minLeft;
        private double minTop;
        private double canvasX;
        private double canvasY;
        private double imageX;
        private double imageY;

        private void Image_Source_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts only when zoomed in. Capturing the mouse keeps move and up events
            // coming to the image even after the pointer leaves it.
            if (this.Slider_Zoom.Value != this.Slider_Zoom.Minimum)
            {
                this.source = sender as UIElement;
                Mouse.Capture(this.source);
                this.captured = true;
                this.canvasX = e.GetPosition(this.Canvas_Container).X;
                this.canvasY = e.GetPosition(this.Canvas_Container).Y;
                this.imageX = Canvas.GetLeft(this.source);
                this.imageY = Canvas.GetTop(this.source);
            }
        }

        private void Image_Source_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            this.captured = false;
        }

        private void Image_Source_MouseMove(object sender, MouseEventArgs e) // 图片拖拽
        {
            if (captured)
            {
                double newX = e.GetPosition(Canvas_Container).X;
                double newY = e.GetPosition(Canvas_Container).Y;
                // Moves by the delta since the previous event, then clamps to [minLeft, 0] and
                // [minTop, 0] exactly as zooming does. The stored position is then updated so each
                // event adds only its own movement.
                imageX += newX - canvasX;
                imageX = imageX > 0 ? 0 : imageX;
                imageX = imageX < minLeft ? minLeft : imageX; // 左右边界
                imageY += newY - canvasY;
                imageY = imageY > 0 ? 0 : imageY;
                imageY = imageY < minTop ? minTop : imageY; // 上下边界
                canvasX = newX;
                canvasY = newY;
                Canvas.SetLeft(source, imageX);
                Canvas.SetTop(source, imageY);
            }
        }
    }
}
