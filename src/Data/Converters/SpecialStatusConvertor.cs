/*
 * Parses the field's UTF-8 text as an integer and casts it to SpecialStatus; a parse failure
 * propagates unchanged.
 */
using System;
using eIDSigner.Shared.Enums;
using eIDSigner.Shared.Extensions;

namespace eIDSigner.Shared.Data.Converters
{
    public class SpecialStatusConvertor : DataConvertor
    {
        public override object Convert(byte[] value)
        {
            return (SpecialStatus) Int32.Parse(value.Convert());
        }
    }
}
