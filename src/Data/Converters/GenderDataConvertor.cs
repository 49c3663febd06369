/*
 * Maps the field's UTF-8 text to a Gender: "M" is male, and "F", "V" or "W" are female. Any other
 * text throws, including lower case, padded text or a null result from decoding a null array.
 */
using System;
using eIDSigner.Shared.Enums;
using eIDSigner.Shared.Extensions;

namespace eIDSigner.Shared.Data.Converters
{
    public class GenderDataConvertor : DataConvertor
    {
        public override object Convert(byte[] value)
        {
            var stringValue = value.Convert();
            switch (stringValue)
            {
                case "M":
                    return Gender.Male;
                case "F":
                case "V":
                case "W":
                    return Gender.Female;
                default:
                    throw new ApplicationException("Unknown gender: " + stringValue);
            }
        }
    }
}
