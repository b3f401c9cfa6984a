namespace JalveVio.Bottango.UI
{
    /// <summary>
    /// The editor's colours; PartDepot names it by an alias and reads none of them.
    /// </summary>
    public static class ColorPalette
    {
    }
}
