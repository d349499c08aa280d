/*
 * Shows a value as a fill sprite sized against a background sprite.
 */
using UnityEngine;

public class ValueBar : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private SpriteRenderer background;
    [SerializeField]
    private SpriteRenderer fill;

    public void SetVisible(bool visible)
    {
        background.enabled = visible;
        fill.enabled = visible;
    }

    public void SetValue(float value)
    {
        // Example: 0.25 on a 4-wide background gives a 1-wide fill. Negative values give 0, and
        // values above 1 are not capped.
        fill.size = new Vector2(background.size.x * Mathf.Max(value, 0),
            fill.size.y);
    }
}
