/*
 * A value target that reports which driver it is for.
 */
namespace JalveVio.Bottango
{
    public interface IAnimatableDriverTarget
    {
        AnimatableDriver GetAnimatableDriver();
    }
}
