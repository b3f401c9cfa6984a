namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A rigid part that nothing drives.
    /// </summary>
    public class Structure : Part
    {
    }
}
