/*
 * Checks the JSON-backed stores and the token helper. ProductList and DeviceList load from their
 * files under the base directory and write changes back, so each test rebuilds a list to see what
 * was saved. A missing or unreadable file leads to the seeded products or an empty device list.
 * Saved files are encrypted, and the HTTP token mixes plain and key-shifted bytes of a timestamped
 * string.
 */
using client.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Xunit;

namespace client.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// Deleting the file makes the constructor fall back to its nine seeded products and write
        /// them out.
        /// </summary>
        private static ProductList FreshProductList()
        {
            File.Delete(SourcePaths.Current.Products);
            return new ProductList();
        }

        [Fact]
        public void ProductListIsSeededAndReadBackFromItsFile()
        {
            ProductList products = FreshProductList();
            Assert.Equal(9, products.List.Count);
            Assert.Equal("Ranker", products.FindByPid(0x3928).Model);
            Assert.Null(products.FindByPid(0x1234));

            Assert.Equal(9, JsonFileUtil.ReadFromFile<List<Product>>(SourcePaths.Current.Products).Count);
            JsonFileUtil.SaveToFile(new List<Product> { new Product { ProductID = 0x3931, Model = "FromFile" } }, SourcePaths.Current.Products);
            Assert.Equal("FromFile", new ProductList().FindByPid(0x3931).Model);

            // Text that does not decrypt is replaced: the list falls back to the seed, and the
            // file holds nine entries again.
            File.WriteAllText(SourcePaths.Current.Products, "not encrypted json");
            Assert.Equal(9, new ProductList().List.Count);
            Assert.Equal(9, JsonFileUtil.ReadFromFile<List<Product>>(SourcePaths.Current.Products).Count);
        }

        [Fact]
        public void ProductListUpdateLetsNewEntriesWinAndAppendsTheRest()
        {
            ProductList products = FreshProductList();
            products.Update(new List<Product>
            {
                new Product { ProductID = 0x3927, Model = "New" },
                new Product { ProductID = 0x3930, Model = "Added" }
            });

            // Update puts the given products first in their order, then the old ones not replaced
            // in their old order. Here 0x3927 moves to the front with the new model and 0x3930 is
            // added, giving ten.
            List<int> expected = new List<int> { 0x3927, 0x3930, 0x3926, 0x3928, 0x3929, 0x392A, 0x392B, 0x392C, 0x392D, 0x392E };
            Assert.Equal(expected, products.List.Select(p => p.ProductID));
            ProductList reread = new ProductList();
            Assert.Equal(expected, reread.List.Select(p => p.ProductID));
            Assert.Equal("New", reread.FindByPid(0x3927).Model);
        }

        [Fact]
        public void DeviceListKeepsDevicesInItsFile()
        {
            File.Delete(SourcePaths.Current.Devices);
            new DeviceList().AddDevice(new Device { UID = "UID-1", ProductID = 0x3929, Version = 0x010203 });
            Assert.Equal(0x010203, new DeviceList().FindByUID("UID-1").Version);

            File.WriteAllText(SourcePaths.Current.Devices, "garbage");
            Assert.Null(new DeviceList().FindByUID("UID-1"));
            // An unreadable file reads as an empty list rather than null.
            Assert.Empty(JsonFileUtil.ReadFromFile<List<Device>>(SourcePaths.Current.Devices));
        }

        [Fact]
        public void JsonFileIsEncryptedAndReadsBack()
        {
            string path = SourcePaths.Current.BaseDirectory + "json-test.dat";
            Device device = new Device { UID = "ABC", Model = "CYLON", ConnectTimes = 3 };
            JsonFileUtil.SaveToFile(device, path);

            // The stored bytes differ from plain UTF-8 JSON, yet they read back to the same
            // object.
            Assert.NotEqual(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(device)), File.ReadAllBytes(path));
            Device read = JsonFileUtil.ReadFromFile<Device>(path);
            Assert.Equal(JsonConvert.SerializeObject(device), JsonConvert.SerializeObject(read));

            string json = JsonConvert.SerializeObject(device);
            Assert.Equal(json, EncryptUtil.DecryptJSONString(EncryptUtil.EncryptJSONString(json)));
        }

        [Fact]
        public void HttpTokenCrossesPlainAndKeyedBytes()
        {
            string token = EncryptUtil.GetHttpToken();
            Assert.Matches("^[0-9A-F]{64}$", token);
            // 64 hex digits make 32 bytes in four blocks of eight: the first four bytes of each
            // block are keyed and the last four are plain.
            byte[] bytes = Enumerable.Range(0, 32).Select(i => Convert.ToByte(token.Substring(i * 2, 2), 16)).ToArray();
            byte[] plain = Enumerable.Range(0, 4).SelectMany(i => bytes.Skip(i * 8 + 4).Take(4)).ToArray();
            byte[] keyed = Enumerable.Range(0, 4).SelectMany(i => bytes.Skip(i * 8).Take(4)).ToArray();

            string text = Encoding.UTF8.GetString(plain);
            // The 16 plain bytes are three capital letters followed by a 13-digit millisecond
            // count from the last minute.
            Assert.Matches("^[A-Z]{3}[0-9]{13}$", text);
            double now = (DateTime.Now - DateTime.Parse("1970-1-1")).TotalMilliseconds;
            Assert.InRange(long.Parse(text.Substring(3)), now - 60000, now);
            byte[] key = Encoding.UTF8.GetBytes("YOUR_HTTP_KEY");
            // Each keyed byte is its plain byte plus the key byte at the same index, cycling
            // through the key and wrapping at 256.
            Assert.Equal(plain.Select((b, i) => (byte)(b + key[i % key.Length])), keyed);
        }
    }
}
