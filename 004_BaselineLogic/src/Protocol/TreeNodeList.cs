/*
 * A list of child nodes that gives each added node a parent automatically.
 */
using System.Collections.Generic;

namespace Baseline.Logic.Protocol
{
  public class TreeNodeList<T> : List<TreeNode<T>>
  {
    private TreeNode<T> parent;

    public TreeNodeList(TreeNode<T> parent)
    {
      this.parent = parent;
    }

    /// <summary>
    /// The `new` modifier hides List.Add, so adding through a List&lt;TreeNode&lt;T&gt;&gt;
    /// reference skips setting Parent.
    /// </summary>
    public new TreeNode<T> Add(TreeNode<T> node)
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
      return "Count=" + Count.ToString();
    }
  }
}
