// Stand-in for DOTween (DG.Tweening): the code only imports the namespace, none of its members.
namespace DG.Tweening
{
}
