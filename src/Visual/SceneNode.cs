/*
 * Node of a scene tree loaded from XML: a model path and name, plus one matrix built from Rotate,
 * Scale and Translate elements. Nested Child elements are loaded recursively and linked back to
 * their parent. Until loaded, a node has empty strings, MarkerID -1 and an identity transform.
 */
using System.Collections;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace ARSS.Visual
{
    public class SceneNode
    {
        public string ModelPath { get; set; }
        public int MarkerID { get; set; }
        public ArrayList Children { get; set; }

        public Vector3D Scale { get; set; }
        public Vector3D Rotation { get; set; }
        public Vector3D Translation { get; set; }
        public Matrix3D TransformMatrix { get; set; }

        public string Name { get; set; }
        public ModelVisual3D Model3D { get; set; }

        public SceneNode ParentNode { get; set; }

        public string Locker { get; set; }

        public SceneNode()
        {
            ModelPath = "";
            Name = "";
            Locker = "";
            // LoadNode here never changes this; only ActSceneNode sets it, from arCode.
            MarkerID = -1;
            Children = new ArrayList();
            TransformMatrix = Matrix3D.Identity;
            Model3D = null;
            ParentNode = null;
        }

        /// <summary>
        /// Every attribute and element read here is required: a missing one gives a null whose
        /// Value access throws. Numbers are parsed with the current culture.
        /// </summary>
        public void LoadNode(XElement nodeElement)
        {
            ModelPath = nodeElement.Attribute("model").Value;
            Name = nodeElement.Attribute("name").Value;
            
            //rotate
            Transform3DGroup group = new Transform3DGroup();
            Vector3D rotate =
                    new Vector3D(double.Parse(nodeElement.Element("Rotate").Attribute("x").Value),
                                 double.Parse(nodeElement.Element("Rotate").Attribute("y").Value),
                                 double.Parse(nodeElement.Element("Rotate").Attribute("z").Value));

            // Angles are in degrees, applied about X, then Y, then Z.
            group.Children.Add(new RotateTransform3D(
                                    new AxisAngleRotation3D(
                                    new Vector3D(1, 0, 0), rotate.X)));
            group.Children.Add(new RotateTransform3D(
                                    new AxisAngleRotation3D(
                                    new Vector3D(0, 1, 0), rotate.Y)));
            group.Children.Add(new RotateTransform3D(
                                    new AxisAngleRotation3D(
                                    new Vector3D(0, 0, 1), rotate.Z)));
            // The raw rotation, scale and translation values are kept next to the combined matrix.
            Rotation = rotate;

            //scale
            Vector3D scale =
                new Vector3D(double.Parse(nodeElement.Element("Scale").Attribute("x").Value),
                                double.Parse(nodeElement.Element("Scale").Attribute("y").Value),
                                double.Parse(nodeElement.Element("Scale").Attribute("z").Value));

            group.Children.Add(new ScaleTransform3D(scale));
            Scale = scale;

            //translate
            Vector3D translate =
                new Vector3D(double.Parse(nodeElement.Element("Translate").Attribute("x").Value),
                                double.Parse(nodeElement.Element("Translate").Attribute("y").Value),
                                double.Parse(nodeElement.Element("Translate").Attribute("z").Value));

            group.Children.Add(new TranslateTransform3D(translate));
            Translation = translate;
                
            // A Transform3DGroup applies its children in order: rotate, then scale, then
            // translate. For example, with a 90-degree Z rotation, scale 2 and translation
            // (1,0,0), the point (1,0,0) becomes (0,1,0), then (0,2,0), then (1,2,0).
            TransformMatrix = group.Value;
            
            //children
            if (nodeElement.Element("Children") != null)
            {
                SceneNode child;
                foreach (XElement childElement in nodeElement.Element("Children").Elements("Child"))
                {
                    child = new SceneNode();
                    child.LoadNode(childElement);
                    child.ParentNode = this;
                    Children.Add(child);
                }
            }
        }
    }
}
