// Stand-in for the part of System.Security.Cryptography.PasswordDeriveBytes that Mono lacks: its CryptDeriveKey throws NotSupportedException.
using System;
using System.Security.Cryptography;

/// <summary>
/// Mono 用の PasswordDeriveBytes。グローバル名前空間にあるため、両方の Cryptography クラスの
/// using System.Security.Cryptography より先にこちらが見つかる。Windows 以外のビルドでのみコンパイルする
/// </summary>
class PasswordDeriveBytes
{
    private readonly byte[] password;

    public PasswordDeriveBytes(byte[] password, byte[] salt)
    {
        this.password = password;
    }

    /// <summary>
    /// Windows の CryptDeriveKey の手順で鍵を作る。パスワードのハッシュを 0x36 と 0x5C で埋めた
    /// 64 バイトのバッファにそれぞれ XOR し、両方をハッシュして連結した先頭 keySize/8 バイトが鍵
    /// </summary>
    public byte[] CryptDeriveKey(string algname, string alghashname, int keySize, byte[] rgbIV)
    {
        using (HashAlgorithm hash = HashAlgorithm.Create(alghashname))
        {
            byte[] baseData = hash.ComputeHash(password);
            byte[] buffer1 = new byte[64];
            byte[] buffer2 = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                byte b = i < baseData.Length ? baseData[i] : (byte)0;
                buffer1[i] = (byte)(0x36 ^ b);
                buffer2[i] = (byte)(0x5C ^ b);
            }

            byte[] derived = new byte[hash.HashSize / 4];
            hash.ComputeHash(buffer1).CopyTo(derived, 0);
            hash.ComputeHash(buffer2).CopyTo(derived, hash.HashSize / 8);

            byte[] key = new byte[keySize / 8];
            Array.Copy(derived, key, key.Length);
            return key;
        }
    }
}
