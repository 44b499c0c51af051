/*
 * Sits between Core and the current window. ChangeState opens MainWindow for emINIT or
 * PresentWindow for emMAIN, and in emMAIN that window also becomes the presenter. The presenter
 * receives camera frames, AR markers, alignment, collision queries and messages. StartPresentation
 * and StopPresentation attach and detach its handlers through Core.
 */
using ARSS.Client;
using System.Windows;
using ARSS.Components;
using System;
using System.Collections;

namespace ARSS.Visual
{
    class VisualManager
    {
        public VisualManager()
        {
            thePresenter = null;
            currentWindow = null;
        }

        public void StartPresentation()
        {
            Core.Instance.SubscribeCameraUpdateHandler(
                                new Coordinator.CameraUpdateHandler(OnCameraUpdate));
            Core.Instance.SubscribeARUpdateHandler(
                                new Coordinator.ARUpdateHandler(OnARUpdate));
        }

        public void StopPresentation()
        {
            // A new delegate for the same method on this instance equals the one added earlier, so
            // removal succeeds.
            Core.Instance.UnSubscribeCameraUpdateHandler(new Coordinator.CameraUpdateHandler(OnCameraUpdate));
            Core.Instance.UnSubscribeARUpdateHandler(new Coordinator.ARUpdateHandler(OnARUpdate));
        }

        /// <summary>
        /// Presenter exceptions are logged here and not passed back to the component raising the
        /// event. That includes the null access when no presenter exists yet.
        /// </summary>
        public void OnCameraUpdate(byte[] buffer)
        {
            try
            {
                thePresenter.OnCameraUpdate(buffer);
            }
            catch (Exception e)
            {
                Logger.Instance.Log("VisualManager.onCamUpdate failed. Reason: " + e.Message);
            }
        }

        public void OnARUpdate(ArrayList markers)
        {
            try
            {
                thePresenter.OnARUpdate(markers);
            }
            catch (Exception e)
            {
                Logger.Instance.Log("VisualManager.onARUpdate failed. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Needs a presenter, which exists only after the first change to emMAIN. This method and
        /// the next two let exceptions through.
        /// </summary>
        public void AlignCamera(double[] matrix)
        {
            thePresenter.AlignCamera(matrix);
        }

        public void ChangeState(Core.emSTATE state)
        {
            switch(state)
            {
                case Core.emSTATE.emINIT:
                    currentWindow = new MainWindow();
                    currentWindow.Show();
                    break;
                case Core.emSTATE.emMAIN:
                    // Null only on the first change. Closing the MainWindow here triggers
                    // Core.OnWindowClosed, which ignores it because the state is already emMAIN.
                    if (currentWindow != null)
                        currentWindow.Close();
                    currentWindow = new PresentWindow();
                    // PresentWindow must implement IPresenter, or this cast throws.
                    thePresenter = (IPresenter)currentWindow;
                    currentWindow.Show();
                    break;

            }
        }

        public SceneNode GetCollision(double[] matrix)
        {
            return thePresenter.GetCollision(matrix);
        }

        public void DisplayMsg(string message)
        {
            thePresenter.DisplayMsg(message);
        }

        IPresenter thePresenter;
        Window currentWindow;

    }
}
