namespace JalveVio.Bottango.UI
{
    /// <summary>
    /// Anything the user can select in the editor.
    /// </summary>
    public interface ISelectable
    {
    }
}
