/*
 * A child list bound to one parent node. Both Add overloads append the node, set its Parent and
 * return it. They hide List.Add, so adding through a List<TreeNode<T>> reference skips setting
 * Parent.
 */
using System.Collections.Generic;

namespace Baseline
{
    public class TreeNodeList<T> : List<TreeNode<T>>
    {
        TreeNode<T> parent;

        public TreeNodeList(TreeNode<T> parent)
        {
            this.parent = parent;
        }

        public TreeNode<T> Add(TreeNode<T> node)
        {
            base.Add(node);
            node.Parent = parent;
            return node;
        }

        public TreeNode<T> Add(T theValue)
        {
            return Add(new TreeNode<T>(theValue));
        }

        public override string ToString()
        {
            return "Count=" + this.Count;
        }
    }

}
