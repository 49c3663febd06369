/*
 * Holds the message types passed as a params array; the private setter fixes the list after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace eIDSigner.Shared.Attributes
{
    public class ResponsesAllowed : Attribute
    {
        public ResponsesAllowed(params Type[] value)
        {
            Value = value;
        }

        public IEnumerable<Type> Value { get; private set; }
    }
}
