/*
 * Reads a scene description from XML into a root SceneNode tree, a list of action nodes and named
 * sets of animation key frames. Each load replaces whatever an earlier load left in the lists and
 * the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ARSS.Visual;
using System.Xml;
using System.Xml.Linq;

namespace ARSS.Common
{
    class SceneDef
    {
        /// <summary>
        /// Scene title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// AR Board Definition path.
        /// </summary>
        public string BoardPath { get; set; }

        /// <summary>
        /// Action definition path.
        /// </summary>
        public string ActionsPath { get; set; }

        /// <summary>
        /// Scene root node.
        /// </summary>
        public SceneNode Root { get; set; }

        /// <summary>
        /// Action node list.
        /// </summary>
        public ArrayList Actions { get; set; }


        /// <summary>
        /// Maps each Set name to its KeyFrame objects in document order; PresentWindow steps
        /// through them by index and interpolates between neighbours, so their times are expected
        /// to rise.
        /// </summary>
        public Dictionary<string, ArrayList> Animations { get; set; }

        public SceneDef()
        {
            Title = "";
            BoardPath = "";
            ActionsPath = "";
            Root = null;
            Actions = new ArrayList();
            Animations = new Dictionary<string, ArrayList>();
        }

        public void LoadScene(System.Xml.XmlReader xmlFile)
        {
            XElement root = XElement.Load(xmlFile);
            // A missing attribute or element makes Attribute or Element return null, so the .Value
            // access or the loop throws NullReferenceException.
            BoardPath = root.Attribute("boardPath").Value;
            ActionsPath = root.Attribute("actionsPath").Value;
            XElement node = root.Element("Root");

            Root = new SceneNode();
            Root.LoadNode(node);

            Actions.Clear();
            ActSceneNode act;
            foreach (XElement e in root.Element("Actions").Elements("Act"))
            {
                act = new ActSceneNode();
                act.LoadNode(e);
                Actions.Add(act);
            }

            Animations.Clear();
            ArrayList frames ;
            KeyFrame frame;
            foreach (XElement e in root.Element("Animations").Elements("Set"))
            {
                frames = new ArrayList();
                foreach (XElement f in e.Elements("KeyFrame"))
                {
                    frame = new KeyFrame();
                    frame.LoadNode(f);
                    frames.Add(frame);
                }
                // A duplicate set name makes Dictionary.Add throw ArgumentException, leaving only
                // the sets loaded before it.
                Animations.Add(e.Attribute("name").Value, frames);
            }
            // The scene node count covers only the root and its direct children, not deeper
            // descendants.
            Logger.Instance.Log(string.Format("Scene loaded. SceneNodes #{0} ActionNodes #{1} AnimationNodes #{2}", Root.Children.Count + 1, Actions.Count, Animations.Count));
        }
    }
}
