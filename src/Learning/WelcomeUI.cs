/*
 * Runs a first-visit tutorial made of WelcomeUIPart pages, shown only when a PlayerPrefs key is
 * missing. On that first run it stores the key, scales the panel in, links the pages into a chain
 * of next and previous, shows the first page and hides the rest. It then wires each page's
 * buttons: next hides the page, waits 600 ms and shows the next one. Previous steps back with
 * another pair of animation states, and on the last page it also scales the whole panel out.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Learning
{
    public class WelcomeUI : MonoBehaviour
    {
        [SerializeField] private WelcomeUIPart[] _allWelcomeUI;

        async void Start()
        {
            // The key is written and saved at once, so the tutorial does not show again even if
            // the scene is left partway through.
            if (!PlayerPrefs.HasKey("BuildingTutorialMsg")) //Check if player entered building temple scene for the first time
            {
                PlayerPrefs.SetInt("BuildingTutorialMsg",1);
                PlayerPrefs.Save();
                Debug.Log("Executed");
                GetComponent<UI_Scale>().Execute();
                // Assumes at least two pages, since the first page's link reads index i + 1.
                for (int i = 0; i < _allWelcomeUI.Length; i++)
                {
                    if (i == 0)
                    {
                        _allWelcomeUI[i].NextPart = _allWelcomeUI[i + 1];
                        _allWelcomeUI[i].PreviousPart = null;
                        _allWelcomeUI[i].GetComponent<Animator>().CrossFade("Appear2",0.1f);
                    }
                    else if (i > 0 && i < _allWelcomeUI.Length - 1)
                    {
                        _allWelcomeUI[i].NextPart = _allWelcomeUI[i + 1];
                        _allWelcomeUI[i].PreviousPart = _allWelcomeUI[i - 1];
                        _allWelcomeUI[i].GetComponent<Animator>().CrossFade("Disappear2",0.1f);
                    }
                    else if (i == _allWelcomeUI.Length - 1)
                    {
                        _allWelcomeUI[i].NextPart = null;
                        _allWelcomeUI[i].PreviousPart = _allWelcomeUI[i - 1];
                        _allWelcomeUI[i].GetComponent<Animator>().CrossFade("Disappear2",0.1f);
                    }
                }

                foreach (var ui in _allWelcomeUI)
                {
                    if (ui.nextBtn != null)
                    {
                        // Each lambda captures its own ui, because the foreach variable is new on
                        // each pass.
                        ui.nextBtn.onClick.AddListener(async () =>
                        {
                            if (ui.NextPart != null)
                            {
                                ui.GetComponent<Animator>().CrossFade("Disappear2", 0.1f);
                                // The 600 ms wait lets the disappear animation play before the
                                // next page appears.
                                await Task.Delay(600);
                                ui.NextPart.GetComponent<Animator>().CrossFade("Appear2", 0.1f);
                            }
                        });
                    }


                    if (ui.previousBtn != null)
                    {
                        ui.previousBtn.onClick.AddListener(async () =>
                        {
                            if (ui.PreviousPart != null)
                            {
                                // Going back uses the "Disappear" and "Appear" states rather than
                                // the "2" states used for going forward.
                                ui.GetComponent<Animator>().CrossFade("Disappear", 0.1f);
                                await Task.Delay(600);
                                ui.PreviousPart.GetComponent<Animator>().CrossFade("Appear", 0.1f);
                            }
                           
                            // On the last page, the previous button also closes the whole panel
                            // after stepping back.
                            if (Array.IndexOf(_allWelcomeUI, ui) == _allWelcomeUI.Length - 1) //Last welcome ui part
                            {
                                GetComponent<UI_Scale>().Undo();
                            }
                        });
                    }
                }
            }
        }

        private async void SetWelcomeUIPart(WelcomeUIPart currentUI)
        {
            var currentIndex = Array.IndexOf(_allWelcomeUI, currentUI);
        }
    }
}
