/*
 * Contract for the presentation window, which VisualManager calls for camera, AR, alignment,
 * collision and messages.
 */
using System.Collections;

namespace ARSS.Visual
{
    interface IPresenter
    {
        void OnCameraUpdate(byte[] buffer);
        void OnARUpdate(ArrayList markers);
        void AlignCamera(double[] matrix);
        SceneNode GetCollision(double[] matrix);
        void DisplayMsg(string message);
    }
}
