using DG.Tweening;
using UnityEngine;

namespace Learning
{
    /// <summary>
    /// Pops a UI object in from zero scale on Execute and out again on Undo, deactivating it once
    /// the tween ends.
    /// </summary>
    public class UI_Scale : MonoBehaviour, IUIElement
    {
        [SerializeField] private float _duration = 0.3f;
        [SerializeField] private Vector3 _targetScale = Vector3.one;

        public void Execute()
        {
            transform.DOKill();
            gameObject.SetActive(true);
            transform.localScale = Vector3.zero;
            transform.DOScale(_targetScale, _duration).SetEase(Ease.OutBack);
        }

        public void Undo()
        {
            transform.DOKill();
            transform.DOScale(Vector3.zero, _duration).SetEase(Ease.InBack)
                .OnComplete(() => gameObject.SetActive(false));
        }
    }
}
