/*
 * Shows a ball in one of two team colours, swapping its sprite only when the requested colour
 * changes.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public Sprite ballBlue;
    public Sprite ballOrange;

    private bool isBlue = true;
    public void SetColor(bool _isBlue)
    {
        if (isBlue == _isBlue)
            return;
        isBlue = _isBlue;
        GetComponent<SpriteRenderer>().sprite = isBlue ? ballBlue : ballOrange;
    }
}
