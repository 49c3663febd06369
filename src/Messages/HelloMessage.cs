/*
 * Opening request of a run. Its StartRequestMessage(Init) mark lets CheckRequestMessage accept it
 * in any state, set the state to Init and notify listeners. Transport leaves out the Language
 * header when it is null.
 */
using System;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Messages
{
    [ResponsesAllowed(typeof(SignCertificatesRequestMessage), typeof(SignRequestMessage), typeof(WaitForLockMessage),
        typeof(FinishedMessage))]
    [StartRequestMessage(ProtocolState.Init)]
    public class HelloMessage : ProtocolMessage
    {
        [HttpHeader(HttpHeaderPrefix + "Type")]
        [MessageDiscriminator]
        public static string Type = typeof(HelloMessage).Name;

        [HttpHeader(HttpHeaderPrefix + "Language")]
        public string Language;

        public HelloMessage()
        {
        }

        public HelloMessage(string language)
        {
            this.Language = language;
        }
    }
}
