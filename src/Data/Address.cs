/*
 * Address record for TlvParser, which fills each string property from the tag numbered in its
 * TlvField attribute.
 */
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Data
{
    public class Address
    {
        private static readonly long SerialVersionUid = 1L;

        [TlvField(1)]
        public string StreetAndNumber { get; set; }

        [TlvField(2)]
        public string Zip { get; set; }

        [TlvField(3)]
        public string Municipality { get; set; }
    }
}
