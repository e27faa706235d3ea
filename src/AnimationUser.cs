using UnityEngine;

/// <summary>
/// Single-hide animation of a tapped short tile: while enabled, fades the tile's sprite out.
/// </summary>
public class AnimationUser : MonoBehaviour {

    private SpriteRenderer spr;
    private Color start_color;

    void Awake () {
        spr = GetComponent<SpriteRenderer>();
        start_color = spr.color;
    }

    void Update () {
        // Fades at 4 alpha per second, like the bonus tile.
        spr.color = new Color (spr.color.r, spr.color.g, spr.color.b, Mathf.Max (0, spr.color.a - Time.deltaTime * 4));
    }

    /// <summary>
    /// Puts the tile's colour back for its next use from the pool.
    /// </summary>
    public void Reset () {
        spr.color = start_color;
    }
}
