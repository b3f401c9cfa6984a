/*
 * A live control map, known by the animatable it maps.
 */
namespace JalveVio.Bottango.Controllers
{
    public interface ILiveControlMap
    {
        IAnimatable animatable { get; }
    }
}
