using System.Security.Cryptography;
using System.Text;

namespace DalteRia;
/// <summary>
/// Encrypts the client secret for settings.json with DPAPI in machine scope, so both the user's
/// account and the service's account can decrypt it; the cipher text is kept as Base64.
/// </summary>
public static class SecretEncryptionHandler
{
    public static string Encrypt(string plainText)
    {
        byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.LocalMachine);
        return Convert.ToBase64String(cipher);
    }

    public static string Decrypt(string encryptedText)
    {
        byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.LocalMachine);
        return Encoding.UTF8.GetString(plain);
    }
}
