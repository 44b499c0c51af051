/*
 * Holds one key-frame position for a named target, read from the target, x, y and z attributes of
 * an XML element.
 */
using System;

namespace ARSS.Common
{
    class AnimationNode
    {
        public string Target { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public void LoadNode(System.Xml.Linq.XElement ele)
        {
            Target = ele.Attribute("target").Value;
            // Parsed with the current culture.
            X = Double.Parse(ele.Attribute("x").Value);
            Y = Double.Parse(ele.Attribute("y").Value);
            Z = Double.Parse(ele.Attribute("z").Value);
        }
    }
}
