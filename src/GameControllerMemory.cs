/*
 * Runs an endless memory-matching game on a UI grid. For each round it clears the board, picks a
 * theme and one plate set, sizes a grid of at most two rows, builds a shuffled deck of sprite
 * pairs, and spawns Card instances that report clicks to OnCardClicked. Clicks fill the first and
 * second slots. CheckMatch then locks the board and either clears a matching pair or hides a
 * mismatched pair after a delay. A countdown in Update ends the round with the fail panel.
 * Clearing every card advances to the next round, which grows the card count up to maxCards, and
 * every milestoneInterval rounds it awards coins and can pause on a milestone panel first. The
 * public methods RetryRound, RestartGame, OnMilestoneContinue and home restart or continue play
 * from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class GameControllerMemory : MonoBehaviour
{
    [Header("Board & UI")]
    public RectTransform gridParent;
    public GridLayoutGroup gridLayout;
    public Card cardPrefab;

    [Header("Countdown per Round")]
    public int baseRoundTime = 30;
    public int timePerRoundIncrement = 30;

    [Header("HUD")]
    public TMP_Text timerLabel;
    public TMP_Text movesLabel;
    public TMP_Text titleLabel;

    [Header("Endless / Growth")]
    public int startCards = 4;
    public int increment = 2;
    [Tooltip("Set to 14 for 2x7 max (or 12 for 2x6). 0 = unlimited (not recommended).")]
    public int maxCards = 14;
    public bool endless = true;

    [Header("Themes (folders)")]
    public List<ThemePack> themes = new List<ThemePack>();
    public enum ThemeOrder { Sequential, RandomNoRepeat, RandomWithRepeat }
    public ThemeOrder themeOrder = ThemeOrder.Sequential;
    [Tooltip("Optional: round i uses themes[index[i]].")]
    public List<int> roundThemeOrderOverride = new List<int>();

    [Header("Plate Sets (same color per round)")]
    [Tooltip("Each set contains SAME-COLOR plates: backWithText (BACK) + plain (FACE). One set is chosen ONCE per round.")]
    public List<PlateSet> plateSets = new List<PlateSet>();

    [Header("Back logo placement (BACK state only)")]
    public float backTopReservePx  = 110f;
    public float backSideInsetPx   = 26f;
    public float backBottomInsetPx = 22f;

    [Header("Layout Cap (NO ScrollView)")]
    [Tooltip("Prefer 2 rows when cards >= 3. Tiny rounds (<=2) stay single row.")]
    public bool twoRowsOnly = true;
    [Tooltip("Never exceed this many columns. 7 = 2x7 max. Use 6 for 2x6 max.")]
    public int maxColumns = 7;

    public AudioSource audioSource;
    public AudioClip spawnClip, matchClip, mismatchClip;
    [Header("SFX & VFX")]
    public float mismatchDelay = 0.6f;
    [Range(0f, 1f)] public float sfxVolume = 1f;
    public GameObject matchVfxPrefab, mismatchVfxPrefab;
    /// <summary>
    /// Only the first StartRound call of the scene is silent. Retries and later rounds play the
    /// spawn sound.
    /// </summary>
    public bool muteFirstRoundSpawnSfx = true;

    [Header("Fail Panel")]
    public GameObject failPanel;
    public TMP_Text failTimerText;

    [Header("Milestone (every N rounds)")]
    public int milestoneInterval = 5;
    public int milestoneCoins = 150;
    public GameObject milestonePanel;
    public TMP_Text milestoneTitle;
    public UnityEngine.UI.Text milestoneCoinsLabel;

    // runtime
    private int currentTotalCards;
    private int cardsRemaining;
    private int movesThisRound;
    /// <summary>
    /// Zero-based round number. AdvanceRound increments it, while RetryRound leaves it unchanged.
    /// </summary>
    private int roundIndex;

    private float timer;
    private bool timerRunning;
    /// <summary>
    /// Stops the countdown, ignores clicks, and blocks a finished round from counting as cleared
    /// once time has run out.
    /// </summary>
    private bool hasFailedThisRound;

    private ThemePack currentTheme;
    private PlateSet roundPlateSet;

    /// <summary>
    /// The two face-up cards of the current attempt. They are reset after each check and whenever
    /// the board is rebuilt.
    /// </summary>
    private Card first, second;
    private bool isFirstRound = true;

    /// <summary>
    /// Every card spawned this round, including cleared ones. LockAll and AnimateAllSpawns walk
    /// this list.
    /// </summary>
    private readonly List<Card> spawnedCards = new List<Card>();

    /// <summary>
    /// A fixed random permutation of theme indices, used only by RandomNoRepeat.
    /// </summary>
    private List<int> _shuffledThemeIdx;

    // ====== Structs ======
    [Serializable] public class PlateSet
    {
        public string name;
        /// <summary>
        /// Shown while the card is face-down.
        /// </summary>
        public Sprite backWithText;   // 231 (يظهر في BACK)
        /// <summary>
        /// Shown behind the face sprite once the card is revealed.
        /// </summary>
        public Sprite plain;          // 233 (يظهر في FACE قبل يظهر الصورة)
    }

    [Serializable] public struct RowCol { public int rows, cols; public RowCol(int r, int c) { rows = r; cols = c; } }

    /// <summary>
    /// Two entries with equal keys form a matching pair.
    /// </summary>
    private struct DeckEntry { public Sprite face; public string key; }

    // ====== Unity lifecycle ======
    void Start()
    {
        // guards
        if (startCards < 2 || startCards % 2 != 0) startCards = 4;
        if (increment < 2) increment = 2;

        // Cards fill the grid row by row from the upper left, and the whole grid is centred in its
        // parent.
        gridLayout.childAlignment = TextAnchor.MiddleCenter;
        gridLayout.startCorner    = GridLayoutGroup.Corner.UpperLeft;
        gridLayout.startAxis      = GridLayoutGroup.Axis.Horizontal;

        if (failPanel)      failPanel.SetActive(false);
        if (milestonePanel) milestonePanel.SetActive(false);

        currentTotalCards = startCards;

        // pre-shuffle themes if random-no-repeat
        if (themeOrder == ThemeOrder.RandomNoRepeat && themes.Count > 0)
        {
            // Sorting by a random key gives a shuffled order of all theme indices, so every theme
            // appears once per cycle.
            _shuffledThemeIdx = Enumerable.Range(0, themes.Count)
                .OrderBy(_ => UnityEngine.Random.value).ToList();
        }

        StartCoroutine(StartRound());
    }

    void Update()
    {
        // The countdown uses scaled delta time and pauses when the round is cleared or already
        // failed.
        if (!timerRunning || hasFailedThisRound) return;

        timer -= Time.deltaTime;
        // Clamping to exactly 0 lets the Approximately check below catch the end of time on the
        // same frame.
        if (timer < 0) timer = 0;
        UpdateTimerLabel(timer);

        if (Mathf.Approximately(timer, 0f)) HandleFail();
    }

    // ====== Round setup ======
    private IEnumerator StartRound()
    {
        hasFailedThisRound = false;
        if (failPanel) failPanel.SetActive(false);
        if (milestonePanel) milestonePanel.SetActive(false);

        // Also stops coroutines still running on this component, such as a pending CheckMatch or
        // the spawn animations and sounds from the previous round.
        ClearBoardImmediate();

        // themes
        currentTheme = PickThemeForRound(roundIndex);
        if (titleLabel && currentTheme != null) titleLabel.text = currentTheme.themeId;

        // plates: choose a SAME color set ONCE per round
        roundPlateSet = (plateSets != null && plateSets.Count > 0)
            ? plateSets[UnityEngine.Random.Range(0, plateSets.Count)]
            : null;

        // countdown
        timer = Mathf.Max(1, baseRoundTime + roundIndex * timePerRoundIncrement);
        UpdateTimerLabel(timer);
        timerRunning = true;

        // grid: rows/cols with cap (prefer 2 rows)
        var rc = PickRowsColsTwoRowCap(currentTotalCards, maxColumns, twoRowsOnly);
        gridLayout.constraint      = GridLayoutGroup.Constraint.FixedColumnCount;
        gridLayout.constraintCount = rc.cols;
        // Cell size is computed from the parent rect as it is now, so the grid parent needs its
        // final size before a round starts.
        AutoSizeCells(rc.rows, rc.cols);

        // deck & spawn
        var deck = BuildDeckFromTheme(currentTheme, currentTotalCards);
        foreach (var d in deck)
        {
            var c = Instantiate(cardPrefab, gridParent);
            // لاحظ ترتيب الصفائح: (backWithText, plain)
            c.InitWithPlates(
                face: d.face,
                matchKey: d.key,
                cb: OnCardClicked,
                backSprite: currentTheme != null ? currentTheme.backSprite : null,                // الشعار
                plateWithText: (roundPlateSet != null) ? roundPlateSet.backWithText : null,      // BACK
                platePlain:    (roundPlateSet != null) ? roundPlateSet.plain : null,              // FACE قبل الصورة
                backTopReservePx: backTopReservePx,   // ← مرّرناه
                backSideInsetPx: backSideInsetPx,
                backBottomInsetPx: backBottomInsetPx,
                faceInsetPx: 12f
            );
            // Cards are added in deck order, and that order sets their spawn stagger.
            spawnedCards.Add(c);
        }

        // Taken from the deck rather than currentTotalCards, because the deck always holds an even
        // number of cards and at least two.
        cardsRemaining = deck.Count;
        first = second = null;
        movesThisRound = 0;
        UpdateMovesLabel();

        // The flag is read before isFirstRound is cleared, so only the very first round can be
        // muted.
        bool playSfx = !(isFirstRound && muteFirstRoundSpawnSfx);
        StartCoroutine(AnimateAllSpawns(playSfx));
        isFirstRound = false;
        yield return null;
    }

    private void AdvanceRound()
    {
        // Growth example with the defaults: 4, 6, 8 and so on up to 14, then 14 for every later
        // round. An increment of 3 turns 4 into 7 and then rounds it up to 8.
        roundIndex++;
        currentTotalCards += increment;
        if (currentTotalCards % 2 != 0) currentTotalCards++;

        if (maxCards > 0 && currentTotalCards > maxCards)
            currentTotalCards = maxCards;

        StartCoroutine(StartRound());
    }

    private ThemePack PickThemeForRound(int r)
    {
        if (themes == null || themes.Count == 0) return null;

        if (roundThemeOrderOverride != null && r < roundThemeOrderOverride.Count)
        {
            int idx = Mathf.Clamp(roundThemeOrderOverride[r], 0, themes.Count - 1);
            return themes[idx];
        }

        switch (themeOrder)
        {
            case ThemeOrder.Sequential:
                // Cycles through the themes in list order, wrapping with the modulo.
                return themes[r % themes.Count];
            case ThemeOrder.RandomWithRepeat:
                return themes[UnityEngine.Random.Range(0, themes.Count)];
            case ThemeOrder.RandomNoRepeat:
                // Builds the permutation here if Start did not build it. Indexing with r % Count
                // repeats the same permutation every themes.Count rounds.
                if (_shuffledThemeIdx == null || _shuffledThemeIdx.Count == 0)
                    _shuffledThemeIdx = Enumerable.Range(0, themes.Count)
                        .OrderBy(_ => UnityEngine.Random.value).ToList();
                int k = _shuffledThemeIdx[r % _shuffledThemeIdx.Count];
                return themes[k];
            default:
                return themes[r % themes.Count];
        }
    }

    private List<DeckEntry> BuildDeckFromTheme(ThemePack theme, int totalCards)
    {
        // Example: a total of 7 gives 3 pairs, so 6 cards. A total of 0 still gives 1 pair.
        int pairs = Mathf.Max(1, totalCards / 2);
        var list  = new List<DeckEntry>(pairs * 2);

        // With no usable theme faces, each pair gets a null sprite and its own numbered key, so
        // the cards still match in pairs even though they look alike.
        if (theme == null || theme.faceSprites == null || theme.faceSprites.Count == 0)
        {
            // fallback: no faces -> still 2x pairs
            for (int i = 0; i < pairs; i++)
            {
                string key = "null" + i;
                list.Add(new DeckEntry { face = null, key = key });
                list.Add(new DeckEntry { face = null, key = key });
            }
            Shuffle(list);
            return list;
        }

        // Null entries are removed before the faces are picked, so every chosen face is a real
        // sprite.
        var images = theme.faceSprites.Where(s => s != null).ToList();
        if (images.Count == 0)
        {
            for (int i = 0; i < pairs; i++)
            {
                string key = "empty" + i;
                list.Add(new DeckEntry { face = null, key = key });
                list.Add(new DeckEntry { face = null, key = key });
            }
            Shuffle(list);
            return list;
        }

        Shuffle(images);
        var chosen = new List<Sprite>(pairs);
        int ptr = 0;
        // When there are fewer images than pairs, the picks wrap around. With 2 images and 3 pairs
        // the picks are A, B, A, and because keys come from sprite names all four A cards match
        // each other.
        for (int i = 0; i < pairs; i++) chosen.Add(images[ptr++ % images.Count]);

        foreach (var face in chosen)
        {
            // The key is the sprite name, so different sprites that share a name also count as a
            // match.
            string key = face ? face.name : System.Guid.NewGuid().ToString("N");
            list.Add(new DeckEntry { face = face, key = key });
            list.Add(new DeckEntry { face = face, key = key });
        }

        Shuffle(list);
        return list;
    }

    // ====== Game logic ======
    private void OnCardClicked(Card c)
    {
        // The clicked card has already revealed itself inside Card before this method is called.
        if (hasFailedThisRound || c.IsCleared) return;

        // The first click of an attempt only stores the card. Checking starts on the second click.
        if (first == null) { first = c; return; }
        if (second == null && c != first)
        {
            second = c;
            movesThisRound++;
            UpdateMovesLabel();
            // StartCoroutine runs CheckMatch right away up to its first yield, so the board is
            // locked before any further click can arrive.
            StartCoroutine(CheckMatch());
        }
    }

    private IEnumerator CheckMatch()
    {
        LockAll(true);

        if (first.MatchKey == second.MatchKey)
        {
            if (audioSource && matchClip) audioSource.PlayOneShot(matchClip, sfxVolume);
            if (matchVfxPrefab)
            {
                SpawnVfxUI(matchVfxPrefab, first.transform);
                SpawnVfxUI(matchVfxPrefab, second.transform);
            }

            // The pair is copied into locals and the slots are freed before the waits, so later
            // code never depends on first and second.
            var a = first; var b = second;
            first = second = null;

            a.SetLocked(true); b.SetLocked(true);
            yield return new WaitForSeconds(0.12f);

            a.MarkCleared(); b.MarkCleared();
            cardsRemaining -= 2;

            // A round counts as cleared only if time has not run out. The timer stops before the
            // short pause so that it cannot trigger a fail during the pause.
            if (cardsRemaining <= 0 && !hasFailedThisRound)
            {
                timerRunning = false;
                yield return new WaitForSeconds(0.25f);
                TryHandleMilestoneAfterRoundClear();
                // Ending here skips the unlock at the bottom, so the board stays locked until the
                // next round rebuilds it.
                yield break;
            }
        }
        else
        {
            if (audioSource && mismatchClip) audioSource.PlayOneShot(mismatchClip, sfxVolume);
            if (mismatchVfxPrefab)
            {
                SpawnVfxUI(mismatchVfxPrefab, first.transform);
                SpawnVfxUI(mismatchVfxPrefab, second.transform);
            }

            yield return new WaitForSeconds(mismatchDelay);
            // Both cards are hidden before the slots are cleared, because Hide needs the
            // references.
            first.Hide(); second.Hide();
            first = second = null;
        }

        // Unlocks the face-down cards unless time ran out during the wait. LockAll keeps any
        // face-up card locked.
        LockAll(hasFailedThisRound);
    }

    private void TryHandleMilestoneAfterRoundClear()
    {
        // Converted to a one-based count. With an interval of 5, clearing the fifth round
        // (roundIndex 4) triggers the award.
        int roundCleared = roundIndex + 1;

        if (milestoneInterval > 0 && (roundCleared % milestoneInterval) == 0)
        {
            AwardCoinsSafe(milestoneCoins);

            if (milestoneTitle) milestoneTitle.text = $"Great! {roundCleared} Rounds Clear";
            if (milestoneCoinsLabel) milestoneCoinsLabel.text = $"+{milestoneCoins} Coins";

            // With a panel, the game waits for OnMilestoneContinue. Without a panel, it advances
            // to the next round immediately.
            if (milestonePanel) milestonePanel.SetActive(true);
            else AdvanceRound();
        }
        else
        {
            AdvanceRound();
        }
    }

    public void OnMilestoneContinue()
    {
        if (milestonePanel) milestonePanel.SetActive(false);
        AdvanceRound();
    }

    /// <summary>
    /// Passes the award to Learning.Accessories and refreshes the shop coin label when a shop
    /// controller exists. If either call throws, it instead adds the amount to the "TotalCoins"
    /// PlayerPrefs value and saves it.
    /// </summary>
    private void AwardCoinsSafe(int amount)
    {
        try
        {
            Learning.Accessories.SetTotalCoins(amount);
            if (Learning.ShopUIController.Instance != null)
                Learning.ShopUIController.Instance.coinText.text =
                    Learning.Accessories.GetTotalCoins().ToString();
        }
        catch
        {
            int step = PlayerPrefs.GetInt("TotalCoins", 0);
            step += amount;
            PlayerPrefs.SetInt("TotalCoins", step);
            PlayerPrefs.Save();
        }
    }

    private void HandleFail()
    {
        // Guards against repeats, so the fail panel opens only once per round even though Update
        // may call this again.
        if (hasFailedThisRound) return;
        hasFailedThisRound = true;
        timerRunning = false;

        LockAll(true);

        if (failTimerText) failTimerText.text = "Time's up!";
        if (failPanel)     failPanel.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the same round with the same card count. For random theme orders the theme may
    /// differ, and the plate set and the deck are freshly picked.
    /// </summary>
    public void RetryRound()
    {
        if (failPanel) failPanel.SetActive(false);
        StartCoroutine(StartRound());
    }

    public void RestartGame()
    {
        if (failPanel) failPanel.SetActive(false);
        // Reloading the active scene resets every runtime field, including roundIndex and
        // isFirstRound.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Loads the scene at build index 0.
    /// </summary>
    public void home() { SceneManager.LoadScene(0); }

    // ====== Helpers ======
    private void UpdateTimerLabel(float seconds)
    {
        if (!timerLabel) return;
        // Shows whole seconds rounded down, so 75.4 s displays as "01:15".
        int m = Mathf.Max(0, Mathf.FloorToInt(seconds));
        timerLabel.text = $"{m / 60:00}:{m % 60:00}";
    }

    private void UpdateMovesLabel()
    {
        if (movesLabel) movesLabel.text = $": {movesThisRound}";
    }

    private void LockAll(bool locked)
    {
        // Cleared cards are skipped. A face-up card stays locked even when locked is false, so it
        // cannot be clicked while it is open.
        foreach (var c in spawnedCards)
            if (c && !c.IsCleared)
                c.SetLocked(locked || c.IsRevealed);
    }

    private void AutoSizeCells(int rows, int cols)
    {
        var rect = gridParent.rect;
        var pad  = gridLayout.padding;
        var sp   = gridLayout.spacing;

        // Padding and the gaps between cells are subtracted first. Each result has a floor of 1
        // px, so the divisions below never work with zero or a negative size.
        float innerW = Mathf.Max(1f, rect.width  - pad.left - pad.right  - sp.x * (cols - 1));
        float innerH = Mathf.Max(1f, rect.height - pad.top  - pad.bottom - sp.y * (rows - 1));

        float cellW = innerW / cols;
        float cellH = innerH / rows;

        // Cells are square and use the tighter of the two fits. Example: an 800×400 rect with no
        // padding, spacing 10 and a 2×7 grid gives a width fit of 740/7 ≈ 105.7 and a height fit
        // of 390/2 = 195. That floors to 105, and the 2 px margin makes the cell 103.
        float cell = Mathf.Floor(Mathf.Min(cellW, cellH)); // square
        cell = Mathf.Max(1f, cell - 2f);
        gridLayout.cellSize = new Vector2(cell, cell);
    }

    private IEnumerator AnimateAllSpawns(bool playSfx)
    {
        // Card i starts i × 0.035 s after the first card, so with 14 cards the last one starts at
        // 0.455 s.
        float stagger = 0.035f;
        for (int i = 0; i < spawnedCards.Count; i++)
        {
            var c = spawnedCards[i];
            if (!c) continue;
            // The card's animation runs on this controller, so ClearBoardImmediate's
            // StopAllCoroutines stops it as well.
            StartCoroutine(c.PlaySpawnAnim(delay: i * stagger));

            if (playSfx && audioSource && spawnClip)
                StartCoroutine(PlaySpawnSfx(i * stagger));
        }
        yield return null;
    }

    private IEnumerator PlaySpawnSfx(float delay)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        audioSource.PlayOneShot(spawnClip, sfxVolume);
        yield return null;
    }

    private void SpawnVfxUI(GameObject prefab, Transform target)
    {
        // Spawned at the card's world position under the grid. It is moved to the last sibling so
        // it draws above the cards, and it is destroyed after 2 s or when the board is cleared.
        var newVfx = Instantiate(prefab, target.position, Quaternion.identity, gridParent);
        newVfx.transform.SetAsLastSibling();
        Destroy(newVfx, 2f);
    }

    private RowCol PickRowsColsTwoRowCap(int total, int maxCols, bool preferTwoRows)
    {
        // Two rows are used only when that is preferred and there are at least 3 cards. Example:
        // 14 cards gives 2 rows and 7 columns, and 2 cards gives 1 row and 2 columns.
        int rows = (preferTwoRows && total >= 3) ? 2 : 1;
        rows = Mathf.Clamp(rows, 1, 2);

        // The column count is ceil(total / rows), capped at maxCols, with a minimum of 1 even when
        // maxCols is 0 or less.
        int cols = Mathf.Clamp(Mathf.CeilToInt(total / (float)rows), 1, Mathf.Max(1, maxCols));
        return new RowCol(rows, cols);
    }

    private void ClearBoardImmediate()
    {
        StopAllCoroutines(); // Safe here as we just reset state
        
        // 1. Destroy tracked cards
        for (int i = 0; i < spawnedCards.Count; i++)
            if (spawnedCards[i]) Destroy(spawnedCards[i].gameObject);
        
        // The list is cleared here as well, so LockAll and the spawn loop never see cards from the
        // last round.
        spawnedCards.Clear();

        // 2. Destroy untracked UI objects left under the grid
        for (int i = gridParent.childCount - 1; i >= 0; i--)
            Destroy(gridParent.GetChild(i).gameObject);
            
        // Resets the attempt and stops the countdown. StartRound sets the new timer and starts it
        // again.
        first = second = null;
        timerRunning = false;
    }

    private static void Shuffle<T>(IList<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Random.Range with int arguments excludes the upper bound, so j falls in [i, Count).
            // Each element is swapped with a random element at or after it, which gives a uniform
            // shuffle.
            int j = UnityEngine.Random.Range(i, list.Count);
            var tmp = list[j]; list[j] = list[i]; list[i] = tmp;
        }
    }
}
