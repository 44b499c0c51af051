/*
 * Modal dialog that connects to the host, sends the nickname, receives the scene description, and
 * closes with true when the host starts the session. Loaded opens the socket and begins an
 * asynchronous connect. Connected sends the nickname and starts receiving. OnDataReceived handles
 * messages by action code. Socket callbacks run off the UI thread, so every status change goes
 * through the Dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Text;
using ARSS.Client;
using System;
using System.Net.Sockets;
using System.Net;
using ARSS.Common;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace ARSS.Visual
{
    public partial class ConnectingDialog : Window
    {
        public string ServerIPAddress { get; set; }
        public int ServerPort { get; set; }

        public ConnectingDialog()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ConnectingDialog_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(ConnectingDialog_Closing);
        }

        void ConnectingDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            Core.Instance.MyData.ClientDisconnected -= new ClientData.ClientDisconnectedHandler(OnClientDisconnected);
            Core.Instance.MyData.DataReceived -= new ClientData.DataReceivedHandler(OnDataReceived);
            // Only a started session keeps the connection; the window's X closes it like Cancel.
            if (this.DialogResult != true) Core.Instance.MyData.TCPSocket.Close();
        }
        
        /// <summary>
        /// The socket is stored on the shared ClientData so that its SendData and ReceiveData use
        /// this connection.
        /// </summary>
        protected void ConnectingDialog_Loaded(object sender, RoutedEventArgs e)
        {
            //socket
            Core.Instance.MyData.TCPSocket = new Socket(
                AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            //connect
            SocketAsyncEventArgs socketArgs = new SocketAsyncEventArgs();
            socketArgs.Completed += new EventHandler<SocketAsyncEventArgs>(Connected);
            socketArgs.UserToken = Core.Instance.MyData.TCPSocket;
            // Must be a literal IP address; IPAddress.Parse does not resolve host names.
            socketArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(ServerIPAddress), ServerPort);
            // False means the connect completed at once and Completed is not raised.
            if (!Core.Instance.MyData.TCPSocket.ConnectAsync(socketArgs)) Connected(Core.Instance.MyData.TCPSocket, socketArgs);

            // Shows the failure text if the connection drops before the session starts.
            Core.Instance.MyData.ClientDisconnected += new ClientData.ClientDisconnectedHandler(OnClientDisconnected);
            
        }

        protected void OnClientDisconnected(ClientData sender)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    StatusTextBlock.Text = "Connection failed.";
                }));
        }

        /// <summary>
        /// The nickname message is a 4-byte action code, a 4-byte length, then the UTF-8 bytes, in
        /// BitConverter's machine byte order. For example, the name "Ann" gives code 1, length 3,
        /// and 8 + 3 = 11 bytes sent.
        /// </summary>
        protected void Connected(object sender, SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    StatusTextBlock.Text = "Connected.Synchronizing data...";
                }));

                //send nickname
                MemoryStream msName = new MemoryStream();
                msName.Write(BitConverter.GetBytes((int)NetworkActionCodesEnum.UserNickname), 0, 4);
                byte[] byteName = Encoding.UTF8.GetBytes(Core.Instance.MyData.Name);
                msName.Write(BitConverter.GetBytes(byteName.Length), 0, 4);
                msName.Write(byteName, 0, byteName.Length);
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // what was written, so the count is passed explicitly.
                Core.Instance.MyData.SendData(msName.GetBuffer(), 8 + byteName.Length);

                // Attached before ReceiveData starts, so any message it delivers reaches
                // OnDataReceived.
                Core.Instance.MyData.DataReceived += new ClientData.DataReceivedHandler(OnDataReceived);
                Core.Instance.MyData.ReceiveData();
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    StatusTextBlock.Text = "Connection failed.";
                }));
            }
        }

        /// <summary>
        /// Every payload starts with a 4-byte action code. SendSceneData then carries a 4-byte
        /// length and that many bytes of scene XML, loaded into Core's SceneData. Codes other than
        /// the two handled here are ignored.
        /// </summary>
        protected void OnDataReceived(ClientData sender, byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            byte[] dataSize = new byte[4];
            ms.Read(dataSize, 0, 4);
            int networkActionCode = BitConverter.ToInt32(dataSize, 0);

            switch ((NetworkActionCodesEnum)networkActionCode)
            {
                case NetworkActionCodesEnum.SendSceneData:
                    ms.Read(dataSize, 0, 4);
                    int buffSize = BitConverter.ToInt32(dataSize, 0);
                    // A negative length, or one longer than the remaining bytes, drops the
                    // message. For example, with a 20-byte payload, 12 bytes remain after the 8
                    // header bytes, so a length of 13 is rejected.
                    if (buffSize < 0 || buffSize > ms.Length - ms.Position)
                    {
                        break;
                    }
                    byte[] buffer = new byte[buffSize];
                    ms.Read(buffer, 0, buffSize);
                    XmlReader xml = XmlReader.Create(new MemoryStream(buffer));
                    Core.Instance.SceneData.LoadScene(xml);
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            StatusTextBlock.Text = "Data synchronized. Waiting for host to start session...";
                        }));
                    break;

                case NetworkActionCodesEnum.StartSession:
                    // Setting DialogResult closes the dialog and makes ShowDialog return true. The
                    // HasValue check means a repeated StartSession is ignored.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!this.DialogResult.HasValue)
                            {
                                this.DialogResult = true;
                            }
                        }));
                    break;
            }
        }

        /// <summary>
        /// Closing with false makes ShowDialog in MainWindow return false.
        /// </summary>
        protected void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Core.Instance.MyData.TCPSocket.Close();
        }

    }
}
