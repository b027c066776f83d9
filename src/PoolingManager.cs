/*
 * Keeps inactive copies for reuse, one list per prefab, with the prefab reference as the key.
 * GetFromPool pops the newest copy or instantiates the prefab when the list is empty, then
 * activates it. AddToPool deactivates a copy, parents it under the manager and pushes it back.
 * Score labels and the win firework are returned by a coroutine after timeShow seconds; tiles,
 * hints and effects come back only through callers' Add calls. Other scripts reach the manager
 * through the static poolingManager, which Awake sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive tiles, help markers, score labels and effects for reuse. A pool that runs dry
/// instantiates its prefab.
/// </summary>
public class PoolingManager : MonoBehaviour
{
    public static PoolingManager poolingManager;

    public GameObject objTile;
    public GameObject objHelp;
    public GameObject objScore;
    public GameObject objEffectBlue;
    public GameObject objEffectGreen;
    public GameObject objEffectOrange;
    public GameObject objEffectPurple;
    public GameObject objEffectRed;
    public GameObject objEffectYellow;
    public GameObject objEffectFireworkWin;

    // Score labels and the firework go back to their pools by themselves after this long.
    public float timeShow = 1f;

    private Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    void Awake()
    {
        // Unlike MusicController there is no duplicate check: the last instance to wake becomes
        // the static reference.
        poolingManager = this;
    }

    GameObject GetFromPool(GameObject prefab)
    {
        List<GameObject> pool;
        // A prefab's list is created on first use.
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            pools[prefab] = pool;
        }

        GameObject obj;
        if (pool.Count > 0)
        {
            // Takes the last copy, so the most recently returned object is reused first.
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            obj = Instantiate(prefab);
        }
        // Needed for reused copies, which AddToPool deactivated.
        obj.SetActive(true);
        return obj;
    }

    void AddToPool(GameObject prefab, GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.SetParent(transform);
        // Throws unless this prefab was fetched before, because only GetFromPool creates the list;
        // every copy that comes from here meets this.
        pools[prefab].Add(obj);
    }

    IEnumerator AddToPoolLater(GameObject prefab, GameObject obj)
    {
        // The coroutine runs on this manager, so the return happens even when the caller is gone.
        yield return new WaitForSeconds(timeShow);
        AddToPool(prefab, obj);
    }

    public Tile GetTileFromPool()
    {
        return GetFromPool(objTile).GetComponent<Tile>();
    }

    public void AddTileToPool(Tile tile)
    {
        AddToPool(objTile, tile.gameObject);
    }

    public GameObject GetObjHelp()
    {
        return GetFromPool(objHelp);
    }

    public void AddObjHelp(GameObject obj)
    {
        AddToPool(objHelp, obj);
    }

    public Score GetScoreFromPool(int score)
    {
        GameObject obj = GetFromPool(objScore);
        Score scoreLabel = obj.GetComponent<Score>();
        scoreLabel.SetText(score);
        // The label returns itself, so a caller must not add it back as well or it would enter the
        // pool twice.
        StartCoroutine(AddToPoolLater(objScore, obj));
        return scoreLabel;
    }

    public void GetObjEffectFireworkWin()
    {
        SoundController.soundController.FireWork();
        // The firework sound plays before the effect appears, and the effect returns after
        // timeShow.
        StartCoroutine(AddToPoolLater(objEffectFireworkWin, GetFromPool(objEffectFireworkWin)));
    }

    #region Effect
    public GameObject GetObjEffectBlue() { return GetFromPool(objEffectBlue); }

    public void AddObjEffectBlue(GameObject obj) { AddToPool(objEffectBlue, obj); }

    public GameObject GetObjEffectGreen() { return GetFromPool(objEffectGreen); }

    public void AddObjEffectGreen(GameObject obj) { AddToPool(objEffectGreen, obj); }

    public GameObject GetObjEffectOrange() { return GetFromPool(objEffectOrange); }

    public void AddObjEffectOrange(GameObject obj) { AddToPool(objEffectOrange, obj); }

    public GameObject GetObjEffectPurple() { return GetFromPool(objEffectPurple); }

    public void AddObjEffectPurple(GameObject obj) { AddToPool(objEffectPurple, obj); }

    public GameObject GetObjEffectRed() { return GetFromPool(objEffectRed); }

    public void AddObjEffectRed(GameObject obj) { AddToPool(objEffectRed, obj); }

    public GameObject GetObjEffectYellow() { return GetFromPool(objEffectYellow); }

    public void AddObjEffectYellow(GameObject obj) { AddToPool(objEffectYellow, obj); }
    #endregion
}
