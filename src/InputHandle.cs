/*
 * Each frame in the GAME_START state, it reads the first touch and turns its screen position into
 * a world point. It then checks that point against colliders on the touchInputMask layers. When a
 * collider is hit, it stores the point where the touch began in vt1 and where it ended in vt2.
 * AngleInRadian and AngleInDeg give the direction from one point to the other.
 */
using UnityEngine;

public class InputHandle : MonoBehaviour
{
    public LayerMask touchInputMask;
    private RaycastHit2D hit;

    public Vector2 vt1;
    public Vector2 vt2;

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (Units.state)
            {
                case Units.StateGame.GAME_START:
                    break;
                case Units.StateGame.GAME_LOSE:
                    break;
            }
        }

        // Swipes are recorded only in the GAME_START state.
        if (Units.state == Units.StateGame.GAME_START)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];
                Vector2 pos = Camera.main.ScreenToWorldPoint(touch.position);
                //chỉ choạm vào Grid
                hit = Physics2D.Raycast(pos, Vector2.zero, Mathf.Infinity, touchInputMask);
                if (hit && hit.collider != null)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        vt1 = Camera.main.ScreenToWorldPoint(touch.position);
                    }
                    // If the touch ends off every collider, vt2 keeps its previous value.
                    if (touch.phase == TouchPhase.Ended)
                    {
                        vt2 = Camera.main.ScreenToWorldPoint(touch.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Atan2 returns -π to π, measured counterclockwise from +x. For example, (0,0) to (0,1) gives
    /// π/2, which is 90°.
    /// </summary>
    public float AngleInRadian(Vector2 vt1, Vector2 vt2)
    {
        return Mathf.Atan2(vt2.y - vt1.y, vt2.x - vt1.x);
    }

    public float AngleInDeg(Vector2 vt1, Vector2 vt2)
    {
        return AngleInRadian(vt1, vt2) * 180 / Mathf.PI;
    }
}
