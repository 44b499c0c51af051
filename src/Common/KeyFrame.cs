/*
 * One animation keyframe read from XML: the tsec attribute and each AnimationNode child element,
 * loaded in document order into Nodes.
 */
using System.Collections;
using System.Xml.Linq;

namespace ARSS.Common
{
    class KeyFrame
    {
        public double TSec { get; set; }
        public ArrayList Nodes { get; set; }

        public KeyFrame()
        {
            Nodes = new ArrayList();
        }

        public void LoadNode(XElement ele)
        {
            // Parsed with the current culture; a missing tsec attribute throws.
            TSec = double.Parse(ele.Attribute("tsec").Value);

            AnimationNode node;
            foreach (XElement nodeElement in ele.Elements("AnimationNode"))
            {
                node = new AnimationNode();
                node.LoadNode(nodeElement);
                Nodes.Add(node);
            }
        
        }

    }
}
