/*
 * Wait message tied to the Wait state, carrying a lock duration and a reason as headers.
 */
using System;
using eIDSigner.Shared.Enums;
using eIDSigner.Shared.Protocol;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Messages
{
    [StateTransition(ProtocolState.Wait)]
    public class WaitForLockMessage : ProtocolMessage
    {
        [HttpHeader("X-AppletProtocol-Type")]
        [MessageDiscriminator]
        public static string Type = typeof(WaitForLockMessage).Name;

        [HttpHeader("X-AppletProtocol-LockDuration")]
        public int LockDuration;

        /// <summary>
        /// Kept as text; SetReason and GetReason convert it to and from the WaitReason enum by
        /// member name.
        /// </summary>
        [HttpHeader("X-AppletProtocol-WaitReason")]
        public string WaitReason;

        public void SetReason(WaitReason waitReason)
        {
            WaitReason = waitReason.ToString();
        }

        public WaitReason? GetReason()
        {
            WaitReason waitReason;
            // Returns null when the text names no member; this TryParse overload is case-sensitive
            // and also accepts numeric strings.
            return Enum.TryParse(WaitReason, out waitReason) ? waitReason : (WaitReason?) null;
        }

        public WaitForLockMessage()
        {
        }
    }
}
