/*
 * Checks ClientData's length-prefixed framing over a real loopback socket pair. Whole messages
 * must arrive intact and in order, and closing one end must raise ClientDisconnected on the other.
 * An exception thrown by a DataReceived handler must be logged without ending the receive loop.
 * Each test builds its own pair with Connect and waits at most five seconds for each event.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ARSS;
using Xunit;

namespace ARSS.Tests
{
    public class ClientDataTests
    {
        // Two connected ends over loopback: the first is the one that receives.
        static ClientData[] Connect()
        {
            // Port 0 lets the OS choose a free port, read back through LocalEndpoint; Connect
            // completes against the listen backlog before AcceptSocket runs, so one thread can do
            // both.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ClientData sender = new ClientData();
            sender.TCPSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sender.TCPSocket.Connect((IPEndPoint)listener.LocalEndpoint);
            ClientData receiver = new ClientData();
            receiver.TCPSocket = listener.AcceptSocket();
            // Stopping the listener closes only the listening socket; the accepted connection
            // stays open.
            listener.Stop();
            return new ClientData[] { receiver, sender };
        }

        [Fact]
        public void MessagesArriveWholeAndPeerCloseIsReported()
        {
            ClientData[] ends = Connect();
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            ManualResetEventSlim disconnected = new ManualResetEventSlim();
            ends[0].DataReceived += (s, data) => received.Add(data);
            ends[0].ClientDisconnected += s => disconnected.Set();
            ends[0].ReceiveData();

            // The first is larger than one socket read; the second is sent from a bigger buffer.
            byte[] scene = new byte[300000];
            new Random(1).NextBytes(scene);
            ends[1].SendData(scene, scene.Length);
            // Only the first 4 of the 6 bytes are framed, so receiving exactly {3,0,0,0} shows
            // that the length argument sets the message.
            ends[1].SendData(new byte[] { 3, 0, 0, 0, 99, 99 }, 4);

            byte[] first, second;
            Assert.True(received.TryTake(out first, 5000));
            Assert.True(received.TryTake(out second, 5000));
            Assert.Equal(scene, first);
            Assert.Equal(new byte[] { 3, 0, 0, 0 }, second);

            ends[1].Disconnect();
            Assert.True(disconnected.Wait(5000));
            // No further message may appear, so the closed stream was not misread as an empty or
            // partial frame.
            Assert.Empty(received);
        }

        [Fact]
        public void ThrowingHandlerDoesNotStopReceiving()
        {
            ClientData[] ends = Connect();
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            ends[0].DataReceived += (s, data) =>
            {
                received.Add(data);
                throw new InvalidOperationException("handler failed");
            };
            ends[0].ReceiveData();

            ends[1].SendData(new byte[] { 5 }, 1);
            ends[1].SendData(new byte[] { 6 }, 1);

            byte[] message;
            Assert.True(received.TryTake(out message, 5000));
            // This second take succeeds only if the loop kept running after the first handler
            // threw.
            Assert.True(received.TryTake(out message, 5000));
            Assert.Equal(new byte[] { 6 }, message);
            ends[1].Disconnect();
        }
    }
}
