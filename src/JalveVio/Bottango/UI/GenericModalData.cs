using System;

namespace JalveVio.Bottango.UI
{
    /// <summary>
    /// A yes/no prompt; onConfirm runs only when the user confirms.
    /// </summary>
    public record GenericModalData(string title, string body, Action onConfirm);
}
