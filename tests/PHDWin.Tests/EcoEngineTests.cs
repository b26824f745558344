/*
 * Tests the economics engine's message framing over a loopback TCP pair, and the argument checks
 * of the Arps bend-segment fitter. Each socket test binds a listener to port 0 so the OS picks a
 * free port, then connects a client. One EcoMessage sends on the client and another, built on the
 * accepted socket, receives. Values must be read back in the same order they were added.
 */
using System;
using System.Net;
using System.Net.Sockets;
using PRIVARA.PHD.EcoEngine;
using Xunit;

namespace PHDWin.Tests
{
    public class EcoEngineTests
    {
        [Fact]
        public void EcoMessage_SentOverASocket_IsReceivedWithItsCommandAndValuesInOrder()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                // Connect completes against the listener's backlog, so AcceptSocket on the same
                // thread returns at once without needing a second thread.
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                using (var server = listener.AcceptSocket())
                {
                    var date = new DateTime(2020, 5, 6, 7, 8, 9);
                    var sent = new EcoMessage(client, CmdType.OpenCase);
                    sent.AddInt(42);
                    sent.AddString("abc");
                    sent.AddDate(date);
                    sent.AddDouble(1.5);
                    // 1L << 40 is 1,099,511,627,776, which is outside the int range, so a path
                    // that cut the value to 32 bits would fail here.
                    sent.AddInt64(1L << 40);
                    Assert.True(sent.Send(false));

                    var received = new EcoMessage(server);
                    Assert.True(received.Receive());
                    Assert.Equal(CmdType.OpenCase, received.Cmd);
                    // Equal sizes on both ends show the receiver took the whole body from the
                    // stream, command included.
                    Assert.Equal(sent.GetSize(), received.GetSize());
                    Assert.Equal(42, received.GetInt());
                    Assert.Equal("abc", received.GetString());
                    Assert.Equal(date, received.GetDate());
                    Assert.Equal(1.5, received.GetDouble());
                    Assert.Equal(1L << 40, received.GetInt64());
                }
            }
            listener.Stop();
            // A message that has no socket reports failure from Send.
            Assert.False(new EcoMessage(null, CmdType.OpenCase).Send());
        }

        [Fact]
        public void EcoMessage_AShortMessageFollowedAtOnceByAnother_LeavesTheSecondIntact()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                using (var server = listener.AcceptSocket())
                {
                    var first = new EcoMessage(client, CmdType.OpenCase);
                    first.AddInt(1);
                    // Both sends finish before any receive, so the two frames can arrive together
                    // in a single read; the first Receive must take only its own bytes.
                    Assert.True(first.Send(false));
                    var second = new EcoMessage(client, CmdType.OpenCase);
                    second.AddString("second message");
                    Assert.True(second.Send(false));

                    // If a Receive wrongly waits for bytes the first read already consumed, the
                    // five-second timeout ends the test instead of hanging it.
                    server.ReceiveTimeout = 5000;
                    var received = new EcoMessage(server);
                    Assert.True(received.Receive());
                    Assert.Equal(1, received.GetInt());
                    Assert.True(received.Receive());
                    Assert.Equal(CmdType.OpenCase, received.Cmd);
                    Assert.Equal("second message", received.GetString());
                }
            }
            listener.Stop();
        }

        [Fact]
        public void BendArpsSegment_RefusesAMidPointOutsideTheSegmentBeforeCallingTheDeclineLibrary()
        {
            var seg = new SegStruct();
            DateTime start = new DateTime(2020, 1, 1), mid = new DateTime(2021, 1, 1), end = new DateTime(2022, 1, 1);

            // Four refused cases in turn: the mid date on the start date, the mid date on the end
            // date, a mid rate equal to the start rate of 100, and rates of 10, 5 and 100 that
            // rise at the end.
            Assert.False(ParametricFunctions.BendArpsSegment(100, start, 50, start, 10, end, 0.05, ref seg));
            Assert.False(ParametricFunctions.BendArpsSegment(100, start, 50, end, 10, end, 0.05, ref seg));
            Assert.False(ParametricFunctions.BendArpsSegment(100, start, 100, mid, 10, end, 0.05, ref seg));
            Assert.False(ParametricFunctions.BendArpsSegment(10, start, 5, mid, 100, end, 0.05, ref seg));
        }
    }
}
