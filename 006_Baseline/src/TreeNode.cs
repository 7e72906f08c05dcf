/*
 * A generic tree node: it holds a value, a Parent that can be set freely and a child list built in
 * every constructor with this node passed in. The Value setter gives the node to values that
 * implement ITreeNodeAware.
 */
namespace Baseline
{
    public class TreeNode<T>
    {
        private T _value;

        public TreeNode()
        {
            // The value constructor chains here first, so Children is set before Value's setter
            // runs.
            Children = new TreeNodeList<T>(this);
        }

        public TreeNode(T value) : this()
        {
            Value = value;
        }

        /// <summary>
        /// A value that implements ITreeNodeAware is told the node that holds it.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                var aware = value as ITreeNodeAware<T>;
                if (aware != null)
                {
                    aware.Node = this;
                }
            }
        }

        public TreeNode<T> Parent { get; set; }

        public TreeNodeList<T> Children { get; private set; }
    }
}
