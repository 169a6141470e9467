using client.Entities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace client
{
    /// <summary>
    /// The picture library, and the per-slot state that the background and screen-saver controls
    /// share for the current device.
    /// </summary>
    public class SoltezaDeviceColorScreenPictures
    {
        private static SoltezaDeviceColorScreenPictures _Current = null;

        public static SoltezaDeviceColorScreenPictures Current
        {
            get
            {
                if (_Current == null)
                {
                    _Current = new SoltezaDeviceColorScreenPictures();
                }
                return _Current;
            }
        }

        /// <summary>
        /// The library, of both device types.
        /// </summary>
        public List<Picture> pictures;

        /// <summary>
        /// The device's thumbnails, entry i - 1 for slot i.
        /// </summary>
        public byte[][] ThumbDataArray;
        /// <summary>
        /// The pending choice per slot, null where the slot stays as it is.
        /// </summary>
        public List<Picture> updateList;
        /// <summary>
        /// The last picture uploaded per slot.
        /// </summary>
        public List<Picture> lastUpdateCompletedList;
        public int updateCount;
        public bool updateResult;
        public byte screenSaverMode;
        public byte backgroundOrder;
        /// <summary>
        /// The slot whose picture the selector window chooses.
        /// </summary>
        public int CurrIndex;

        public SoltezaDeviceColorScreenPictures()
        {
            bool sourceFileExist = File.Exists(SourcePaths.Current.Pictures);
            bool jsonFormatValid = true;

            if (sourceFileExist)
            {
                try
                {
                    pictures = JsonFileUtil.ReadFromFile<List<Picture>>(SourcePaths.Current.Pictures);
                }
                catch (System.Exception)
                {
                    jsonFormatValid = false;
                }
            }

            if (!sourceFileExist || !jsonFormatValid)
            {
                pictures = new List<Picture>();
                Save();
            }
            Reset();
        }

        /// <summary>
        /// Empties the per-slot state, sized to the current device's background total.
        /// </summary>
        public void Reset()
        {
            int total = SoltezaDeviceColorScreen.CurrentDevice.CurrentBackgroundTotal;
            ThumbDataArray = new byte[total][];
            updateList = Enumerable.Repeat<Picture>(null, total).ToList();
            lastUpdateCompletedList = Enumerable.Repeat<Picture>(null, total).ToList();
            updateCount = 0;
            updateResult = false;
            screenSaverMode = 0;
            backgroundOrder = 0;
            CurrIndex = 0;
        }

        public void ClearUpdateList()
        {
            for (int i = 0; i < updateList.Count; i++)
            {
                updateList[i] = null;
            }
        }

        public void AddPicture(Picture picture)
        {
            pictures.Add(picture);
            Save();
        }

        /// <summary>
        /// Takes a picture of the user's out of the library and deletes its files; embedded
        /// pictures stay.
        /// </summary>
        public void RemovePicture(Picture picture)
        {
            if (picture.IsEmbed)
            {
                return;
            }
            pictures.Remove(picture);
            File.Delete(SourcePaths.Current.BaseDirectory + picture.Path);
            File.Delete(SourcePaths.Current.BaseDirectory + picture.ThumbPath);
            Save();
        }

        public void Save()
        {
            JsonFileUtil.SaveToFile(pictures, SourcePaths.Current.Pictures);
        }
    }
}
