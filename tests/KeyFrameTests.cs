/*
 * Checks that KeyFrame.LoadNode reads the tsec attribute into TSec, and each AnimationNode child
 * into Nodes in document order, with its target and its x, y and z values.
 */
using System.Xml.Linq;
using ARSS.Common;
using Xunit;

namespace ARSS.Tests
{
    public class KeyFrameTests
    {
        [Fact]
        public void LoadNodeReadsTimeAndNodesInOrder()
        {
            KeyFrame frame = new KeyFrame();
            frame.LoadNode(XElement.Parse(
                "<KeyFrame tsec=\"3\">" +
                "<AnimationNode target=\"Left\" x=\"-100\" y=\"0\" z=\"0\"/>" +
                "<AnimationNode target=\"Right\" x=\"100\" y=\"50\" z=\"20\"/>" +
                "</KeyFrame>"));

            Assert.Equal(3, frame.TSec);
            Assert.Equal(2, frame.Nodes.Count);
            AnimationNode first = (AnimationNode)frame.Nodes[0];
            AnimationNode second = (AnimationNode)frame.Nodes[1];
            Assert.Equal("Left", first.Target);
            // A value of -100 checks that a negative coordinate keeps its sign when parsed.
            Assert.Equal(-100, first.X);
            Assert.Equal("Right", second.Target);
            Assert.Equal(new double[] { 100, 50, 20 }, new double[] { second.X, second.Y, second.Z });
        }
    }
}
