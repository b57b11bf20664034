/*
 * On start, shows the parental gate group until a PlayerPrefs flag records it was passed, and the
 * splash group after that. TurnOnSplash stores and saves the flag and swaps to the splash group,
 * so later launches skip the gate. Each switch hides one group before showing the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashSceneController : MonoBehaviour
{
    [Header("Config")]
    [Tooltip("If true, skip the once-per-install logic while in the Unity Editor (useful for testing).")]
    public bool alwaysShowParentalInEditor = false;

    private const string PGATE_SHOWN_KEY = "ParentalGate_ShownOnce";

    [Header("Groups")]
    [Tooltip("All objects that belong to the splash UI/group")]
    public List<GameObject> splashObjs = new List<GameObject>();

    [Tooltip("All objects that belong to the parental gate UI/group")]
    public List<GameObject> parentalObjs = new List<GameObject>();

    private void Start()
    {
        // A missing key reads as 0, so a fresh install shows the gate.
        bool shownBefore = PlayerPrefs.GetInt(PGATE_SHOWN_KEY, 0) == 1;
        
        if (!shownBefore)
        {
            ShowParental();
        }
        else
        {
            ShowSplash();
        }
    }

    public void TurnOnSplash()
    {
        PlayerPrefs.SetInt(PGATE_SHOWN_KEY, 1);
        // Saving at once keeps the flag even if the app quits abruptly.
        PlayerPrefs.Save();

        SetActiveGroup(parentalObjs, false);
        SetActiveGroup(splashObjs, true);
    }

    private void ShowParental()
    {
        SetActiveGroup(splashObjs, false);
        SetActiveGroup(parentalObjs, true);
        
    }

    private void ShowSplash()
    {
        SetActiveGroup(parentalObjs, false);
        SetActiveGroup(splashObjs, true);
    }

    private static void SetActiveGroup(List<GameObject> group, bool active)
    {
        if (group == null) return;
        for (int i = 0; i < group.Count; i++)
        {
            // Unity's bool check skips null or destroyed entries.
            if (group[i]) group[i].SetActive(active);
        }
    }
}
