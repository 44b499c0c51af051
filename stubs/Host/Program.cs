// Stand-in for the session host, which is not in this source. It sends the scene file to each
// client, starts the session and animations on command, and passes each client's lock, release
// and matrix messages to the others.
// Usage: dotnet run --project stubs/Host -- PORT SCENEFILE; then type "start" or "anim NAME".
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ARSS;

namespace ARSS.Stubs.Host
{
    class Program
    {
        static ArrayList clients = new ArrayList();
        static byte[] sceneData;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            sceneData = File.ReadAllBytes(args[1]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread acceptor = new Thread(new ParameterizedThreadStart(AcceptClients));
            acceptor.IsBackground = true;
            acceptor.Start(listener);
            Console.WriteLine("Listening on port " + port + ". Commands: start, anim NAME");

            // The host ends with its input.
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "start")
                {
                    SendToOthers(null, Message(3, null));
                    Console.WriteLine("Session started.");
                }
                else if (line.StartsWith("anim "))
                {
                    SendToOthers(null, Message(4, Encoding.UTF8.GetBytes(line.Substring(5))));
                    Console.WriteLine("Animation " + line.Substring(5) + " started.");
                }
            }
        }

        static void AcceptClients(object listener)
        {
            while (true)
            {
                ClientData client = new ClientData();
                client.TCPSocket = ((TcpListener)listener).AcceptSocket();
                client.DataReceived += new ClientData.DataReceivedHandler(OnDataReceived);
                client.ClientDisconnected += new ClientData.ClientDisconnectedHandler(OnClientDisconnected);
                lock (clients)
                {
                    clients.Add(client);
                }
                client.ReceiveData();
            }
        }

        /// <summary>
        /// int32 code, then, where there is a payload, its int32 byte count and the bytes.
        /// </summary>
        static byte[] Message(int code, byte[] payload)
        {
            MemoryStream packet = new MemoryStream();
            packet.Write(BitConverter.GetBytes(code), 0, 4);
            if (payload != null)
            {
                packet.Write(BitConverter.GetBytes(payload.Length), 0, 4);
                packet.Write(payload, 0, payload.Length);
            }
            return packet.ToArray();
        }

        /// <summary>
        /// Sends to every client but the sender; a null sender sends to all.
        /// </summary>
        static void SendToOthers(ClientData sender, byte[] message)
        {
            ClientData[] targets;
            lock (clients)
            {
                targets = (ClientData[])clients.ToArray(typeof(ClientData));
            }
            foreach (ClientData c in targets)
            {
                if (c != sender) c.SendData(message, message.Length);
            }
        }

        static void OnDataReceived(ClientData sender, byte[] data)
        {
            int code = BitConverter.ToInt32(data, 0);
            switch (code)
            {
                case 1:
                    sender.Name = Encoding.UTF8.GetString(data, 8, BitConverter.ToInt32(data, 4));
                    Console.WriteLine(sender.Name + " joined.");
                    byte[] scene = Message(2, sceneData);
                    sender.SendData(scene, scene.Length);
                    break;
                case 5:
                case 6:
                case 7:
                    SendToOthers(sender, data);
                    Console.WriteLine("Passed message " + code + " from " + sender.Name + ".");
                    break;
            }
        }

        static void OnClientDisconnected(ClientData sender)
        {
            lock (clients)
            {
                clients.Remove(sender);
            }
            Console.WriteLine(sender.Name + " left.");
        }
    }
}
