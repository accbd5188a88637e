// The start: plays Unity's part on the stand-in engine. It builds the level that the scripts expect, as a
// scene would, then reads lines of FRAMES [Axis=value ...], holds that input for FRAMES frames and prints
// the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Format strings such as {x:0.00} in State follow the current culture, so setting the invariant
// one keeps a dot as the decimal sign on every machine.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Level level = new Level();
// ReadLine gives null at the end of input, which ends the run.
for (string line; (line = Console.ReadLine()) != null;) {
    // A line that cannot be read runs no frames, and the next line clears the axes again, so a bad
    // line does not move the play on.
    Console.WriteLine(level.Play(line) ? level.State() : "cannot read: " + line);
}

public class Level
{
    /// <summary>
    /// Play rejects any axis name outside this list, so a misspelt axis fails the line instead of
    /// being ignored.
    /// </summary>
    static readonly string[] axisNames = { "Horizontal", "Vertical", "Jump", "Dash", "SlowDown" };
    public PlayerBehaviour player;
    public Rigidbody2D body;
    public Transform laser;
    public Transform camera;
    public Message message;
    public UpgradeBehaviour[] pickups = new UpgradeBehaviour[3];
    public GameObject winningMessage;

    public Level()
    {
        // Every new GameObject adds itself to Engine.objects, so clearing first keeps a second
        // Level, as a test builds, from sharing the scene with the first one's objects.
        Engine.objects.Clear();
        // LayerMask.GetMask looks names up in this array, so GetMask("Level") gives 1 << 8 = 256,
        // the layer of the floor and wall below.
        LayerMask.layerNames[8] = "Level";
        // The floor's top is at y 0, from x -90 to 30; the wall's face is at x 30.
        Box(new GameObject { layer = 8 }, -30, -5, 120, 10, false);
        // Centred at (35, 10) and 10 by 40, the wall spans x 30 to 40 and y -10 to 30.
        Box(new GameObject { layer = 8 }, 35, 10, 10, 40, false);

        GameObject messageObject = new GameObject();
        message = messageObject.AddComponent<Message>();
        message.text = messageObject.AddComponent<Text>();
        message.panel = new GameObject();
        message.panelImage = message.panel.AddComponent<Image>();
        message.panel.SetActive(false);
        // The texts go in the order of the pickup types 0 to 2; the tests see "Dash" after pickup
        // 1 and "High jump" after pickup 2.
        message.upgradeMessages = new List<string> { "Air jump", "Dash", "High jump" };
        winningMessage = new GameObject();
        winningMessage.AddComponent<WinningMessage>();
        // Hidden until the third pickup's event, given its listener below, shows it.
        winningMessage.SetActive(false);

        // With its 1 by 1 box, a centre at y 0.5 puts the player's bottom on the floor's top at y
        // 0.
        GameObject playerObject = At(0, 0.5f);
        body = playerObject.AddComponent<Rigidbody2D>();
        // A mass of 0.2 makes a force of movementMultiplier 30 change the velocity by 30 / 0.2 *
        // 0.02 = 3 in one 0.02 s step.
        body.mass = 0.2f;
        // Rigidbody2D.Step adds this component's force each physics step; it starts at zero.
        playerObject.AddComponent<ConstantForce2D>();
        playerObject.AddComponent<Animator>();
        player = playerObject.AddComponent<PlayerBehaviour>();
        player.movementMultiplier = 30;
        player.mainCollider = Box(playerObject, 0, 0, 1, 1, false);
        // At rest at y 0.5 the feet span world y -0.1 to 0, inside the floor's top; being a
        // trigger they are never pushed out, while the solid main box is.
        player.feetCollider = Box(playerObject, 0, -0.55f, 0.8f, 0.1f, true);
        player.sendMessageTo = message;

        for (int i = 0; i < pickups.Length; i++) {
            // The pickups stand on the floor at x 4, 8 and 12, before the laser at x 20.
            GameObject pickup = At(4 + 4 * i, 0.5f);
            Box(pickup, 0, 0, 0.5f, 0.5f, true);
            pickups[i] = pickup.AddComponent<UpgradeBehaviour>();
            // The index doubles as the type, so pickup i gives upgrade i.
            pickups[i].type = (UpgradeBehaviour.UpgradeType)i;
            pickups[i].upgradeCollectedEvent = new UnityEvent();
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[3];
            for (int j = 0; j < particles.Length; j++) {
                // Three points on the unit circle at 0, 2 and 4 radians, all with zero velocity.
                particles[j].position = new Vector3(MathF.Cos(j * 2), MathF.Sin(j * 2), 0);
                // Lifetimes of 2, 3 and 4 s last about 100, 150 and 200 frames of 0.02 s; Age
                // drops each when it reaches 0.
                particles[j].remainingLifetime = 2 + j;
            }
            // SetParticles keeps its own list, so later changes to this array don't reach the
            // system.
            pickup.AddComponent<ParticleSystem>().SetParticles(particles, particles.Length);
            pickup.AddComponent<UpgradeParticles>();
        }
        // Only the third pickup's event has a listener.
        pickups[2].upgradeCollectedEvent.AddListener(() => winningMessage.SetActive(true));

        laser = At(20, 0.5f).transform;
        Box(laser.gameObject, 0, 0, 1, 1, true);
        laser.gameObject.AddComponent<Laser>();

        // The camera's 10 by 6 box at (0, 2) spans x -5 to 5 and y -1 to 5 around the start.
        camera = At(0, 2).transform;
        CameraController cameraController = camera.gameObject.AddComponent<CameraController>();
        cameraController.cameraCollider = Box(camera.gameObject, 0, 0, 10, 6, true);
        cameraController.playerCollider = player.mainCollider;
        cameraController.camSpeed = 0.2f;
    }

    static GameObject At(float x, float y)
    {
        GameObject thing = new GameObject();
        thing.transform.position = new Vector3(x, y, 0);
        return thing;
    }

    /// <summary>
    /// offset is from the owner's position and size is the full width and height, so a box spans
    /// offset ± size / 2.
    /// </summary>
    static BoxCollider2D Box(GameObject owner, float x, float y, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = owner.AddComponent<BoxCollider2D>();
        box.offset = new Vector2(x, y);
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    // Holds the line's axes, those not named at 0, for its frames; false when the line cannot be read.
    public bool Play(string line)
    {
        // Dropping empty entries lets words be split by several spaces.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Zero frames is allowed: the line sets the input and only prints the state.
        if (words.Length == 0 || !int.TryParse(words[0], out int frames) || frames < 0) {
            return false;
        }
        Input.axes.Clear();
        // A word such as "Jump=1=2" splits into three parts and fails the line, as does one with
        // no '='.
        foreach (string[] axis in words.Skip(1).Select(word => word.Split('='))) {
            if (axis.Length != 2 || !axisNames.Contains(axis[0])
                || !float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) {
                return false;
            }
            // An axis named twice keeps its last value.
            Input.axes[axis[0]] = value;
        }
        for (int i = 0; i < frames; i++) {
            Engine.Frame();
        }
        return true;
    }

    public string State()
    {
        Vector3 position = player.transform.position, cameraPosition = camera.position;
        Animator animator = player.GetComponent<Animator>();
        // A one-slot buffer reads only the first remaining particle of the third pickup.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1];
        // Gives "none" once every particle has aged away; Engine.Frame ages only active objects,
        // so a hidden pickup's particles stay as they were.
        string particle = pickups[2].GetComponent<ParticleSystem>().GetParticles(particles) == 0 ? "none"
            : $"at {particles[0].position.magnitude:0.0000} moving {particles[0].velocity.magnitude:0.0000}";
        return $"player ({position.x:0.00}, {position.y:0.00}) velocity ({body.velocity.x:0.00}, {body.velocity.y:0.00})"
            + $" frozen {body.constraints.HasFlag(RigidbodyConstraints2D.FreezePosition)} DashStarted {animator.GetBool("DashStarted")}"
            + $" DashMoving {animator.GetBool("DashMoving")} airJumps {player.numberOfAirJumps} dashes {player.numberOfDashes}"
            + $" jumpMultiplier {player.jumpMultiplier} camera ({cameraPosition.x:0.00}, {cameraPosition.y:0.00})"
            + $" | message \"{message.text.text}\" alpha {message.text.color.a:0.00} panel {message.panel.activeSelf}"
            + $" | pickups [{string.Join(" ", pickups.Where(u => u.gameObject.activeSelf).Select(u => u.type))}] won {winningMessage.activeSelf}"
            + $" | pickup angle {pickups[2].transform.eulerAngles.z:0.00} particle {particle}";
    }
}
