/*
 * Abstract base that lets a converter satisfy IDataConvertor by overriding Convert on raw bytes.
 */
using System;

namespace eIDSigner.Shared.Data.Converters
{
    public abstract class DataConvertor : IDataConvertor
    {
        public abstract object Convert(Byte[] value);
    }
}
