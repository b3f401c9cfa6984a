/*
 * Anything moved through an AnimatableDriver, which GetAnimatableDriver returns.
 */
namespace JalveVio.Bottango
{
    public interface IAnimatable
    {
        AnimatableDriver GetAnimatableDriver();
    }
}
