/*
 * Internal marker attribute with no members, so only its presence carries meaning.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    class StopResponseMessage : Attribute
    {
    }
}
