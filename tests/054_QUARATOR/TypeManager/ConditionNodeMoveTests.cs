using NUnit.Framework;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// The condition tree editor moves a node up, down, into the node above it (right) and out to
    /// its parent's level (left).
    /// </summary>
    [TestFixture]
    public class ConditionNodeMoveTests
    {
        [Test]
        public void ANodeMovesUpAfterTheNodeAboveItWentRight()
        {
            RConditionTree tree = new RConditionTree(0, true, null);
            RConditionNode root = new RConditionNode(tree);
            root.New = true;
            RConditionNode first = new RConditionNode(tree, root, true);
            RConditionNode second = new RConditionNode(tree, root, true);
            RConditionNode third = new RConditionNode(tree, root, true);
            root.IfNodes.Add(first);
            root.IfNodes.Add(second);
            root.IfNodes.Add(third);

            second.MoveRight();
            third.MoveUp();

            Assert.AreSame(third, root.IfNodes[0]);
            Assert.AreSame(first, root.IfNodes[1]);
            Assert.AreSame(second, first.IfNodes[0]);
        }
    }
}
