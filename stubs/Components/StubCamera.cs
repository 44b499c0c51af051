// Stand-in for a camera device, which is not in this source: one device that sends a plain grey
// frame of the asked size at the asked rate.
using System;
using System.Drawing.Imaging;
using System.Threading;
using ARSS.Components;

namespace ARSS.Stubs.Components
{
    public class StubCamera : CamCom
    {
        int width;
        int height;
        int frameRate;
        byte[] frame;
        Timer frameTimer;

        public override void Init(int width, int height, int frameRate)
        {
            this.width = width;
            this.height = height;
            this.frameRate = frameRate;
        }

        public override string[] GetCamNames()
        {
            return new string[] { "Stub camera" };
        }

        public override CamVideoInfo GetCamVideoInfo()
        {
            CamVideoInfo info = new CamVideoInfo();
            info.Width = width;
            info.Height = height;
            info.Stride = width * 3;
            info.VideoPixelFormat = PixelFormat.Format24bppRgb;
            return info;
        }

        public override void StartCapture()
        {
            frame = new byte[width * 3 * height];
            for (int i = 0; i < frame.Length; i++) frame[i] = 0x60;
            frameTimer = new Timer(new TimerCallback(OnFrameTimer), null, 0, 1000 / frameRate);
        }

        void OnFrameTimer(object state)
        {
            RaiseCameraUpdate(frame);
        }

        public override void StopCapture()
        {
            // Dispose does not wait for a running frame, which may be waiting on the UI thread.
            if (frameTimer != null) frameTimer.Dispose();
            frameTimer = null;
        }
    }
}
