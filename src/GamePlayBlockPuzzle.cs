/*
 * Runs a block-placement puzzle on a board of Grid cells (8 by 8 by default): it builds the board,
 * deals three Item pieces, lets the player drag one over the board with a live preview, places it,
 * clears every full row and column with staggered effects, adds score and detects when no
 * remaining piece fits anywhere. Update turns mouse input into pick-up, hover and release; a valid
 * hover fills listGridSelected and the row and column clear lists, which DropItem and the
 * ClearTile coroutine then use before the next pick-up is allowed. After each move the board and
 * the pending piece types are saved through Units as comma-separated strings and restored on
 * start. A PlayerPrefs flag runs a scripted tutorial instead of normal dealing, and a reward mode
 * lets single taps remove placed tiles.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class GamePlayBlockPuzzle : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Start so other components can reach the running instance; it stays
    /// unset until Start has run.
    /// </summary>
    public static GamePlayBlockPuzzle gamePlayBlockPuzzle;

    public Transform tfContainer;
    public GameObject objGridPrefab;

    [HideInInspector]
    public Grid[,] _grid;
    /// <summary>
    /// The three piece slots; the dealing, saving and game-over loops use indexes 0 to 2, so three
    /// entries are expected.
    /// </summary>
    public Item[] item;

    /// <summary>
    /// Tile sprites indexed by (int)Item.ColorType, so the order must match the enum; saved map
    /// values are this index plus one.
    /// </summary>
    public Sprite[] spriteTile;

    /// <summary>
    /// Five-frame failure animation per colour, played in order by the matching
    /// AnimationTile...Faild coroutine; each array needs at least five sprites.
    /// </summary>
    public Sprite[] spriteTileBlueFaild;
    public Sprite[] spriteTileGreenFaild;
    public Sprite[] spriteTileOrangeFaild;
    public Sprite[] spriteTilePurpleFaild;
    public Sprite[] spriteTileRedFaild;
    public Sprite[] spriteTileYellowFaild;

    private Item itemSelected;
    private Grid gridSelected;
    /// <summary>
    /// colorAlpha tints cells in the hover preview; colorShow is the tint of placed tiles and of
    /// lines that the preview would clear.
    /// </summary>
    public Color colorAlpha;
    public Color colorShow;

    /// <summary>
    /// True from pick-up until the drop finishes (or the piece is released back), so no second
    /// piece can be grabbed while one is moving or clearing.
    /// </summary>
    private bool isProgress;

    public Text txtScore;
    public Text txtBestScore;

    public int score;

    /// <summary>
    /// Colour of the last dropped piece; CreateEffectGame reads it when it runs, so clear effects
    /// take this colour.
    /// </summary>
    private Item.ColorType colorTypeClear;

    // PERFECT
    public TextPerfect textPerfect;

    private bool showHighScore;

    public RectTransform rtTop;
    public Transform tfBottom;

    public LayerMask touchInputMaskItem;
    private RaycastHit2D hitItem;

    public LayerMask touchInputMaskGrid;
    private RaycastHit2D hitGrid;

    private GameObject objDrag;

    private bool isDrop;

    /// <summary>
    /// Cells currently shown as the hover preview; DropItem pairs its entries by index with
    /// itemSelected.listTile, so the two lists share order.
    /// </summary>
    private List<Grid> listGridSelected = new List<Grid>();
    /// <summary>
    /// Coordinates of preview cells whose row (or column) would be full. A line can appear several
    /// times, once per placed tile in it, so consumers skip or tolerate duplicates.
    /// </summary>
    private List<Index> listRowClear;
    private List<Index> listColumnClear;

    /// <summary>
    /// Pooled hint markers taken by ShowHelp and given back by HideHelp.
    /// </summary>
    private List<GameObject> listObjHelp;

    public bool isHelp;

    /// <summary>
    /// Counters filled by HelpItem: placeable pieces and the positions found for them, each
    /// stopping the search once it passes one.
    /// </summary>
    private int countItemVisible;
    private int countItem;

    private int countRow;
    private int countColumn;

    /// <summary>
    /// Rows plus columns cleared by the last RemoveGrid; it picks the score formula.
    /// </summary>
    private int total;


    // Help
    public GameObject objHand;

    private int[] arrayStep_1 = new int[3] { 3, 4, 5 };

    /// <summary>
    /// Tutorial step 0: the three cells in row 4 left empty for the first piece.
    /// </summary>
    private Index[] indexEnable = new Index[3]
    {
        new Index(4,3),
        new Index(4,4),
        new Index(4,5)
    };

    /// <summary>
    /// Tutorial step 1: the cells painted with random colours to build the practice board.
    /// </summary>
    private Index[] arrayStep_2 = new Index[21]
    {
        new Index(7,0),

        new Index(0,0),
        new Index(1,0),
        new Index(0,1),
        new Index(1,1),
        new Index(2,1),

        new Index(5,1),
        new Index(6,1),
        new Index(7,1),

        new Index(3,2),
        new Index(3,3),
        new Index(3,4),
        new Index(3,5),
        new Index(3,6),
        new Index(3,7),

        new Index(4,2),
        new Index(4,3),
        new Index(4,4),
        new Index(4,5),
        new Index(4,6),
        new Index(4,7)
    };

    /// <summary>
    /// Tutorial step 1: cells opened up in column 0, alongside cells (2,7), (5,7) and (6,7) set in
    /// HelpGame.
    /// </summary>
    private Index[] indexEnable_2 = new Index[3]
    {
        new Index(2,0),
        new Index(5,0),
        new Index(6,0)
    };

    /// <summary>
    /// Tutorial step 3: the four cells opened in the bottom-left corner for the third piece.
    /// </summary>
    private Index[] indexEnable_4 = new Index[4]
    {
        new Index(3,0),
        new Index(4,0),

        new Index(3,1),
        new Index(4,1),
    };

    /// <summary>
    /// Current tutorial step; ClearTile increments it after each tutorial drop and HelpGame
    /// branches on it, with any value above 3 ending the tutorial.
    /// </summary>
    private int step;

    /// <summary>
    /// The hand animation that is currently running; MoveHand replaces it on each loop, so
    /// StopCoroutine(coHand) always targets the live iteration.
    /// </summary>
    private IEnumerator coHand;

    public int row = 8;
    public int column = 8;
    public List<Grid> listGrid = new List<Grid>();

    public float timeChangeFrame = 0.1f;
    public float timeRemove = 0.075f;

    /// <summary>
    /// Relative weights used by GetTileItemRandom; entry i is the weight of result i + 1, so count
    /// may not exceed 14.
    /// </summary>
    private float[] ratioRandom = new float[14] { 0.2f, 0.2f, 0.25f, 0.25f, 0.25f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f, 0.25f, 0.25f, 0.25f };

    void Awake()
    {
        // Height over width; a 1080 x 2340 screen gives about 2.17, a 1080 x 1920 screen about
        // 1.78.
        float screenRatio = (float)Screen.height / Screen.width;
        // Very tall screens move the top bar down and the bottom area up before scaling; ratios
        // between 1.6 and 2.1 only scale, with the bottom area also moved from 2.0 up.
        if (screenRatio > 2.1f)
        {
            rtTop.anchoredPosition = new Vector2(0, -65);
            tfBottom.localPosition = new Vector2(0, -7.5f);
            MultiScene();
        }
        else if (screenRatio > 1.6f)
        {
            MultiScene();
            if(screenRatio >= 2f)
            {
                tfBottom.localPosition = new Vector2(0, -7.5f);
            }
        }
    }

    void Start()
    {
        // The banner is requested before anything else, so it shows in tutorial and normal play
        // alike.
        BRIRARA_Lib.brirara_Lib.googleMobileAdsController.ShowBanner();
        gamePlayBlockPuzzle = this;
        CreateMap();

        // The flag defaults to 1, so a first run plays the tutorial; HelpGame writes 0 once the
        // last step is done.
        if(PlayerPrefs.GetInt("HELPGAME", 1) == 1)
        {
            txtBestScore.text = Units.GetBestScore().ToString();
            showHighScore = false;

            // Set game
            score = 0;
            txtScore.text = "0";
            isProgress = false;
            // The tutorial sets play state at once instead of waiting as StartGame does, so input
            // works from the first frame.
            Units.state = Units.StateGame.GAME_PLAY;

            HelpGame();
        }
        else
        {
            StartCoroutine(StartGame());
        }
    }

    public void MultiScene()
    {
        // 0.5625 is 9/16; a 9:16 screen gives scale 1, and a 1080 x 2340 screen gives about 0.4615
        // / 0.5625 ≈ 0.82, shrinking the board to fit the narrower width.
        float scaleValue = 0.5625f;
        float aspectRatio = (float)Screen.width / Screen.height;
        float autoSetScale = aspectRatio / scaleValue;
        tfContainer.localScale = Vector3.one * autoSetScale;
    }

    /// <summary>
    /// Starts a fresh round in the same scene: restarts StartGame, resets every piece slot and
    /// empties and hides all cells.
    /// </summary>
    public void Reset()
    {
        StartCoroutine(StartGame());
        for (int i = 0; i < item.Length; i++)
        {
            item[i].Reset();
        }

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                Grid grids = _grid[i, j];
                grids.type = Grid.GridType.none;
                grids.EnableTile(false);
            }
        }
    }

    public void ButtonReplay()
    {
        // Reloads the whole gameplay scene, so all state here is rebuilt from Start.
        Application.LoadLevel(Units.GAMEPLAY_SCENE);
    }

    /// <summary>
    /// Clears the per-game video and reward flags, then either starts fresh or restores a saved
    /// board and score; in both branches input stays blocked for 0.5 s until state becomes
    /// GAME_PLAY.
    /// </summary>
    public IEnumerator StartGame()
    {
        Units.timeOneWatchVideo = false;
        Units.isReward = false;

        txtBestScore.text = Units.GetBestScore().ToString();
        showHighScore = false;

        // An empty saved map means no game in progress, for example after ShowWatchVideo wiped the
        // save on a loss.
        if (Units.GetMapData().Equals(string.Empty))
        {
            score = 0;
            txtScore.text = "0";
            yield return new WaitForSeconds(0.5f);
            isProgress = false;
            Units.state = Units.StateGame.GAME_PLAY;
            CreateItem();
        }
        else
        {
            score = Units.GetScoreCurrent();
            txtScore.text = Units.GetScoreCurrent().ToString();

            // One value per cell in listGrid order (row-major, index = row * column + col): 0 is
            // empty, otherwise the colour index plus one. For example "3" gives spriteTile[2] and
            // colour (ColorType)2.
            string[] dataMap = Units.GetMapData().Split(',');
            // The loop runs over listGrid, so the saved string needs at least as many values as
            // there are cells or indexing fails.
            for (int i = 0; i < listGrid.Count; i++)
            {
                int value = int.Parse(dataMap[i]);
                if (value == 0)
                {
                    continue;
                }

                listGrid[i].type = Grid.GridType.normal;
                listGrid[i].SetSpriteRender(spriteTile[value - 1]);
                listGrid[i].EnableTile(true);
                listGrid[i].colorTile = (Item.ColorType)(value - 1);
                listGrid[i].renderTile.color = colorShow;
            }

            yield return new WaitForSeconds(0.5f);
            isProgress = false;
            Units.state = Units.StateGame.GAME_PLAY;

            string[] dataTypeNext = Units.GetTypeNext().Split(',');
            // Restores the three pending piece types from the save; slots saved as "0" (already
            // used) are skipped.
            CreateItem(dataTypeNext);
        }
    }

    void Update()
    {
        // Reward mode: while Units.isReward is set, a release over a filled cell removes that tile
        // instead of handling pieces.
        if(Units.isReward == true && Units.state == Units.StateGame.GAME_PLAY)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Vector2 currentTouch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                hitGrid = Physics2D.Raycast(currentTouch, Vector2.zero, Mathf.Infinity, touchInputMaskGrid.value);

                if (hitGrid.collider != null)
                {
                    Grid _gridHit = hitGrid.collider.gameObject.GetComponent<Grid>();
                    if (_gridHit != null)
                    {
                        if(_gridHit.type == Grid.GridType.normal)
                        {
                            _gridHit.type = Grid.GridType.none;
                            _gridHit.EnableTile(false);

                            StartCoroutine(CreateEffectGame(_gridHit));

                            // Each removed tile counts down the popup's remaining removals; at
                            // zero the popup completes the reward.
                            PopupController.popupGame.countJewelClear--;
                            PopupController.popupGame.SetTextCountClearJewel();

                            if (PopupController.popupGame.countJewelClear == 0)
                            {
                                PopupController.popupGame.CompletedReward();
                            }

                            // Removing a tile can make pieces fit again, so this call refreshes
                            // each piece's ready state and fading; its result is not used here.
                            CheckGameOver();
                        }
                    }
                }
            }
        }
        else
        {
            // Normal play: a press grabs a piece, holding drags it with a preview, and a release
            // either drops it or sends it back.
            if (Units.state == Units.StateGame.GAME_PLAY)
            {
                if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
                {
                    if (objDrag == null)
                    {
                        // A piece can be grabbed only when nothing else is in progress, it still
                        // holds a shape, and CheckGameOver has marked it as placeable.
                        if (Input.GetMouseButtonDown(0) && !isProgress)
                        {
                            Vector2 currentTouchDown = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                            hitItem = Physics2D.Raycast(currentTouchDown, Vector2.zero, Mathf.Infinity, touchInputMaskItem.value);

                            if (hitItem.collider != null)
                            {
                                itemSelected = hitItem.collider.gameObject.GetComponent<Item>();
                                if (itemSelected != null)
                                {
                                    if (itemSelected.type != Item.TypeItem.none && itemSelected.isReady)
                                    {
                                        SoundController.soundController.SelectItem();
                                        isProgress = true;
                                        objDrag = itemSelected.tfContainer.gameObject;
                                        // The dragged piece is lifted 3 units (scaled by
                                        // Units.ratioScene) above the touch point, so the finger
                                        // does not cover it.
                                        objDrag.transform.position = new Vector2(currentTouchDown.x, currentTouchDown.y + (3f * Units.ratioScene));
                                        itemSelected.SelectItem(currentTouchDown);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Input.GetMouseButton(0))
                        {
                            if (objDrag == null)
                            {
                                return;
                            }

                            Vector2 currentTouch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                            objDrag.transform.position = new Vector2(currentTouch.x, currentTouch.y + (3f * Units.ratioScene));

                            // The board anchor is the cell under the piece's first tile; every
                            // listIndex offset is measured from that anchor.
                            hitGrid = Physics2D.Raycast(itemSelected.listTile[0].transform.position, Vector2.zero, Mathf.Infinity, touchInputMaskGrid.value);
                            if (hitGrid.collider != null)
                            {
                                Grid _gridHit = hitGrid.collider.gameObject.GetComponent<Grid>();
                                // The preview is rebuilt only when the anchor cell changes: the
                                // old preview is undone first, and a new one appears only if every
                                // covered cell is on the board and empty.
                                if (_gridHit != null && _gridHit != gridSelected)
                                {
                                    SetGridOff();
                                    gridSelected = _gridHit;
                                    if (CheckVisible(itemSelected.listIndex))
                                    {
                                        SetGridOn(itemSelected.listIndex);
                                    }
                                }
                                else if (_gridHit == null)
                                {
                                    gridSelected = null;
                                    SetGridOff();
                                }
                            }
                            else
                            {
                                // Off the board, the preview is removed and isDrop goes false, so
                                // a release here returns the piece.
                                gridSelected = null;
                                SetGridOff();
                            }
                        }
                        else if (Input.GetMouseButtonUp(0))
                        {
                            if (objDrag == null)
                            {
                                return;
                            }

                            // isDrop is true only while a valid preview is shown, so a drop always
                            // lands on cells that CheckVisible approved.
                            if (isDrop)
                            {
                                DropItem();
                            }
                            else
                            {
                                SoundController.soundController.SelectItem();
                                Vector2 currentTouch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                                itemSelected.DontSelectItem(currentTouch);
                                isProgress = false;
                            }

                            // objDrag is cleared on every release; isProgress stays true after a
                            // drop until ClearTile finishes.
                            objDrag = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the exclusive upper bound for piece form numbers, rising with score: under 500 gives
    /// 10 (forms 1 to 9), under 1200 gives 11, under 2500 gives 12, otherwise 13. The starting
    /// value 1 is always overwritten.
    /// </summary>
    int GetCountItem()
    {
        int count = 1;
        if(score < 500)
        {
            count = 10;
        }
        else if(score < 1200)
        {
            count = 11;
        }
        else if(score < 2500)
        {
            count = 12;
        }
        else
        {
            count = 13;
        }

        return count;
    }

    /// <summary>
    /// Deals three different form numbers drawn from 1 up to GetCountItem() - 1 into the three
    /// slots.
    /// </summary>
    void CreateItem()
    {
        int count = GetCountItem();

        List<int> listRandomIndex = new List<int>();
        for(int i = 0; i < 3; i++)
        {
            int loopError = 0;
            while(true)
            {
                // Random.Range with int arguments excludes the upper bound, so with count 10 the
                // results run from 1 to 9.
                int index = Random.Range(1, count);
                if (!listRandomIndex.Contains(index))
                {
                    listRandomIndex.Add(index);
                    break;
                }
                else
                {
                    loopError++;
                    // After 100 repeated picks the slot gets form 1, so the loop always ends, even
                    // if that repeats a form already dealt.
                    if(loopError >= 100)
                    {
                        listRandomIndex.Add(1);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            item[i].CreateForm(listRandomIndex[i]);
        }
    }

    /// <summary>
    /// Weighted pick from 1 to count. With count 2 the total weight is 0.4; a draw of 0.3 is not
    /// below 0.2, drops to 0.1 after the first weight and returns 2. If rounding leaves the point
    /// past every weight, count is returned.
    /// </summary>
    int GetTileItemRandom(int count)
    {
        float total = 0;

        for (int i = 0; i < count; i++)
        {
            total += ratioRandom[i];
        }

        float randomPoint = Random.value * total;

        for (int i = 0; i < count; i++)
        {
            if (randomPoint < ratioRandom[i])
            {
                return i + 1;
            }

            randomPoint -= ratioRandom[i];
        }

        return count;
    }

    /// <summary>
    /// Rebuilds the pending pieces from saved type numbers; entry "0" leaves that slot as it is,
    /// and a non-numeric entry makes int.Parse throw.
    /// </summary>
    void CreateItem(string[] listType)
    {
        for (int i = 0; i < 3; i++)
        {
            if(listType[i].Equals("0"))
            {
                continue;
            }

            item[i].CreateForm(int.Parse(listType[i]));
        }
    }

    public void CreateMap()
    {
        _grid = new Grid[row, column];

        for (int r = 0; r < row; r += 1)
        {
            for (int c = 0; c < column; c += 1)
            {
                // Integer division centres the board: with column 8, column / 2 is 4, so x runs
                // from -3.5 to 3.5 in steps of 1, and rows likewise on y.
                Vector2 positionInstant = new Vector2(c - column / 2 + .5f, r - row / 2 + .5f);
                Grid objInstant = InstantGrid(positionInstant);
                objInstant.SetPosition(r, c);
                _grid[r, c] = objInstant;

                // listGrid gets cells in row-major order; SaveData and StartGame rely on this
                // order for the saved map string.
                listGrid.Add(objInstant);
            }
        }
    }

    /// <summary>
    /// Creates one cell under tfContainer at the given local position with unit scale and returns
    /// its Grid component.
    /// </summary>
    Grid InstantGrid(Vector2 position)
    {
        GameObject obj = Instantiate(objGridPrefab);
        obj.transform.SetParent(tfContainer);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = position;

        return obj.GetComponent<Grid>();
    }

    /// <summary>
    /// Shows the hover preview: each covered cell gets the piece's sprite at colorAlpha and is
    /// marked normal, so the following line check counts the piece as already placed.
    /// </summary>
    void SetGridOn(List<Index> listIndex)
    {
        for (int i = 0; i < listIndex.Count; i++)
        {
            Index index = listIndex[i];
            int r = gridSelected.row + index.row;
            int c = gridSelected.column + index.col;

            // No bounds check here; callers must first pass CheckVisible for the same anchor and
            // offsets.
            Grid gridSet = _grid[r, c];
            gridSet.SetSpriteRender(spriteTile[(int)itemSelected.color]);
            gridSet.renderTile.color = colorAlpha;
            gridSet.EnableTile(true);
            gridSet.type = Grid.GridType.normal;

            listGridSelected.Add(gridSet);
        }

        SetGridHaveClear(listIndex);
        isDrop = true;
    }

    /// <summary>
    /// Collects which rows and columns would be full with the preview in place, and paints those
    /// whole lines in the piece's colour at colorShow as a clear hint.
    /// </summary>
    void SetGridHaveClear(List<Index> listIndex)
    {
        listRowClear = new List<Index>();
        listColumnClear = new List<Index>();

        for (int i = 0; i < listIndex.Count; i++)
        {
            Index index = listIndex[i];
            int r = gridSelected.row + index.row;
            int c = gridSelected.column + index.col;

            // Each preview tile adds its own entry, so a row crossed by two tiles of the piece is
            // listed twice; the painting loops below skip lines already handled.
            if(CheckRow(r))
            {
                listRowClear.Add(new Index(r, c));
            }

            if(CheckColumn(c))
            {
                listColumnClear.Add(new Index(r, c));
            }
        }

        if (listRowClear.Count > 0)
        {
            List<int> listRow = new List<int>();
            for (int i = 0; i < listRowClear.Count; i++)
            {
                if (listRow.Contains(listRowClear[i].row))
                {
                    continue;
                }

                listRow.Add(listRowClear[i].row);
                for (int k = 0; k < column; k++)
                {
                    _grid[listRowClear[i].row, k].SetSpriteRender(spriteTile[(int)itemSelected.color]);
                    _grid[listRowClear[i].row, k].renderTile.color = colorShow;
                }
            }
        }

        if (listColumnClear.Count > 0)
        {
            List<int> listColumn = new List<int>();
            for (int i = 0; i < listColumnClear.Count; i++)
            {
                if (listColumn.Contains(listColumnClear[i].col))
                {
                    continue;
                }
                listColumn.Add(listColumnClear[i].col);
                for (int j = 0; j < row; j++)
                {
                    _grid[j, listColumnClear[i].col].SetSpriteRender(spriteTile[(int)itemSelected.color]);
                    _grid[j, listColumnClear[i].col].renderTile.color = colorShow;
                }
            }
        }
    }

    /// <summary>
    /// True only when no cell in row r is empty; preview cells count as filled because SetGridOn
    /// marks them normal first.
    /// </summary>
    bool CheckRow(int r)
    {
        for(int i = 0; i < column; i++)
        {
            if (_grid[r, i].type == Grid.GridType.none)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Column counterpart of CheckRow: true only when no cell in column c is empty.
    /// </summary>
    bool CheckColumn(int c)
    {
        for (int i = 0; i < row; i++)
        {
            if (_grid[i, c].type == Grid.GridType.none)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Commits the previewed placement: remembers the colour for clear effects, adds one point per
    /// placed tile, moves each piece tile into its cell and schedules line clearing.
    /// </summary>
    void DropItem()
    {
        SoundController.soundController.DropItem();

        colorTypeClear = itemSelected.color;

        // Score for placing: a four-tile piece adds 4.
        StartCoroutine(SetScore(listGridSelected.Count));

        for (int i = 0; i < listGridSelected.Count; i++)
        {
            Grid gridTile = listGridSelected[i];
            // Tile i goes to preview cell i, so listTile and listIndex of the piece must share
            // order.
            itemSelected.listTile[i].transform.SetParent(gridTile.transform);
            StartCoroutine(ScaleDropItem(gridTile, itemSelected.listTile[i]));
        }

        // ClearTile waits 0.2 s, longer than the drop animation's 0.095 s move plus 0.075 s scale,
        // before it changes the board.
        StartCoroutine(ClearTile());
    }

    /// <summary>
    /// Finishes a drop after a short delay. In the tutorial it empties the slot, clears lines,
    /// removes hints and advances the step; in normal play it also deals a new set when all three
    /// slots are used, checks for game over, shows a hint when only one move exists, and saves.
    /// </summary>
    IEnumerator ClearTile()
    {
        yield return new WaitForSeconds(0.2f);

        if (PlayerPrefs.GetInt("HELPGAME", 1) == 1)
        {
            objHand.SetActive(false);
            itemSelected.Drop();
            itemSelected.type = Item.TypeItem.none;
            itemSelected.isReady = false;
            // RemoveGrid uses the clear lists built during the hover, so it must run before a new
            // preview replaces them.
            RemoveGrid();
            listGridSelected.Clear();
            HideHelp();

            StopCoroutine(coHand);

            if (step == 0 || step == 3)
            {
                // The pause after steps 0 and 3 lets the line clearing animation play before the
                // next tutorial setup.
                yield return new WaitForSeconds(1);
            }

            isDrop = false;
            isProgress = false;

            step++;
            HelpGame();
        }
        else
        {
            itemSelected.Drop();
            itemSelected.type = Item.TypeItem.none;
            itemSelected.isReady = false;
            RemoveGrid();
            listGridSelected.Clear();

            // A new set is dealt only once all three slots are empty; in either branch the board
            // is checked again, and if no piece fits the loss flow begins.
            if (CheckSelectItem())
            {
                CreateItem();
                if (CheckGameOver())
                {
                    ShowWatchVideo();
                }
            }
            else
            {
                if (CheckGameOver())
                {
                    ShowWatchVideo();
                }
            }

            // Any earlier hint is removed before HelpItem decides whether to show a new one.
            if (isHelp)
            {
                HideHelp();
            }
            HelpItem();

            isDrop = false;
            isProgress = false;

            // Saved on the next frame, and only if the game was not lost meanwhile.
            StartCoroutine(SaveGame());
        }
    }

    /// <summary>
    /// Slides a dropped tile to the centre of its cell in 0.095 s, grows it from 0.85 to full size
    /// in 0.075 s, then sets the cell to show the piece colour and returns the tile object to the
    /// pool.
    /// </summary>
    IEnumerator ScaleDropItem(Grid grid, Tile objTile)
    {
        float time = 0;
        float timeMove = 0.095f;
        float timeScale = 0.075f;
        Vector2 posCurent = objTile.transform.localPosition;
        while (time < timeMove)
        {
            time += Time.deltaTime;
            objTile.transform.localPosition = Vector2.Lerp(posCurent, Vector2.zero, time / timeMove);

            yield return null;
        }
        time = 0;
        while (time < timeScale)
        {
            time += Time.deltaTime;
            objTile.transform.localScale = Vector2.Lerp(Vector2.one * 0.85f, Vector2.one, time / timeScale);

            yield return null;
        }

        // Reads itemSelected.color when the animation ends, so it uses whichever piece is selected
        // at that moment.
        grid.SetSpriteRender(spriteTile[(int)itemSelected.color]);
        grid.EnableTile(true);
        grid.type = Grid.GridType.normal;
        grid.colorTile = itemSelected.color;
        grid.renderTile.color = colorShow;

        PoolingManager.poolingManager.AddTileToPool(objTile);
    }

    /// <summary>
    /// True when all three slots are empty, meaning the set is used up.
    /// </summary>
    bool CheckSelectItem()
    {
        for (int i = 0; i < 3; i++)
        {
            if (item[i].type != Item.TypeItem.none)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Shows a hint only when exactly one ready piece remains and it fits in exactly one position;
    /// a second ready piece or a second fitting anchor ends the search without a hint.
    /// </summary>
    void HelpItem()
    {
        countItem = countItemVisible = 0;
        int indexSave = 0;
        Grid gridSave = null;

        for(int i = 0; i < 3; i++)
        {
            if(item[i].type != Item.TypeItem.none && item[i].isReady)
            {
                countItem += 1;
                if(countItem > 1)
                {
                    return;
                }

                // Every cell is tried as an anchor; the anchor itself must be empty and
                // VisibleItem checks the full shape from it.
                for(int j = 0; j < row; j++)
                {
                    for(int k = 0; k < column; k++)
                    {
                        Grid gridCheck = _grid[j, k];

                        if(gridCheck.type == Grid.GridType.none && VisibleItem(gridCheck, item[i].listIndex))
                        {
                            countItemVisible += 1;
                            if (countItemVisible > 1)
                            {
                                return;
                            }

                            indexSave = i;
                            gridSave = gridCheck;
                        }
                    }
                }
            }
        }

        if (countItem == 1 && countItemVisible == 1)
        {
            // ShowHelp
            ShowHelp(gridSave, item[indexSave].listIndex);
        }
    }

    /// <summary>
    /// Puts a pooled hint marker on each cell the piece would cover from the given anchor and turns
    /// on isHelp; the anchor and offsets must stay on the board because there is no bounds check.
    /// </summary>
    void ShowHelp(Grid gridCheck, List<Index> list)
    {
        isHelp = true;

        listObjHelp = new List<GameObject>();

        for (int i = 0; i < list.Count; i++)
        {
            Index index = list[i];
            int r = gridCheck.row + index.row;
            int c = gridCheck.column + index.col;

            Grid gridSet = _grid[r, c];

            GameObject obj = PoolingManager.poolingManager.GetObjHelp();
            obj.transform.position = gridSet.transform.position;
            listObjHelp.Add(obj);
        }
    }

    /// <summary>
    /// Returns the hint markers to the pool; it does nothing when no hint is showing, which keeps
    /// markers from being returned twice.
    /// </summary>
    void HideHelp()
    {
        if(isHelp == true)
        {
            isHelp = false;
            for (int i = 0; i < listObjHelp.Count; i++)
            {
                PoolingManager.poolingManager.AddObjHelp(listObjHelp[i]);
            }
        }
    }

    /// <summary>
    /// Returns true when no remaining piece fits anywhere; empty slots are ignored, so three empty
    /// slots also return true. As a side effect, each remaining piece is marked ready and faded out
    /// if it fits, or marked not ready and faded in if not, and only on a change of state.
    /// </summary>
    bool CheckGameOver()
    {
        bool result = true;
        for (int i = 0; i < 3; i++)
        {
            if(item[i].type != Item.TypeItem.none)
            {
                if (!CheckAlphaItem(item[i]))
                {
                    if(!item[i].isReady)
                    {
                        item[i].FadeOutItem();
                        item[i].isReady = true;
                    }
                    result = false;
                }
                else
                {
                    if(item[i].isReady)
                    {
                        item[i].isReady = false;
                        item[i].FadeInItem();
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// True when the piece fits nowhere: every empty cell is tried as an anchor, and the first fit
    /// returns false.
    /// </summary>
    bool CheckAlphaItem(Item itemCheck)
    {
        for(int i = 0; i < row; i++)
        {
            for(int j = 0; j < column; j++)
            {
                Grid gridCheck = _grid[i, j];
                if (gridCheck.type == Grid.GridType.none)
                {
                    if(VisibleItem(gridCheck, itemCheck.listIndex))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True when every offset from the given anchor lands on the board and on an empty cell.
    /// </summary>
    bool VisibleItem(Grid gridCheck, List<Index> listIndex)
    {
        for (int i = 0; i < listIndex.Count; i++)
        {
            Index index = listIndex[i];
            int r = gridCheck.row + index.row;
            int c = gridCheck.column + index.col;

            if (r >= 0 && r < row && c >= 0 && c < column)
            {
                Grid gridCompare = _grid[r, c];
                if (gridCompare.type == Grid.GridType.none)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Undoes the hover preview: frees the preview cells and redraws any hinted rows and columns
    /// with their stored colours. It returns at once when there is no preview, so the clear lists
    /// are not touched before a first preview creates them.
    /// </summary>
    void SetGridOff()
    {
        if(listGridSelected.Count == 0)
        {
            return;
        }

        for(int i = 0; i < listGridSelected.Count; i++)
        {
            Grid gridRemove = listGridSelected[i];
            gridRemove.EnableTile(false);
            gridRemove.type = Grid.GridType.none;
        }
        listGridSelected.Clear();

        if (listRowClear.Count > 0)
        {
            for (int i = 0; i < listRowClear.Count; i++)
            {
                for (int k = 0; k < column; k++)
                {
                    Grid gridReset = _grid[listRowClear[i].row, k];
                    gridReset.SetSpriteRender(spriteTile[(int)gridReset.colorTile]);
                }
            }
        }

        if(listColumnClear.Count > 0)
        {
            for (int i = 0; i < listColumnClear.Count; i++)
            {
                for (int j = 0; j < row; j++)
                {
                    Grid gridReset = _grid[j, listColumnClear[i].col];
                    gridReset.SetSpriteRender(spriteTile[(int)gridReset.colorTile]);
                }
            }
        }

        isDrop = false;
    }

    /// <summary>
    /// Same fit test as VisibleItem, anchored at gridSelected, the cell under the dragged piece.
    /// </summary>
    bool CheckVisible(List<Index> listIndex)
    {
        for (int i = 0; i < listIndex.Count; i++)
        {
            Index index = listIndex[i];
            int r = gridSelected.row + index.row;
            int c = gridSelected.column + index.col;

            if (r >= 0 && r < row && c >= 0 && c < column)
            {
                Grid gridCompare = _grid[r, c];
                if (gridCompare.type == Grid.GridType.none)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Empties every row and column listed for clearing, starts their outward removal animations
    /// and scores the clear. Lines listed more than once are counted once, though their animations
    /// start once per entry.
    /// </summary>
    void RemoveGrid()
    {
        countRow = countColumn = total = 0;

        List<int> listRow = new List<int>();
        List<int> listColumn = new List<int>();

        if (listRowClear.Count > 0)
        {
            for (int i = 0; i < listRowClear.Count; i++)
            {
                for (int k = 0; k < column; k++)
                {
                    Grid gridRemove = _grid[listRowClear[i].row, k];
                    // Cell types are set to empty at once while the visuals disappear later, so
                    // the game-over check in ClearTile already sees the cleared board.
                    gridRemove.type = Grid.GridType.none;
                }
                if (!listRow.Contains(listRowClear[i].row))
                {
                    listRow.Add(listRowClear[i].row);
                    countRow += 1;
                }

                StartCoroutine(RemoveLeft(listRowClear[i]));
                StartCoroutine(RemoveRight(listRowClear[i]));
            }
        }

        if (listColumnClear.Count > 0)
        {
            for (int i = 0; i < listColumnClear.Count; i++)
            {
                for (int j = 0; j < row; j++)
                {
                    Grid gridRemove = _grid[j, listColumnClear[i].col];
                    gridRemove.type = Grid.GridType.none;
                }
                if (!listColumn.Contains(listColumnClear[i].col))
                {
                    listColumn.Add(listColumnClear[i].col);
                    countColumn += 1;
                }

                StartCoroutine(RemoveTop(listColumnClear[i]));
                StartCoroutine(RemoveBottom(listColumnClear[i]));
            }
        }

        total = countRow + countColumn;

        if (total == 0)
        {
            return;
        }

        SoundController.soundController.Clear();

        // One line scores 10; two or more score total squared times 10, so 2 lines give 40 and 3
        // give 90, with a combo sound and text indexed total - 2.
        switch (total)
        {
            case 0:
                break;
            case 1:
                // The score popup appears at the first listed tile of a cleared row, or of a
                // cleared column when no row cleared.
                Score scoreBreak = PoolingManager.poolingManager.GetScoreFromPool(10);
                if (listRowClear.Count > 0)
                {
                    scoreBreak.transform.position = _grid[listRowClear[0].row, listRowClear[0].col].transform.position;
                }
                else
                {
                    scoreBreak.transform.position = _grid[listColumnClear[0].row, listColumnClear[0].col].transform.position;
                }

                StartCoroutine(SetScore(10));
                break;
            default:
                Score scoreBreak2 = PoolingManager.poolingManager.GetScoreFromPool(total * total * 10);
                if (listRowClear.Count > 0)
                {
                    scoreBreak2.transform.position = _grid[listRowClear[0].row, listRowClear[0].col].transform.position;
                }
                else
                {
                    scoreBreak2.transform.position = _grid[listColumnClear[0].row, listColumnClear[0].col].transform.position;
                }

                StartCoroutine(SetScore(total * total * 10));
                SoundController.soundController.Combo(total - 2);
                StartCoroutine(ShowTextPerfect(scoreBreak2.transform.position, total - 2));
                break;
        }
    }

    /// <summary>
    /// Clears a row from the column left of the placed tile down to 0, one cell every timeRemove
    /// seconds; RemoveRight covers the tile's own column, so the two sweep outward from it.
    /// </summary>
    IEnumerator RemoveLeft(Index index)
    {
        for (int i = index.col - 1; i >= 0; i--)
        {
            Grid gridRemove = _grid[index.row, i];
            // The isEnable check stops a cell crossed by two sweeps, such as a row and column
            // intersection, from being removed twice.
            if(gridRemove.isEnable)
            {
                gridRemove.EnableTile(false);
                StartCoroutine(CreateEffectGame(gridRemove));
            }

            yield return new WaitForSeconds(timeRemove);
        }
    }

    IEnumerator RemoveRight(Index index)
    {
        for (int i = index.col; i < column; i++)
        {
            Grid gridRemove = _grid[index.row, i];
            if(gridRemove.isEnable)
            {
                gridRemove.EnableTile(false);
                StartCoroutine(CreateEffectGame(gridRemove));
            }

            yield return new WaitForSeconds(timeRemove);
        }
    }

    /// <summary>
    /// Sweeps a column upward from the placed tile's own row; RemoveBottom starts one row below, so
    /// each cell is covered once.
    /// </summary>
    IEnumerator RemoveTop(Index index)
    {
        for (int i = index.row; i < row; i++)
        {
            Grid gridRemove = _grid[i, index.col];
            if(gridRemove.isEnable)
            {
                gridRemove.EnableTile(false);
                StartCoroutine(CreateEffectGame(gridRemove));
            }

            yield return new WaitForSeconds(timeRemove);
        }
    }
    
    IEnumerator RemoveBottom(Index index)
    {
        for (int i = index.row - 1; i >= 0; i--)
        {
            Grid gridRemove = _grid[i, index.col];
            if(gridRemove.isEnable)
            {
                gridRemove.EnableTile(false);
                StartCoroutine(CreateEffectGame(gridRemove));
            }

            yield return new WaitForSeconds(timeRemove);
        }
    }

    /// <summary>
    /// Shows a pooled clear effect in the colour of colorTypeClear at the cell for one second, then
    /// returns it to the matching pool; other colour values show nothing.
    /// </summary>
    IEnumerator CreateEffectGame(Grid grid)
    {
        GameObject objEffect = null;
        switch (colorTypeClear)
        {
            case Item.ColorType.blue:
                objEffect = PoolingManager.poolingManager.GetObjEffectBlue();
                objEffect.transform.position = grid.transform.position;
                yield return new WaitForSeconds(1f);
                PoolingManager.poolingManager.AddObjEffectBlue(objEffect);
                break;
            case Item.ColorType.green:
                objEffect = PoolingManager.poolingManager.GetObjEffectGreen();
                objEffect.transform.position = grid.transform.position;
                yield return new WaitForSeconds(1f);
                PoolingManager.poolingManager.AddObjEffectGreen(objEffect);
                break;
            case Item.ColorType.orange:
                objEffect = PoolingManager.poolingManager.GetObjEffectOrange();
                objEffect.transform.position = grid.transform.position;
                yield return new WaitForSeconds(1f);
                PoolingManager.poolingManager.AddObjEffectOrange(objEffect);
                break;
            case Item.ColorType.purple:
                objEffect = PoolingManager.poolingManager.GetObjEffectPurple();
                objEffect.transform.position = grid.transform.position;
                yield return new WaitForSeconds(1f);
                PoolingManager.poolingManager.AddObjEffectPurple(objEffect);
                break;
            case Item.ColorType.red:
                objEffect = PoolingManager.poolingManager.GetObjEffectRed();
                objEffect.transform.position = grid.transform.position;
                yield return new WaitForSeconds(1f);
                PoolingManager.poolingManager.AddObjEffectRed(objEffect);
                break;
            case Item.ColorType.yellow:
                objEffect = PoolingManager.poolingManager.GetObjEffectYellow();
                objEffect.transform.position = grid.transform.position;
                yield return new WaitForSeconds(1f);
                PoolingManager.poolingManager.AddObjEffectYellow(objEffect);
                break;
        }
    }

    /// <summary>
    /// Adds to score at once, then counts the label up over at most ten frames. Up to 10 points go
    /// one per frame; larger amounts take ten frames of addScore / 10, so 40 shows four points a
    /// frame. The last line writes the exact new score.
    /// </summary>
    public IEnumerator SetScore(int addScore)
    {
        int scoreNew = score + addScore;
        int scoreOld = score;
        score += addScore;

        int loop = 0;
        int count = 0;
        if (addScore <= 10)
        {
            loop = addScore;
            count = 1;
        }
        else
        {
            loop = 10;
            count = addScore / 10;
        }

        for (int i = 0; i < loop; i++)
        {
            scoreOld += count;
            txtScore.text = scoreOld.ToString();

            // While GetFirstHighScore() returns 0, the best-score label follows the current score.
            if(Units.GetFirstHighScore() == 0)
            {
                txtBestScore.text = scoreOld.ToString();
            }
            
            yield return null;
        }
        txtScore.text = scoreNew.ToString();

        if (Units.GetFirstHighScore() == 0)
        {
            txtBestScore.text = scoreOld.ToString();
        }
    }

    /// <summary>
    /// Plays the loss sound and starts a failure animation on every filled cell, picked by the
    /// cell's colour.
    /// </summary>
    public void SetTileGameOver()
    {
        SoundController.soundController.SoundLose();

        for (int r=0; r < row; r++)
        {
            for (int c=0; c < column; c++)
            {
                Grid gridSet = _grid[r, c];
                if (gridSet.type == Grid.GridType.normal)
                {
                    switch (gridSet.colorTile)
                    {
                        case Item.ColorType.blue:
                            StartCoroutine(AnimationTileBlueFaild(gridSet));
                            break;
                        case Item.ColorType.green:
                            StartCoroutine(AnimationTileGreenFaild(gridSet));
                            break;
                        case Item.ColorType.orange:
                            StartCoroutine(AnimationTileOrangeFaild(gridSet));
                            break;
                        case Item.ColorType.purple:
                            StartCoroutine(AnimationTilePurpleFaild(gridSet));
                            break;
                        case Item.ColorType.red:
                            StartCoroutine(AnimationTileRedFaild(gridSet));
                            break;
                        case Item.ColorType.yellow:
                            StartCoroutine(AnimationTileYellowFaild(gridSet));
                            break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Waits a random 0 to 1.5 s so cells fail at different times, then steps through five frames
    /// timeChangeFrame apart; the other colour versions work the same way.
    /// </summary>
    IEnumerator AnimationTileBlueFaild(Grid grid)
    {
        float rand = Random.Range(0, 1.5f);
        yield return new WaitForSeconds(rand);
        grid.renderTile.sprite = spriteTileBlueFaild[0];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileBlueFaild[1];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileBlueFaild[2];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileBlueFaild[3];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileBlueFaild[4];
    }

    IEnumerator AnimationTileGreenFaild(Grid grid)
    {
        float rand = Random.Range(0, 1.5f);
        yield return new WaitForSeconds(rand);
        grid.renderTile.sprite = spriteTileGreenFaild[0];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileGreenFaild[1];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileGreenFaild[2];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileGreenFaild[3];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileGreenFaild[4];
    }

    IEnumerator AnimationTileOrangeFaild(Grid grid)
    {
        float rand = Random.Range(0, 1.5f);
        yield return new WaitForSeconds(rand);
        grid.renderTile.sprite = spriteTileOrangeFaild[0];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileOrangeFaild[1];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileOrangeFaild[2];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileOrangeFaild[3];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileOrangeFaild[4];
    }

    IEnumerator AnimationTilePurpleFaild(Grid grid)
    {
        float rand = Random.Range(0, 1.5f);
        yield return new WaitForSeconds(rand);
        grid.renderTile.sprite = spriteTilePurpleFaild[0];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTilePurpleFaild[1];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTilePurpleFaild[2];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTilePurpleFaild[3];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTilePurpleFaild[4];
    }

    IEnumerator AnimationTileRedFaild(Grid grid)
    {
        float rand = Random.Range(0, 1.5f);
        yield return new WaitForSeconds(rand);
        grid.renderTile.sprite = spriteTileRedFaild[0];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileRedFaild[1];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileRedFaild[2];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileRedFaild[3];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileRedFaild[4];
    }

    IEnumerator AnimationTileYellowFaild(Grid grid)
    {
        float rand = Random.Range(0, 1.5f);
        yield return new WaitForSeconds(rand);
        grid.renderTile.sprite = spriteTileYellowFaild[0];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileYellowFaild[1];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileYellowFaild[2];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileYellowFaild[3];
        yield return new WaitForSeconds(timeChangeFrame);
        grid.renderTile.sprite = spriteTileYellowFaild[4];
    }

    /// <summary>
    /// Enters the lost state and saves an empty game, so the next start begins fresh. A reward
    /// video is offered once per game if one is loaded; otherwise a new video is requested and the
    /// game-over sequence runs.
    /// </summary>
    public void ShowWatchVideo()
    {
        Units.state = Units.StateGame.GAME_LOSE;
        Units.SaveGame(string.Empty, string.Empty, 0);

        if (Units.timeOneWatchVideo == false && BRIRARA_Lib.brirara_Lib.googleMobileAdsController.rewardBasedVideo.IsLoaded())
        {
            Units.timeOneWatchVideo = true;

            PopupController.popupGame.ShowWatchVideo();
        }
        else
        {
            BRIRARA_Lib.brirara_Lib.googleMobileAdsController.RequestRewardVideo();
            StartCoroutine(ShowGameOver());
        }
    }

    /// <summary>
    /// Updates the high-score record, starts the tile failure animations and waits 1.75 s before
    /// showing the game-over popup.
    /// </summary>
    public IEnumerator ShowGameOver()
    {
        Units.SetFirstHighScore();

        SetTileGameOver();
        yield return new WaitForSeconds(1.75f);

        SoundController.soundController.ShowPopup();
        PopupController.popupGame.ShowGameOver();
    }

    /// <summary>
    /// Shows the combo text at the given position for 0.75 s.
    /// </summary>
    IEnumerator ShowTextPerfect(Vector2 position, int text)
    {
        textPerfect.SetText(text);
        textPerfect.transform.position = position;
        textPerfect.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.75f);

        textPerfect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes the board as one value per cell in listGrid order (0 for empty, colour index plus one
    /// otherwise) and the three slot types, each as comma-separated text, together with the score.
    /// </summary>
    public void SaveData()
    {
        string config = string.Empty;
        string dataGrid = string.Empty;

        string configNext = string.Empty;
        string dataNext = string.Empty;

        for (int i = 0; i < listGrid.Count; i++)
        {
            if (listGrid[i].type == Grid.GridType.none)
            {
                dataGrid = "0";
            }
            else
            {
                dataGrid = (((int)listGrid[i].colorTile) + 1).ToString();
            }

            if (i < listGrid.Count - 1)
            {
                config += dataGrid + ",";
            }
            else
            {
                config += dataGrid;
            }
        }

        for (int i = 0; i < 3; i++)
        {
            dataNext = ((int)item[i].type).ToString();
            // The separator test uses item.Length while the loop uses 3, so the text has no
            // trailing comma only when item has exactly three entries.
            if (i < item.Length - 1)
            {
                configNext += dataNext + ",";
            }
            else
            {
                configNext += dataNext;
            }
        }

        Units.SaveGame(config, configNext, score);
    }

    IEnumerator SaveGame()
    {
        yield return null;
        if (Units.state != Units.StateGame.GAME_LOSE)
        {
            SaveData();
        }
    }

    /// <summary>
    /// Sets up tutorial step 0 to 3 on a scripted board with a hint and a moving hand; any later
    /// step ends the tutorial, clears the flag, empties all cells and deals a normal set.
    /// </summary>
    void HelpGame()
    {
        if(step == 0)
        {
            for(int i = 0; i < listGrid.Count; i++)
            {
                // Every cell is first marked filled, so only the cells opened below can take a
                // piece.
                listGrid[i].type = Grid.GridType.normal;
            }

            for(int k = 3; k < 6; k++)
            {
                for (int j = 0; j < row; j++)
                {
                    Grid gridSet = _grid[j, k];
                    // Columns 3 to 5 are shown as red tiles using sprite 4; the cells opened next
                    // leave a gap in row 4.
                    gridSet.SetSpriteRender(spriteTile[4]);
                    gridSet.EnableTile(true);
                    gridSet.colorTile = Item.ColorType.red;
                    gridSet.renderTile.color = colorShow;
                }
            }

            for(int i = 0; i < indexEnable.Length; i++)
            {
                Grid gridSet = _grid[indexEnable[i].row, indexEnable[i].col];
                gridSet.type = Grid.GridType.none;
                gridSet.EnableTile(false);
            }

            // Item Grid[4][0]
            _grid[4, 0].type = Grid.GridType.none;

            // Item 
            item[1].CreateForm(4);
            // Piece 1 gets form 4 and the hint and hand point at anchor cell (4,4).
            ShowHelp(_grid[4, 4], item[1].listIndex);

            coHand = MoveHand(objHand, item[1].transform.position, _grid[4, 4].transform.position);
            StartCoroutine(coHand);
        }
        else if(step == 1)
        {
            for (int i = 0; i < listGrid.Count; i++)
            {
                listGrid[i].type = Grid.GridType.normal;
            }

            for (int i = 0; i < arrayStep_2.Length; i++)
            {
                Grid gridSet = _grid[arrayStep_2[i].row, arrayStep_2[i].col];

                int index = Random.Range(0, 5);
                gridSet.SetSpriteRender(spriteTile[index]);
                gridSet.EnableTile(true);
                gridSet.colorTile = (Item.ColorType)index;
                gridSet.renderTile.color = colorShow;
            }

            for (int i = 0; i < indexEnable_2.Length; i++)
            {
                Grid gridSet = _grid[indexEnable_2[i].row, indexEnable_2[i].col];
                gridSet.type = Grid.GridType.none;
            }

            // Item Grid[2][7]
            _grid[2, 7].type = Grid.GridType.none;

            // Item Grid[5][7]
            _grid[5, 7].type = Grid.GridType.none;

            // Item Grid[6][7]
            _grid[6, 7].type = Grid.GridType.none;

            // Item 1 - 2 - 5
            item[0].CreateForm(1);
            item[1].CreateForm(2);
            // Pieces 0 and 2 are dealt but marked not ready, so only piece 1 can be grabbed in
            // this step; later steps enable them in turn.
            item[0].isReady = false;
            item[2].CreateForm(5);
            item[2].isReady = false;

            ShowHelp(_grid[5, 0], item[1].listIndex);

            coHand = MoveHand(objHand, item[1].transform.position, _grid[5, 0].transform.position);
            StartCoroutine(coHand);
        }
        else if(step == 2)
        {
            // Item Grid[7][0]
            _grid[7, 0].type = Grid.GridType.none;

            ShowHelp(_grid[2, 0], item[0].listIndex);
            item[0].isReady = true;

            coHand = MoveHand(objHand, item[0].transform.position, _grid[2, 0].transform.position);
            StartCoroutine(coHand);
        }
        else if(step == 3)
        {
            for (int i = 0; i < indexEnable_4.Length; i++)
            {
                Grid gridSet = _grid[indexEnable_4[i].row, indexEnable_4[i].col];
                gridSet.type = Grid.GridType.none;
            }

            // Item Grid[7][0]
            _grid[7, 0].type = Grid.GridType.normal;

            ShowHelp(_grid[3, 0], item[2].listIndex);
            item[2].isReady = true;

            coHand = MoveHand(objHand, item[2].transform.position, _grid[3, 0].transform.position);
            StartCoroutine(coHand);
        }
        else
        {
            PlayerPrefs.SetInt("HELPGAME", 0);

            for (int i=0; i < listGrid.Count; i++)
            {
                listGrid[i].type = Grid.GridType.none;
            }

            objHand.SetActive(false);
            // Stops the current hand loop; coHand always holds its latest restart.
            StopCoroutine(coHand);
            CreateItem();
        }
    }

    /// <summary>
    /// Waits timeDelay, shows the object and slides it from start to end over timeMove seconds,
    /// then starts a fresh copy of itself and stores it in coHand, so it repeats until that stored
    /// routine is stopped.
    /// </summary>
    public IEnumerator MoveHand(GameObject obj, Vector2 start, Vector2 end, float timeMove = 1, float timeDelay = 0.5f)
    {
        yield return new WaitForSeconds(timeDelay);
        obj.SetActive(true);
        float time = 0;
        while (time < timeMove)
        {
            time += Time.deltaTime;
            obj.transform.position = Vector2.Lerp(start, end, time / timeMove);

            yield return null;
        }
        coHand = MoveHand(obj, start, end, timeMove, 0.5f);
        StartCoroutine(coHand);
    }
}
