// Stand-in for the AR marker tracker, which is not in this source. For each camera frame it
// reports the board (ID -1) at a fixed pose in front of the camera, and the hand markers listed
// in the actions file ("ID x y z" per line, a place on the board), which are unseen for five
// seconds and then seen for ten, in turn. The board path is not read.
using System;
using System.Collections;
using System.IO;
using System.Windows.Media.Media3D;
using ARSS.Components;
using ARSS.Util;

namespace ARSS.Stubs.Components
{
    public class StubTracker : ARCom
    {
        ARMarker boardMarker;
        ArrayList hands = new ArrayList();
        DateTime startTime;

        public override void Init(int width, int height, string boardPath, string actionsPath,
            Coordinator coordinator, CamVideoInfo info)
        {
            // Perspective for WPF's MatrixCamera: 45 degrees high, looking down -Z, from 10 to 10000.
            double yScale = 1 / Math.Tan(Math.PI / 8);
            double near = 10;
            double far = 10000;
            coordinator.AlignCamera(new double[] { yScale * height / width, 0, 0, 0,
                                                   0, yScale, 0, 0,
                                                   0, 0, far / (near - far), -1,
                                                   0, 0, near * far / (near - far), 0 });

            // The board tilted away like a table, 600 units in front of the camera.
            Matrix3D board = new Matrix3D();
            board.Rotate(new Quaternion(new Vector3D(1, 0, 0), -60));
            board.Translate(new Vector3D(0, 0, -600));
            boardMarker = new ARMarker();
            boardMarker.ID = -1;
            boardMarker.TransMatrix = MatrixUtil.GetMatrixFromWPF(board);

            hands.Clear();
            foreach (string line in File.ReadAllLines(actionsPath))
            {
                string[] values = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length < 4) continue;
                ARMarker hand = new ARMarker();
                hand.ID = int.Parse(values[0]);
                Matrix3D pose = new Matrix3D();
                pose.Translate(new Vector3D(double.Parse(values[1]), double.Parse(values[2]), double.Parse(values[3])));
                pose.Append(board);
                hand.TransMatrix = MatrixUtil.GetMatrixFromWPF(pose);
                hands.Add(hand);
            }

            startTime = DateTime.Now;
            coordinator.SubscribeCameraUpdateHandler(new Coordinator.CameraUpdateHandler(OnCameraUpdate));
        }

        public override void Destroy(Coordinator coordinator)
        {
            coordinator.UnSubscribeCameraUpdateHandler(new Coordinator.CameraUpdateHandler(OnCameraUpdate));
        }

        protected void OnCameraUpdate(byte[] buffer)
        {
            ArrayList markers = new ArrayList();
            markers.Add(boardMarker);
            if ((DateTime.Now - startTime).TotalSeconds % 15 >= 5)
            {
                markers.AddRange(hands);
            }
            RaiseARUpdate(markers);
        }
    }
}
