/*
 * Base camera component whose methods do nothing by default: it lists no camera names, returns an
 * empty CamVideoInfo and raises no frames. A subclass overrides them and passes each frame to
 * RaiseCameraUpdate, which forwards it to every CameraUpdateEvent subscriber.
 */
namespace ARSS.Components
{
    /// <summary>
    /// Camera component. This default has no device; a plug-in subclasses it directly.
    /// </summary>
    public class CamCom
    {
        public event Coordinator.CameraUpdateHandler CameraUpdateEvent;

        public virtual void Init(int width, int height, int frameRate)
        {
        }

        public virtual void StartCapture()
        {
        }

        public virtual void StopCapture()
        {
        }

        public virtual void SetSelectedIndex(int index)
        {
        }

        public virtual string[] GetCamNames()
        {
            return new string[0];
        }

        public virtual CamVideoInfo GetCamVideoInfo()
        {
            return new CamVideoInfo();
        }

        protected void RaiseCameraUpdate(byte[] buffer)
        {
            // Copying the event to a local keeps it from turning null between the check and the
            // call if a handler unsubscribes on another thread; with no subscriber the frame is
            // dropped.
            Coordinator.CameraUpdateHandler handler = CameraUpdateEvent;
            if (handler != null) handler(buffer);
        }
    }
}
