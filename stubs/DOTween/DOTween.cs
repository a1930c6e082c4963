// Stand-in for DOTween (DG.Tweening): the code only imports the namespace; its entry class holds no members the code calls.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
