/*
 * String keys naming four certificate roles; as const values they are inlined wherever they are
 * used.
 */
namespace eIDSigner.Shared.Data
{
    public static class EidCertIds
    {
        public const string Authentication = "Authentication";
        public const string Signature = "Signature";
        public const string CA = "CA";
        public const string Root = "Root";
    }
}
