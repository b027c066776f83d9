/*
 * Holds one board cell's row and column, its type, tile sprite and color, and whether it is shown.
 * EnableTile sets the flag and the renderer's visibility together, so the two stay in step.
 * RandomType draws a weighted random index from an array of weights.
 */
using UnityEngine;

public class Grid : MonoBehaviour
{
    public int row;
    public int column;
    public GridType type;
    public SpriteRenderer renderTile;
    public Item.ColorType colorTile;
    public bool isEnable;
    /// <summary>
    /// These are relative weights for RandomType. They need not sum to 1, because the random point
    /// is scaled by their total.
    /// </summary>
    float[] ratioTypeClassic = new float[] { 0.9f, 0.1f };
    float[] ratioTypeExtreme = new float[] { 0.8f, 0.1f, 0.1f };

    public enum GridType
    {
        none,
        normal,
    }

    public void SetPosition(int _row, int _column)
    {
        row = _row;
        column = _column;
    }

    public void SetGrid(GridType _type, Sprite _sprite)
    {
        type = _type;
        //khởi tạo hình ảnh ban đầu
        renderTile.sprite = _sprite;
    }

    public void SetSpriteRender(Sprite sprite)
    {
        renderTile.sprite = sprite;
    }

    public void EnableTile(bool enable)
    {
        isEnable = enable;
        renderTile.enabled = enable;
    }

    /// <summary>
    /// Walks the weights and subtracts each one until the point falls inside a bucket. For example,
    /// with {0.9, 0.1} and Random.value 0.95, the point is 0.95. That is not below 0.9, so it drops
    /// to 0.05, which is below 0.1, and the result is 1. If no bucket matches, the result falls
    /// back to 0. This happens with an empty or all-zero array, or when Random.value is exactly 1.
    /// </summary>
    public int RandomType(float[] probs)
    {
        float total = 0;
        foreach (float elem in probs)
        {
            total += elem;
        }
        float randomPoint = Random.value * total;
        for (int i = 0; i < probs.Length; i++)
        {
            if (randomPoint < probs[i])
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i];
            }
        }
        return 0;
    }

    public void RandomGridType()
    {
        switch (Units.modeGame)
        {
            case Units.ModeGame.Classic:
                switch (RandomType(ratioTypeClassic))
                {
                    case 0:
                        break;
                    case 1:
                        break;
                }
                break;
        }
    }
}
