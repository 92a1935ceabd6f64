/*
 * Moves the one camera between a menu view and a gameplay view with eased DOTween moves, reached
 * through static methods that need no reference to the camera.
 */
using UnityEngine;
using DG.Tweening;

public class CameraMovement : MonoBehaviour
{
    static CameraMovement instance;
    private static Vector3 gameplayPosition = new Vector3(0, 1, -14);
    private static Vector3 mainmenuPosition = new Vector3(0, 2, -6.5f);

    /// <summary>
    /// Awake records the instance and starts at the menu view; without an instance, both moves do
    /// nothing.
    /// </summary>
    private void Awake() {
        instance = this;
        transform.position = mainmenuPosition;
    }

    public static void ToMainMenu(float time)
    {
        if (instance == null)
            return;
        instance.gameObject.transform.DOMove(mainmenuPosition, time).SetEase(Ease.OutCirc);
    }

    public static void ToGameplay(float time)
    {
        if (instance == null)
            return;
        instance.gameObject.transform.DOMove(gameplayPosition, time).SetEase(Ease.OutCirc);
    }
}
