/*
 * A MonoBehaviour for one board cell that holds its correct index, its current index and whether
 * it is the empty cell. Init must run before any input, since the handlers use manager and the
 * cached components. In Swap mode, a drag moves the tile with the pointer in the board's local
 * space. On release it hands the drop to manager.FindDropTarget and SwapTiles, or snaps back. In
 * Sliding mode a click is forwarded to manager.TrySlide. Pulse blinks a tint on the overlay, or on
 * the tile's own Image if there is no overlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SlidingPuzzle
{
    /// <summary>
    /// Each tile.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(CanvasGroup))]
    public class Tile : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        /// <summary>
        /// A tile is in place when currentIndex equals correctIndex; the mode classes compare these
        /// to detect a solve.
        /// </summary>
        [HideInInspector] public int correctIndex;
        [HideInInspector] public int currentIndex;
        [HideInInspector] public bool isEmpty;

        private PuzzleManager manager;
        private Vector2 dragOffsetLocal;

        public RectTransform Rect { get; private set; }
        public Image Img { get; private set; }
        public CanvasGroup Group { get; private set; }

        [SerializeField] private Image highlightOverlay;

        private Coroutine pulseCo;
        private Color pulseBase;

        public void Init(PuzzleManager m, Sprite sprite, int correct, int current, bool empty)
        {
            manager = m;
            // Components are fetched only once, so a pooled tile can be re-initialised cheaply.
            if (Rect == null) Rect = GetComponent<RectTransform>();
            if (Img == null) Img = GetComponent<Image>();
            if (Group == null) Group = GetComponent<CanvasGroup>();

            Img.sprite = sprite;
            // The empty cell keeps its object but draws nothing.
            Img.enabled = !empty;
            correctIndex = correct;
            currentIndex = current;
            isEmpty = empty;

            Group.blocksRaycasts = true;
            Group.alpha = 1f;
        }

        public void SetCurrentIndex(int idx) => currentIndex = idx;

        // Handling drag.
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (isEmpty) return;
            if (manager.CurrentMode != PuzzleMode.Swap) return;

            // Draws the dragged tile above its siblings.
            transform.SetAsLastSibling();
            // Turning off raycasts lets the drop point reach the tile underneath; OnEndDrag turns
            // them back on.
            Group.blocksRaycasts = false;

            RectTransform parent = manager.Board;
            Camera cam = manager.UICamera;
            Vector2 pointerPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, eventData.position, cam, out pointerPos);

            // Keeps the grabbed point under the pointer. A tile at (50,0) grabbed at (60,10) gets
            // offset (-10,-10), so with the pointer at (100,10) the tile sits at (90,0).
            dragOffsetLocal = Rect.anchoredPosition - pointerPos;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isEmpty) return;
            if (manager.CurrentMode != PuzzleMode.Swap) return;

            RectTransform parent = manager.Board;
            Camera cam = manager.UICamera;
            Vector2 pointerPos;
            // The tile moves only when the screen point converts into board space.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, eventData.position, cam, out pointerPos))
            {
                Rect.anchoredPosition = pointerPos + dragOffsetLocal;
            }
        }

        public void Pulse(Color c, float seconds)
        {
            if (highlightOverlay == null)
            {
                // With no overlay assigned, the pulse tints the tile's own Image.
                var img = GetComponent<Image>();
                if (img != null)
                {
                    // Stops a running pulse before a new one starts.
                    if (pulseCo != null) StopCoroutine(pulseCo);
                    pulseCo = StartCoroutine(PulseImage(img, c, seconds)); // fallback
                }
                return;
            }
            
            if (pulseCo != null) StopCoroutine(pulseCo);
            pulseCo = StartCoroutine(PulseImage(highlightOverlay, c, seconds));
        }

        private IEnumerator PulseImage(Image img, Color color, float seconds)
        {
            // A pulse that cut a running one short keeps that one's base, not its tint.
            var baseC = pulseCo != null ? pulseBase : img.color;
            pulseBase = baseC;
            float t = 0; while (t < seconds)
            {
                t += Time.unscaledDeltaTime;
                // The blend weight swings between 0 and 1 at 7 radians per second, about one cycle
                // per 0.9 s. Unscaled time keeps it running when timeScale is 0.
                float a = 0.5f + 0.5f * Mathf.Sin(t * 7f);
                img.color = Color.Lerp(baseC, color, a);
                yield return null;
            }
            // Restores the base colour once the duration is over.
            img.color = baseC;
            pulseCo = null;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (isEmpty) return;
            if (manager.CurrentMode != PuzzleMode.Swap) return;

            Group.blocksRaycasts = true;

            var target = manager.FindDropTarget(eventData.position, this);
            if (target == null)
            {
                // Snap back
                Rect.anchoredPosition = manager.Layout.PositionForIndex(currentIndex);
                return;
            }

            manager.SwapTiles(this, target, true);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks act only in Sliding mode, and drags only in Swap mode.
            if (manager.CurrentMode != PuzzleMode.Sliding) return;
            if (isEmpty) return;
            manager.TrySlide(this);
        }
    }
}
