using System.Collections;

namespace ARSS.Components
{
    /// <summary>
    /// Handed to the AR component in ARCom.Init; it takes camera frames and sets the view's
    /// projection through it.
    /// </summary>
    public abstract class Coordinator
    {
        public delegate void CameraUpdateHandler(byte[] buffer);
        /// <summary>
        /// Holds ARMarker instances.
        /// </summary>
        public delegate void ARUpdateHandler(ArrayList markers);

        public abstract void SubscribeCameraUpdateHandler(CameraUpdateHandler handler);
        public abstract void SubscribeARUpdateHandler(ARUpdateHandler handler);
        public abstract void UnSubscribeCameraUpdateHandler(CameraUpdateHandler handler);
        public abstract void UnSubscribeARUpdateHandler(ARUpdateHandler handler);
        public abstract void AlignCamera(double[] matrix);
    }
}
