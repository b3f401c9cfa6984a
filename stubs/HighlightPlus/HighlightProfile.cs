// Stand-in for the outline asset of the HighlightPlus engine plug-in: a type only; nothing draws here.
namespace HighlightPlus
{
    public class HighlightProfile
    {
    }
}
