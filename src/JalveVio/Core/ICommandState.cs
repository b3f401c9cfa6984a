namespace JalveVio.Core
{
    /// <summary>
    /// A step recorded for undo: the data it needs to put things back.
    /// </summary>
    public interface ICommandState
    {
    }
}
