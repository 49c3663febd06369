/*
 * Holds the ProtocolState a message class is marked with; the private setter fixes it after
 * construction.
 */
using System;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Attributes
{
    public class StateTransition : Attribute
    {
        public StateTransition(ProtocolState value)
        {
            Value = value;
        }

        public ProtocolState Value { get; private set; }
    }
}
