 
namespace Baseline
{
    public interface ITreeNodeAware<T>
    {
        TreeNode<T> Node { get; set; }
    }

    public enum EnumLogType
    {
        System = 1,
        Function = 2,
        Batch = 3,
        Compare = 4
    }
    
    /// <summary>
    /// Settings stores and parses these names, so renaming one breaks saved files.
    /// </summary>
    public enum LogFormat
    {
        PlainText,
        Xml
    }
}
