// Stands in for the maker's ValdeLorCryptHelper: the owner forbids decoding the hidden values, so every member refuses.
using System;

namespace Valdelor.Crypto.Helper
{
    public class ValdeLorCryptHelper
    {
        const string Refusal = "The owner forbids decoding the hidden notification settings; this stand-in decodes nothing.";

        public static string getHashSha256(string text, int length) => throw new NotSupportedException(Refusal);

        public string encrypt(string text, string key, string iv) => throw new NotSupportedException(Refusal);

        public string decrypt(string text, string key, string iv) => throw new NotSupportedException(Refusal);
    }
}
