/*
 * Names a converter type that TlvParser creates to turn a tag's bytes into a property value.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class ConvertData : Attribute
    {
        public ConvertData(Type dataConvertor)
        {
            Value = dataConvertor;
        }

        public Type Value { get; set; }
    }
}
