/*
 * Checks that TlvParser fills Identity and Address from tag-length-value bytes built by the Tlv
 * helper. The identity test covers text, bytes shown as hex, two date forms, enum codes, a flag, a
 * two-byte length, an unmapped tag and an absent tag. The other tests cover a birth date that is
 * only a year, an unknown month, the address file, and a length that must be refused within ten
 * seconds.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using eIDSigner.Shared.Data;
using eIDSigner.Shared.Enums;
using Xunit;

namespace eIDSigner.Shared.Tests
{
    public class TlvParserTests
    {
        /// <summary>
        /// Writes tag, length (seven bits a byte, high bit set while more follow) and value.
        /// </summary>
        private static byte[] Tlv(params (int Tag, byte[] Value)[] fields)
        {
            var file = new MemoryStream();
            foreach (var (tag, value) in fields)
            {
                // Each tag is written as a single byte.
                file.WriteByte((byte)tag);
                // Lengths over 127 take two bytes. For 133, the first byte is 0x80 | (133 >> 7) =
                // 0x81, and the second is 133 & 0x7F = 5.
                if (value.Length > 127)
                {
                    file.WriteByte((byte)(0x80 | (value.Length >> 7)));
                }
                file.WriteByte((byte)(value.Length & 0x7F));
                file.Write(value, 0, value.Length);
            }
            return file.ToArray();
        }

        private static byte[] Text(string value) => Encoding.UTF8.GetBytes(value);

        [Fact]
        public void IdentityFileFillsItsProperties()
        {
            // Its 133 characters force the two-byte length form.
            var name = new string('N', 133);
            // Tag 99 has no assertion of its own, so the parse must succeed around it. Tag 20
            // holds only x, yet the test expects MemberOfFamily to be true.
            var identity = TlvParser.Parse<Identity>(Tlv(
                (1, Text("592123456789")),
                (2, new byte[] { 0x0A, 0x1B }),
                (3, Text("01.02.2020")),
                (7, Text(name)),
                (12, Text("12 FEB 1980")),
                (13, Text("V")),
                (15, Text("12")),
                (20, Text("x")),
                (99, Text("unknown"))));

            Assert.Equal("592123456789", identity.CardNumber);
            // The two chip bytes are expected back as uppercase hex pairs joined by a dash.
            Assert.Equal("0A-1B", identity.ChipNumber);
            Assert.Equal(new DateTime(2020, 2, 1), identity.CardValidityDateBegin);
            Assert.Equal(name, identity.Name);
            Assert.Equal(new DateTime(1980, 2, 12), identity.DateOfBirth);
            Assert.Equal(Gender.Female, identity.Gender);
            Assert.Equal((DocumentType)12, identity.DocumentType);
            Assert.True(identity.MemberOfFamily);
            // No tag set the special organisation, so it is expected to stay Unspecified.
            Assert.Equal(SpecialOrganisation.Unspecified, identity.SpecialOrganisation);
        }

        [Fact]
        public void BirthDateOfABareYearIsTheFirstOfJanuary()
        {
            // A birth date that gives only a year is expected to become January 1 of that year.
            var identity = TlvParser.Parse<Identity>(Tlv((12, Text("1975"))));

            Assert.Equal(new DateTime(1975, 1, 1), identity.DateOfBirth);
        }

        [Fact]
        public void UnknownMonthIsRefusedNamingTheType()
        {
            // The exception message names the type being parsed, not the field that failed.
            var e = Assert.Throws<ApplicationException>(() => TlvParser.Parse<Identity>(Tlv((12, Text("12 XYZ 1980")))));

            Assert.Equal("Error parsing file: Identity", e.Message);
        }

        [Fact]
        public void AddressFileFillsStreetZipAndMunicipality()
        {
            var address = TlvParser.Parse<Address>(Tlv((1, Text("Main Street 1")), (2, Text("1000")), (3, Text("Brussels"))));

            Assert.Equal("Main Street 1", address.StreetAndNumber);
            Assert.Equal("1000", address.Zip);
            Assert.Equal("Brussels", address.Municipality);
        }

        [Fact]
        public void SkippedTagWithANegativeLengthIsRefused()
        {
            // Length bytes that overflow to -6 would move the reader back to the tag it started from.
            var file = new byte[] { 9, 0x8F, 0xFF, 0xFF, 0xFF, 0x7A };

            // Running the parse on a task with a ten-second wait turns a parser that never returns
            // into a failed test instead of a hung run.
            var parse = Task.Run(() => Assert.Throws<ApplicationException>(() => TlvParser.Parse<Address>(file)));

            Assert.True(parse.Wait(TimeSpan.FromSeconds(10)), "the parser did not stop");
        }
    }
}
