/*
 * Shows two integer scores in two Text fields through a static SetScore that reaches the instance
 * stored in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreBoard : MonoBehaviour {

    private static UIScoreBoard instance;

    [SerializeField] private Text scoreOrange;
    [SerializeField] private Text scoreBlue;

    private Vector2 targetPosition;

    private void Awake()
    {
        instance = this;
        targetPosition = GetComponent<RectTransform>().position;
    }

    public static void SetScore(int orange, int blue)
    {
        // Calls made before any scoreboard has awoken are dropped instead of throwing.
        if (instance == null)
            return;

        instance.scoreOrange.text = "" + orange;
        instance.scoreBlue.text = "" + blue;
    }
}
