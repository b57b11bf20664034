/*
 * Unity asset, made from the editor's create menu, holding a theme id, one back sprite and a list
 * of face sprites.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Memory/Theme Pack", fileName = "ThemePack")]
public class ThemePack : ScriptableObject
{
    public string themeId;
    public Sprite backSprite;
    public System.Collections.Generic.List<Sprite> faceSprites;
}
