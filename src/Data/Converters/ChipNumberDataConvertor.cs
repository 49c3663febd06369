/*
 * Renders the chip bytes as upper-case hex pairs joined by dashes, for example {0x0A, 0xFF} gives
 * "0A-FF".
 */
using eIDSigner.Shared.Extensions;
using System;

namespace eIDSigner.Shared.Data.Converters
{
    public class ChipNumberDataConvertor : DataConvertor
    {
        public override object Convert(byte[] value)
        {
            return BitConverter.ToString(value).ToUpper();
        }
    }
}
