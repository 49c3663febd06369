/*
 * Marker attribute with no data, only an empty constructor and no properties.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class ProtocolVersion : Attribute
    {
        public ProtocolVersion()
        {
        }
    }
}
