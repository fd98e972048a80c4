using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers used across the game. Its nested classes are reachable as Usefull.X, or as X
/// under `using static Usefull;`.
/// </summary>
public static class Usefull
{
    /// <summary>
    /// A value shown by the debug popup.
    /// </summary>
    public static float fDebugValue;

    public static class Color
    {
        /// <summary>
        /// A colour from 0-255 channels, e.g. (255, 128, 0) is orange.
        /// </summary>
        public static UnityEngine.Color Color256(int r, int g, int b, int a = 255)
        {
            return new UnityEngine.Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }

    public static class Directory
    {
        /// <summary>
        /// Creates the folder and any missing parents; an existing folder is left as it is.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            System.IO.Directory.CreateDirectory(path);
        }
    }

    public static class Hash
    {
        /// <summary>
        /// A stable check value of the two currency balances, saved with the profile; 0 for a
        /// profile with no currency, as in the built-in profile.
        /// </summary>
        public static int GetHashCode(int soft, int mats)
        {
            unchecked
            {
                int hash = soft * 486187739 + mats * 16777619;
                return hash ^ (hash >> 15);
            }
        }
    }

    public static class Crypto
    {
        public enum ECryptoKey
        {
            NO_ENCRYPTION,
            DEFAULT_KEY
        }

        private const string DEFAULT_KEY_PHRASE = "hero-brawl/profile-store/k1";
        private const int IV_SIZE = 16;

        /// <summary>
        /// AES with a random IV written in front of the cipher text, all as Base64.
        /// NO_ENCRYPTION passes the text through unchanged.
        /// </summary>
        public static bool TryEncryptToBase64String(string plainText, ECryptoKey key, out string base64)
        {
            base64 = string.Empty;
            if (plainText == null)
            {
                return false;
            }
            if (key == ECryptoKey.NO_ENCRYPTION)
            {
                base64 = plainText;
                return true;
            }

            using (Aes aes = CreateAes(key))
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }

                byte[] result = new byte[IV_SIZE + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IV_SIZE);
                Buffer.BlockCopy(cipher, 0, result, IV_SIZE, cipher.Length);
                base64 = Convert.ToBase64String(result);
            }
            return true;
        }

        /// <summary>
        /// Reverses TryEncryptToBase64String. Bad input gives false and an empty string; it never
        /// throws.
        /// </summary>
        public static bool TryDecryptFromBase64String(string base64, ECryptoKey key, out string plainText)
        {
            plainText = string.Empty;
            if (string.IsNullOrEmpty(base64))
            {
                return false;
            }
            if (key == ECryptoKey.NO_ENCRYPTION)
            {
                plainText = base64;
                return true;
            }

            try
            {
                byte[] data = Convert.FromBase64String(base64.Trim());
                if (data.Length <= IV_SIZE)
                {
                    return false;
                }

                using (Aes aes = CreateAes(key))
                {
                    byte[] iv = new byte[IV_SIZE];
                    Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
                        plainText = Encoding.UTF8.GetString(plain);
                    }
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static Aes CreateAes(ECryptoKey key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(DEFAULT_KEY_PHRASE));
            return aes;
        }
    }

    public static class LayerUtils
    {
        /// <summary>
        /// Puts the object and all its children, inactive ones included, on the layer.
        /// </summary>
        public static void SetLayerRecursively(GameObject gameObject, int layer)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.layer = layer;
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; ++i)
            {
                SetLayerRecursively(transform.GetChild(i).gameObject, layer);
            }
        }
    }

    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        LayerUtils.SetLayerRecursively(gameObject, layer);
    }

    /// <summary>
    /// Hours, minutes and seconds, e.g. "05:07:09"; hours are not wrapped at a day.
    /// </summary>
    public static string FormatTimeSpan(TimeSpan timeSpan)
    {
        if (timeSpan < TimeSpan.Zero)
        {
            timeSpan = TimeSpan.Zero;
        }
        return string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
    }

    public static void MoveLocalPosition(GameObject gameObject, Vector2 delta)
    {
        MoveLocalPosition(gameObject, delta.x, delta.y);
    }

    public static void MoveLocalPosition(GameObject gameObject, float x, float y = 0f)
    {
        Vector3 position = gameObject.transform.localPosition;
        position.x += x;
        position.y += y;
        gameObject.transform.localPosition = position;
    }

    /// <summary>
    /// Sets x and y, keeping z.
    /// </summary>
    public static void SetLocalPosition(GameObject gameObject, float x, float y)
    {
        gameObject.transform.localPosition = new Vector3(x, y, gameObject.transform.localPosition.z);
    }
}
