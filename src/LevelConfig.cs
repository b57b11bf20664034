/*
 * Asset holding one level's time limit, deck mode, card definitions, grid size and mismatch delay.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Memory/Level Config")]
public class LevelConfig : ScriptableObject
{
    public float timeLimitSeconds;

    public enum DeckMode { DuplicateSingles, UseAsIs }
    public DeckMode deckMode;

    public CardDefinition[] deck;
    public int rows = 2, cols = 2;
    public float mismatchDelay = 0.6f;
}
