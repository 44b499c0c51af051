using System;
using System.Net.Sockets;
using System.Threading;

namespace ARSS
{
    /// <summary>
    /// One end of a session connection. TCP keeps no message boundaries, so every message goes out
    /// as an int32 byte count followed by the message, and DataReceived is raised once per whole
    /// message.
    /// </summary>
    public class ClientData
    {
        public delegate void DataReceivedHandler(ClientData sender, byte[] data);
        public delegate void ClientDisconnectedHandler(ClientData sender);

        public event DataReceivedHandler DataReceived;
        public event ClientDisconnectedHandler ClientDisconnected;

        public string Name { get; set; }
        public Socket TCPSocket { get; set; }

        private object sendLock = new object();

        public ClientData()
        {
            Name = "";
            TCPSocket = null;
        }

        public void SendData(byte[] buffer, int length)
        {
            byte[] frame = new byte[4 + length];
            BitConverter.GetBytes(length).CopyTo(frame, 0);
            Array.Copy(buffer, 0, frame, 4, length);
            try
            {
                // Messages from several threads must not interleave.
                lock (sendLock)
                {
                    TCPSocket.Send(frame);
                }
            }
            catch (Exception e)
            {
                // The receiving thread sees the broken connection and raises ClientDisconnected.
                Logger.Instance.Log("ClientData.SendData failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Starts receiving on a background thread and returns at once.
        /// </summary>
        public void ReceiveData()
        {
            Thread receiver = new Thread(new ParameterizedThreadStart(ReceiveLoop));
            receiver.IsBackground = true;
            receiver.Start(TCPSocket);
        }

        public void Disconnect()
        {
            TCPSocket.Close();
        }

        protected void ReceiveLoop(object socketObject)
        {
            Socket socket = (Socket)socketObject;
            byte[] sizeBuffer = new byte[4];
            try
            {
                while (ReadAll(socket, sizeBuffer))
                {
                    byte[] data = new byte[BitConverter.ToInt32(sizeBuffer, 0)];
                    if (!ReadAll(socket, data)) break;
                    try
                    {
                        DataReceivedHandler handler = DataReceived;
                        if (handler != null) handler(this, data);
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Log("ClientData.DataReceived failed. Reason: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log("ClientData receive ended. Reason: " + e.Message);
            }

            try
            {
                ClientDisconnectedHandler disconnected = ClientDisconnected;
                if (disconnected != null) disconnected(this);
            }
            catch (Exception e)
            {
                Logger.Instance.Log("ClientData.ClientDisconnected failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Fills the buffer; false when the peer closed the connection first.
        /// </summary>
        static bool ReadAll(Socket socket, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = socket.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
                if (count == 0) return false;
                read += count;
            }
            return true;
        }
    }
}
