/*
 * A tree is its own root node; this constructor sets the root's Value.
 */
namespace Baseline.Logic.Protocol
{
  public class Tree<T> : TreeNode<T>
  {
    public Tree() {}

    public Tree(T rootValue)
    {
      Value = rootValue;
    }
  }
}
