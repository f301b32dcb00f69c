/*
 * Moves the player along NavMesh paths through a NavMeshAgent and keeps the animator, sprite
 * facing, destination marker and Cinemachine camera in step with it. Move plans and starts a path,
 * and Stop and Warp halt or teleport the agent. Each frame, Update reads the agent's velocity to
 * drive the Move animation, flip the sprite and hide the marker once the agent stops.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;

public class PlayerMovement : MonoBehaviour
{
    public float MaxNavDistance;
    public float InteractStopDistance;

    [Header("References")] [SerializeField]
    private Animator animator;

    [SerializeField]
    private Transform spriteTransform;

    [SerializeField]
    private CinemachineVirtualCamera vCam;

    [SerializeField]
    private GameObject TargetMarker;

    [SerializeField]
    private NavMeshAgent agent;

    private bool SpriteIsFlipped => spriteTransform.localScale.x < 0;
    private bool SpriteShouldBeFlipped => agent.velocity.x < 0;

    /// <summary>
    /// Threshold on squared speed, so a speed below about 0.03 counts as standing still.
    /// </summary>
    public bool IsMoving => agent.velocity.sqrMagnitude > 0.001;
    public bool IsDead => animator.GetBool("Dead");

    private void Update()
    {
        animator.SetBool("Move", IsMoving);

        // Facing follows the sign of horizontal velocity and changes only while moving, so the
        // last direction is kept at rest.
        if (IsMoving && SpriteShouldBeFlipped != SpriteIsFlipped)
        {
            FlipSprite();
        }

        if (!IsMoving && TargetMarker.activeSelf)
        {
            TargetMarker.SetActive(false);
        }
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public void Move(Vector3 target, float stopDistance = 0f)
    {
        var path = new NavMeshPath();
        NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, path);
        // Targets whose path.SqrLength() exceeds 225 are ignored, and the current path stays as it
        // was.
        if (path.SqrLength() > 225f)
        {
            return;
        }

        agent.path = path;
        agent.isStopped = false;
        agent.stoppingDistance = stopDistance;
        // The marker shows only for moves with a zero stop distance; moves that stop short hide
        // it.
        TargetMarker.SetActive((stopDistance <= float.Epsilon));
        TargetMarker.transform.position = agent.destination;

        // Clearing attack triggers keeps a queued attack from playing after the player walks off.
        animator.ResetTrigger("Attack");
        animator.ResetTrigger("Fire");
        animator.ResetTrigger("HeavyAttack");
    }

    public void Warp(Vector3 position)
    {
        // The offset must be taken before Warp moves the transform. The camera is shifted by it so
        // it doesn't pan across the jump, and the destination is reset so the agent doesn't resume
        // its old path.
        var offset = position - transform.position;
        agent.Warp(position);
        if (agent.isActiveAndEnabled)
        {
            agent.SetDestination(position);
            vCam.OnTargetObjectWarped(transform, offset);
        }
    }

    private void FlipSprite()
    {
        var localScale = spriteTransform.localScale;
        localScale.x *= -1;
        spriteTransform.localScale = localScale;
    }

    public void Stop()
    {
        TargetMarker.SetActive(false);
        agent.destination = transform.position;
        agent.isStopped = true;
    }

    public void SetSpeed(int moveSpeed)
    {
        // Base speed 1.5 scaled by one percent per point: moveSpeed 20 gives 1.8, and -100 gives
        // 0.
        agent.speed = 1.5f * (1 + 0.01f * moveSpeed);
    }
}
