// Stand-in for UnityEngine.CanvasGroup (Unity engine): keeps alpha and the interaction flags.
namespace UnityEngine
{
    /// <summary>
    /// This stub lacks ignoreParentGroups, which Unity's CanvasGroup has.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is CanvasGroup g)) return;
            alpha = g.alpha;
            interactable = g.interactable;
            blocksRaycasts = g.blocksRaycasts;
        }
    }
}
