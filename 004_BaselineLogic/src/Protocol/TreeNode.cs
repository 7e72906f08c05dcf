namespace Baseline.Logic.Protocol
{
  /// <summary>
  /// A node of a tree: its value, its parent (null at the root) and its children.
  /// </summary>
  public class TreeNode<T>
  {
    public TreeNode()
    {
      Children = new TreeNodeList<T>(this);
    }

    public TreeNode(T value) : this()
    {
      Value = value;
    }

    public T Value { get; set; }

    public TreeNode<T> Parent { get; set; }

    public TreeNodeList<T> Children { get; private set; }
  }
}
