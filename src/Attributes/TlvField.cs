/*
 * Holds the tag number TlvParser matches to a property when filling it.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class TlvField : Attribute
    {
        public TlvField(int value)
        {
            Value = value;
        }
        public int Value { get; set; }
    }
}
