/*
 * Exercises the color-screen picture library and its helpers. Pictures added to or removed from
 * the shared library are checked through a newly built library, so each change must reach whatever
 * a new instance loads from. Paging shows only pictures of the current device type, in pages of
 * nine slots with unused slots null. Reset sizes the per-slot lists to the device's background
 * count. The last test round-trips a bitmap through the raw-byte converters.
 */
using client.Entities;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace client.Tests
{
    public class PicturesTests
    {
        /// <summary>
        /// Paths are relative to the base directory, which the tests prepend before touching files;
        /// the ID doubles as the name and the file stem.
        /// </summary>
        private static Picture NewPicture(long id, DeviceType type)
        {
            return new Picture
            {
                ID = id,
                Type = type,
                Name = id.ToString(),
                Path = SourcePaths.PICTURE_DIR + id + ".bmp",
                ThumbPath = SourcePaths.PICTURE_DIR + id + "_thumb.bmp"
            };
        }

        [Fact]
        public void LibraryKeepsAddedPicturesAndRemovesTheirFiles()
        {
            Picture picture = NewPicture(131, DeviceType.COLOR_SCREEN_ONE_POINT_THREE);
            string path = SourcePaths.Current.BaseDirectory + picture.Path;
            string thumbPath = SourcePaths.Current.BaseDirectory + picture.ThumbPath;
            File.WriteAllText(path, "bmp");
            File.WriteAllText(thumbPath, "thumb");

            SoltezaDeviceColorScreenPictures.Current.AddPicture(picture);
            // A fresh instance sees the picture, so AddPicture has stored the list where a new
            // instance reads it.
            Assert.Contains(new SoltezaDeviceColorScreenPictures().pictures, p => p.ID == 131 && p.Path == picture.Path);

            SoltezaDeviceColorScreenPictures.Current.RemovePicture(picture);
            Assert.DoesNotContain(new SoltezaDeviceColorScreenPictures().pictures, p => p.ID == 131);
            Assert.False(File.Exists(path));
            Assert.False(File.Exists(thumbPath));
        }

        [Fact]
        public void EmbeddedPictureIsNotRemoved()
        {
            Picture picture = NewPicture(132, DeviceType.COLOR_SCREEN_TWO);
            picture.IsEmbed = true;
            SoltezaDeviceColorScreenPictures.Current.AddPicture(picture);
            SoltezaDeviceColorScreenPictures.Current.RemovePicture(picture);
            Assert.Contains(new SoltezaDeviceColorScreenPictures().pictures, p => p.ID == 132);
        }

        [Fact]
        public void CurrPicturesPagesThroughTheCurrentType()
        {
            SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType = DeviceType.COLOR_SCREEN_TWO;
            SoltezaDeviceColorScreenPictures.Current.pictures = Enumerable.Range(0, 20).Select(i => NewPicture(i, DeviceType.COLOR_SCREEN_TWO))
                .Concat(Enumerable.Range(100, 5).Select(i => NewPicture(i, DeviceType.COLOR_SCREEN_ONE_POINT_THREE)))
                .ToList();

            CurrPictures currPictures = new CurrPictures();
            // Only the twenty COLOR_SCREEN_TWO pictures count: 20 over pages of nine gives 3 pages
            // (9, 9, 2), and the five of the other type are skipped.
            Assert.Equal(3, currPictures.TotalPage);
            Assert.Equal(Enumerable.Range(0, 9).Select(i => (long)i), currPictures.Pics.Select(p => p.ID));

            currPictures.SelectPage(3);
            Assert.Equal(new long[] { 18, 19 }, currPictures.Pics.Take(2).Select(p => p.ID));
            // The last page keeps all nine slots, holding IDs 18 and 19 and then seven nulls.
            Assert.All(currPictures.Pics.Skip(2), Assert.Null);

            SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType = DeviceType.COLOR_SCREEN_ONE_POINT_THREE;
            SoltezaDeviceColorScreenPictures.Current.pictures.RemoveAll(p => p.Type == DeviceType.COLOR_SCREEN_ONE_POINT_THREE);
            // With no pictures of the new type left, the last page after RefreshTotal has only
            // null slots.
            currPictures.RefreshTotal();
            currPictures.SelectPage(currPictures.TotalPage);
            Assert.All(currPictures.Pics, Assert.Null);
        }

        [Fact]
        public void ResetSizesTheSlotListsAndClearUpdateListKeepsTheLength()
        {
            SoltezaDeviceColorScreenPictures pictures = SoltezaDeviceColorScreenPictures.Current;
            SoltezaDeviceColorScreen.CurrentDevice.CurrentBackgroundTotal = 9;
            pictures.updateCount = 2;
            pictures.Reset();
            Assert.Equal(9, pictures.ThumbDataArray.Length);
            // All three slot lists take their length from CurrentBackgroundTotal, here 9, and
            // start with every slot null; Reset also zeroes updateCount.
            Assert.All(new[] { pictures.updateList, pictures.lastUpdateCompletedList }, list => Assert.Equal(new Picture[9], list));
            Assert.Equal(0, pictures.updateCount);

            pictures.updateList[4] = NewPicture(1, DeviceType.COLOR_SCREEN_TWO);
            // ClearUpdateList nulls the entries but keeps all nine slots.
            pictures.ClearUpdateList();
            Assert.Equal(new Picture[9], pictures.updateList);
        }

        [Fact]
        public void RawDataRoundTripsThroughABitmap()
        {
            Bitmap bitmap = new Bitmap(64, 64, PixelFormat.Format24bppRgb);
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 4, y * 4, (x + y) % 256));

            byte[] raw = ImageHelper.ImageToRawData(bitmap);
            // 64 × 64 pixels × 3 bytes gives 12288.
            Assert.Equal(12288, raw.Length);
            Bitmap back = ImageHelper.RawDataToBitmap(64, 64, PixelFormat.Format24bppRgb, raw);
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                    Assert.Equal(bitmap.GetPixel(x, y), back.GetPixel(x, y));
        }
    }
}
