/*
 * Drives the player car across three lanes at x -1.25, 0 and 1.25. CallMoveLeft and CallMoveRight
 * check the constraint flags, play state, lane edge and any running move. They then start a ground
 * or airplane lane-change coroutine that steers through the rigidbody on each physics step.
 * Triggers collect coins and power-ups, or feed tutorial steps, and obstacle collisions end the
 * run unless Hulk is on. IsPlaying and SelectedCarIndex are static and read by other components;
 * Revive restarts play after a crash.
 */
using System.Collections;
using PowerUps;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it and it keeps its value across scene loads;
    /// WorldMovementSystem stops moving the world while it is false.
    /// </summary>
    public static bool IsPlaying = true;

    /// <summary>
    /// Set by CarSelector in its Awake; used here to index BoxColliderSizes and elsewhere to pick
    /// the airplane's wing scale.
    /// </summary>
    public static int SelectedCarIndex = 0;

    /// <summary>
    /// Lane index: -1 left, 0 centre, 1 right.
    /// </summary>
    public int Position => _position;

    /// <summary>
    /// Read as bit flags by IsAllowedMove. Allow (3) has both bits and BlockEverything (0) has
    /// none; each Block value keeps only the bit of the other side.
    /// </summary>
    public enum MoveConstrains
    {
        BlockEverything = 0,
        BlockLeft = 1,
        BlockRight = 2,
        Allow = 3
    }

    [HideInInspector]
    public PowerUpManager PowerUpManager;

    public ParticleSystem CrashParticle;

    public GameObject Car;

    public Transform Shadow;

    public ParticleSystem CollectEffect;

    public Transform CollectTransform;

    private float _rotation;

    private Session _session;

    private Vector3 _shadowRotation;

    private Rigidbody _rigidbody;

    /// <summary>
    /// Non-null while a lane change runs, which blocks new moves; the coroutines clear it when they
    /// end.
    /// </summary>
    private Coroutine _move;
    private bool _isAlreadyContinued;
    private int _position;

    private bool _blockRaycast;

    private Tutorial _tutorial;

    public MoveConstrains Constrains;
    public Vector3[] BoxColliderSizes;

    private BoxCollider _boxCollider;

    private Coroutine _reviveProcessing;

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider>();
        PowerUpManager = FindObjectOfType<PowerUpManager>();
        _session = FindObjectOfType<Session>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    void Start()
    {
        // Running in Start lets CarSelector's Awake set SelectedCarIndex first when both are
        // loaded with the scene.
        FitSize();
    }

    /// <summary>
    /// Resize player box collider according his size
    /// </summary>
    private void FitSize()
    {
        // Sets the collider's center, not its size, from the entry for the selected car; the array
        // needs an entry at that index.
        _boxCollider.center = BoxColliderSizes[SelectedCarIndex];
    }

    /// <summary>
    /// Steps one lane toward the centre with the ground move, without the constraint, Hulk and
    /// running-move checks of CallMoveLeft and CallMoveRight.
    /// </summary>
    public void MoveToCenter()
    {
        if (!IsPlaying)
            return;

        if (_position == 0)
            return;

        if (_position == 1)
            StartCoroutine(MoveLeft());

        if (_position == -1)
            StartCoroutine(MoveRight());


    }

    private bool IsAllowedMove(MoveConstrains target)
    {
        // A move is blocked only when Constrains has no bit outside target. Constrains BlockLeft
        // (1) with target BlockLeft gives 1 & ~1 = 0, blocked; with target BlockRight it gives 1 &
        // ~2 = 1, allowed. BlockEverything (0) blocks both sides.
        return (Constrains & ~target) != 0;
    }

    public void CallMoveLeft()
    {
        bool isAllowed = IsAllowedMove(MoveConstrains.BlockLeft);

        if (!IsPlaying || !isAllowed)
            return;

        // One move at a time, none past the left lane, and no steering while Hulk is active.
        if (_move != null || _position == -1 || PowerUpManager.IsHulkActive)
            return;

        // In the tutorial, a move completes the current step and then locks all further moves.
        if (Session.isTutorial && _tutorial != null)
        {
            _tutorial.DoneThisStep();
            Constrains = PlayerController.MoveConstrains.BlockEverything;
        }

        // The airplane variant rolls and takes 0.5 s; the ground variant yaws and takes 0.2 s.
        _move = StartCoroutine(PowerUpManager.IsAirplaneActive ? AirplaneMoveLeft() : MoveLeft());

    }

    public void CallMoveRight()
    {
        bool isAllowed = IsAllowedMove(MoveConstrains.BlockRight);

        if (!IsPlaying || !isAllowed)
            return;

        if (_move != null || _position == 1 || PowerUpManager.IsHulkActive)
            return;

        if (Session.isTutorial && _tutorial != null)
        {
            _tutorial.DoneThisStep();
            Constrains = PlayerController.MoveConstrains.BlockEverything;
        }

        _move = StartCoroutine(PowerUpManager.IsAirplaneActive ? AirplaneMoveRight() : MoveRight());
    }

    private void Update()
    {
        // Copies the airplane state into ChunkFiller every frame.
        ChunkFiller.IsAirplaneMode = PowerUpManager.IsAirplaneActive;

        // The shadow keeps a 60-degree tilt and turns by the opposite of the car's Z angle.
        Shadow.eulerAngles = new Vector3(60f, 0.0f, -transform.eulerAngles.z);
    }


    private IEnumerator AirplaneMoveLeft()
    {
        // Starts from the centre (0) or the right lane (1.25); CallMoveLeft never starts this from
        // the left lane.
        float start = _position == 0 ? 0f : 1.25f;
        float timer = 0;

        AnimationCurve curve = new AnimationCurve
        { keys = new Keyframe[] { new Keyframe(0, 0), new Keyframe(.125f, 25), new Keyframe(.5f, .0f) } };

        // Waits for each physics step so MoveRotation and the position change stay in step with
        // the rigidbody; timer * 2 maps 0..0.5 s to 0..1.
        while (timer < 0.5f)
        {
            yield return new WaitForFixedUpdate();
            // Roll follows the curve: 0, up to 25 degrees at 0.125 s, back to 0 at 0.5 s, on top
            // of a fixed -30 pitch.
            _rigidbody.MoveRotation(Quaternion.Euler(-30, 0, curve.Evaluate(timer)));
            float x = Mathf.Lerp(start, start - 1.25f, timer * 2);
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
            timer += Time.deltaTime;
        }

        // Snaps to the exact lane and a level rotation, because the loop can end before t reaches
        // 1.
        transform.localPosition = new Vector3(start - 1.25f, transform.localPosition.y, transform.localPosition.z);
        _rigidbody.MoveRotation(Quaternion.Euler(-30, 0, 0));
        // The airplane moves change _position only at the end; the ground moves change it at the
        // start.
        _position--;
        _move = null;
    }

    private IEnumerator AirplaneMoveRight()
    {
        float start = _position == 0 ? 0f : -1.25f;

        AnimationCurve curve = new AnimationCurve
        { keys = new Keyframe[] { new Keyframe(0, 0), new Keyframe(.125f, -25), new Keyframe(.5f, 0.0f) } };

        for (float timer = 0; timer < 0.5f; timer += Time.deltaTime)
        {
            yield return new WaitForFixedUpdate();
            _rigidbody.MoveRotation(Quaternion.Euler(-30, 0, curve.Evaluate(timer)));
            float x = Mathf.Lerp(start, start + 1.25f, timer * 2);
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        }

        transform.localPosition = new Vector3(start + 1.25f, transform.localPosition.y, transform.localPosition.z);
        _rigidbody.MoveRotation(Quaternion.Euler(-30, 0, 0));
        _position++;
        _move = null;
    }

    private IEnumerator MoveLeft()
    {
        float start = _position == 0 ? 0f : 1.25f;
        // The lane index changes before the animation. For example, from lane 1 the start is 1.25,
        // and the car ends at x 0 with _position 0.
        _position--;

        float timer = 0;

        AnimationCurve curve = new AnimationCurve
        { keys = new Keyframe[] { new Keyframe(0, 0), new Keyframe(.125f, -25), new Keyframe(.25f, .0f) } };

        // timer * 5 maps 0..0.2 s to 0..1. The yaw curve peaks at -25 degrees at 0.125 s and is
        // cut off at 0.2 s; the final MoveRotation below levels it.
        while (timer < 0.2f)
        {
            yield return new WaitForFixedUpdate();
            _rigidbody.MoveRotation(Quaternion.Euler(-30, curve.Evaluate(timer), 0));
            float x = Mathf.Lerp(start, start - 1.25f, timer * 5);
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
            timer += Time.deltaTime;
        }

        transform.localPosition = new Vector3(start - 1.25f, transform.localPosition.y, transform.localPosition.z);
        _rigidbody.MoveRotation(Quaternion.Euler(-30, 0, 0));
        _move = null;
    }

    private IEnumerator MoveRight()
    {
        // Mirror of MoveLeft: from the left lane the start is -1.25, and the car ends at the
        // centre.
        float start = _position == 0 ? 0f : -1.25f;
        _position++;

        AnimationCurve curve = new AnimationCurve
        { keys = new Keyframe[] { new Keyframe(0, 0), new Keyframe(.125f, 25), new Keyframe(.25f, .0f) } };

        for (float timer = 0; timer < 0.2f; timer += Time.deltaTime)
        {
            yield return new WaitForFixedUpdate();
            _rigidbody.MoveRotation(Quaternion.Euler(-30, curve.Evaluate(timer), 0));
            float x = Mathf.Lerp(start, start + 1.25f, timer * 5);
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        }

        transform.localPosition = new Vector3(start + 1.25f, transform.localPosition.y, transform.localPosition.z);
        _rigidbody.MoveRotation(Quaternion.Euler(-30, 0, 0));
        _move = null;
    }

    public void Revive()
    {
        Car.SetActive(true);
        // The collider stays off during the speed ramp so no collision fires right away;
        // ReviveProcessing turns it back on.
        GetComponent<BoxCollider>().enabled = false;
        IsPlaying = true;
        // Stops an earlier ramp so only one coroutine writes Speed.
        if(_reviveProcessing != null)
        {
            StopCoroutine(_reviveProcessing);
            _reviveProcessing = null;
        }

        _reviveProcessing = StartCoroutine(ReviveProcessing());
    }

    private IEnumerator ReviveProcessing()
    {
        // Speed at revive time is the goal, and the ramp climbs from 0 to it over one second; a
        // goal of 20 reaches 10 after half a second.
        float targetSpeed = GameMovement.Speed;
        float timer = 0;
        while(timer < 1f)
        {
            GameMovement.Speed = Mathf.Lerp(0, targetSpeed, timer);
            timer += Time.deltaTime;
            yield return null;
        }

        GetComponent<BoxCollider>().enabled = true;
        _blockRaycast = false;

        // Sets the exact goal, because the loop ends with t just under 1.
        GameMovement.Speed = targetSpeed;
    }

    private void OnTriggerEnter(Collider other)
    {
        // In the tutorial only zone and danger triggers count; every other trigger, coins and
        // power-ups included, is ignored.
        if (Session.isTutorial)
        {
            if (_tutorial == null)
                _tutorial = FindObjectOfType<Tutorial>();

            if (other.CompareTag("Tutorial_Zone"))
            {
                _tutorial.UpdateStep();
                return;
            }

            if (other.CompareTag("DangerZone"))
            {
                _tutorial.OnDangerZone();
            }

            return;
        }

        // A TurnOff trigger ends Hulk if it is active, otherwise the airplane; the item checks
        // below still run afterwards.
        if (other.CompareTag("TurnOff"))
        {
            if (PowerUpManager.IsHulkActive)
            {
                PowerUpManager.Deactivate(PowerUpId.Hulk);
            }
            else if (PowerUpManager.IsAirplaneActive)
            {

                PowerUpManager.Deactivate(PowerUpId.Airplane);
            }
        }

        if (other.CompareTag("Magnet_Item"))
        {
            // Each pickup logs an analytics event, activates its power-up and destroys the item.
            UnityEngine.Analytics.AnalyticsEvent.Custom("Collect PowerUp", new System.Collections.Generic.Dictionary<string, object>
            {
                {"Type", "Magnet"}
            });
            PowerUpManager.Activate(PowerUpId.Magnet, false);
            Destroy(other.gameObject);
        }
        else if (other.CompareTag("Hulk_Item"))
        {
            UnityEngine.Analytics.AnalyticsEvent.Custom("Collect PowerUp", new System.Collections.Generic.Dictionary<string, object>
            {
                {"Type", "Hulk"}
            });
            PowerUpManager.Activate(PowerUpId.Hulk, false);
            Destroy(other.gameObject);
        }
        else if (other.CompareTag("Airplane_Item"))
        {
            UnityEngine.Analytics.AnalyticsEvent.Custom("Collect PowerUp", new System.Collections.Generic.Dictionary<string, object>
            {
                {"Type", "Airplane"}
            });
            PowerUpManager.Activate(PowerUpId.Airplane, false);
            Destroy(other.gameObject);
        }
        else if (other.CompareTag("Coin"))
        {
            // No collect effect plays while Hulk is active, but the coin still counts.
            if (!PowerUpManager.IsHulkActive)
            {
                GameObject particle = Instantiate(CollectEffect.gameObject, CollectTransform, false);

                ParticleSystem system = particle.GetComponent<ParticleSystem>();
                // The effect lives for the system's duration plus its longest start lifetime, so
                // the last particles finish before it is destroyed.
                float timeToDestroy = system.main.duration + system.main.startLifetime.constantMax;
                Destroy(particle, timeToDestroy);
            }

            _session.AddCoin();
            AudioController.Instance.CollectCoin();
            Destroy(other.gameObject);
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (_blockRaycast)
            return;

        // Hitting an obstacle first drops the airplane and magnet; with Hulk on, the obstacle
        // flies off and the run goes on.
        if (other.gameObject.CompareTag("Obstacle"))
        {
            Debug.Log(other.gameObject.name);

            if (PowerUpManager.IsAirplaneActive)
                PowerUpManager.Deactivate(PowerUpId.Airplane);

            if (PowerUpManager.IsMagnetActive)
                PowerUpManager.Deactivate(PowerUpId.Magnet);

            if (PowerUpManager.IsHulkActive)
            {
                // The obstacle must have an ObstacleFlyingEffect component here.
                other.gameObject.GetComponent<ObstacleFlyingEffect>().FlyAway();
                return;
            }

            // The crash runs once: IsPlaying is cleared, the obstacle and car are hidden, the
            // sound and particles play, and the save popup opens.
            if (IsPlaying)
            {
                UnityEngine.Analytics.AnalyticsEvent.ScreenVisit("Save Screen");
                other.gameObject.SetActive(false);
                IsPlaying = false;
                Car.SetActive(false);
                AudioController.Instance.CrashSound();
                CrashParticle.Play();
                FindObjectOfType<PopupInGameManager>().Show(FindObjectOfType<PopupInGameManager>().SavePopup);
            }
        }
    }
}
