/*
 * Marker attribute with no data; message classes put it on their static Type field.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class MessageDiscriminator : Attribute
    {
        public MessageDiscriminator()
        {
        }
    }
}
