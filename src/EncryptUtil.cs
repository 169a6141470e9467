/*
 * Obscures JSON text and builds HTTP tokens by shifting bytes against a repeating key. Encrypt
 * adds each key byte to the matching data byte, wrapping modulo 256, and Decrypt subtracts it, so
 * the two are exact inverses for the same key. The JSON helpers encode text as UTF-8 before
 * shifting and map the resulting bytes to and from strings with ISO-8859-1. GetHttpToken joins
 * random letters with a millisecond timestamp, shifts the result with the HTTP key, and
 * interleaves it with the unshifted bytes into a hex string.
 */
namespace client
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public class EncryptUtil
    {
        private const string publicCode = "YOUR_PUBLIC_CODE";
        private const string httpKey = "YOUR_HTTP_KEY";

        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        /// <summary>
        /// ISO-8859-1 turns each encrypted byte into one char and back, so the string form keeps
        /// every byte of the file form.
        /// </summary>
        private static readonly Encoding latin1 = Encoding.GetEncoding(28591);

        #region 字串亂數

        private static string RandomString(int size)
        {
            StringBuilder builder = new StringBuilder();
            byte[] buffer = new byte[1];
            for (int i = 0; i < size; i++)
            {
                random.GetBytes(buffer);
                // Each random byte is reduced modulo 26 and offset from 65, giving an uppercase
                // letter from A to Z.
                char ch = Convert.ToChar(65 + buffer[0] % 26);
                builder.Append(ch);
            }
            return builder.ToString();
        }

        #endregion

        #region XOR加解密

        public static byte[] Encrypt(byte[] password, byte[] data)
        {
            int dataLength = data.Length;
            int passwordLength = password.Length;
            int passwordIndex = 0;
            byte[] enValue = new byte[dataLength];
            // Rounds the data length up to a multiple of the key length. For 5 data bytes and a
            // 3-byte key this gives 6, so the outer loop runs twice and its second pass stops at
            // index 5.
            int count = dataLength % passwordLength > 0 ? (dataLength / passwordLength + 1) * passwordLength : dataLength;

            for (int a = 0; a < count; a += passwordLength)
            {
                for (int i = 0; i < passwordLength; i++)
                {
                    int index = i + passwordIndex * passwordLength;
                    if (index >= dataLength)
                    {
                        break;
                    }
                    else
                    {
                        // The byte cast wraps the sum: data 250 plus key 10 stores 4, which
                        // Decrypt turns back into 250.
                        enValue[index] = (byte)(data[index] + password[i]);
                    }
                }
                passwordIndex++;
            }
            return enValue;
        }

        public static byte[] Decrypt(byte[] password, byte[] data)
        {
            int dataLength = data.Length;
            int passwordLength = password.Length;
            int passwordIndex = 0;
            byte[] deValue = new byte[dataLength];
            int count = dataLength % passwordLength > 0 ? (dataLength / passwordLength + 1) * passwordLength : dataLength;

            for (int j = 0; j < count; j += passwordLength)
            {
                for (int i = 0; i < passwordLength; i++)
                {
                    int index = i + passwordIndex * passwordLength;
                    if (index >= dataLength)
                    {
                        break;
                    }
                    else
                    {
                        deValue[index] = (byte)(data[index] - password[i]);
                    }
                }
                passwordIndex++;
            }
            return deValue;
        }
        #endregion

        #region JSON加解密

        public static byte[] EncryptJSONStringToBytes(string data)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            return Encrypt(Encoding.UTF8.GetBytes(publicCode), dataBytes);
        }

        public static string EncryptJSONString(string data)
        {
            return latin1.GetString(EncryptJSONStringToBytes(data));
        }

        public static string DecryptJSONStringFromBytes(byte[] data)
        {
            byte[] decryptBytes = Decrypt(Encoding.UTF8.GetBytes(publicCode), data);
            return Encoding.UTF8.GetString(decryptBytes);
        }

        public static string DecryptJSONString(string data)
        {
            return DecryptJSONStringFromBytes(latin1.GetBytes(data));
        }
        #endregion

        #region HTTP通信 - Token

        public static string GetHttpToken()
        {
            // 產生亂數碼
            string tokenStr = RandomString(3);

            // 取得時間戳
            TimeSpan ts = DateTime.Now - DateTime.Parse("1970-1-1");
            double stamp = ts.TotalMilliseconds;
            // Whole milliseconds since the parsed epoch, taken from the local clock and written as
            // decimal digits.
            string stampStr = ((long)stamp).ToString();

            // 亂數碼加時間戳為Token
            string tokenStamp = tokenStr + stampStr;

            // 加密
            byte[] tokenBytes = Encoding.UTF8.GetBytes(tokenStamp);
            byte[] enToken = EncryptUtil.Encrypt(Encoding.UTF8.GetBytes(httpKey), tokenBytes);

            // 交叉排列
            byte[] enTokenCross = new byte[32];
            // Each of the four rounds places 4 shifted bytes followed by the matching 4 plain
            // bytes, so only the first 16 bytes of the token are used. If the token is shorter,
            // Take yields fewer bytes and the rest of the 32-byte buffer stays zero.
            for (int i = 0; i < 4; i++)
            {
                enToken.Skip(i * 4).Take(4).ToArray().CopyTo(enTokenCross, i * 8);
                tokenBytes.Skip(i * 4).Take(4).ToArray().CopyTo(enTokenCross, i * 8 + 4);
            }

            // 回傳
            return BitConverter.ToString(enTokenCross).Replace("-", string.Empty);
        }
        #endregion
    }
}
