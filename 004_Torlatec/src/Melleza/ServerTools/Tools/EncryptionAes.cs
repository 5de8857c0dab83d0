/*
 * Wraps one AES setup built from a base64 key and uses it to encrypt and decrypt byte arrays. The
 * constructor creates the encryptor and decryptor once, and every call reuses them. AesManaged's
 * default CBC mode with PKCS7 padding applies, so ciphertext length is always a multiple of 16
 * bytes.
 */
using System;
using System.Security.Cryptography;
using System.IO;

using Torlatec.Common;

namespace Melleza.ServerTools.Tools
{
    public sealed class EncryptionAes
    {
        private readonly AesManaged manager;
        private readonly ICryptoTransform encrypter;
        private readonly ICryptoTransform decrypter;

        public EncryptionAes(string password)
        {
            manager = new AesManaged();
            manager.KeySize = 256;
            manager.BlockSize = 128;
            // The base64 text must decode to a key length that AES accepts, or this setter throws.
            manager.Key = Convert.FromBase64String(password);
            // The IV is the 16 bytes of a fixed Guid, which matches the 128-bit block size.
            manager.IV = new Guid("1ff6b5db-dca4-4a2d-8c65-439abaa973b9").ToByteArray();

            encrypter = manager.CreateEncryptor();
            decrypter = manager.CreateDecryptor();
        }

        /// <summary>
        /// Returns false instead of throwing when any step fails, for example when the data's
        /// padding is invalid.
        /// </summary>
        public Boolean Decrypt(byte[] EncryptedData, StreamingManagerReuse cs)
        {
            var ms = new System.IO.MemoryStream();
            var cst = new CryptoStream(ms, decrypter, CryptoStreamMode.Write);
            try
            {
                cst.Write(EncryptedData, 0, EncryptedData.Length);
                cst.Flush();
                cst.Close();

                CustomWriter writer = cs.WriteStream;
                writer.Seek(0, System.IO.SeekOrigin.Begin);
                ms.WriteTo(writer);
                cs.SwapFromWriteToRead();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                cst.Dispose();
            }
        }

        /// <summary>
        /// Returns null on any failure, such as invalid padding, instead of throwing.
        /// </summary>
        public byte[] Decrypt(byte[] EncryptedData)
        {
            var ms = new System.IO.MemoryStream();
            var cst = new CryptoStream(ms, decrypter, CryptoStreamMode.Write);
            try
            {
                cst.Write(EncryptedData, 0, EncryptedData.Length);
                cst.Flush();
                // Close processes the final block and strips the padding before the bytes are read
                // out.
                cst.Close();
                var DecryptedData = ms.ToArray();
                return DecryptedData;
            }
            catch
            {
                return null;
            }
            finally
            {
                cst.Dispose();
            }
        }

        public byte[] Encrypt(byte[] decryptedData)
        {
            return Encrypt(decryptedData, 0, decryptedData.Length);
        }

        public byte[] Encrypt(byte[] decryptedData, int offset, int length)
        {
            var ms = new System.IO.MemoryStream();
            using (var cst = new CryptoStream(ms, encrypter, CryptoStreamMode.Write))
            {
                cst.Write(decryptedData, offset, length);
                // FlushFinalBlock pads the last block; for example, 20 input bytes produce 32
                // bytes of output.
                cst.FlushFinalBlock();
                cst.Close();
                // ToArray still works on the memory stream after it has been closed.
                var encryptedData = ms.ToArray();
                return encryptedData;
            }
        }
    }
}
