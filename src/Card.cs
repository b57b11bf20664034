/*
 * A clickable UI memory card that moves between a back state (the text plate plus a logo) and a
 * face state (the plain plate plus a face sprite) by swapping the plate sprite and turning images
 * on or off, without any flip motion. The owner instantiates the prefab and then calls
 * InitWithPlates, which stores the match key, the click callback and both plate sprites, lays out
 * the logo and face rects, and resets the card to its back state. A click reveals the card and
 * then reports it through the callback. The owner drives everything after that with SetLocked,
 * Hide and MarkCleared. A CanvasGroup added in Awake carries the alpha used by the spawn fade and
 * by clearing. CardDefinition is a separate asset type that holds an id, a display type, a sprite,
 * text and related ids.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(RectTransform))]
public class Card : MonoBehaviour
{
    [Header("Wiring")]
    public Button button;
    public Image plateImage;   // card front plate
    public Image backImage;    // back art (logo)
    public Image faceImage;    // optional image face
    public TMP_Text faceText;  // optional text face

    /// <summary>
    /// Set by MarkCleared and reset by InitWithPlates. The click handler ignores cleared cards.
    /// </summary>
    public bool IsCleared { get; private set; }
    public string MatchKey => _matchKey;
    /// <summary>
    /// Read by the controller's LockAll so that face-up cards stay locked when the rest of the
    /// board unlocks.
    /// </summary>
    public bool IsRevealed => isRevealed; // ← النشر للمدير

    private System.Action<Card> onClicked;
    private CanvasGroup _cg;
    private bool isRevealed;
    private bool isLocked;
    private string _matchKey;

    // الأطباق المختارة لهذا الراوند
    private Sprite _plateWithText;
    private Sprite _platePlain;

    /// <summary>
    /// Instantiating an active prefab runs Awake immediately, so _cg already exists by the time
    /// InitWithPlates and the spawn animation use it.
    /// </summary>
    void Awake()
    {
        // Mask the face to the plate shape (define "own shape")
        if (GetComponent<RectMask2D>() == null) gameObject.AddComponent<RectMask2D>();
        _cg = GetComponent<CanvasGroup>();
        if (_cg == null) _cg = gameObject.AddComponent<CanvasGroup>();

        if (button)
        {
            // Clears listeners added from script, so the handler below is registered only once.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // Clicks are ignored while the card is locked, cleared or already face-up, so
                // clicking the open first card again never reaches the controller.
                if (isLocked || IsCleared || isRevealed) return;
                // The card reveals itself before the callback runs, so IsRevealed is already true
                // when the controller reacts.
                Reveal(); onClicked?.Invoke(this);
            });
        }

        // Hide text by default; we ALWAYS use images
        if (faceText) faceText.gameObject.SetActive(false);

        // Ensure the face image fills the same rect as the plate
        if (faceImage)
        {
            // Stretches the face across the whole card. InitWithPlates later replaces these zero
            // offsets with faceInsetPx.
            var r = faceImage.rectTransform;
            r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
            r.offsetMin = Vector2.zero; r.offsetMax = Vector2.zero;
            faceImage.preserveAspect = true;
        }
    }

    // face, matchKey, clickCallback, backSprite (الشعار), plateWithText (لكل الكروت), platePlain, insets...
    public void InitWithPlates(
        Sprite face,
        string matchKey,
        System.Action<Card> cb,
        Sprite backSprite,
        Sprite plateWithText,
        Sprite platePlain,
        float backTopReservePx = 110f,   // ← يتحكم في موضع الشعار
        float backSideInsetPx  = 26f,
        float backBottomInsetPx= 22f,
        float faceInsetPx      = 12f
    )
    {
        onClicked     = cb;
        _matchKey     = matchKey;
        _plateWithText= plateWithText;
        _platePlain   = platePlain;

        // الصفيحة: نبدأ بالصفيحة "عليها نص"
        if (plateImage)
        {
            // Falls back to the plain plate when a set has no text plate, so the back state still
            // has a plate.
            plateImage.sprite = (_plateWithText != null) ? _plateWithText : _platePlain;
            plateImage.type = Image.Type.Simple;
            plateImage.preserveAspect = false;
            plateImage.color = Color.white;
            var r = plateImage.rectTransform;
            r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
            r.offsetMin = Vector2.zero; r.offsetMax = Vector2.zero;
        }

        // الخلفية (الشعار) ثابتة في كل الكروت
        if (backImage)
        {
            backImage.sprite = backSprite;
            backImage.color = Color.white;
            backImage.preserveAspect = true; // يساعد على ثبات المقياس
            // ← ثبّت الموضع عبر padding/حجم
            var rb = backImage.rectTransform;
            rb.anchorMin = Vector2.zero;  rb.anchorMax = Vector2.one;
            // With the defaults the logo is inset 26 px on each side and 22 px at the bottom, and
            // the top 110 px stays clear of it.
            rb.offsetMin = new Vector2(backSideInsetPx, backBottomInsetPx);
            rb.offsetMax = new Vector2(-backSideInsetPx, -backTopReservePx);
        }

        // الوجه (أي سبرايت) يظهر بعد الكشف
        if (faceImage)
        {
            faceImage.sprite = face;
            faceImage.preserveAspect = true;
            var rf = faceImage.rectTransform;
            rf.anchorMin = Vector2.zero; rf.anchorMax = Vector2.one;
            // With the default of 12 px the face sits 12 px inside every edge of the card.
            rf.offsetMin = new Vector2(faceInsetPx, faceInsetPx);
            rf.offsetMax = new Vector2(-faceInsetPx, -faceInsetPx);
        }

        // Every card starts face-down, with isRevealed cleared, no matter what state a reused card
        // was left in.
        ShowBackInstant();
        isLocked   = false;
        IsCleared  = false;
        // Restores visibility after MarkCleared. PlaySpawnAnim sets alpha back to 0 when it
        // starts.
        _cg.alpha  = 1f;
        _cg.blocksRaycasts = true;
        if (button) button.interactable = true;
    }

    /// <summary>
    /// Locking also disables the Button, so the card gets no click events at all while it is
    /// locked.
    /// </summary>
    public void SetLocked(bool v)
    {
        isLocked = v;
        if (button) button.interactable = !v;
    }

    // الصفيحة بدون نص عند الكشف
    public void Reveal()
    {
        isRevealed = true;

        // The plate changes only when a plain sprite exists. Otherwise the text plate stays behind
        // the face.
        if (_platePlain && plateImage) plateImage.sprite = _platePlain;
        if (backImage)  backImage.enabled  = false;
        if (faceImage)  faceImage.enabled  = true;
        if (faceText)   faceText.enabled   = false; // دايمًا صور
    }

    public void Hide()
    {
        // Does the same as ShowBackInstant. The controller calls it to turn mismatched cards back
        // face-down.
        isRevealed = false;

        if (_plateWithText && plateImage) plateImage.sprite = _plateWithText;
        if (backImage)  backImage.enabled  = true;
        if (faceImage)  faceImage.enabled  = false;
        if (faceText)   faceText.enabled   = false;
    }

    /// <summary>
    /// The card is faded to alpha 0 rather than deactivated, so its GameObject stays in the grid
    /// and the other cards keep their positions.
    /// </summary>
    public void MarkCleared()
    {
        IsCleared = true;
        isLocked  = true;
        if (button) button.interactable = false;
        if (backImage) backImage.enabled = false;
        if (faceImage) faceImage.enabled = false;
        if (faceText)  faceText.enabled  = false;
        _cg.alpha = 0f; _cg.blocksRaycasts = true;
    }

    /// <summary>
    /// Used only by InitWithPlates to set the initial back state.
    /// </summary>
    private void ShowBackInstant()
    {
        if (_plateWithText && plateImage) plateImage.sprite = _plateWithText;
        if (backImage)  backImage.enabled  = true;
        if (faceImage)  faceImage.enabled  = false;
        if (faceText)   faceText.enabled   = false;
        isRevealed = false;
    }

    // 0.6 → 1.0 + دوران 4°
    public IEnumerator PlaySpawnAnim(float delay = 0f)
    {
        // The card holds scale 0.6, a 4° tilt and alpha 0 for the length of the delay. The delay
        // is measured in scaled time.
        transform.localScale   = Vector3.one * 0.6f;
        transform.localRotation= Quaternion.Euler(0, 0, 4f);
        _cg.alpha = 0f;

        if (delay > 0f) yield return new WaitForSeconds(delay);

        // The tween itself runs for 0.22 s of unscaled time.
        const float dur = 0.22f; float t = 0f;
        while (t < dur)
        {
            t += Time.unscaledDeltaTime;
            float k = t / dur;
            float bounceBase = Mathf.Pow(2f, -10f * k);
            // Scale is 1 + 0.04·(1 − 2^(−10k)). It starts near 1.0 on the first frame and reaches
            // about 1.039 by k = 0.5, before the final snap to exactly 1.
            float bounce = (-bounceBase + 1f) * 0.04f;
            float s = 1f + bounce;
            transform.localScale = Vector3.one * s;
            transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(4f, 0f, k));
            // Alpha reaches 1 when k ≈ 0.71, which is about 0.16 s into the tween.
            _cg.alpha = Mathf.Clamp01(k * 1.4f);
            yield return null;
        }
        transform.localScale    = Vector3.one;
        transform.localRotation = Quaternion.identity;
        _cg.alpha               = 1f;
    }
}

/// <summary>
/// Asset describing one card: its id, whether it shows a sprite or text, its content, and the ids
/// of related cards.
/// </summary>
[CreateAssetMenu(menuName = "Memory/Card Definition")]
public class CardDefinition : ScriptableObject
{
    public string id;
    public DisplayType displayType;
    public Sprite sprite;
    [TextArea] public string text;
    public string[] relatedIds;

    public enum DisplayType { Image, Text }
}
