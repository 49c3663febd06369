/*
 * Marks a member as the HTTP body, with an optional content type that defaults to null.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class HttpBody : Attribute
    {
        public HttpBody(string contentType = null)
        {
            ContentType = contentType;
        }
        public string ContentType { get; set; }
    }
}
