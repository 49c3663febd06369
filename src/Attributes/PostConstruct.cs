/*
 * Marker attribute with no data; SignCertificatesDataMessage puts it on the method that splits its
 * body.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class PostConstruct : Attribute
    {
        public PostConstruct()
        {
        }
    }
}
