using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts save text with AES-256-CBC under a key derived from a pass phrase (PBKDF2-SHA256 with
/// a random salt), and signs it with HMAC-SHA256 so a wrong key or changed text is refused. The
/// output is Base64 of salt, IV, cipher text and signature.
/// </summary>
public static class StringCipher
{
    private const int SaltSize = 16;
    private const int IvSize = 16;
    private const int KeySize = 32;
    private const int MacSize = 32;
    private const int Iterations = 10000;

    public static string Encrypt(string plainText, string passPhrase)
    {
        byte[] salt = RandomBytes(SaltSize);
        byte[] iv = RandomBytes(IvSize);
        DeriveKeys(passPhrase, salt, out byte[] aesKey, out byte[] macKey);

        byte[] cipher;
        using (var aes = Aes.Create())
        using (var encryptor = aes.CreateEncryptor(aesKey, iv))
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }

        using (var output = new MemoryStream())
        {
            output.Write(salt, 0, salt.Length);
            output.Write(iv, 0, iv.Length);
            output.Write(cipher, 0, cipher.Length);
            byte[] mac = Sign(macKey, output.GetBuffer(), (int)output.Length);
            output.Write(mac, 0, mac.Length);
            return Convert.ToBase64String(output.ToArray());
        }
    }

    /// <summary>
    /// Throws a CryptographicException when the text was not made by Encrypt with this pass phrase.
    /// </summary>
    public static string Decrypt(string cipherText, string passPhrase)
    {
        byte[] data;
        try
        {
            data = Convert.FromBase64String(cipherText);
        }
        catch (FormatException e)
        {
            throw new CryptographicException("The text is not Base64.", e);
        }

        // The cipher text is at least one AES block.
        if (data.Length < SaltSize + IvSize + 16 + MacSize)
        {
            throw new CryptographicException("The text is too short.");
        }

        byte[] salt = new byte[SaltSize];
        Array.Copy(data, 0, salt, 0, SaltSize);
        DeriveKeys(passPhrase, salt, out byte[] aesKey, out byte[] macKey);

        int signedLength = data.Length - MacSize;
        byte[] mac = Sign(macKey, data, signedLength);
        int difference = 0;
        for (int i = 0; i < MacSize; i++)
        {
            difference |= mac[i] ^ data[signedLength + i];
        }
        if (difference != 0)
        {
            throw new CryptographicException("Wrong key, or the text was changed.");
        }

        byte[] iv = new byte[IvSize];
        Array.Copy(data, SaltSize, iv, 0, IvSize);
        using (var aes = Aes.Create())
        using (var decryptor = aes.CreateDecryptor(aesKey, iv))
        {
            int offset = SaltSize + IvSize;
            byte[] plain = decryptor.TransformFinalBlock(data, offset, signedLength - offset);
            return Encoding.UTF8.GetString(plain);
        }
    }

    private static void DeriveKeys(string passPhrase, byte[] salt, out byte[] aesKey, out byte[] macKey)
    {
        // The constructor, not the static Pbkdf2, because Unity's .NET Standard 2.1 has only this.
#pragma warning disable SYSLIB0060
        using (var pbkdf2 = new Rfc2898DeriveBytes(passPhrase, salt, Iterations, HashAlgorithmName.SHA256))
#pragma warning restore SYSLIB0060
        {
            aesKey = pbkdf2.GetBytes(KeySize);
            macKey = pbkdf2.GetBytes(MacSize);
        }
    }

    private static byte[] Sign(byte[] macKey, byte[] data, int length)
    {
        using (var hmac = new HMACSHA256(macKey))
        {
            return hmac.ComputeHash(data, 0, length);
        }
    }

    private static byte[] RandomBytes(int count)
    {
        byte[] bytes = new byte[count];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        return bytes;
    }
}
