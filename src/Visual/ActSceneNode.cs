/*
 * Scene node tied to an AR marker, read from the arCode, model, actionCode and name attributes.
 * Unlike SceneNode.LoadNode, it reads no transform or children.
 */
using System.Xml.Linq;

namespace ARSS.Visual
{
    public class ActSceneNode : SceneNode
    {
        public int ActionCode { get; set; }

        public void LoadNode(XElement ele)
        {
            MarkerID = int.Parse(ele.Attribute("arCode").Value);
            ModelPath = ele.Attribute("model").Value;
            ActionCode = int.Parse(ele.Attribute("actionCode").Value);
            Name = ele.Attribute("name").Value;
        }
    }
}
