/*
 * Turns a string into uppercase hex ciphertext with Triple DES in CBC mode and back again, and
 * converts non-negative Int64 values to and from base-62 text using the Base62 digit table. Both
 * cipher methods build the same key the same way: the keyPass resource goes through
 * PasswordDeriveBytes.CryptDeriveKey with MD5 and an IV of eight zero bytes. Because of this,
 * output from EncryptoStringWith3DES can only be read by DecryptoStringWith3DES using that same
 * resource. The zero padding added before encryption is removed after decryption by trimming
 * trailing NUL characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using LogonDataMerge.Properties;

namespace LogonDataMerge
{
    /// <summary>
    /// 暗号化クラス
    /// </summary>
    static class Cryptography
    {
        /// <summary>
        /// A character's position in this string is its digit value in both base-62 methods: 0–9
        /// are digits, 10–35 are lowercase letters and 36–61 are uppercase letters.
        /// </summary>
        private const String Base62 = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// 文字列を3DESを利用して暗号化する。
        /// </summary>
        /// <param name="originalStr">暗号化前文字列</param>
        /// <returns>文字列を暗号化して文字列へ変換した結果</returns>
        public static string EncryptoStringWith3DES(String originalStr)
        {
            // 文字列をバイト配列に変換する。
            byte[] originalByteArray = System.Text.Encoding.UTF8.GetBytes(originalStr);

            // 3DESプロバイダ取得
            TripleDESCryptoServiceProvider kernel = new TripleDESCryptoServiceProvider();

            // The mode and padding must match DecryptoStringWith3DES, or the round trip fails.
            kernel.Mode = CipherMode.CBC;
            // Zero padding fills the input with 0x00 up to a multiple of 8 bytes, so 5 UTF-8 bytes
            // become 8 ciphertext bytes, while 8 bytes stay 8.
            kernel.Padding = PaddingMode.Zeros;

            // 暗号化鍵を作成する。
            PasswordDeriveBytes pd = new PasswordDeriveBytes(System.Text.Encoding.UTF8.GetBytes(LogonDataMerge.Properties.Resources.keyPass), null);

            // 初期化ベクトルを設定する。
            kernel.IV = new byte[8];

            // 暗号化鍵のバイト配列を生成する。
            byte[] encryptoKeyByteArray = pd.CryptDeriveKey(
                "TripleDES",
                "MD5",
                kernel.KeySize,
                kernel.IV);
            
            // 暗号化鍵を設定する。
            kernel.Key = encryptoKeyByteArray;

            // 暗号化する
            byte[] encryptoByteArray;
            try
            {
                // The whole input is encrypted in one TransformFinalBlock call, and the finally
                // block clears the key even if that call throws.
                encryptoByteArray = kernel.CreateEncryptor().TransformFinalBlock(originalByteArray, 0, originalByteArray.Length);
            }
            finally
            {
                // 機微情報が残るので、Clear
                kernel.Clear();
            }

            // 変換後データをHex文字列へ変換する。
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < encryptoByteArray.Length; i++)
            {
                // Each byte becomes two uppercase hex digits, so 0x0A becomes "0A" and the text is
                // twice as long as the ciphertext.
                sb.Append(String.Format("{0:X2}", encryptoByteArray[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Hex文字列を3DESを利用して復号化する。
        /// </summary>
        /// <param name="encryptStr">Hex文字列</param>
        /// <returns>復号化結果文字列</returns>
        public static string DecryptoStringWith3DES(String encryptStr)
        {
            String resultStr = String.Empty;

            List<byte> encryptoList = new List<byte>();

            // 素の文字列を2文字単位に分けて数値文字列をバイトデータへ変換する。
            for (int i = 0; i < encryptStr.Length - 1; i += 2)
            {
                // The text is read two characters per byte, and an odd trailing character is
                // skipped by the loop bound. A pair that is not hex makes Convert.ToByte throw a
                // FormatException.
                encryptoList.Add(Convert.ToByte(encryptStr.Substring(i, 2), 16));
            }

            // バイト配列に変換する。
            byte[] encryptoByteArray = encryptoList.ToArray();

            // 3DESプロバイダ取得
            TripleDESCryptoServiceProvider kernel = new TripleDESCryptoServiceProvider();

            kernel.Mode = CipherMode.CBC;
            // These settings and the derived key must be the same as in EncryptoStringWith3DES.
            kernel.Padding = PaddingMode.Zeros;

            // 復号鍵を作成する。
            PasswordDeriveBytes pd = new PasswordDeriveBytes(System.Text.Encoding.UTF8.GetBytes(LogonDataMerge.Properties.Resources.keyPass), null);

            // 初期化ベクトルを設定する。
            kernel.IV = new byte[8];

            // 復号鍵のバイト配列を生成する。
            byte[] encryptoKeyByteArray = pd.CryptDeriveKey(
                "TripleDES",
                "MD5",
                kernel.KeySize,
                kernel.IV);

            // 暗号化鍵を設定する。
            kernel.Key = encryptoKeyByteArray;

            // 復号化する
            byte[] originalByteArray;
            try
            {
                originalByteArray = kernel.CreateDecryptor().TransformFinalBlock(encryptoByteArray, 0, encryptoByteArray.Length);
            }
            finally
            {
                // 機微情報が残るので、Clear
                kernel.Clear();
            }

            // TrimEnd removes the zero padding, but it also removes any NUL characters that ended
            // the original text.
            return System.Text.Encoding.UTF8.GetString(originalByteArray).TrimEnd('\0');
        }

        /// <summary>
        /// 数値を62進数文字列へ変換する。
        /// </summary>
        /// <param name="originalNum">元の数値</param>
        /// <returns>62進数文字列</returns>
        public static String Int64ToBase62(Int64 originalNum)
        {
            String result = String.Empty;

            // 要求された数値が、61を超えた場合に再帰します。
            if (originalNum > 61)
            {
                // The higher digits are built first by recursion. For 3844, the call on 62 returns
                // "10", and then 3844 % 62 = 0 adds "0", giving "100".
                result = Int64ToBase62(originalNum / 62);
            }

            // 現在の数値の62を法とする数値を規定の数字、英字、大文字に数テーブルへ格納します。
            result += Base62[Convert.ToInt32(originalNum % 62)];

            // A value of 0 returns "0", since the modulo step always adds exactly one digit.
            return result;
        }

        /// <summary>
        /// 62進数文字列を数値へ変換する。
        /// </summary>
        /// <param name="originalStr">62進数文字列</param>
        /// <returns>10進数数値</returns>
        public static Int64 Base62ToInt64(String originalStr)
        {
            Int64 result = 0;

            for (int i = 0; i < originalStr.Length; i++)
            {
                int num = Base62.IndexOf(originalStr[i]);

                // A character that is not in the table stops the loop and the method returns -1,
                // while an empty string returns 0.
                if (num < 0)
                {
                    result = -1;
                    break;
                }

                result *= 62;
                // This uses Horner's rule: "100" gives ((0*62+1)*62+0)*62+0 = 3844.
                result += num;
            }

            return result;
        }
    }
}
