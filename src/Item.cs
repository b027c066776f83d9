using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece in the tray. listIndex holds each tile's offset (row up, column right) from listTile[0],
/// which stands at its container's origin, and listTile[i] stands at offset listIndex[i].
/// </summary>
public class Item : MonoBehaviour
{
    // The order matches spriteTile and the fail frames in GamePlayBlockPuzzle.
    public enum ColorType
    {
        blue, green, orange, purple, red, yellow
    }

    // The value is saved, so none must stay 0.
    public enum TypeItem
    {
        none, one, twoTall, twoWide, threeWide, square2, threeTall, smallL, fourWide, fourTall, bigL, fiveWide, square3
    }

    public TypeItem type;
    public ColorType color;
    public bool isReady;
    public Transform tfContainer;
    public List<Index> listIndex = new List<Index>();
    public List<Tile> listTile = new List<Tile>();

    private Vector3 scaleTray;

    // Row and column pairs of each form, by TypeItem value.
    private static readonly int[][] forms = new int[][]
    {
        new int[] { },
        new int[] { 0, 0 },
        new int[] { 0, 0, 1, 0 },
        new int[] { 0, 0, 0, 1 },
        new int[] { 0, 0, 0, -1, 0, 1 },
        new int[] { 0, 0, 1, 0, 0, 1, 1, 1 },
        new int[] { 0, 0, -1, 0, 1, 0 },
        new int[] { 0, 0, 1, 0, 0, 1 },
        new int[] { 0, 0, 0, -1, 0, 1, 0, 2 },
        new int[] { 0, 0, -1, 0, 1, 0, 2, 0 },
        new int[] { 0, 0, 1, 0, 2, 0, 0, 1, 0, 2 },
        new int[] { 0, 0, 0, -1, 0, 1, 0, -2, 0, 2 },
        new int[] { 0, 0, -1, -1, -1, 0, -1, 1, 0, -1, 0, 1, 1, -1, 1, 0, 1, 1 },
    };

    void Awake()
    {
        scaleTray = tfContainer.localScale;
    }

    /// <summary>
    /// Builds form type (1..12) in a random colour with tiles from the pool, ready to be picked.
    /// </summary>
    public void CreateForm(int form)
    {
        Reset();
        type = (TypeItem)form;
        color = (ColorType)Random.Range(0, 6);
        for (int i = 0; i < forms[form].Length; i += 2)
        {
            Index index = new Index(forms[form][i], forms[form][i + 1]);
            Tile tile = PoolingManager.poolingManager.GetTileFromPool();
            tile.transform.SetParent(tfContainer);
            tile.transform.localPosition = new Vector2(index.col, index.row);
            tile.transform.localScale = Vector3.one;
            tile.SetSprite(GamePlayBlockPuzzle.gamePlayBlockPuzzle.spriteTile[(int)color]);
            listIndex.Add(index);
            listTile.Add(tile);
        }
        isReady = true;
        FadeOutItem();
    }

    /// <summary>
    /// Gives the tiles back to the pool and empties the slot.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < listTile.Count; i++)
        {
            PoolingManager.poolingManager.AddTileToPool(listTile[i]);
        }
        listTile.Clear();
        listIndex.Clear();
        type = TypeItem.none;
        BackToSlot();
    }

    /// <summary>
    /// The picked piece grows to the board's cell size; the caller moves it with the finger.
    /// </summary>
    public void SelectItem(Vector2 touch)
    {
        float scaleBoard = GamePlayBlockPuzzle.gamePlayBlockPuzzle.tfContainer.lossyScale.x;
        tfContainer.localScale = Vector3.one * (scaleBoard / transform.lossyScale.x);
    }

    public void DontSelectItem(Vector2 touch)
    {
        BackToSlot();
    }

    /// <summary>
    /// The tiles now belong to the board, so the empty container goes back to its slot.
    /// </summary>
    public void Drop()
    {
        listTile.Clear();
        BackToSlot();
    }

    // A piece that fits nowhere is faded and locked.
    public void FadeInItem()
    {
        SetColor(GamePlayBlockPuzzle.gamePlayBlockPuzzle.colorAlpha);
    }

    public void FadeOutItem()
    {
        SetColor(GamePlayBlockPuzzle.gamePlayBlockPuzzle.colorShow);
    }

    void SetColor(Color colorTile)
    {
        for (int i = 0; i < listTile.Count; i++)
        {
            listTile[i].render.color = colorTile;
        }
    }

    void BackToSlot()
    {
        tfContainer.localPosition = Vector3.zero;
        tfContainer.localScale = scaleTray;
    }
}
