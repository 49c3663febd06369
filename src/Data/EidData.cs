/*
 * Holder for raw card files and ATR bytes; SignCertificatesDataMessage appends each non-null one
 * to its body and records its length.
 */
namespace eIDSigner.Shared.Data
{
    public class EidData
    {
        public byte[] IdentityFile { get; set; }
        public byte[] AddressFile { get; set; }
        public byte[] PhotoFile { get; set; }
        public byte[] IdentitySignFile { get; set; }
        public byte[] AddressSignFile { get; set; }
        public byte[] NrnCertFile { get; set; }
        public byte[] Atr { get; set; }
    }
}
