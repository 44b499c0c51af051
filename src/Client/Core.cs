/*
 * Single hub that owns the camera, AR and visual components and routes calls between them. Init
 * reads settings.xml and may replace the AR and camera components with subclasses found in plugin
 * assemblies. Setting CurrentState then decides which window the visual component shows.
 * StartPresentation wires camera frames and AR updates to the presenter and starts capture.
 * StopPresentation undoes this when the state goes back to init.
 */
using System;
using ARSS.Components;
using ARSS.Visual;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Windows;

namespace ARSS.Client
{
    class Core : Coordinator
    {
        /// <summary>
        /// Handlers attach to the cameraEngine instance current at this call, so subscriptions must
        /// come after Init has chosen the component, as they do in StartPresentation.
        /// </summary>
        public override void SubscribeCameraUpdateHandler(CameraUpdateHandler handler)
        {
            cameraEngine.CameraUpdateEvent += handler;
        }
        public override void SubscribeARUpdateHandler(ARUpdateHandler handler)
        {
            AREngine.ARUpdateEvent += handler;
        }
        public override void UnSubscribeCameraUpdateHandler(CameraUpdateHandler handler)
        {
            cameraEngine.CameraUpdateEvent -= handler;
        }
        public override void UnSubscribeARUpdateHandler(ARUpdateHandler handler)
        {
            AREngine.ARUpdateEvent -= handler;
        }
        public override void AlignCamera(double[] matrix)
        {
            visualEngine.AlignCamera(matrix);
        }

        public enum emSTATE { emNONE, emINIT, emMAIN };

        /// <summary>
        /// Capture size and frame rate passed to the camera component in StartPresentation.
        /// </summary>
        const int screenWidth = 640;
        const int screenHeight = 480;
        const int cameraFrameRate = 30;

        static Core thisInstance;
        /// <summary>
        /// Created on first access; the constructor is private, so this is the only instance.
        /// </summary>
        public static Core Instance
        {
            get
            {
                if (thisInstance == null)
                {
                    thisInstance = new Core();
                }
                return thisInstance;
            }
        }

        emSTATE currentState;
        public emSTATE CurrentState
        {
            get
            {
                return currentState;
            }
            // Logs, stops a running presentation when moving from emMAIN back to emINIT, stores
            // the value, then has the visual component open the window for it. Setting the same
            // state again still opens a new window. For example, emMAIN to emINIT runs
            // StopPresentation and then shows a new MainWindow.
            set
            {
                Logger.Instance.Log("Changing state to " + value.ToString());

                switch (value)
                {
                    case emSTATE.emINIT:
                        if (currentState == emSTATE.emMAIN)
                        {
                            StopPresentation();
                        }
                        break;
                    case emSTATE.emMAIN:
                        break;
                }

                // Must come before ChangeState. Moving to emMAIN closes the MainWindow, whose
                // Closed handler calls OnWindowClosed, and with the state already emMAIN it does
                // not shut the application down.
                currentState = value;
                visualEngine.ChangeState(value);

                Logger.Instance.Log("State changed.");
            }
        }

        bool isAlive;
        public bool IsAlive
        {
            get
            {
                return isAlive;
            }
            // Setting this to false is the path by which the application shuts down, since App
            // uses explicit shutdown mode.
            set
            {
                isAlive = value;
                if (!isAlive)
                {
                    App.Current.Shutdown();
                }
            }
        }

        CamCom cameraEngine;
        VisualManager visualEngine;
        ARCom AREngine;

        public ARSS.Common.SceneDef SceneData { get; set; }
        public ClientData MyData { get; set; }

        /// <summary>
        /// These default components stay in use if a plugin fails to load in Init.
        /// </summary>
        private Core()
        {
            cameraEngine = new CamCom();
            visualEngine = new VisualManager();
            AREngine = new ARCom();
            SceneData = new ARSS.Common.SceneDef();
            MyData = new ClientData();
            currentState = emSTATE.emNONE;
            isAlive = true;
        }

        /// <summary>
        /// Plugin file names come from the AR and Cam elements of settings.xml in the working
        /// directory. A missing file or element throws out of Init, and App then shuts down. In
        /// each plugin, every type whose direct base is ARCom or CamCom is instantiated, so the
        /// last match wins. Load failures are logged and the default component is kept.
        /// </summary>
        public void Init()
        {
            string rootDir = Directory.GetCurrentDirectory();
            XElement settings = XElement.Load(rootDir + @"\settings.xml");

            string arPath = settings.Element("AR").Value;
            string camPath = settings.Element("Cam").Value;

            Assembly pluginAsm = null;
            Type[] pluginTypes = null;
            try
            {    
                pluginAsm = Assembly.LoadFile(rootDir + @"\" + arPath);
                pluginTypes = pluginAsm.GetTypes();
                foreach (Type type in pluginTypes)
                {
                    // Only direct subclasses match; a type deriving through an intermediate class
                    // is skipped.
                    if (type.BaseType == typeof(ARCom))
                    {
                        AREngine = (ARCom)Activator.CreateInstance(type);
                    }
                }
            }
            catch (Exception)
            {
                Logger.Instance.Log("Could not load plugin " + arPath + ". Using default AR Component");
            }

            // Resets to a fresh base camera before the search, so a failed camera plugin leaves
            // the default in place.
            cameraEngine = new CamCom();
            try
            {
                pluginAsm = Assembly.LoadFile(rootDir + @"\" + camPath);
                pluginTypes = pluginAsm.GetTypes();
                foreach (Type type in pluginTypes)
                {
                    if (type.BaseType == typeof(CamCom))
                    {
                        cameraEngine = (CamCom)Activator.CreateInstance(type);
                    }
                }
            }
            catch (Exception)
            {
                Logger.Instance.Log("Could not load plugin " + camPath + ". Using default Camera Component");
            }



        }

        /// <summary>
        /// The camera is initialized first because AR Init reads the camera's video info. The
        /// visual component subscribes before capture starts, so the first frames reach the
        /// presenter.
        /// </summary>
        public void StartPresentation()
        {
            try
            {
                cameraEngine.Init(screenWidth, screenHeight, cameraFrameRate);
                visualEngine.StartPresentation();
                AREngine.Init(GetCamVideoInfo().Width, GetCamVideoInfo().Height,
                    SceneData.BoardPath, SceneData.ActionsPath, this, GetCamVideoInfo());
                cameraEngine.StartCapture();
            }
            catch (Exception e)
            {
                Logger.Instance.Log("StartPresentation() failed. Reason: " + e.Message);
                // On failure the connection is dropped, so the presentation window closes and
                // the main window returns with capture and tracking stopped.
                MyData.Disconnect();
            }
        }

        /// <summary>
        /// Reached from CurrentState when leaving emMAIN. It destroys the AR component, removes the
        /// presenter's subscriptions, and then stops capture.
        /// </summary>
        public void StopPresentation()
        {
            AREngine.Destroy(this);
            visualEngine.StopPresentation();
            
            cameraEngine.StopCapture();
            
        }
        /// <summary>
        /// Only a window closed while in emINIT ends the application.
        /// </summary>
        public void OnWindowClosed(Window w)
        {
            if (currentState == emSTATE.emINIT)
            {
                IsAlive = false;
            }
        }
        public void SelectCamDevice(int selection)
        {
            cameraEngine.SetSelectedIndex(selection);
        }
        public string[] GetCamDevicesName()
        {
            return cameraEngine.GetCamNames();
        }
        public CamVideoInfo GetCamVideoInfo()
        {
            return cameraEngine.GetCamVideoInfo();
        }

        public SceneNode GetCollision(double[] matrix)
        {
            return visualEngine.GetCollision(matrix);
        }

        public void DisplayMsg(string message)
        {
            visualEngine.DisplayMsg(message);
        }
    }
}
