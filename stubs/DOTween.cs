// A stand-in for DOTween's namespace: the scripts name it and use nothing in it. A namespace is
// only seen where it holds a type, so it holds one that nothing uses.
namespace DG.Tweening
{
    static class Namespace { }
}
