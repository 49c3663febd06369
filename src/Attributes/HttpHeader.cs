/*
 * Marks a member with a header name, which defaults to an empty string.
 */
using System;

namespace eIDSigner.Shared.Attributes
{
    public class HttpHeader : Attribute
    {
        public HttpHeader(string value = "")
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
