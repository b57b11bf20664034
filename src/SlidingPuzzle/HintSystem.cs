using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using PuzzleGame.Economy; // CoinBank

namespace SlidingPuzzle
{
    /// <summary>
    /// Hints used (with wallet integration):
    /// - Free hints are used first (lifetime pool, or per-round from config).
    /// - After FREE finish → Buy Hint costs coins (default 20 via hintCost).
    /// - Buy Panel:
    ///     Always shows CURRENT coins + COST (see BuyCurrentCoinsText + hintCost).
    ///     Confirm enabled only if coins >= hintCost.
    /// </summary>
    public class HintSystem : MonoBehaviour
    {
        [Header("Refs")]
        [SerializeField] PuzzleManager manager;

        [Header("Costs/Visuals")]
        [SerializeField] int hintCost = 20;
        [SerializeField] Color overrideHintColor = new Color(0.1f, 1f, 0.4f, 0.9f);

        [Header("Panels")]
        [SerializeField] GameObject buyHintPanel;        // Panel inside Active Area
        [SerializeField] GameObject notEnoughCoinsPanel; // Optional (global)
        [Header("Counters / UI")]
        [SerializeField] Text hintCounterLabel;          // free + paid hints left
        [SerializeField] List<Text> coinLabels;          // wallet-updated labels
        [SerializeField] float extraPulseSeconds = 0f;   // optional

        [Header("If no hints left and no coins, open this (optional)")]
        [SerializeField] UnityEvent onGoToShop;

        // ---------------------------
        // Buy Panel UI (assign these)
        // ---------------------------
        [Header("Buy Panel UI (assign from Buy panel)")]
        [SerializeField] Text buyCurrentCoinsLabel; // shows CURRENT coins
        [SerializeField] Text buyCostLabel;         // shows COST (e.g., "-20")
        [SerializeField] Button buyConfirmButton;   // Confirm
        [SerializeField] Button buyCloseButton;     // Optional: close panel

        // ---------------------------
        // Lifetime FREE pool
        // ---------------------------
        [Header("Lifetime Free Hint (Global)")]
        [SerializeField] bool useLifetimeFreeHint = true;                  // enable lifetime pool
        [SerializeField] int lifetimeFreeHintStart = 1;                    // grant once (first ever run)
        [SerializeField] string lifetimePrefsKey = "hint_lifetime_left";   // PlayerPrefs key

        // state (session/round-level)
        int freeLeft;  // free hints left; persists across rounds via PlayerPrefs if lifetime is on
        int paidLeft;  // paid hints (bought with coins)

        // temporary FX objects
        Coroutine _activeHintRoutine;
        readonly List<GameObject> tempFX = new List<GameObject>();

        /// <summary>
        /// Clamped so a bad count never shows a negative badge.
        /// </summary>
        public int TotalHints => Mathf.Max(0, freeLeft + paidLeft);

        void Awake()
        {
            if (!manager) manager = FindAnyObjectByType<PuzzleManager>();

            // seed lifetime free hints once
            EnsureLifetimePoolInitialized();

            if (buyCloseButton)
                buyCloseButton.onClick.AddListener(() =>
                {
                    if (buyHintPanel) buyHintPanel.SetActive(false);
                });
        }

        // ---------------------------
        // Public API expected elsewhere
        // ---------------------------
        public void ResetForNewRound()
        {
            ClearFX();

            // With the lifetime pool on, freeHintsPerRound from the config is ignored. paidLeft is
            // never reset here, so bought hints carry over.
            if (useLifetimeFreeHint)
            {
                // load current lifetime balance from storage (don’t touch paidLeft)
                freeLeft = GetLifetimeFreeHintsLeft();
            }
            else if (manager && manager.Config != null)
            {
                // fallback: round-based free hints from config
                freeLeft = Mathf.Max(0, manager.Config.freeHintsPerRound);
            }

            UpdateHintCounterUI();
            RefreshCoinsUI();
            // Note: keep panel as-is on reset
        }

        // Add extra hints purchased from shop
        // Keeps purchased stack across rounds (not touching freeLeft)
        public void GiveExtraHint(int count)
        {
            // A negative count adds nothing, so this can never take hints away.
            paidLeft += Mathf.Max(0, count);
            UpdateHintCounterUI();

            if (buyHintPanel && buyHintPanel.activeSelf)
                UpdateBuyPanelUI();
        }

        // Smart hint activate (FREE → PAID → BuyPrompt)
        public void UseHintSmart()
        {
            if (!manager) return;

            // 1) Consume if any hint available
            if (TotalHints > 0)
            {
                // Free hints are used first. The else branch is only reached when freeLeft is 0,
                // and TotalHints > 0 then means paidLeft > 0.
                if (freeLeft > 0)
                {
                    freeLeft--;

                    if (useLifetimeFreeHint)
                        SaveLifetimeFreeHintsLeft(freeLeft);   // keep persistent pool in sync
                }
                else
                {
                    paidLeft--;
                }

                UpdateHintCounterUI(); // remaining badge

                // cancel prior routine if any
                if (_activeHintRoutine != null) StopCoroutine(_activeHintRoutine);

                // play mode-specific hint
                _activeHintRoutine = StartCoroutine(manager.CurrentMode == PuzzleMode.Swap
                    ? HintSwap()
                    : HintSlide());
                return;
            }

            // 2) No hints left:
            if (buyHintPanel)
            {
                UpdateBuyPanelUI();
                buyHintPanel.SetActive(true);
            }
            else
            {
                // 3) No panel, no coins → send to shop (or show popup)
                ShowNotEnoughCoins();
            }
        }

        // --- Buy panel buttons (Confirm path) ---
        public void OnConfirmBuyHint()
        {
            // Works for both instant & non-instant modes:
            // Try to SPEND now; if success → add hint. Else show toast / popup.
            if (SpendCoinsSafe(hintCost))
            {
                // Adds a hint only after a successful spend. The panel stays open so the player
                // can buy again.
                paidLeft++;
                UpdateHintCounterUI();
                RefreshCoinsUI();
                UpdateBuyPanelUI(); // re-evaluate (will also refresh current coins)
            }
            else
            {
                ShowNotEnoughCoins();
                UpdateBuyPanelUI();
            }
        }

        public void OnCancelBuyHint()
        {
            if (buyHintPanel) buyHintPanel.SetActive(false);
        }

        // ---------------------------
        // SWAP - show correct spot then swap it with a wrong one
        // ---------------------------
        IEnumerator HintSwap()
        {
            ClearFX();

            Tile wrongTile = null;
            // Picks the first misplaced tile in list order, so repeated hints point at the same
            // tile until it is fixed.
            foreach (var t in manager.Tiles)
            {
                if (t != null && !t.isEmpty && t.currentIndex != t.correctIndex)
                { wrongTile = t; break; }
            }
            if (wrongTile == null) yield break;

            Tile targetTile = manager.FindByCurrentIndex(wrongTile.correctIndex);
            if (targetTile == null) yield break;

            float dur = (manager.Config ? manager.Config.hintPulseSeconds : 1.5f) + Mathf.Max(0f, extraPulseSeconds);
            Color c = manager.Config ? manager.Config.hintColor : overrideHintColor;

            var p1 = StartCoroutine(Pulse(wrongTile.Rect, dur, c));
            var p2 = StartCoroutine(Pulse(targetTile.Rect, dur, c));
            // Waits for both pulses before the optional auto-swap, so the player sees which tiles
            // are involved.
            yield return p1; yield return p2;

            // optional instant swap
            if (manager.Config && manager.Config.allowAutoPlaceHintInSwap)
                manager.SwapTiles(wrongTile, targetTile, true);
        }

        // ---------------------------
        // SLIDE - show hole & the best tile to slide into it
        // ---------------------------
        IEnumerator HintSlide()
        {
            ClearFX();

            Tile hole = null;
            foreach (var t in manager.Tiles) if (t != null && t.isEmpty) { hole = t; break; }
            if (hole == null) yield break;

            int cols = manager.Config ? manager.Config.gridSize : 3;

            Tile best = null;
            // Starts at int.MinValue so a move that only makes things worse (gain -1) can still be
            // chosen.
            int bestGain = int.MinValue;
            foreach (var t in manager.Tiles)
            {
                if (t == null || t.isEmpty) continue;
                if (!Shuffler.AreAdjacent(cols, t.currentIndex, hole.currentIndex)) continue;

                // Gain is the drop in distance to the tile's home if it slides into the hole.
                // Example: before 2, after 1 gives gain 1.
                int before = Manhattan(t.currentIndex, t.correctIndex, cols);
                int after = Manhattan(hole.currentIndex, t.correctIndex, cols);
                int gain = before - after;
                if (gain > bestGain) { bestGain = gain; best = t; }
            }
            // Only reached if no tile is next to the hole, and then this loop finds none either.
            if (best == null)
            {
                foreach (var t in manager.Tiles)
                {
                    if (t == null || t.isEmpty) continue;
                    if (Shuffler.AreAdjacent(cols, t.currentIndex, hole.currentIndex)) { best = t; break; }
                }
            }
            if (best == null) yield break;

            float dur = (manager.Config ? manager.Config.hintPulseSeconds : 1.5f) + Mathf.Max(0f, extraPulseSeconds);
            Color c = manager.Config ? manager.Config.hintColor : overrideHintColor;

            yield return StartCoroutine(PulseTileAndTarget(best.Rect, hole.currentIndex, dur, c));
        }

        IEnumerator PulseTileAndTarget(RectTransform tile, int targetIndex, float seconds, Color c)
        {
            var ring = SpawnTargetAt(targetIndex, c);
            yield return StartCoroutine(Pulse(tile, seconds, c));
            if (ring) Destroy(ring);
        }

        /// <summary>
        /// Uses unscaled time so the pulse still animates when Time.timeScale is 0.
        /// </summary>
        IEnumerator Pulse(RectTransform anchor, float seconds, Color c)
        {
            var go = new GameObject("HintPulse", typeof(Image));
            var img = go.GetComponent<Image>();
            img.color = new Color(c.r, c.g, c.b, 0f);
            img.raycastTarget = false;

            var rt = go.GetComponent<RectTransform>();
            rt.SetParent(manager.Board, false);
            rt.sizeDelta = anchor.sizeDelta;
            rt.anchoredPosition = anchor.anchoredPosition;
            // Tracked so ClearFX can remove it if the routine is stopped before its own Destroy
            // runs.
            tempFX.Add(go);

            float t = 0f;
            // Ends early once ClearFX has removed the image, e.g. when a newer hint starts.
            while (t < seconds && go)
            {
                t += Time.unscaledDeltaTime;
                // The alpha goes 0 to 1 and back every second, capped at 0.85 opacity.
                float a = Mathf.PingPong(t * 2f, 1f);
                var c2 = img.color; c2.a = a * 0.85f; img.color = c2;
                yield return null;
            }
            if (go) Destroy(go);
        }

        GameObject SpawnTargetAt(int index, Color c)
        {
            var go = new GameObject("HintTarget", typeof(Image));
            var img = go.GetComponent<Image>();
            img.color = new Color(c.r, c.g, c.b, 0.35f);
            img.raycastTarget = false;

            var rt = go.GetComponent<RectTransform>();
            rt.SetParent(manager.Board, false);
            rt.sizeDelta = new Vector2(manager.Layout.CellSize, manager.Layout.CellSize);
            rt.anchoredPosition = manager.Layout.PositionForIndex(index);

            tempFX.Add(go);
            return go;
        }

        void ClearFX()
        {
            for (int i = 0; i < tempFX.Count; i++)
                if (tempFX[i]) Destroy(tempFX[i]);
            tempFX.Clear();
        }

        int Manhattan(int a, int b, int cols)
        {
            // ar is the column and ac the row, since the index is row * cols + column. Example
            // with cols 3: index 5 is column 2, row 1.
            int ar = a % cols, ac = a / cols;
            int br = b % cols, bc = b / cols;
            return Mathf.Abs(ar - br) + Mathf.Abs(ac - bc);
        }

        // ---------------------------
        // Coins / UI helpers (wallet)
        // ---------------------------
        public void RefreshCoinsUI()
        {
            int balance = GetBankBalance();
            if (coinLabels != null)
            {
                for (int i = 0; i < coinLabels.Count; i++)
                {
                    if (coinLabels[i])
                        coinLabels[i].text = balance.ToString();
                }
            }

            // also refresh the buy panel's "current" label if it's open
            if (buyHintPanel && buyHintPanel.activeSelf)
                UpdateBuyPanelUI();
        }

        void UpdateHintCounterUI()
        {
            if (hintCounterLabel)
                hintCounterLabel.text = TotalHints.ToString();
        }

        void ShowNotEnoughCoins()
        {
            if (notEnoughCoinsPanel)
                notEnoughCoinsPanel.SetActive(true);
            else
                onGoToShop?.Invoke();
        }

        // ---------------------------
        // Wallet wrappers (CoinBank)
        // ---------------------------
        bool SpendCoinsSafe(int amount)
        {
            bool ok = CoinBank.SpendCoinsSafe(amount);

            // The coin labels only change on success. A failed spend leaves them as they were.
            if (ok)
                RefreshCoinsUI();
            return ok;
        }

        int GetBankBalance()
        {
            return CoinBank.Balance;
        }

        // Buy-panel UI: always show CURRENT coins + COST, and toggle confirm
        void UpdateBuyPanelUI()
        {
            int balance = GetBankBalance();
            int cost = Mathf.Max(0, hintCost);

            // 1) CURRENT coins (do NOT preview-subtract)
            if (buyCurrentCoinsLabel)
                buyCurrentCoinsLabel.text = balance.ToString();

            // 2) COST (show "-20")
            if (buyCostLabel)
                buyCostLabel.text = cost > 0 ? $"-{cost}" : cost.ToString();

            // 3) Confirm action
            if (buyConfirmButton)
            {
                // A cost of 0 or less keeps Confirm disabled, so hints are never given away for
                // nothing.
                bool canConfirm = balance >= cost && cost > 0;
                buyConfirmButton.interactable = canConfirm;
            }
        }

        // =========================
        // LIFETIME FREE HINT HELPERS
        // =========================
        void EnsureLifetimePoolInitialized()
        {
            if (!useLifetimeFreeHint) return;

            // The starting grant is written only when the key is missing, so it is given once per
            // device and prefs store.
            if (!PlayerPrefs.HasKey(lifetimePrefsKey))
            {
                int start = Mathf.Max(0, lifetimeFreeHintStart);
                PlayerPrefs.SetInt(lifetimePrefsKey, start);
                PlayerPrefs.Save();
            }
        }

        int GetLifetimeFreeHintsLeft()
        {
            return Mathf.Max(0, PlayerPrefs.GetInt(lifetimePrefsKey, 0));
        }

        void SaveLifetimeFreeHintsLeft(int left)
        {
            PlayerPrefs.SetInt(lifetimePrefsKey, Mathf.Max(0, left));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Optional: grant N "free" hints granted later (e.g., prize, ad reward, level-up).
        /// Adds to the current lifetime balance.
        /// </summary>
        public void GrantLifetimeFreeHints(int count)
        {
            int cur = GetLifetimeFreeHintsLeft();
            int updated = cur + Mathf.Max(0, count);
            SaveLifetimeFreeHintsLeft(updated);
            // With the lifetime pool on, the in-session count is the stored value, which matches
            // freeLeft; with it off, the grant adds to this round's free hints.
            freeLeft = useLifetimeFreeHint ? updated : freeLeft + Mathf.Max(0, count);
            UpdateHintCounterUI();

            if (buyHintPanel && buyHintPanel.activeSelf)
                UpdateBuyPanelUI();
        }
    }
}
