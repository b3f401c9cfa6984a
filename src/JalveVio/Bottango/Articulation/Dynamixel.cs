namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A smart servo on its own bus; command stream exports leave it out.
    /// </summary>
    public class Dynamixel : Motor
    {
    }
}
