/*
 * Checks that ProtocolStateMachine moves a run through its states in order and refuses messages
 * that arrive out of turn. xUnit builds a new instance for each test, so every test starts with a
 * fresh context and listener and no state carries over.
 */
using System;
using eIDSigner.Shared.Messages;
using eIDSigner.Shared.Protocol;
using Xunit;

namespace eIDSigner.Shared.Tests
{
    public class ProtocolStateMachineTests
    {
        private readonly InMemoryProtocolContext _context = new InMemoryProtocolContext();
        private readonly RecordingListener _listener = new RecordingListener();
        private readonly ProtocolStateMachine _stateMachine;

        public ProtocolStateMachineTests()
        {
            _stateMachine = new ProtocolStateMachine(_context);
            _stateMachine.AddProtocolStateListener(_listener);
        }

        [Fact]
        public void RunMovesThroughInitAndSignAndStops()
        {
            _stateMachine.CheckRequestMessage(new HelloMessage("en"));
            Assert.Equal(ProtocolState.Init, _context.GetProtocolState());

            // The service's sign request moves the state from Init to Sign.
            _stateMachine.CheckResponseMessage(new SignRequestMessage());
            Assert.Equal(ProtocolState.Sign, _context.GetProtocolState());

            // The signature data is accepted while in Sign and reports no transition of its own,
            // so Heard has no entry for it.
            _stateMachine.CheckRequestMessage(new SignatureDataMessage());
            _stateMachine.CheckResponseMessage(new FinishedMessage());

            // Finished ends the run: the context is back at Initial and the listener heard stop.
            Assert.Equal(ProtocolState.Initial, _context.GetProtocolState());
            Assert.Equal(new[] { "start", "Init", "Sign", "stop" }, _listener.Heard);
        }

        [Fact]
        public void MessagesOutOfOrderAreRefused()
        {
            // Before Hello the state is Initial, so this signer message and this service message
            // are both refused.
            Assert.Throws<ApplicationException>(() => _stateMachine.CheckRequestMessage(new SignatureDataMessage()));
            Assert.Throws<ApplicationException>(() => _stateMachine.CheckResponseMessage(new FinishedMessage()));

            _stateMachine.CheckRequestMessage(new HelloMessage());
            var e = Assert.Throws<ApplicationException>(() => _stateMachine.CheckRequestMessage(new SignatureDataMessage()));
            // The error names the state the message needs and the state the context is actually
            // in.
            Assert.Equal("Protocol state incorrect. expected: Sign; actual: Init", e.Message);
        }
    }
}
