/*
 * Marker attribute with no data; only whether a member carries it is observable.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class NotNull : Attribute
    {
        public NotNull()
        {
        }
    }
}
