/*
 * Sets the sprite shown by the tile's assigned SpriteRenderer component.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
    public SpriteRenderer render;

    public void SetSprite(Sprite sprite)
    {
        render.sprite = sprite;
    }
}
