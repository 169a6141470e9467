using System;
using System.IO;

namespace client
{
    /// <summary>
    /// Where the program keeps its files: all in the base directory, pictures in the folders below.
    /// </summary>
    public class SourcePaths
    {
        /// <summary>
        /// Relative to BaseDirectory, in the form of ProductList's LocalPicturePath.
        /// </summary>
        public const string PICTURE_DIR = @"\Pictures\Backgrounds\";
        public const string PRODUCT_PICTURE_DIR = @"\Pictures\Products\";

        public static SourcePaths Current { get; } = new SourcePaths();

        /// <summary>
        /// The program's folder, ending with its separator.
        /// </summary>
        public string BaseDirectory { get; }
        public string Products => BaseDirectory + "Products.json";
        public string Devices => BaseDirectory + "Devices.json";
        public string Pictures => BaseDirectory + "Pictures.json";

        private SourcePaths()
        {
            BaseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(BaseDirectory + PICTURE_DIR);
            Directory.CreateDirectory(BaseDirectory + PRODUCT_PICTURE_DIR);
        }
    }
}
