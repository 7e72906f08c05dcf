/*
 * A tree is its own root node, optionally built with a root value.
 */
namespace Baseline
{
    public class Tree<T> : TreeNode<T>
    {
        public Tree()
        {}

        public Tree(T rootValue)
        {
            Value = rootValue;
        }
    }
}
