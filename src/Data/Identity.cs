/*
 * Identity record filled by TlvParser. Each property's TlvField number is the tag it takes its
 * bytes from, and ConvertData, where present, names the converter for those bytes. Properties
 * without a converter use TlvParser's rules by type: strings are decoded as UTF-8, byte arrays are
 * kept as-is, bool becomes true when the tag is present, and DateTime is read from fixed character
 * positions.
 */
using System;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Data.Converters;
using eIDSigner.Shared.Enums;

namespace eIDSigner.Shared.Data
{
    public class Identity
    {
        private static readonly long SerialVersionUid = 1L;

        [TlvField(1)]
        public string CardNumber { get; set; }

        [TlvField(2)]
        [ConvertData(typeof(ChipNumberDataConvertor))]
        public string ChipNumber { get; set; }

        /// <summary>
        /// With no converter, TlvParser reads this as "DD.MM.YYYY", taking the day at offset 0, the
        /// month at 3 and the year at 6.
        /// </summary>
        [TlvField(3)]
        public DateTime CardValidityDateBegin { get; set; }

        [TlvField(4)]
        public DateTime CardValidityDateEnd { get; set; }

        [TlvField(5)]
        public string CardDeliveryMunicipality { get; set; }

        [TlvField(6)]
        public string NationalNumber { get; set; }

        [TlvField(7)]
        public string Name { get; set; }

        [TlvField(8)]
        public string FirstName { get; set; }

        [TlvField(9)]
        public string MiddleName { get; set; }

        [TlvField(10)]
        public string Nationality { get; set; }

        [TlvField(11)]
        public string PlaceOfBirth { get; set; }

        [TlvField(12)]
        [ConvertData(typeof(DateOfBirthDataConvertor))]
        public DateTime DateOfBirth { get; set; }

        [TlvField(13)]
        [ConvertData(typeof(GenderDataConvertor))]
        public Gender Gender { get; set; }

        [TlvField(14)]
        public string NobleCondition { get; set; }

        [TlvField(15)]
        [ConvertData(typeof(DocumentTypeConvertor))]
        public DocumentType DocumentType { get; set; }

        [TlvField(16)]
        [ConvertData(typeof(SpecialStatusConvertor))]
        public SpecialStatus SpecialStatus { get; set; }

        /// <summary>
        /// Receives its own copy of the raw tag bytes with no decoding.
        /// </summary>
        [TlvField(17)]
        public byte[] PhotoDigest { get; set; }

        [TlvField(18)]
        public string Duplicate { get; set; }

        [TlvField(19)]
        [ConvertData(typeof(SpecialOrganisationConvertor))]
        public SpecialOrganisation SpecialOrganisation { get; set; }

        /// <summary>
        /// Set to true merely by the tag being present, whatever its bytes; if the tag is absent,
        /// it stays false.
        /// </summary>
        [TlvField(20)]
        public bool MemberOfFamily { get; set; }

        [TlvField(21)]
        public string DateAndCountryOfProtection { get; set; }

        [TlvField(22)]
        public DateTime DateOfProtection { get; set; }

        [TlvField(23)]
        public string CountryOfProtection { get; set; }
    }
}
