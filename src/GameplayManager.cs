/*
 * Runs a match. At start it builds a chain of spring-linked ground segments. When a game starts it
 * spawns mirrored teams of characters, and each frame it checks where the ball is. A ball past the
 * left end scores for blue and past the right end for orange; each goal shows a banner and shakes
 * the camera, parks the ball, then respawns it at its start. When either side reaches three goals,
 * the ball and characters are removed and the main menu returns. GenerateGround must fill grounds
 * before waveground.InitGround receives them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GameplayManager : MonoBehaviour
{
    public static GameplayManager instance;

    public CharacterView charTemplate;
    public GameObject groundTemplate;
    public GameObject ball;
    public UnityEngine.UI.Image winScreen;

    public Sprite winBlue;
    public Sprite winOrange;
    public WaveGround waveground;

    private int scoreBlue;
    private int scoreOrange;

    private Vector3 initialBallPos;
    private GameObject[] grounds;
    private SpringJoint2D[] balancerSprings;
    private CharacterView[] characters;

    private const float groundWidth = 0.5f;
    /// <summary>
    /// Forty segments half a unit wide set both the ground span and the goal lines checked in
    /// Update.
    /// </summary>
    private const int groundCount = 40;

    private void Awake() {
        instance = this;
    }

    void Start()
    {
        scoreBlue = 0;
        scoreOrange = 0;
        UIScoreBoard.SetScore(scoreOrange, scoreBlue);
        GenerateGround();

        waveground.InitGround(grounds);

        initialBallPos = ball.transform.position;
        // The ball stays hidden until StartGame, after its start position has been recorded.
        ball.SetActive(false);
    }

    public void StartGame()
    {
        scoreBlue = 0;
        scoreOrange = 0;
        UIScoreBoard.SetScore(scoreOrange, scoreBlue);
        ball.SetActive(true);
        InitCharacters();
    }

    void Update()
    {
        // Each goal line is half the ground span plus a margin: -(40 / 2 * 0.5) - 0.25 = -10.25 on
        // the left, +10.25 on the right.
        if (ball.transform.position.x < -groundCount/2f*groundWidth -0.25f)
        {
            ScoreForBlue();
        }
        if (ball.transform.position.x > groundCount / 2f * groundWidth + 0.25f)
        {
            ScoreForOrange();
        }
    }

    private void ScoreForBlue()
    {
        scoreBlue++;
        UIScoreBoard.SetScore(scoreOrange, scoreBlue);
        // GoalAnimation runs up to its first wait at once, moving the ball to the origin in this
        // frame, so Update does not count the same goal again on the next frame.
        StartCoroutine(GoalAnimation(true));
        // Three goals ends the match; GameEnd runs alongside the goal animation.
        if (scoreBlue >= 3)
            StartCoroutine(GameEnd());
    }
    private void ScoreForOrange()
    {
        scoreOrange++;
        UIScoreBoard.SetScore(scoreOrange, scoreBlue);
        StartCoroutine(GoalAnimation(false));
        if (scoreOrange >= 3)
            StartCoroutine(GameEnd());
    }

    IEnumerator GameEnd()
    {
        // The delay lets the goal banner and the shake play before teardown.
        yield return new WaitForSeconds(1.5f);

        ball.SetActive(false);

        foreach (var c in characters)
        {
            // Null entries are skipped, which covers characters already destroyed.
            if (c != null)
                Destroy(c.gameObject);
        }

        UIMainMenu.ShowAnimation();
        CameraMovement.ToMainMenu(1f);
    }

    IEnumerator GoalAnimation(bool isBlueWin)
    {
        SFXManager.Play(SFX.goal, 1, 1);
        winScreen.gameObject.SetActive(true);
        winScreen.rectTransform.localScale = Vector3.one;
        // The first tween grows the banner from zero to full size; the second shrinks it again
        // after a 1.1 s delay, ending at 1.4 s, just before the 1.5 s wait below.
        winScreen.rectTransform.DOScale(new Vector3(0,0,1), 0.3f).From().SetEase(Ease.OutBack);
        winScreen.rectTransform.DOScale(new Vector3(0, 0, 1), 0.3f).SetEase(Ease.InBack).SetDelay(1.3f-0.2f);
        if (isBlueWin)
        {
            winScreen.sprite = winBlue;
        }
        else
        {
            winScreen.sprite = winOrange;
        }

        ball.transform.position = Vector3.zero;
        ball.SetActive(false);
        Camera.main.DOShakePosition(1.5f, 1.3f, 15, 90, true);
        yield return new WaitForSeconds(1.5f);
        winScreen.gameObject.SetActive(false);

        RespawnBall();
        yield return 0;
    }

    private void RespawnBall()
    {
        ball.SetActive(true);
        ball.transform.position = initialBallPos;
        // Clearing velocity keeps the ball's motion from before the goal out of the new rally.
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    private void InitCharacters()
    {
        Debug.Log(GameSetting.numberOfCharacterPerPlayer);
        // The array holds both teams: index i is the left (orange) team, and its mirror 2n - 1 - i
        // is on the right (blue) team.
        characters = new CharacterView[GameSetting.numberOfCharacterPerPlayer * 2];

        for (int i=0;i< GameSetting.numberOfCharacterPerPlayer; i++)
        {
            characters[i] = Instantiate(charTemplate);
            // Integer division spaces n characters over the left half: for n = 2, 40 / 2 / 2 = 10,
            // so i = 0 gives (-20 + 5) * 0.5 = -7.5 and i = 1 gives -2.5; the mirrors stand at
            // +7.5 and +2.5.
            characters[i].transform.position = new Vector3((-groundCount / 2 + groundCount / GameSetting.numberOfCharacterPerPlayer /2 * (i+0.5f)) * groundWidth , 1, 0);

            characters[(GameSetting.numberOfCharacterPerPlayer*2) - 1-i] = Instantiate(charTemplate);
            characters[(GameSetting.numberOfCharacterPerPlayer * 2) - 1 - i].transform.position = new Vector3(-characters[i].transform.position.x, characters[i].transform.position.y, characters[i].transform.position.z);
        }

        for (int i=0;i< GameSetting.numberOfCharacterPerPlayer;i++)
        {
            // Inputs go in pairs: even entries drive the left orange characters and odd entries
            // the right blue ones, so characterInputs needs 2n keys.
            characters[i].SetupCharacter(GameSetting.characterInputs[i*2], false);
            characters[(GameSetting.numberOfCharacterPerPlayer * 2) - 1 - i].SetupCharacter(GameSetting.characterInputs[i * 2+1], true);
        }
    }

    private void GenerateGround()
    {
        balancerSprings = new SpringJoint2D[groundCount];
        grounds = new GameObject[groundCount];
        for (int i = 0; i < grounds.Length; i++)
        {
            grounds[i] = Instantiate(groundTemplate);
            grounds[i].transform.localScale = new Vector3(groundWidth, 1, 1);
            // Segment i sits at (-20 + i) * 0.5, which runs from -10 for the first segment to 9.5
            // for the last.
            grounds[i].transform.position = new Vector3((-grounds.Length / 2 + i)*groundWidth, 0);

            // Each segment gets a zero-length spring from this manager's object, anchored at the
            // segment's starting coordinates, so it tends back toward that point when pushed.
            balancerSprings[i] = gameObject.AddComponent<SpringJoint2D>();
            balancerSprings[i].autoConfigureDistance = false;
            balancerSprings[i].anchor = grounds[i].transform.position;
            balancerSprings[i].distance = 0;
            balancerSprings[i].connectedBody = grounds[i].GetComponent<Rigidbody2D>();
        }

        for (int i = 0; i < grounds.Length; i++)
        {
            // Expects the ground template to carry two SpringJoint2D components: the first links
            // to the left neighbour and the second to the right, with anchors at local x of -0.5
            // and 0.5, the segment's edges.
            SpringJoint2D[] springs = grounds[i].GetComponents<SpringJoint2D>();
            if (i >  0)
            {
                springs[0].connectedBody = grounds[i - 1].GetComponent<Rigidbody2D>();
                springs[0].anchor = new Vector2(-0.5f, 0);
            } else
            {
                // The first segment has no left neighbour, so that spring is switched off; the
                // last segment's right spring is handled the same way below.
                springs[0].enabled = false;
            }
            if (i < grounds.Length-1)
            {
                springs[1].connectedBody = grounds[i + 1].GetComponent<Rigidbody2D>();
                springs[1].anchor = new Vector2(0.5f, 0);
            }
            else
            {
                springs[1].enabled = false;
            }
        }
        // Freezing both end segments pins the chain, and the springs between them hold the rest of
        // the surface.
        grounds[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        grounds[grounds.Length-1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
    }
}
