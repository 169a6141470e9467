/*
 * Keeps a catalog of Product records. The catalog is loaded once, through the lazily created
 * Current instance, from a JSON file at SourcePaths.Current.Products. When that file is absent or
 * cannot be read, the built-in list is used instead and written out, so later runs load it from
 * disk. The loaded list lives in a static field, so FindByPid, Save and Update all act on the same
 * list. Update merges a new list over the loaded one before writing the result back to the file.
 */
using client.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace client
{
    public class ProductList
    {
        #region Singleton
        /// <summary>
        /// Null until Current is first read, so the constructor and its file access run on first
        /// use rather than at startup.
        /// </summary>
        static ProductList _Current = null;

        public static ProductList Current
        {
            get
            {
                // Only the first read through this property builds an instance, and later reads
                // return that same object, so the file is loaded once this way.
                if (_Current == null)
                {
                    _Current = new ProductList();
                }

                return _Current;
            }
        }
        #endregion

        #region Static
        /// <summary>
        /// Built-in fallback catalog, used when the products file is missing or fails to load.
        /// Lookups go by ProductID only, and each entry here has its own ProductID even where Model
        /// values repeat.
        /// </summary>
        static List<Product> initialProductList = new List<Product>()
        {
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x3926,
                SerialNumber = "Test",
                Model = "CYLON",
                ManufactureYear = "2017",
                Power = "1-218",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/cylon-218w-color-screen-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511750758570_cylon.png",
                LocalPicturePath = @"\Pictures\Products\cylon.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x3927,
                SerialNumber = "Test",
                Model = "CYLON",
                ManufactureYear = "2017",
                Power = "1-218",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/cylon-218w-color-screen-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511750758570_cylon.png",
                LocalPicturePath = @"\Pictures\Products\cylon.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x3928,
                SerialNumber = "Test",
                Model = "Ranker",
                ManufactureYear = "2017",
                Power = "1-218",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/ranker-218w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\ranker.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x3929,
                SerialNumber = "Test",
                Model = "CHARON MINI",
                ManufactureYear = "2018",
                Power = "1-225",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/charon-mini-225w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\charon_mini.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x392A,
                SerialNumber = "Test",
                Model = "CHARON MINI",
                ManufactureYear = "2018",
                Power = "1-225",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/charon-mini-225w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\charon_mini.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x392B,
                SerialNumber = "Test",
                Model = "CHARON MINI",
                ManufactureYear = "2018",
                Power = "1-225",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/charon-mini-225w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\charon_mini.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x392C,
                SerialNumber = "Test",
                Model = "NaBoo",
                ManufactureYear = "2018",
                Power = "1-225",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/charon-mini-225w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\charon_mini_2.4.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x392D,
                SerialNumber = "Test",
                Model = "NaBoo",
                ManufactureYear = "2018",
                Power = "1-225",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/charon-mini-225w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\charon_mini_2.4.png",
                RomVersion = 0,
                RomUrl = "testrom"
            },
            new Product()
            {
                VendorID = 0x0793,
                ProductID = 0x392E,
                SerialNumber = "Test",
                Model = "CHARON MINI",
                ManufactureYear = "2018",
                Power = "1-225",
                Resistance = "0.1-3.0",
                Voltage = "6.0-8.4",
                WebUrl = "http://vendor.example/charon-mini-225w-upgradeable-tc-mod/index.html",
                PictureUrl = "http://203.0.113.10/images/1511751151761_ranker.png",
                LocalPicturePath = @"\Pictures\Products\charon_mini.png",
                RomVersion = 0,
                RomUrl = "testrom"
            }
        };

        /// <summary>
        /// Shared static slot for a selected product; nothing in this class reads or writes it.
        /// </summary>
        public static Product CurrentProduct;
        #endregion

        /// <summary>
        /// Returns the live list itself, not a copy, so changes made through it are written by a
        /// later Save.
        /// </summary>
        public List<Product> List
        {
            get
            {
                return productList;
            }
        }

        public ProductList()
        {
            var exists = File.Exists(SourcePaths.Current.Products);
            // Becomes false only when the file exists but reading it throws; a missing file is
            // tracked by exists instead.
            var initFromFile = true;
            if (exists)
            {
                try
                {
                    productList = JsonFileUtil.ReadFromFile<List<Product>>(SourcePaths.Current.Products);
                }
                catch (Exception)
                {
                    initFromFile = false;
                }
            }

            // Both the missing-file case and the failed-read case fall back to the built-in list
            // and overwrite the file with it, so an unreadable file is replaced rather than tried
            // again on the next start.
            if (!exists || !initFromFile)
            {
                // The static list object itself is used, not a copy, so edits made through List
                // also change initialProductList until Update swaps the reference.
                productList = initialProductList;
                JsonFileUtil.SaveToFile(initialProductList, SourcePaths.Current.Products);
            }
        }

        /// <summary>
        /// Returns the first entry whose ProductID equals pid, or null when none matches; VendorID
        /// and Model are not checked.
        /// </summary>
        public Product FindByPid(int pid)
        {
            return productList.FirstOrDefault(P => P.ProductID == pid);
        }

        /// <summary>
        /// Static, so it is shared by every ProductList instance, and each constructor run
        /// reassigns it.
        /// </summary>
        static List<Product> productList;

        /// <summary>
        /// Writes the current list, including any changes made through List, over the products
        /// file.
        /// </summary>
        public void Save()
        {
            JsonFileUtil.SaveToFile(productList, SourcePaths.Current.Products);
        }

        public void Update(List<Product> newList)
        {
            // Collects the old entries whose ProductID appears nowhere in newList; an entry
            // present in both lists is taken from newList, so the new data wins.
            var oldProductList = productList.Where(old => newList.All(n => n.ProductID != old.ProductID)).ToList();
            // Appends the kept old entries after the new ones, which mutates the caller's list.
            // Example: old IDs 0x3926 and 0x3927 with new IDs 0x3927 and 0x3930 give 0x3927 (the
            // new version), 0x3930, then 0x3926.
            newList.AddRange(oldProductList);

            // The caller's list object becomes the stored list, so any later changes the caller
            // makes to it show up here too.
            productList = newList;
            JsonFileUtil.SaveToFile(productList, SourcePaths.Current.Products);
        }
    }
}
