namespace RenveLix.ViewModel
{
    /// <summary>
    /// A node of the program's trees whose children are of type T.
    /// </summary>
    public interface IAioTreeNode<T>
    {
    }
}
