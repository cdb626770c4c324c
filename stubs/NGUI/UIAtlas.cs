// Stand-in for NGUI's UIAtlas: one material whose texture holds many sprites, listed by name.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    /// <summary>The sprite of that name, or null.</summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sprite in spriteList)
        {
            if (sprite != null && sprite.name == name) return sprite;
        }
        return null;
    }
}
