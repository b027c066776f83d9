/*
 * Shows the spriteChange entry at the given index on a sprite renderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPerfect : MonoBehaviour
{
    public SpriteRenderer render;

    public Sprite[] spriteChange;

    public void SetText(int text)
    {
        render.sprite = spriteChange[text];
    }
}
