/*
 * Turns mouse or touch input into player actions and runs a small state machine that drives
 * movement, attacking and interaction each frame. Update first ticks the current State object.
 * Then, if the pointer is pressed over the game view and not over UI or a blocker, it raycasts to
 * choose between attacking an enemy, using an interactable, or walking to a point found on the
 * NavMesh. States switch by assigning targeting.state, and Target and Interactable forward to the
 * attacking and interacting components, which hold the actual targets. The public OnHitAnimation
 * passes an animation hit to the current state, letting the fighting states fire and the
 * interaction state advance its progress.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class PlayerTargeting : MonoBehaviour
{
    /// <summary>
    /// Attack and auto-target radius in world units; TargetClosestEnemy passes its square, so a
    /// Range of 3 becomes 9.
    /// </summary>
    public float Range;

    [Header("Target Interactions")]
    public PlayerMovement Movement;

    public PlayerAttacking Attacking;
    public PlayerInteracter Interacter;

    [Header("Game Events")]
    public GameEvent HighlightEnemy;

    public GameEvent HiglightInteractable;

    [Header("References")]
    public Transform GraphicsTransform;

    public PlayerEquipment Equipment;

    private EnemySystem enemySystem;
    private Camera myCamera;
    private Plane movementPlane;
    private Vector3 targetPosition;
    /// <summary>
    /// Starts with its own Idle instance rather than State.Idle, while later transitions use the
    /// shared static instances.
    /// </summary>
    private State state = new Idle();

    /// <summary>
    /// Any registered blocker makes PointerOnUI report true, which suppresses click handling while
    /// states still update.
    /// </summary>
    private List<TargetingBlocker> blockers = new List<TargetingBlocker>();

    /// <summary>
    /// A negative x scale on the graphics marks the sprite as mirrored.
    /// </summary>
    private bool SpriteIsFlipped
    {
        get { return GraphicsTransform.localScale.x < 0; }
    }

    public IInteractable Interactable
    {
        get { return Interacter.Target; }
        set
        {
            Interacter.Target = value;
        }
    }

    public Enemy Target
    {
        get { return Attacking.Target; }
        set
        {
            Attacking.Target = value;
        }
    }

    private bool SpriteShouldBeFlipped
    {
        get { return targetPosition.x < transform.position.x; }
    }

    #region State
    /// <summary>
    /// Base state with no-op hooks. Each concrete state keeps no fields and has one shared instance
    /// here, so all per-player data lives on the PlayerTargeting passed in.
    /// </summary>
    private class State
    {
        public static readonly Idle Idle = new Idle();
        public static readonly ClosingOnTarget ClosingOnTarget = new ClosingOnTarget();
        public static readonly Interaction Interaction = new Interaction();
        public static readonly Fighting Fighting = new Fighting();
        public static readonly StationaryFighting StationaryFighting = new StationaryFighting();
        public static readonly Moving Moving = new Moving();

        public virtual void Update(PlayerTargeting targeting)
        {
        }

        public virtual void OnHitAnimation(PlayerTargeting targeting)
        {
        }
    }

    /// <summary>
    /// Auto-engages: every frame it asks for the closest enemy within Range and switches to
    /// StationaryFighting if that enemy is angry.
    /// </summary>
    private class Idle : State
    {
        public override void Update(PlayerTargeting targeting)
        {
            targeting.TargetClosestEnemy();
        }
    }

    /// <summary>
    /// Waits until movement finishes, then returns to Idle so auto-targeting resumes.
    /// </summary>
    private class Moving : State
    {
        public override void Update(PlayerTargeting targeting)
        {
            if (!targeting.Movement.IsMoving)
            {
                targeting.state = Idle;
            }
        }
    }

    /// <summary>
    /// Attack started by a click. It drops to Idle when the target is gone or dead, chases via
    /// ClosingOnTarget when the target is out of range, and otherwise faces it and ticks the
    /// attack.
    /// </summary>
    private class Fighting : State
    {
        public override void Update(PlayerTargeting targeting)
        {
            if (targeting.Target == null || targeting.Target.IsDead)
            {
                targeting.state = Idle;
                return;
            }

            if (!targeting.Attacking.VectorInRange(targeting.Target.GetPosition()))
            {
                targeting.state = ClosingOnTarget;
                return;
            }

            targeting.HandleFlipping(targeting.Target.GetPosition());
            targeting.Attacking.Tick();
        }

        public override void OnHitAnimation(PlayerTargeting targeting)
        {
            targeting.Attacking.Fire();
        }
    }

    /// <summary>
    /// Attack started by auto-targeting. It never chases; it keeps facing the target and ticking
    /// the attack while the target lives.
    /// </summary>
    private class StationaryFighting : State
    {
        public override void Update(PlayerTargeting targeting)
        {
            if (targeting.Target == null || targeting.Target.IsDead)
            {
                targeting.state = Idle;
                return;
            }
            targeting.HandleFlipping(targeting.Target.GetPosition());
            targeting.Attacking.Tick();
        }

        public override void OnHitAnimation(PlayerTargeting targeting)
        {
            targeting.Attacking.Fire();
        }
    }

    private class ClosingOnTarget : State
    {
        public override void Update(PlayerTargeting targeting)
        {
            // A null target also moves to Fighting, which then drops to Idle on its next update.
            if (targeting.Target == null || targeting.Attacking.VectorInRange(targeting.Target.GetPosition()))
            {
                targeting.state = Fighting;
                // Clears the enemy highlight raised while approaching.
                targeting.HighlightEnemy.Raise(null);
                return;
            }

            targeting.Movement.Move(targeting.Target.GetPosition(), targeting.Range);
            targeting.HighlightEnemy.Raise(targeting.Target);
        }
    }

    private class Interaction : State
    {
        public override void Update(PlayerTargeting targeting)
        {
            if (targeting.Interactable == null)
            {
                targeting.state = Idle;
                return;
            }

            if (!targeting.InteractionInRange())
            {
                targeting.Movement.Move(targeting.Interactable.GetPosition(), 0.9f);
                targeting.HiglightInteractable.Raise(targeting.Interactable.HighlightTarget());

                return;
            }

            targeting.Movement.Stop();
            targeting.HandleFlipping(targeting.Interactable.GetPosition());
            targeting.HiglightInteractable.Raise(null);

            // Interact is called every frame while in range. A false return ends the interaction
            // and clears the target.
            var repeat = targeting.Interacter.Interact(targeting.Interactable);
            
            if (!repeat)
            {
                targeting.state = Idle;
                targeting.Interactable = null;
            }
        }

        public override void OnHitAnimation(PlayerTargeting targeting)
        {
            if (targeting.Interactable == null)
            {
                targeting.state = Idle;
                return;
            }

            // A true result means the interaction finished on this hit, so the state returns to
            // Idle.
            var finished = targeting.Interacter.Progress();

            if (finished)
            {
                targeting.state = Idle;
                targeting.Interactable = null;
            }
        }
    }

    #endregion State

    private bool InteractionInRange()
    {
        var mypos = transform.position;
        var interactionPos = Interactable.GetPosition();

        return mypos.SqrDistance(interactionPos) <= 1f;
    }

    private void Start()
    {
        enemySystem = FindObjectOfType<EnemySystem>();
        // Without an EnemySystem the component disables itself, so neither Update nor the Idle
        // auto-targeting runs.
        if (enemySystem == null)
        {
            enabled = false;
        }

        myCamera = Camera.main;
        // Plane through the player, perpendicular to its up axis; ViewportToWorld later moves it
        // to each sampled height.
        movementPlane = new Plane(transform.up, transform.position);
    }

    private void Update()
    {
        // The state updates before the input checks, so states keep advancing even while the
        // pointer is over UI or no button is pressed.
        state.Update(this);

        if (PointerOnUI())
        {
            return;
        }

        if (!Input.GetMouseButton(0))
        {
            return;
        }

        var viewportPoint = myCamera.ScreenToViewportPoint(Input.mousePosition);

        // Ignores presses that map outside the camera viewport, for example a viewport x of 1.2.
        if (viewportPoint.x < 0 || viewportPoint.x > 1 || viewportPoint.y < 0 || viewportPoint.y > 1)
        {
            return;
        }

        var clickTarget = ViewportToNavMesh(viewportPoint);

        var enemy = CheckFor<Enemy>(viewportPoint);
        if (enemy != null)
        {
            // Accepts the enemy only if it stands less than one unit below the ground point under
            // the cursor. With clickTarget.y at 3, an enemy at y 2.5 counts but one at y 1.8 does
            // not.
            if (enemy.GetPosition().y > clickTarget.y - 1f)
            {
                Equipment.ShowWeapon();
                Movement.Move(enemy.GetPosition(), Range);
                Attacking.Target = enemy;
                // Clicked attacks use Fighting, which chases the enemy through ClosingOnTarget if
                // it leaves range.
                state = State.Fighting;

                return;
            }
        }

        // Checked only after the enemy test fails, so an enemy under the cursor takes priority
        // over an interactable.
        var interactable = CheckFor<IInteractable>(viewportPoint);
        if (interactable != null)
        {
            if (interactable.GetPosition().y > clickTarget.y - 1f)
            {
                Interactable = interactable;
                state = State.Interaction;

                return;
            }
        }

        // A plain ground click walks to the point and drops both the enemy and interactable
        // targets.
        targetPosition = clickTarget;
        Movement.Move(targetPosition, 0f);

        Target = null;
        Interactable = null;
        state = State.Moving;
        HighlightEnemy.Raise(null);
    }

    private Vector3 ViewportToNavMesh(Vector3 viewportPoint)
    {
        // Sweeps planes from 10 units above to 9 below the player's height, samples the NavMesh
        // within 0.5 of each ray hit, and returns the first, highest match.
        for (int i = 10; i > -10; i--)
        {
            var world = ViewportToWorld(viewportPoint, new Vector3(0f, transform.position.y + i));

            if (NavMesh.SamplePosition(world, out NavMeshHit hit, 0.5f, NavMesh.AllAreas))
            {
                return hit.position;
            }
        }

        // Fallback, something went wrong!
        return ViewportToWorld(viewportPoint, transform.position);
    }

    private Vector3 ViewportToWorld(Vector3 viewportPoint, Vector3 planePosition)
    {
        var ray = myCamera.ViewportPointToRay(viewportPoint);

        movementPlane.SetNormalAndPosition(transform.up, planePosition);
        movementPlane.Raycast(ray, out var distanceFromOrigin);

        return ray.GetPoint(distanceFromOrigin);
    }

    private T CheckFor<T>(Vector3 viewportPoint) where T : class
    {
        var ray = myCamera.ViewportPointToRay(viewportPoint);

        // The ray has unlimited length and only the first hit is checked, so T must be on the
        // object whose transform the hit reports.
        Physics.Raycast(ray, out var rayCastHit);

        // Returns null when nothing is hit, because the hit transform is then null.
        return rayCastHit.transform?.GetComponent<T>();
    }

    private void HandleFlipping(Vector3 targetPos)
    {
        // Returns early when the current facing already matches the side the target is on;
        // otherwise it mirrors the graphics' x scale.
        if (SpriteIsFlipped == targetPos.x < transform.position.x) return;

        var ls = GraphicsTransform.localScale;

        ls.x *= -1;

        GraphicsTransform.localScale = ls;
    }

    private void TargetClosestEnemy()
    {
        var closest = enemySystem.GetClosest(transform.position, Range * Range);

        // Only angry enemies trigger auto-engagement; calm ones nearby are ignored.
        if (closest != null && closest.IsAngry)
        {
            HighlightEnemy.Raise(Target);
            Equipment.ShowWeapon();
            Target = closest;
            state = State.StationaryFighting;
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, Range);
    }

    private bool PointerOnUI()
    {
        // Reports the pointer as blocked when any blocker is registered, the pointer is over a UI
        // element, or a UI element is selected.
        return blockers.Count > 0 ||
               UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() ||
            UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null;
    }

    public void OnHitAnimation()
    {
        state.OnHitAnimation(this);
    }

    /// <summary>
    /// Null blockers are ignored. Duplicates are stored each time, and Remove takes out one
    /// occurrence, so each Add needs its own Remove.
    /// </summary>
    public void AddBlocker(TargetingBlocker blocker)
    {
        if (blocker != null)
        {
            blockers.Add(blocker);
        }
    }

    public void RemoveBlocker(TargetingBlocker blocker)
    {
        if (blocker != null)
        {
            blockers.Remove(blocker);
        }
    }
}
