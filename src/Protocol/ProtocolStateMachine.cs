/*
 * Enforces message order for a run, using attributes on each message class and the state stored in
 * an IProtocolContext. Start requests set a new state and announce a run start. Other requests
 * must match the one state their class allows. Responses may end the run or move it to a new
 * state, and listeners hear each event in registration order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Protocol
{
    public class ProtocolStateMachine
    {
        private readonly IProtocolContext _protocolContext;
        private readonly List<IProtocolStateListener> _protocolStateListeners;

        public ProtocolStateMachine(IProtocolContext protocolContext)
        {
            this._protocolContext = protocolContext;
            _protocolStateListeners = new List<IProtocolStateListener>();
        }

        /// <summary>
        /// Listeners are kept in the order they were added and are never removed; a listener added
        /// twice is notified twice.
        /// </summary>
        public void AddProtocolStateListener(IProtocolStateListener protocolStateListener)
        {
            _protocolStateListeners.Add(protocolStateListener);
        }

        public void CheckResponseMessage(object responseMessage)
        {
            // A response is only valid once a run has set a state; Initial counts as no run.
            if (_protocolContext.GetProtocolState().Equals(ProtocolState.Initial))
            {
                throw new ApplicationException("Responding without a protocol state");
            }

            var response = responseMessage.GetType();

            // Stop handling comes before the transition check, so a class marked with both would
            // have its state removed and then set again.
            if (response.GetCustomAttribute<StopResponseMessage>() != null)
            {
                NotifyProtocolListenersStopProtocolRun();
                _protocolContext.RemoveProtocolState();
            }

            var transition = response.GetCustomAttribute<StateTransition>();

            if (transition != null)
            {
                var newProtocolState = transition.Value;
                _protocolContext.SetProtocolState(newProtocolState);
                NotifyProtocolListenersProtocolStateTransition(newProtocolState);
            }
        }

        public void CheckRequestMessage(object requestMessage)
        {
            var protocolState = _protocolContext.GetProtocolState();

            var request = requestMessage.GetType();
            var startRequest = request.GetCustomAttribute<StartRequestMessage>();

            // Non-start requests need a running protocol and an exact match with their class's
            // single allowed state; for example, SignatureCancelledMessage arriving in SignCerts
            // throws.
            if (startRequest == null)
            {
                if (protocolState.Equals(ProtocolState.Initial))
                {
                    throw new ApplicationException("Expected a protocol start message");
                }

                // state check
                var stateAllowed = request.GetCustomAttribute<ProtocolStateAllowed>();
                // A class without ProtocolStateAllowed is rejected rather than let through.
                if (stateAllowed == null)
                {
                    throw new ApplicationException("Cannot check protocol state for message: "
                        + requestMessage.GetType().Name);
                }

                var expected = stateAllowed.Value;
                if (!protocolState.Equals(expected))
                {
                    throw new ApplicationException("Protocol state incorrect. expected: " + expected 
                        + "; actual: " + protocolState);
                }
            }
            else
            {
                // A start request is accepted in any state, so it restarts the run even
                // mid-protocol. Listeners get StartProtocolRun before the transition to the new
                // state.
                var newProtocolState = startRequest.Value;
                this._protocolContext.SetProtocolState(newProtocolState);
                NotifyProtocolListenersStartProtocolRun();
                NotifyProtocolListenersProtocolStateTransition(newProtocolState);
            }
        }

        private void NotifyProtocolListenersStartProtocolRun()
        {
            foreach (var protocolStateListener in _protocolStateListeners)
            {
                protocolStateListener.StartProtocolRun();
            }
        }

        private void NotifyProtocolListenersStopProtocolRun()
        {
            foreach (var protocolStateListener in _protocolStateListeners)
            {
                protocolStateListener.StopProtocolRun();
            }
        }

        private void NotifyProtocolListenersProtocolStateTransition(ProtocolState protocolState)
        {
            foreach (var protocolStateListener in _protocolStateListeners)
            {
                protocolStateListener.ProtocolStateTransition(protocolState);
            }
        }
    }
}
