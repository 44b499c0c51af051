/*
 * Presents the shared AR scene. It loads every scene and action node's model from a XAML file,
 * paints camera frames as the background and places models from marker poses. Tracking results,
 * camera frames and network packets arrive through OnARUpdate, OnCameraUpdate and OnDataReceived,
 * and each is marshalled onto the window's dispatcher before touching models. An action marker can
 * grab a child of the root and broadcast its pose with UpdateMatrix packets, while LockNode,
 * ReleaseNode and UpdateMatrix packets from other clients mark, free or move nodes here. A 50 ms
 * timer interpolates the current animation set between key frames.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Timers;
using ARSS.Common;
using ARSS.Util;
using ARSS.Components;
using System.Text;
using System.Drawing;

namespace ARSS.Visual
{
    public partial class PresentWindow : Window, IPresenter
    {
        /// <summary>
        /// Action markers keyed by marker ID, filled in the Loaded handler and walked on each
        /// tracking update.
        /// </summary>
        private Dictionary<int, ActionMarker> actions;
        /// <summary>
        /// The core's SceneData.Root; nodes released by a marker are reattached here.
        /// </summary>
        private SceneNode rootSceneNode;
        /// <summary>
        /// Wall-clock time of the last animation step; each tick adds the real gap to
        /// animationTimeElapsed, so a late tick does not slow the animation.
        /// </summary>
        private DateTime previousTime;
        /// <summary>
        /// Index of the key frame the animation is leaving; a tick reads this frame and the next.
        /// </summary>
        private int currentAnimationFrame;
        private double animationTimeElapsed;
        private ArrayList currentAnimationSet;
        private DispatcherTimer animationTimer;

        public PresentWindow()
        {
            InitializeComponent();
            // Ticks on the UI thread, which owns the scene nodes; one timer serves every animation.
            animationTimer = new DispatcherTimer();
            animationTimer.Interval = TimeSpan.FromMilliseconds(50);
            animationTimer.Tick += new EventHandler(animationTimer_Tick);
            this.Loaded += new RoutedEventHandler(PresentWindow_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(PresentWindow_Closing);

            ARSS.Client.Core.Instance.MyData.DataReceived += new ClientData.DataReceivedHandler(OnDataReceived);

        }

        /// <summary>
        /// Every packet starts with an int32 NetworkActionCodesEnum value, and strings are an int32
        /// byte count followed by UTF-8 bytes. A count below zero or past the end of the packet
        /// drops the whole packet, and unknown codes are ignored.
        /// </summary>
        protected void ProcessNetworkPacket(ClientData sender, byte[] data)
        {
            MemoryStream packet = new MemoryStream(data);
            byte[] intBuffer = new byte[4];
            packet.Read(intBuffer, 0, 4);
            // Packet read from base 0;
            int msgType = BitConverter.ToInt32(intBuffer, 0);

            switch ((NetworkActionCodesEnum)msgType)
            {// Start animation.

                case NetworkActionCodesEnum.SetSceneAnimation:
                    {
                        packet.Read(intBuffer, 0, 4);
                        int nameLen = BitConverter.ToInt32(intBuffer, 0);
                        if (nameLen < 0 || nameLen > packet.Length - packet.Position) return;
                        byte[] name = new byte[nameLen];
                        packet.Read(name, 0, nameLen);
                        StartAnimation(Encoding.UTF8.GetString(name));

                        break;
                    }
                // Carries the node name and the locking client's name; storing the latter in
                // Locker stops ActionMarker ticks on this client from grabbing that node.
                case NetworkActionCodesEnum.LockNode:
                    {
                        packet.Read(intBuffer, 0, 4);
                        int nameLen = BitConverter.ToInt32(intBuffer, 0);
                        if (nameLen < 0 || nameLen > packet.Length - packet.Position) return;
                        byte[] name = new byte[nameLen];
                        packet.Read(name, 0, nameLen);

                        packet.Read(intBuffer, 0, 4);
                        nameLen = BitConverter.ToInt32(intBuffer, 0);
                        if (nameLen < 0 || nameLen > packet.Length - packet.Position) return;
                        byte[] locker = new byte[nameLen];
                        packet.Read(locker, 0, nameLen);

                        SceneNode moving = FindSceneNode(Encoding.UTF8.GetString(name), ARSS.Client.Core.Instance.SceneData.Root);
                        // A node held by a local marker is not under the root, and an unknown name
                        // finds nothing; the packet is dropped.
                        if (moving == null) break;

                        moving.Locker = Encoding.UTF8.GetString(locker);
                        break;
                    }
                // If a local marker holds the named node, the release goes through
                // ActionMarkerReleased so the node returns to the root where the marker left it;
                // otherwise only the lock mark is cleared.
                case NetworkActionCodesEnum.ReleaseNode:
                    {
                        packet.Read(intBuffer, 0, 4);
                        int nameLen = BitConverter.ToInt32(intBuffer, 0);
                        if (nameLen < 0 || nameLen > packet.Length - packet.Position) return;
                        byte[] name = new byte[nameLen];
                        packet.Read(name, 0, nameLen);
                        string objName = Encoding.UTF8.GetString(name);
                        foreach (ActionMarker a in actions.Values)
                        {
                            if (a.IsUsing && a.LockedNode != null)
                            {
                                if (a.LockedNode.Name.CompareTo(objName) == 0)
                                {
                                    a.LockedNode.Locker = "";
                                    ActionMarkerReleased(a);
                                    return;
                                }
                            }
                        }


                        SceneNode moving = FindSceneNode(objName, ARSS.Client.Core.Instance.SceneData.Root);
                        if (moving == null) break;


                        moving.Locker = "";
                        break;
                    }
                // The matrix is the node's pose relative to the scene root, as
                // SynchronizeNodeMatrix sends it. It becomes the node's local TransformMatrix and
                // shows on screen when OnARUpdate next places the root and runs UpdateChildMatrix.
                case NetworkActionCodesEnum.UpdateMatrix:
                    {//Matrix transform for 3D model
                        packet.Read(intBuffer, 0, 4);
                        int nameLen = BitConverter.ToInt32(intBuffer, 0);
                        if (nameLen < 0 || nameLen > packet.Length - packet.Position) return;
                        byte[] name = new byte[nameLen];
                        packet.Read(name, 0, nameLen);

                        // Sixteen 8-byte doubles, in the order MatrixUtil.GetMatrixFromWPF gives
                        // them in SynchronizeNodeMatrix.
                        double[] matrix = new double[16];
                        byte[] buffer = new byte[8];

                        for (int i = 0; i < 16; i++)
                        {
                            packet.Read(buffer, 0, 8);
                            matrix[i] = BitConverter.ToDouble(buffer, 0);
                        }

                        SceneNode moving = FindSceneNode(Encoding.UTF8.GetString(name), ARSS.Client.Core.Instance.SceneData.Root);
                        if (moving == null) break;

                        moving.TransformMatrix = MatrixUtil.GetWPFMatrix(matrix);
                        break;
                    }
            }
            


        }

        /// <summary>
        /// Invoke blocks the receiving thread until the packet is handled on the UI thread, which
        /// owns the models, so packets from that thread are applied one at a time in arrival order.
        /// </summary>
        protected void OnDataReceived(ClientData sender, byte[] data)
        {
            this.Dispatcher.Invoke(new Action(
                delegate()
                {
                    
                    ProcessNetworkPacket(sender, data);
                }));
        }


        /// <summary>
        /// Depth-first search that checks a node before its children and returns the first node
        /// whose Name equals name, or null. Nodes held by a marker sit under the marker's node
        /// rather than the root, so a search from the root misses them.
        /// </summary>
        protected SceneNode FindSceneNode(string name, SceneNode sourceNode)
        {
            SceneNode ret = null;


            if (sourceNode.Name.CompareTo(name) == 0)
            {

                ret = sourceNode;
            }
            else foreach (SceneNode s in sourceNode.Children)
            {
                ret = FindSceneNode(name, s);
                if (ret != null) break;
            }

            return ret;
        }

        /// <summary>
        /// Recursively prepare scene node.
        /// </summary>
        /// <param name="node">Scene node.</param>
        protected void PrepareSceneNode(SceneNode node)
        {


            // Every model goes straight into ModelContainer, not nested; the hierarchy lives only
            // in SceneNode and is applied by UpdateChildMatrix composing matrices. A missing file
            // throws out of the Loaded handler.
            FileStream fs = new FileStream(node.ModelPath, FileMode.Open);
            node.Model3D = (ModelVisual3D)System.Windows.Markup.XamlReader.Load(fs);
            fs.Close();
            ModelContainer.Children.Add(node.Model3D);
            foreach (SceneNode s in node.Children)
            {
                PrepareSceneNode(s);
            }
        }

        protected void HideModel(ModelVisual3D model)
        {
            // A zero scale collapses the model to a point; the next transform that OnARUpdate sets
            // makes it visible again.
            model.Transform = new ScaleTransform3D(0, 0, 0);
        }

        protected void PresentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            rootSceneNode = ARSS.Client.Core.Instance.SceneData.Root;

            PrepareSceneNode(rootSceneNode);


            // Action node models stay hidden until their marker is seen. A repeated MarkerID makes
            // Dictionary.Add throw.
            actions = new Dictionary<int, ActionMarker>();
            ActionMarker a;
            foreach (SceneNode s in ARSS.Client.Core.Instance.SceneData.Actions)
            {
                a = new ActionMarker();
                FileStream fs = new FileStream(s.ModelPath, FileMode.Open);
                s.Model3D = (ModelVisual3D)System.Windows.Markup.XamlReader.Load(fs);
                fs.Close();
                HideModel(s.Model3D);
                a.ARCode = s.MarkerID;
                a.SNode = s;
                ModelContainer.Children.Add(s.Model3D);
                actions.Add(a.ARCode, a);
            }

            // Models and actions are set up before the presentation starts, because OnARUpdate and
            // GetCollision read them. A failed start disconnects, which closes this window.
            ARSS.Client.Core.Instance.MyData.ClientDisconnected += new ClientData.ClientDisconnectedHandler(OnDisconnectedFromServer);

            ARSS.Client.Core.Instance.StartPresentation();
        }

        protected void OnDisconnectedFromServer(ClientData sender)
        {
            // The message box blocks until dismissed, so the window closes only after the user
            // clicks OK.
            MessageBox.Show("Disconnected from server.", "Disconnected", MessageBoxButton.OK, MessageBoxImage.Hand);
            this.Dispatcher.Invoke(new Action(
                delegate()
                {
                    this.Close();
                }));
        }

        protected void PresentWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Removing a new delegate instance works because delegates compare by target and
            // method; after this, no disconnect event or packet reaches the closing window.
            ARSS.Client.Core.Instance.MyData.ClientDisconnected -= new ClientData.ClientDisconnectedHandler(OnDisconnectedFromServer);
            ARSS.Client.Core.Instance.MyData.DataReceived -= new ClientData.DataReceivedHandler(OnDataReceived);

            ModelContainer = null;
            if (ARSS.Client.Core.Instance.MyData.TCPSocket.Connected)
            {
                ARSS.Client.Core.Instance.MyData.Disconnect();
            }
            ARSS.Client.Core.Instance.CurrentState = ARSS.Client.Core.emSTATE.emINIT;
        }

        /// <summary>
        /// Gives each descendant a world matrix equal to its local TransformMatrix times its
        /// parent's world matrix, where WPF applies the left matrix first. Example: a child offset
        /// (1,0,0) under a parent whose world matrix is a pure translation of (5,0,0) lands at
        /// (6,0,0).
        /// </summary>
        protected void UpdateChildMatrix(SceneNode parentNode, Matrix3D matrix)
        {
            Matrix3D newMatrix;
            MatrixTransform3D tR;
            foreach (SceneNode s in parentNode.Children)
            {
                newMatrix = Matrix3D.Multiply(s.TransformMatrix, matrix);
                tR = new MatrixTransform3D();
                tR.Matrix = newMatrix;
                s.Model3D.Transform = tR;
                UpdateChildMatrix(s, newMatrix);
            }
        }

        /// <summary>
        /// Moves the marker's node back under the root without changing its on-screen pose, hides
        /// the marker model, then lets release clear the lock, send ReleaseNode and null
        /// LockedNode. The order matters because release erases the LockedNode this method reads.
        /// </summary>
        public void ActionMarkerReleased(ActionMarker am)
        {
            am.IsUsing = false;
            SceneNode lockedNode = am.LockedNode;
            am.SNode.Children.Remove(lockedNode);
            lockedNode.ParentNode = rootSceneNode;
            rootSceneNode.Children.Add(lockedNode);
            
            // ParentNode is already the root here, so this is the root's world matrix, and the
            // node's world matrix times its inverse is the node's pose relative to the root.
            Matrix3D rootInverse = lockedNode.ParentNode.Model3D.Transform.Value;
            rootInverse.Invert();
            Matrix3D nodeMatrix = lockedNode.Model3D.Transform.Value;
            Matrix3D matrix = Matrix3D.Multiply(nodeMatrix, rootInverse);
            lockedNode.TransformMatrix = matrix;
            HideModel(am.SNode.Model3D);
            am.release();
            Logger.Instance.Log(am.SNode.Name + " released.");


            
        }

        /// <summary>
        /// Sends the node's world pose relative to the scene root, so a receiver can apply it under
        /// its own root whatever pose its board has. Layout: the int32 UpdateMatrix code, the
        /// length-prefixed UTF-8 name, then sixteen 8-byte doubles.
        /// </summary>
        protected void SynchronizeNodeMatrix(SceneNode sceneNode)
        {
            Matrix3D rootInverse = Client.Core.Instance.SceneData.Root.Model3D.Transform.Value;
            rootInverse.Invert();
            Matrix3D nodeMatrix = sceneNode.Model3D.Transform.Value;
            Matrix3D matrix = Matrix3D.Multiply(nodeMatrix, rootInverse);
            double[] matrixArray = MatrixUtil.GetMatrixFromWPF(matrix);

            MemoryStream data = new MemoryStream();
            data.Write(BitConverter.GetBytes((int)NetworkActionCodesEnum.UpdateMatrix), 0, 4);
            byte[] nameData = Encoding.UTF8.GetBytes(sceneNode.Name);
            data.Write(BitConverter.GetBytes(nameData.Length), 0, 4);
            data.Write(nameData, 0, nameData.Length);

            for (int i = 0; i < 16; i++)
            {
                data.Write(BitConverter.GetBytes(matrixArray[i]), 0, 8);

            }

            ARSS.Client.Core.Instance.MyData.SendData(data.ToArray(), (int)data.Length);
        }

        /// <summary>
        /// Snaps each target in the first key frame to that frame's position, changing only the
        /// translation so rotation and scale stay, then restarts the timer from frame 0. Targets
        /// are looked up only among the root's direct children. An unknown set name, an empty set
        /// or an unknown target throws and is logged, and targets moved before the failure keep
        /// their new position.
        /// </summary>
        public void StartAnimation(string animationName)
        {
            Logger.Instance.Log("Start animation - " + animationName);
            try
            {
                animationTimeElapsed = 0;
                previousTime = DateTime.Now;
                currentAnimationFrame = 0;
                currentAnimationSet = ARSS.Client.Core.Instance.SceneData.Animations[animationName];
                SceneNode target;
                foreach (AnimationNode a in ((KeyFrame)currentAnimationSet[0]).Nodes)
                {
                    target = null;
                    foreach (SceneNode s in rootSceneNode.Children)
                    {
                        if (a.Target.CompareTo(s.Name) == 0)
                        {
                            target = s;
                            break;
                        }
                    }
                    

                    Matrix3D matrix = target.TransformMatrix;
                    matrix.OffsetX = a.X;
                    matrix.OffsetY = a.Y;
                    matrix.OffsetZ = a.Z;
                    target.TransformMatrix = matrix;
                }

                
                // A running animation gives way to the new one.
                animationTimer.Stop();
                animationTimer.Start();
                
            }
            catch (Exception e)
            {
                Logger.Instance.Log("Failed to start animation. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Advances by real elapsed time, not by tick count. When the last key is reached, the
        /// timer stops and the targets snap to that key. A set with fewer than two frames, or any
        /// other exception, also stops the timer.
        /// </summary>
        protected void animationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                double timeFromPrevious = (DateTime.Now - previousTime).TotalSeconds;

                KeyFrame nextKey = (KeyFrame)currentAnimationSet[currentAnimationFrame + 1];
                KeyFrame currentKey = (KeyFrame)currentAnimationSet[currentAnimationFrame];
                bool animationEnd = false;

                animationTimeElapsed += timeFromPrevious;
                previousTime = DateTime.Now;

                if (animationTimeElapsed >= nextKey.TSec)
                {
                    // The index moves only for the next tick; currentKey and nextKey were read
                    // above, so this tick still uses the old pair.
                    currentAnimationFrame++;

                    if (currentAnimationFrame >= currentAnimationSet.Count - 1)
                    {
                        animationEnd = true;
                        animationTimer.Stop();
                        Logger.Instance.Log("Animation stopped.");
                    }
                }

                double x    = 0;
                double y    = 0;
                double z    = 0;
                SceneNode targetNode = null;
                // Fraction of the way from currentKey to nextKey. Example: keys at 0 s and 2 s
                // with 0.5 s elapsed give 0.25, so x lies a quarter of the way from current.X to
                // next.X.
                double interpolate = (animationTimeElapsed - currentKey.TSec) / (nextKey.TSec - currentKey.TSec);
                for (int i = 0; i < currentKey.Nodes.Count; i++)
                {
                    // Nodes are paired by position in the two key frames, so each frame lists its
                    // targets in the same order.
                    AnimationNode next = (AnimationNode)nextKey.Nodes[i];
                    AnimationNode current = (AnimationNode)currentKey.Nodes[i];
                    foreach (SceneNode s in rootSceneNode.Children)
                    {
                        if (current.Target.CompareTo(s.Name) == 0)
                        {
                            targetNode = s;
                            break;
                        }
                    }
                    Matrix3D newMatrix = targetNode.TransformMatrix;
                    if (!animationEnd)
                    {
                        x = (next.X - current.X) * interpolate + current.X;
                        y = (next.Y - current.Y) * interpolate + current.Y;
                        z = (next.Z - current.Z) * interpolate + current.Z;

                        newMatrix.OffsetX = x;
                        newMatrix.OffsetY = y;
                        newMatrix.OffsetZ = z;



                    }
                    else
                    {
                        newMatrix.OffsetX = next.X;
                        newMatrix.OffsetY = next.Y;
                        newMatrix.OffsetZ = next.Z;
                    }
                    targetNode.TransformMatrix = newMatrix;
                }
            }
            catch (Exception)
            {
                animationTimer.Stop();
                Logger.Instance.Log("Animation stopped.");
            }
        }

        public void OnCameraUpdate(byte[] buffer)
        {
            // Invoke runs the frame on the UI thread while the caller waits, so buffer is read
            // before this method returns.
            LayoutRoot.Dispatcher.Invoke(new Action(
                delegate()
                {
                    CamVideoInfo info = ARSS.Client.Core.Instance.GetCamVideoInfo();
                    System.Windows.Media.PixelFormat pxf;
                    // GDI+ 24-bit RGB stores bytes blue first, which matches WPF Bgr24; any other
                    // format is treated as 32 bits per pixel.
                    if (info.VideoPixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    {
                        pxf = System.Windows.Media.PixelFormats.Bgr24;
                    }
                    else
                    {
                        pxf = System.Windows.Media.PixelFormats.Bgr32;
                    }

                    // The image is created at the desktop's DPI, taken from a Graphics for the
                    // screen.
                    Graphics g = Graphics.FromHwnd(IntPtr.Zero);

                    BitmapSource videoSource = BitmapSource.Create(info.Width, info.Height, g.DpiX, g.DpiY, pxf, null, buffer, info.Stride);
                    g.Dispose();

                    VideoBrush.ImageSource = videoSource;

                    
                }), null);
        }

        /// <summary>
        /// Each result is either the board (ID -1), which positions the whole scene, or a known
        /// action marker, which positions its own node and any node it holds; other IDs are
        /// skipped. Markers that hold a node but are missing from this update are released at the
        /// end.
        /// </summary>
        public void OnARUpdate(System.Collections.ArrayList results)
        {
            MainViewPort.Dispatcher.Invoke(new Action(
                delegate()
                    {

                    // Only markers that hold a node are reset here. A marker that is counting down
                    // keeps IsDetected true across updates, so startCountDown runs only on its
                    // first sighting and again after a release.
                    foreach(ActionMarker am in actions.Values)
                    {
                        if (am.IsUsing)
                            am.IsDetected = false;
                    }

                    ARMarker result;
                    SceneNode rootNode = null;
                    for (int i = 0; i < results.Count; i++)
                    {
                        result = (ARMarker)results[i];
                        MatrixTransform3D tR = new MatrixTransform3D();
                        Matrix3D childMatrix = MatrixUtil.GetWPFMatrix(result.TransMatrix);
                        if (result.ID == -1)
                        {
                            // The board moves the scene only when it is the sole result; with any
                            // other marker in the update, the scene keeps its last pose.
                            if (results.Count == 1)
                            {
                                rootNode = rootSceneNode;
                            }
                                
                        }
                        else if (actions.ContainsKey(result.ID))
                        {
                            ActionMarker am = actions[result.ID];

                            //Do action
                            if ((am.SNode as ActSceneNode).ActionCode != 1 || am.Ignore) continue;
                            rootNode = am.SNode;
                            if  (!am.IsUsing && !am.IsDetected) am.startCountDown();
                            else
                            {
                                // Reads the held node's world transform before this update
                                // rewrites it below, so the pose sent is the one from the previous
                                // update.
                                if (am.IsUsing) this.SynchronizeNodeMatrix(am.LockedNode);
                            }
                            am.IsDetected = true;
                        }
                        if (rootNode != null)
                        {
                            
                            // The node's own TransformMatrix is applied before the marker pose.
                            // rootNode is cleared afterwards so that a later result with no match
                            // does not reuse it.
                            childMatrix = Matrix3D.Multiply(rootNode.TransformMatrix, childMatrix);
                            tR.Matrix = childMatrix;
                            rootNode.Model3D.Transform = tR;
                            UpdateChildMatrix(rootNode, childMatrix);
                            rootNode = null;
                        }
                        
                    }

                    // Ignore is cleared for every marker not seen in this update.
                    foreach (ActionMarker am in actions.Values)
                    {
                        if (!am.IsDetected)
                        {
                            am.Ignore = false;
                            if(am.IsUsing) ActionMarkerReleased(am);
                        }
                    }

                    }), null);
        }

        public void AlignCamera(double[] matrix)
        {
            // With an identity view, the model transforms built from marker poses alone place
            // objects relative to the camera.
            MainCamera.ProjectionMatrix = MatrixUtil.GetWPFMatrix(matrix);
            MainCamera.ViewMatrix = Matrix3D.Identity;
        }

        /// <summary>
        /// Picks the root child nearest to the marker's local +Z axis. For each node it takes the
        /// marker-to-node distance d, finds the point d along that axis and measures the gap from
        /// that point to the node. Example: a marker at the origin facing +Z and a node at (3,0,4)
        /// give d = 5, the point (0,0,5) and a gap of about 3.16.
        /// </summary>
        public SceneNode GetCollision(double[] matrix)
        {
            SceneNode ret = null;

            try
            {
                Matrix3D childMatrix = MatrixUtil.GetWPFMatrix(matrix);

                Point3D childPoint = new Point3D(childMatrix.OffsetX, childMatrix.OffsetY, childMatrix.OffsetZ);

                double minDistance = 10000000.0;

                foreach (SceneNode s in rootSceneNode.Children)
                {
                    Matrix3D manip = s.Model3D.Transform.Value;

                    Point3D manipPoint = new Point3D(manip.OffsetX, manip.OffsetY, manip.OffsetZ);
                    Vector3D O2C = Point3D.Subtract(manipPoint, childPoint);
                    double O2M = O2C.Length;

                    Point3D nP = new Point3D(0, 0, O2M);
                    nP = Point3D.Multiply(nP, childMatrix);
                    Vector3D NM = Point3D.Subtract(nP, manipPoint);
                    double NM_len = NM.Length;

                    if (NM_len < minDistance)
                    {
                        minDistance = NM_len;
                        ret = s;
                    }

                }

                // The allowed gap is 10 plus the Scale.X of the winning node and of each ancestor
                // up to the root; a larger gap returns null. With no root children, ret is null,
                // sn.Scale throws, and the catch returns null.
                double threshold = 10.0;

                SceneNode sn = ret;
                do
                {
                    threshold += sn.Scale.X;
                    sn = sn.ParentNode;
                } while (sn != null);

                if (minDistance > threshold) ret = null;
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public void DisplayMsg(string message)
        {
            ScreenMessageTextBlock.Text = message;
        }
    }
}
