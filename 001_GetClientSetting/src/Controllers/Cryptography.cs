/*
 * Provides the reversible encoding the license check relies on. It uses 3DES in CBC mode with zero
 * padding, with a key derived from the keyPass resource through PasswordDeriveBytes.CryptDeriveKey
 * and MD5, and carries the ciphertext as uppercase hex text. Int64ToBase62 and Base62ToInt64
 * convert between numbers and the Base62 alphabet. Encrypt and decrypt build the provider
 * identically, and that match is what lets one undo the other. Changing the mode, padding, IV or
 * key derivation in only one of them stops every existing string from decrypting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Text;

namespace GetClientSetting.Controllers
{
    internal static class Cryptography
    {
        /// <summary>
        /// Each character's index is its digit value: '0'–'9' are 0–9, 'a'–'z' are 10–35 and
        /// 'A'–'Z' are 36–61, so decoding is case-sensitive.
        /// </summary>
        private const string Base62 = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// 文字列を3DES暗号化する
        /// </summary>
        /// <param name="originalStr">３DES暗号化したい文字列</param>
        /// <returns>３DES暗号化された文字列</returns>
        public static string EncryptoStringWith3DES(string originalStr)
        {
            byte[] utfBuffer = Encoding.UTF8.GetBytes(originalStr);
            TripleDESCryptoServiceProvider dsp = new TripleDESCryptoServiceProvider();
            dsp.Mode = CipherMode.CBC;
            dsp.Padding = PaddingMode.Zeros;
            // 事前に共有したキーをPasswordDeriveBytesオブジェクト取得する
            PasswordDeriveBytes pdb =
                    new PasswordDeriveBytes(Encoding.UTF8.GetBytes(Properties.Resources.keyPass), null);
            dsp.IV = new byte[8];   // 初期化ベクトルを無効
                                    // 共有キーした文字列キーを取得する
            dsp.Key = pdb.CryptDeriveKey("TripleDES", "MD5", dsp.KeySize, dsp.IV);

            byte[] output;
            try
            {
                // 暗号化するためのにICryptoTransformインタフェースを取得する
                ICryptoTransform encryptor = dsp.CreateEncryptor();
                // 暗号化した結果を取得する
                output = encryptor.TransformFinalBlock(utfBuffer, 0, utfBuffer.Length);
            }
            finally
            {
                // リソースを開放する（この処理は必須
                dsp.Clear();
            }

            // 変換した暗号化データは"X2"型式に再変換を行う
            StringBuilder cipherText = new StringBuilder();
            for (int i = 0; i < output.Length; ++i)
            {
                // Writes two uppercase hex digits per byte, so byte 0x0A becomes "0A" and the text
                // is twice the cipher length.
                cipherText.Append(String.Format("{0:X2}", output[i]));
            }

            return cipherText.ToString();
        }

        /// <summary>
        /// 3DESで暗号化された文字列を複合化する
        /// </summary>
        /// <param name="encryptStr">３DESで暗号化された文字列</param>
        /// <returns>３DES複合化された文字列</returns>
        public static string DecryptoStringWith3DES(string encryptStr)
        {
            var returnStr = string.Empty;


            // "X2"型に変換された暗号化データを2桁ごとに分割
            var charList = new List<byte>();

            // Reads pairs of hex digits. An odd trailing character is skipped, and a pair that is
            // not hex makes Convert.ToByte throw.
            for (int i = 0; i < encryptStr.Length - 1; i += 2)
            {
                charList.Add(Convert.ToByte(encryptStr.Substring(i, 2), 16));
            }

            byte[] cipher = charList.ToArray();

            TripleDESCryptoServiceProvider dsp = new TripleDESCryptoServiceProvider();
            dsp.Mode = CipherMode.CBC;
            // Zero padding fills the last 8-byte block with zero bytes. Decryption keeps them,
            // which is why the decrypted text has its trailing '\0' characters trimmed.
            dsp.Padding = PaddingMode.Zeros;
            // 事前に共有したキーをPasswordDeriveBytesオブジェクト取得する
            PasswordDeriveBytes pdb =
                    new PasswordDeriveBytes(Encoding.UTF8.GetBytes(Properties.Resources.keyPass), null);
            dsp.IV = new byte[8];   // 初期化ベクトルを無効
                                    // 共有キーした文字列キーを取得する
            dsp.Key = pdb.CryptDeriveKey("TripleDES", "MD5", dsp.KeySize, dsp.IV);

            byte[] output;

            try
            {
                // 複合化するためにICryptoTransformインタフェースを取得する
                ICryptoTransform decryptor = dsp.CreateDecryptor();
                // 複合化した結果を取得する
                output = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
            finally
            {
                // リソースを開放する（この処理は必須
                dsp.Clear();
            }


            // 複合化したデータはutf-8型式に変換する
            returnStr = Encoding.UTF8.GetString(output).TrimEnd('\0');

            return returnStr;
        }

        /// <summary>
        /// 数値を62進数に変換する
        /// </summary>
        /// <param name="originalNum">変換したい数値</param>
        /// <returns>変換された数値（文字列）</returns>
        public static string Int64ToBase62(Int64 originalNum)
        {
            var retStr = string.Empty;

            // Recurses on the quotient and appends the remainder digit, most significant first:
            // 3843 is 61*62+61 and gives "ZZ", and 62 gives "10". A negative input produces a
            // negative index and throws.
            retStr = originalNum > 61 ? Int64ToBase62(originalNum / 62) + Base62[(int)(originalNum % 62)] : Base62[(int)(originalNum % 62)].ToString();

            return retStr;
        }

        /// <summary>
        /// 文字列を62進数から10進数に変換する
        /// </summary>
        /// <param name="originalStr">変換したい文字列</param>
        /// <returns>変換された文字列（数値）</returns>
        public static Int64 Base62ToInt64(string originalStr)
        {
            Int64 retNum = 0;

            for (int i = 0; i < originalStr.Length; ++i)
            {
                var dex = Base62.IndexOf(originalStr[i]);

                // Any character outside the alphabet stops the loop and returns -1, so callers get
                // -1 rather than an exception. An empty string returns 0.
                if (dex < 0)
                {
                    retNum = -1;
                    break;
                }

                // Uses Horner's method: "10" gives 0*62+1 = 1, then 1*62+0 = 62.
                retNum *= 62;
                retNum += dex;
            }

            return retNum;
        }
    }
}
