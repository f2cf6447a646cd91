/*
 * Checks that text from Fun.Encrypt differs from the password and decrypts back only with
 * AppsVariables.ApiAuthorizationCode as the key.
 */
using System.Security.Cryptography;
using Xunit;

namespace ObsaTra.Tests;

public class FunTests
{
    [Fact]
    public void EncryptRoundTripsWithTheAppKeyOnly()
    {
        const string password = "s3cret pässword";
        string cipher = Fun.Encrypt(password, true);

        Assert.NotEqual(password, cipher);
        Assert.Equal(password, Fun.Decrypt(cipher, true, AppsVariables.ApiAuthorizationCode));

        // Stays null if decrypting with a wrong key throws, and null also passes the final check.
        string withOtherKey = null;
        try
        {
            withOtherKey = Fun.Decrypt(cipher, true, "another key");
        }
        catch (CryptographicException) { }
        Assert.NotEqual(password, withOtherKey);
    }
}
