/*
 * Tracks one grab marker. After startCountDown, a one-second DispatcherTimer asks the core which
 * scene node the marker points at, and once the same unlocked node stays targeted for several
 * ticks, the marker takes that node over. Taking over moves the node under the marker's scene
 * node, keeps its orientation relative to the marker and sends a LockNode packet through MyData.
 * PresentWindow starts the countdown when the marker is first seen. It reaches release through
 * ActionMarkerReleased, which clears the lock and sends ReleaseNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using ARSS.Visual;
using ARSS.Util;
using System.IO;
namespace ARSS.Common
{
    public class ActionMarker
    {
        private SceneNode lockedNode = null;
        /// <summary>
        /// Created in the constructor, so its ticks run on the dispatcher of the thread that builds
        /// the marker; PresentWindow builds markers in its Loaded handler.
        /// </summary>
        DispatcherTimer countdownTimer = null;
        public bool IsDetected { get; set; }
        public bool IsUsing { get; set; }

        public int ARCode { get; set; }
        public SceneNode SNode { get; set; }
        public int Counter { get; set; }
        public SceneNode LockedNode { get { return lockedNode; } set { lockedNode = value; } }
        public bool Ignore { get; set; }
        public ActionMarker()
        {
            Counter = 0;
            IsDetected = false;
            IsUsing = false;
            ARCode = -1;
            SNode = null;

            lockedNode = null;
            countdownTimer = new DispatcherTimer();
            countdownTimer.Interval = TimeSpan.FromSeconds(1);
            countdownTimer.Tick += new EventHandler(countdownTimer_Tick);


            Ignore = false;
        }

        protected void countdownTimer_Tick(object sender, EventArgs e)
        {
            // Counter grows on every tick, including ticks with no hit or a locked hit, which
            // return below before any reset.
            Counter++;
            SceneNode node = ARSS.Client.Core.Instance.GetCollision(MatrixUtil.GetMatrixFromWPF(SNode.Model3D.Transform.Value));

            if (node == null) return;
            // A node whose Locker was filled in by a LockNode packet from another client is
            // skipped.
            if (node.Locker.Length > 0) return;
            if (node != lockedNode)
            {
                Counter = 0;
                LockedNode = node;

                if (lockedNode != null) ARSS.Client.Core.Instance.DisplayMsg("Locking " + lockedNode.Name);
                else ARSS.Client.Core.Instance.DisplayMsg("");
            }
            // Example: a newly targeted node resets Counter to 0 on tick 1, and ticks 2, 3 and 4
            // raise it to 3, so a steady target locks after about four seconds.
            if (Counter >= 3 && node != null)
            {
                ARSS.Client.Core.Instance.DisplayMsg("Locked " + lockedNode.Name);
                countdownTimer.Stop();
                IsUsing = true;
                lockedNode.ParentNode.Children.Remove(lockedNode);
                SNode.Children.Add(lockedNode);
                lockedNode.ParentNode = SNode;
                // The node's world matrix times the inverse of the marker's world matrix gives its
                // pose relative to the marker. Zeroing the offsets keeps that rotation and scale
                // but puts the node at the marker's origin.
                Matrix3D nodeMatrix = LockedNode.Model3D.Transform.Value;
                Matrix3D markerInverse = SNode.Model3D.Transform.Value;
                markerInverse.Invert();
                nodeMatrix = Matrix3D.Multiply(nodeMatrix, markerInverse);
                nodeMatrix.OffsetX = 0;
                nodeMatrix.OffsetY = 0;
                nodeMatrix.OffsetZ = 0;
                lockedNode.TransformMatrix = nodeMatrix;

                // Packet layout: an int32 action code, then two UTF-8 strings, the node name and
                // this client's name, each preceded by an int32 byte count. GetBuffer can be
                // longer than the written data, so only Length bytes are sent.
                MemoryStream packet = new MemoryStream();

                packet.Write(BitConverter.GetBytes((int)NetworkActionCodesEnum.LockNode), 0, 4);
                byte[] nameBytes = Encoding.UTF8.GetBytes(lockedNode.Name);
                packet.Write(BitConverter.GetBytes(nameBytes.Length), 0, 4);
                packet.Write(nameBytes, 0, nameBytes.Length);

                nameBytes = Encoding.UTF8.GetBytes(ARSS.Client.Core.Instance.MyData.Name);
                packet.Write(BitConverter.GetBytes(nameBytes.Length), 0, 4);
                packet.Write(nameBytes, 0, nameBytes.Length);
                ARSS.Client.Core.Instance.MyData.SendData(packet.GetBuffer(), (int)packet.Length);
                Logger.Instance.Log(lockedNode.Name + " locked by " + SNode.Name);
                
            }
        }

        public void startCountDown()
        {
            countdownTimer.Start();
            
        }

        /// <summary>
        /// Needs LockedNode set. ActionMarkerReleased reparents the node through LockedNode before
        /// calling this, because this method sets it to null.
        /// </summary>
        public void release()
        {

            LockedNode.Locker = "";
            MemoryStream packet = new MemoryStream();
            packet.Write(BitConverter.GetBytes((int)NetworkActionCodesEnum.ReleaseNode), 0, 4);
            byte[] nameBytes = Encoding.UTF8.GetBytes(lockedNode.Name);
            packet.Write(BitConverter.GetBytes(nameBytes.Length), 0, 4);
            packet.Write(nameBytes, 0, nameBytes.Length);
            ARSS.Client.Core.Instance.MyData.SendData(packet.GetBuffer(), (int)packet.Length);
            LockedNode = null;
            ARSS.Client.Core.Instance.DisplayMsg("");
            countdownTimer.Stop();
        }
    }
}
