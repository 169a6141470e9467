/*
 * Stores objects as JSON encrypted by EncryptUtil, and reads them back by decrypting and
 * deserializing; ReadFromFile reverses SaveToFile.
 */
using Newtonsoft.Json;
using System.IO;
using System.Windows;

namespace client
{
    public class JsonFileUtil
    {
        public static void SaveToFile(object value, string path)
        {
            var encryptedByteArray = EncryptUtil.EncryptJSONStringToBytes(JsonConvert.SerializeObject(value));
            File.WriteAllBytes(path, encryptedByteArray);
        }

        public static T ReadFromFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(EncryptUtil.DecryptJSONStringFromBytes(File.ReadAllBytes(path)));
        }
    }
}
