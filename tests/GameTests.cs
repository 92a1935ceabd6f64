/*
 * Plays the game through the same Scene host as the example. xUnit creates a new test-class
 * instance for each test, so each test gets a new, reset Scene. Console output is captured so that
 * the sound lines AudioSource prints can be searched. Time passes only through scene.Wait, keys go
 * straight to Input and contacts through scene.Hit. Assertions then read transforms, bodies,
 * animator parameters, UI text and the captured output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds the scene as example/ does and plays it through frames, keys and contacts. They
/// share the engine stand-in's static scene, so they run one after another, in one class.
/// </summary>
public class GameTests
{
    private const float frame = Scene.frameTime;
    private readonly StringWriter output = new StringWriter();
    private readonly Scene scene = new Scene();

    public GameTests()
    {
        // The Scene field is built before this runs; sounds printed from then on land in output.
        Console.SetOut(output);
    }

    /// <summary>
    /// Waits 1.2 s for the title to fade in, taps A for 0.1 s, then waits 1.1 s. The first test
    /// shows the characters are in place 1.05 s after the press, so they exist when this returns.
    /// </summary>
    private void StartMatch()
    {
        scene.Wait(1.2f);
        Input.Press(KeyCode.A);
        scene.Wait(0.1f);
        Input.Release(KeyCode.A);
        scene.Wait(1.1f);
    }

    private Rigidbody2D Body(int n)
    {
        return scene.Characters()[n - 1].GetComponent<Rigidbody2D>();
    }

    private bool Grounded(int n)
    {
        // The lookup throws if the game has not yet set the grounded parameter for that character.
        return (bool)scene.Characters()[n - 1].GetComponentInChildren<Animator>().parameters["grounded"];
    }

    private static void AssertAt(float x, float y, float z, Transform transform)
    {
        // Compares the two-decimal strings, so values within rounding of each other pass; for
        // example, -6.499 and -6.5 both print -6.50.
        Assert.Equal(new Vector3(x, y, z).ToString(), transform.position.ToString());
    }

    [Fact]
    public void TitleMenuFadesInAndAKeyStartsTheMatch()
    {
        scene.Wait(1.2f);
        Assert.True(scene.logo.color.a > 0.9f && scene.anyKey.color.a > 0.9f);
        AssertAt(0, 2, -6.5f, scene.camera.transform);

        Input.Press(KeyCode.A);
        scene.Wait(0.5f);
        // Half a second after the press, the camera is expected between the menu distance and the
        // play distance.
        Assert.InRange(scene.camera.transform.position.z, -13.9f, -7f);
        scene.Wait(0.45f);
        Assert.True(scene.logo.color.a < 0.1f && scene.anyKey.color.a < 0.1f);
        Assert.Empty(scene.Characters());

        scene.Wait(0.1f);
        AssertAt(0, 1, -14, scene.camera.transform);
        Assert.Equal("0", scene.scoreOrange.text);
        Assert.Equal("0", scene.scoreBlue.text);
        Assert.True(scene.ball.activeSelf);
        CharacterView[] characters = scene.Characters();
        // GameSetting.characterInputs is A, L, D, H, so pair 0 gives orange A and blue L, and pair
        // 1 gives orange D and blue H. With orange on the left, the keys read A, D, H, L from left
        // to right.
        Assert.Equal(new[] { -7.5f, -2.5f, 2.5f, 7.5f }, characters.Select(c => c.transform.position.x));
        Assert.Equal(new[] { "charOrange", "charOrange", "charBlue", "charBlue" }, characters.Select(c => c.GetComponentInChildren<SpriteRenderer>().sprite.name));
        FieldInfo inputKey = typeof(CharacterView).GetField("inputKey", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(new[] { KeyCode.A, KeyCode.D, KeyCode.H, KeyCode.L }, characters.Select(c => (KeyCode)inputKey.GetValue(c)));
    }

    [Fact]
    public void LandedCharacterJumpsAndGravityGrowsAfterRelease()
    {
        StartMatch();
        // Landing first makes the key a jump; the next test shows that the key in the air charges
        // instead.
        scene.Hit(1, false);
        Input.Press(KeyCode.A);
        scene.Wait(0.2f);
        Rigidbody2D body = Body(1);
        Assert.Equal(10, body.velocity.y);
        Assert.Equal(1, body.gravityScale);
        Assert.Contains("sound jump volume 0.50 pitch 1.00", output.ToString());

        Input.Release(KeyCode.A);
        scene.Wait(0.3f);
        Assert.Equal(4, body.gravityScale, 0.2f);
        body.velocity = new Vector2(0, -1);
        scene.Wait(frame);
        Assert.Equal(3, body.gravityScale);
    }

    [Fact]
    public void KeyInTheAirChargesAStompThatReleaseOrAFullSecondSends()
    {
        StartMatch();
        Rigidbody2D body = Body(1);
        // No ground contact has been sent since the match began, so character 1 counts as in the
        // air.
        body.velocity = new Vector2(0, 5);
        Input.Press(KeyCode.A);
        scene.Wait(0.5f);
        Assert.Equal(0, body.velocity.y);
        Assert.Equal(0, body.gravityScale);
        float[] pitches = Regex.Matches(output.ToString(), @"sound jump volume 0\.50 pitch (\S+)")
            .Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
        // Requires at least two charge sounds, the first pitched above 1 and each higher than the
        // last.
        Assert.True(pitches.Length >= 2 && pitches[0] > 1 && pitches.Zip(pitches.Skip(1)).All(p => p.First < p.Second));

        Input.Release(KeyCode.A);
        scene.Wait(frame);
        Assert.Equal(-22.5f, body.velocity.y, 0.5f);
        Assert.Equal(3, body.gravityScale);

        // H is character 3's key, per the mapping above. Held past a full second, the stomp fires
        // without a release.
        Input.Press(KeyCode.H);
        scene.Wait(1.1f);
        Assert.Equal(-35, Body(3).velocity.y);
    }

    [Fact]
    public void LandingWhileChargingCancelsTheStomp()
    {
        StartMatch();
        Input.Press(KeyCode.A);
        scene.Wait(0.3f);
        // The landing contact arrives while still charging, before the key is released.
        scene.Hit(1, false);
        Input.Release(KeyCode.A);
        scene.Wait(0.1f);
        Assert.Equal(0, Body(1).velocity.y);
        Assert.True(Grounded(1));
    }

    [Fact]
    public void ContactsLandTheCharacterColourTheBallAndSplatter()
    {
        StartMatch();
        scene.Hit(1, false);
        // A staying contact is expected to land the character just as an entering one does.
        scene.Hit(3, false, "OnCollisionStay2D");
        // Character 2 touches the ball at its start height: the ball takes the orange colour, but
        // character 2 does not land. Only after the ball is moved to x -2.5, y 0 does the same
        // contact land it.
        scene.Hit(2, true);
        scene.Wait(frame);
        Assert.True(Grounded(1) && Grounded(3));
        Assert.False(Grounded(2));
        Assert.Equal("ballOrange", scene.ball.GetComponent<SpriteRenderer>().sprite.name);

        scene.ball.transform.position = new Vector3(-2.5f, 0);
        scene.Hit(2, true);
        scene.Wait(frame);
        Assert.True(Grounded(2));

        // Landing at 25 units down is expected to give 15 particles and a louder bump.
        Body(4).velocity = new Vector2(0, -25);
        scene.Hit(4, false);
        Assert.Equal(15, scene.Characters()[3].GetComponentInChildren<ParticleSystem>().emitted);
        Assert.Contains("sound bump volume 0.63 pitch 1.00", output.ToString());
    }

    [Fact]
    public void BallPastAGoalLineScoresAndComesBack()
    {
        StartMatch();
        // -10.2 is not yet past the left goal line and -10.3 is, so the line lies between them; a
        // ball past the left line scores for blue.
        scene.ball.transform.position = new Vector3(-10.2f, 1);
        scene.Wait(frame);
        Assert.Equal("0", scene.scoreBlue.text);

        scene.ball.transform.position = new Vector3(-10.3f, 1);
        scene.Wait(frame);
        Assert.Equal("1", scene.scoreBlue.text);
        Assert.Equal("0", scene.scoreOrange.text);
        Assert.True(scene.winScreen.gameObject.activeSelf);
        Assert.Equal("winBlue", scene.winScreen.sprite.name);
        Assert.Contains("sound goal volume 1.00 pitch 1.00", output.ToString());
        Assert.False(scene.ball.activeSelf);

        // After this pause the banner is gone and the ball is back at its start, (0, 4).
        scene.Wait(1.55f);
        Assert.False(scene.winScreen.gameObject.activeSelf);
        Assert.True(scene.ball.activeSelf);
        AssertAt(0, 4, 0, scene.ball.transform);

        scene.ball.transform.position = new Vector3(10.3f, 1);
        scene.Wait(frame);
        Assert.Equal("1", scene.scoreOrange.text);
        Assert.Equal("winOrange", scene.winScreen.sprite.name);
    }

    [Fact]
    public void ThirdGoalEndsTheMatchAndAKeyStartsANewOne()
    {
        StartMatch();
        // 1.6 s per goal outlasts the 1.55 s reset measured above, so each new placement counts as
        // a new goal.
        for (int goal = 0; goal < 3; goal++)
        {
            scene.ball.transform.position = new Vector3(-11, 1);
            scene.Wait(1.6f);
        }
        Assert.Equal("3", scene.scoreBlue.text);
        Assert.False(scene.ball.activeSelf);
        Assert.Empty(scene.Characters());

        // One second after the third goal the menu is back, with the logo's shadow still at half
        // alpha.
        scene.Wait(1);
        AssertAt(0, 2, -6.5f, scene.camera.transform);
        Assert.True(scene.logo.color.a > 0.9f);
        Assert.Equal(0.5f, scene.logo.GetComponent<UnityEngine.UI.Shadow>().effectColor.a, 0.05f);

        // Any character key, here L, is expected to start a new match with the scores reset.
        Input.Press(KeyCode.L);
        scene.Wait(2.2f);
        Assert.Equal("0", scene.scoreBlue.text);
        Assert.Equal("0", scene.scoreOrange.text);
        Assert.Equal(4, scene.Characters().Length);
    }

    [Fact]
    public void GroundIsAChainOfSpringLinkedSegmentsThatTheMeshFollows()
    {
        scene.Wait(frame);
        Rigidbody2D[] grounds = scene.Grounds();
        // 40 segments from x -10 in steps of 0.5, in scene order, so index i is at -10 + 0.5i,
        // ending at 9.5.
        Assert.Equal(Enumerable.Range(0, 40).Select(i => -10 + i * 0.5f), grounds.Select(g => g.transform.position.x));
        for (int i = 0; i < grounds.Length; i++)
        {
            SpringJoint2D[] springs = grounds[i].gameObject.GetComponents<SpringJoint2D>();
            // Each segment's first spring links to its left neighbour and its second to its right;
            // an end spring with no neighbour is disabled.
            Assert.True(i > 0 ? springs[0].connectedBody == grounds[i - 1] : !springs[0].enabled);
            Assert.True(i < grounds.Length - 1 ? springs[1].connectedBody == grounds[i + 1] : !springs[1].enabled);
        }
        var frozen = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        // Only the two end segments are fixed in place; 0 converts to the enum's empty value.
        Assert.Equal(new RigidbodyConstraints2D[] { frozen, 0, frozen }, new[] { grounds[0], grounds[1], grounds[39] }.Select(g => g.constraints));

        Mesh mesh = scene.waveground.GetComponent<MeshFilter>().mesh;
        Assert.Equal(84, mesh.vertices.Length);
        grounds[5].transform.position = new Vector3(-7.5f, -1);
        scene.Wait(frame);
        Assert.Equal(-0.5f, mesh.vertices[12].y);
    }

    [Fact]
    public void PlayPlaysTheClipOfThatSfxAtTheVolumeAndPitchGiven()
    {
        scene.Wait(frame);
        // After one frame SFXManager has run Awake; a Play call before that returns without a
        // sound.
        SFXManager.Play(SFX.bump, 0.25f, 1.5f);
        Assert.Contains("sound bump volume 0.25 pitch 1.50", output.ToString());
    }
}
