/*
 * Class attribute holding one ProtocolState, fixed after construction because its setter is
 * private.
 */
using System;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Attributes
{
    public class ProtocolStateAllowed : Attribute
    {
        public ProtocolStateAllowed(ProtocolState value)
        {
            Value = value;
        }

        public ProtocolState Value { get; private set; }
    }
}
