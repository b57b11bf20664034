/*
 * Singleton controller for the puzzle mini-game's UI. It keeps the coin display in step with
 * Accessories and PlayerPrefs, marks lives off a row of images, darkens used bottom images, and
 * drives the hint, restart, win and lose screens. The hint Yes button either spends elementCost
 * coins or opens the cannot-purchase screen; after spending it waits half a second and calls
 * PuzzleController's UseHint. Winning adds 20 coins and loads scene 1 after three seconds, and the
 * third life lost shows the losing screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace Learning
{
    public class MiniGameUIController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recently woken instance is the one reached through Instance.
        /// </summary>
        public static MiniGameUIController Instance;
        public GameObject winningScreen;
        public GameObject losingScreen;
        public Button restartBtn;
        public TMP_Text coinText;
        public Image[] bottomImages;
        public int elementCost = 5;

        public Button hintScreenYesBtn;
        public UI_Scale hintScreenUI;
        public UI_Scale cantPurchaseScreenUI;

        public TMP_Text bottomCoinText;
        public Image[] lives;
        /// <summary>
        /// Counts down through lives from index 2, so lives needs at least three images and the
        /// player has three lives.
        /// </summary>
        int lifeCount = 2;
        void Awake()
        {
            Instance = this;
        }
        async void Start()
        {
            hintScreenYesBtn.onClick.AddListener(async ()=>
            {
                // An absent key reads as 0, so a new player cannot afford a hint.
                if(PlayerPrefs.GetInt("coins") < elementCost )
                {
                    cantPurchaseScreenUI.Execute();
                    return;
                }
                Accessories.SetTotalCoins(-elementCost);
                hintScreenUI.Undo();
                bottomCoinText.text = PlayerPrefs.GetInt("coins").ToString();
                await Task.Delay(500);
                PuzzleController.Instance.UseHint();
            });
            restartBtn.onClick.AddListener(() => SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex));
            bottomCoinText.text = PlayerPrefs.GetInt("coins").ToString();
            // Called by method name; the first call comes after 3 seconds. The repeat interval is
            // drawn once here between 8 and 15 seconds and stays fixed.
            InvokeRepeating("SetAnimatedHintImage", 3,Random.Range(8f, 15f)); 
        }

        public UI_Scale animatedHintUI;

        void SetAnimatedHintImage()
        {
            animatedHintUI.Execute();
        }

        public async void SetWinningScreen()
        {
            winningScreen.SetActive(true);
            Accessories.SetTotalCoins(20);
            bottomCoinText.text = PlayerPrefs.GetInt("coins").ToString();
            await Task.Delay(3000);
            SceneManager.LoadScene(1);
        }
        /// <summary>
        /// Holds at most one object, because adding a second drops the first. Only an immediate
        /// repeat is free: wrong guesses A, A cost one life, but A, B, A cost three.
        /// </summary>
        List<GameObject> wrongGuessedList = new List<GameObject>();
        public void OnWrongGuess(GameObject wrongGuessObject)
        {
            Debug.Log($"That's a wrong guess, {wrongGuessObject.name}");

            if(!wrongGuessedList.Contains(wrongGuessObject))
            {
                wrongGuessedList.Add(wrongGuessObject);
                if(wrongGuessedList.Count > 1)
                    wrongGuessedList.RemoveAt(0);
                
                ReduceLife();
            }
            
        }

        /// <summary>
        /// sprites must not be longer than bottomImages, since each sprite is written to the same
        /// index.
        /// </summary>
        public void SetBottomImages(Sprite[] sprites)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                bottomImages[i].sprite = sprites[i];
            }
        }

        public void DarkenImage(Sprite sprite)
        {
            // First throws when no bottom image shows this sprite.
            var imageToDarken = bottomImages.Where(sp=> sp.sprite == sprite).First();
            Color originalColor = imageToDarken.color;

            // Halves red, green and blue while keeping alpha: (1, 0.8, 0.6, 1) becomes (0.5, 0.4,
            // 0.3, 1), and a second call halves again.
            Color darkenedColor = originalColor * 0.5f;
            darkenedColor.a = originalColor.a;
            
            imageToDarken.color = darkenedColor;
        }

        public void ReduceLife()
        {
            // The current life is blacked out before the count drops, so the losing screen shows
            // once the third life is gone and lifeCount reaches -1.
            lives[lifeCount].color = Color.black;
            lifeCount--;

            if(lifeCount < 0)
            {
                losingScreen.SetActive(true);
            }
        }


    }
}
