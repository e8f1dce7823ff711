/*
 * Stores and reads text as AES-256 ciphertext in CBC mode with 128-bit blocks and zero padding,
 * using one static key and IV that every call shares. Write turns a UTF-8 string into bytes,
 * doubles the buffer with zeros and encrypts it to a file. Read and ReadText decrypt file bytes or
 * in-memory bytes back into a UTF-8 string. The private byte helpers catch every error and return
 * null, and both readers turn that null into an empty string, so a decryption failure shows up as
 * "" rather than an exception.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

public class LibAES256
{

    /// <summary>
    /// Empty input or a missing key or IV throws inside the try, and that error, like any cipher
    /// error, comes back as null.
    /// </summary>
    private static byte[] EncryptBytes(byte[] plainData)
    {
        try
        {
            if (plainData == null || plainData.Length == 0)
                throw new ArgumentNullException("plainData");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            byte[] cipherData;
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.BlockSize = 128;

                rijndael.Key = Key;
                rijndael.IV = IV;
                // Zero padding carries no length: 20 input bytes encrypt to 32, and decryption
                // returns the 12 added zero bytes without stripping them.
                rijndael.Padding = PaddingMode.Zeros;
                rijndael.Mode = CipherMode.CBC;

                ICryptoTransform transform = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                    {
                        cs.Write(plainData, 0, plainData.Length);
                    }
                    // ToArray is read only after the CryptoStream is disposed, because disposing
                    // it flushes the final padded block into the MemoryStream.
                    cipherData = ms.ToArray();
                }
            }
            return cipherData;
        }
        catch
        {
            return null;
        }
    }

    private static byte[] DecryptBytes(byte[] cipherData)
    {
        try
        {
            if (cipherData == null || cipherData.Length == 0)
                throw new ArgumentNullException("cipherData");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // The output buffer is as long as the ciphertext, so bytes the read does not fill stay
            // zero and decode as trailing NUL characters.
            byte[] plainData = new byte[cipherData.Length];

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.KeySize = 256;
                rijndael.BlockSize = 128;

                rijndael.Key = Key;
                rijndael.IV = IV;
                rijndael.Padding = PaddingMode.Zeros;
                rijndael.Mode = CipherMode.CBC;

                ICryptoTransform transform = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream ms = new MemoryStream(cipherData))
                {
                    try
                    {
                        using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                        {
                            cs.Read(plainData, 0, cipherData.Length);
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            return plainData;
        }
        catch
        {
            return null;
        }
    }

    
    public void Write(string path, string data)
    {
        byte[] rawStr = StringToByte(data);
        // The buffer is twice the UTF-8 length with the second half zeroed. For example, 10 bytes
        // of text become 20, and zero padding rounds that up to two 16-byte blocks, 32 bytes in
        // all.
        byte[] rawStr2 = new byte[rawStr.Length * 2];

        for (int i = 0; i < rawStr2.Length; i++)
        {
            if (i < rawStr.Length)
                rawStr2[i] = rawStr[i];
            else
                rawStr2[i] = 0;
        }
        rawStr2 = EncryptBytes(rawStr2);
        File.WriteAllBytes(path, rawStr2);
    }


    /// <summary>
    /// Encrypts the raw bytes as given, without the zero-doubling used by the string overload.
    /// </summary>
    public void Write(string path, byte[] data)
    {
        File.WriteAllBytes(path, EncryptBytes(data));
    }

    /// <summary>
    /// Returns the decrypted UTF-8 text, "" when decryption fails, and null when the file cannot be
    /// read. The text keeps any trailing zero padding as NUL characters.
    /// </summary>
    public string Read(string path)
    {

        try
        {
            byte[] rawStr = File.ReadAllBytes(path);
            rawStr = DecryptBytes(rawStr);
            if (rawStr == null)
            {
                return "";
            }
            return ByteToString(rawStr);
        }
        catch (Exception e)
        {
            Debug.Log("LibAES256 READ ERROR");
            Debug.Log(e);
            return null;
        }

    }

    /// <summary>
    /// Decrypts bytes already in memory, such as a bundled TextAsset, with no file access; a
    /// failure gives "".
    /// </summary>
    public static string ReadText(byte[] bytes)
    {
        bytes = DecryptBytes(bytes);
        if (bytes == null)
        {
            return "";
        }
        return ByteToString(bytes);
    }

    static string ByteToString(byte[] strByte)
    {
        return System.Text.Encoding.UTF8.GetString(strByte);
    }

    static byte[] StringToByte(string str)
    {
        return System.Text.Encoding.UTF8.GetBytes(str);
    }

    
    static byte[] Key = System.Text.Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_32_BYTES_LONG___");

    static byte[] IV = new byte[]
    {
        0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
    };
}
