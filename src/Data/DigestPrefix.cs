/*
 * Four fixed byte prefixes, one per named SHA variant. Being static readonly fixes only the
 * references, so callers can still change the array contents.
 */
namespace eIDSigner.Shared.Data
{
    public static class DigestPrefix
    {
        public static readonly byte[] Sha1 = { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
        public static readonly byte[] Sha256 = { 48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32 };
        public static readonly byte[] Sha384 = { 48, 65, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2, 5, 0, 4, 48 };
        public static readonly byte[] Sha512 = { 48, 81, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3, 5, 0, 4, 64 };
    }
}
