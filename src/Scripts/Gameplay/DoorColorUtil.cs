/*
 * Tints every assigned SpriteRenderer with one color; because it runs in edit mode, OnValidate
 * applies the serialized color while it is edited in the Inspector.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DoorColorUtil : MonoBehaviour
{
    [SerializeField]
    private Color color;
    [SerializeField]
    private SpriteRenderer[] parts;

    public void SetColor(Color col)
    {
        if (parts == null)
        {
            return;
        }

        foreach (var part in parts)
        {
            // Empty array slots are skipped.
            if (part==null)
            {
                continue;
            }

            part.color = col;
        }
    }

    public Color GetColor()
    {
        return color;
    }

    private void OnValidate()
    {
        SetColor(color);
    }
}
