/*
 * Decrypts Base64 text with RijndaelManaged in its default mode and padding, deriving the key and
 * IV from clsVar.strMakeId through PasswordDeriveBytes, then decodes the plaintext as UTF-16.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class clsEncryption : MonoBehaviour
{
    public static string DecryptString(string InputText)
    {
        RijndaelManaged rijndaelCipher = new RijndaelManaged();

        byte[] EncryptedData = System.Convert.FromBase64String(InputText);
        // The salt is the ASCII digits of the id's length, so a 12-character id gives the bytes of
        // "12".
        byte[] Salt = System.Text.Encoding.ASCII.GetBytes(clsVar.strMakeId.Length.ToString());

        PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(clsVar.strMakeId, Salt);

        // Key and IV are successive GetBytes calls on one deriver, so the 32-byte key must be
        // taken before the 16-byte IV.
        ICryptoTransform Decryptor = rijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

        MemoryStream memoryStream = new MemoryStream(EncryptedData);

        CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);

        // Plaintext is never longer than the ciphertext, so this buffer is large enough;
        // DecryptedCount limits decoding to the bytes actually read.
        byte[] PlainText = new byte[EncryptedData.Length];

        int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);

        memoryStream.Close();

        cryptoStream.Close();

        string DecryptedData = Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);

        return DecryptedData;
    }
}
