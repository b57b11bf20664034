/*
 * A clickable puzzle piece. At start it may jump to one of its child marker positions, it scales
 * up and back on hover with DOTween, and it exposes its current sprite for matching against the
 * tray.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Learning
{
    public class PuzzleElement : MonoBehaviour
    {
        private Vector3 _defaultScale;
        [SerializeField] private float _scaleFactor = 1.2f;
        [SerializeField] private float _animationDuration = 0.2f;
        public List<Transform> otherPositions = new List<Transform>();
        public Transform elementsPosition;
        public bool selectable = true;
        public bool isCorrect = false;
        public Sprite elementSprite
        {
            get { return GetComponent<SpriteRenderer>().sprite; }
        }
        private void Start()
        {
            // Captured before any hover tween, so PointerExit returns to the starting scale.
            _defaultScale = transform.localScale;
            if (transform.childCount != 0)
            {
                GetChildrenTransforms();
            }
        }

        void GetChildrenTransforms()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                otherPositions.Add(transform.GetChild(i));
            }
            // Children are detached first so that moving this object does not drag them along;
            // with three children, Random.Range(0, 3) then picks index 0, 1 or 2.
            foreach (Transform t in otherPositions)
            {
                t.SetParent(null);
            }
            Transform tr = otherPositions[UnityEngine.Random.Range(0, otherPositions.Count)];
            transform.position = tr.position;
        }

        public void PointerEnter()
        {
            if (!selectable) return;

            transform.DOScale(_defaultScale * _scaleFactor, _animationDuration).SetEase(Ease.OutQuad);
        }
        public void PointerExit()
        {
            if (!selectable) return;
            transform.DOScale(_defaultScale, _animationDuration).SetEase(Ease.OutQuad);
        }
    }
}
