/*
 * Reads one or two ASCII digits as an integer and casts it to DocumentType.
 */
using System;
using eIDSigner.Shared.Enums;

namespace eIDSigner.Shared.Data.Converters
{
    public class DocumentTypeConvertor : DataConvertor
    {
        public override object Convert(byte[] value)
        {
            return (DocumentType) ToKey(value);
        }

        private int ToKey(byte[] value)
        {
            // The code 48 is '0'. For bytes 49 and 50, the result is 1 * 10 + 2 = 12; any length
            // other than 2 uses only the first byte, and an empty array throws.
            var result = (value[0] - 48);
            if (value.Length == 2)
            {
                result = result*10;
                result = result + (value[1] - 48);
            }
            return result;
        }
    }
}
