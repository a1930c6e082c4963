/*
 * Flies the object through the scene using keyboard and mouse input. Each frame, Update first
 * settles the cursor lock, then applies mouse look, then applies WASD movement. Mouse look runs
 * only while the cursor is locked, so the cursor step controls whether the look step does
 * anything. Yaw and pitch are stored in two fields and seeded from the transform on enable.
 * Rotation is rebuilt from these fields each frame rather than read back from the transform.
 */
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("Stage Light/Debug/Free Camera Controller")]
public class PlayerMovement : MonoBehaviour
{
    [Header("Movement")]
    [Min(0f)] public float moveSpeed = 10f;
    [Min(1f)] public float sprintMultiplier = 3f;
    public bool moveWithPitch = true;

    [Header("Mouse Look")]
    [Min(0f)] public float mouseSensitivity = 2f;
    public bool requireRightMouseButtonToLook;
    public bool lockCursorOnEnable = true;
    public bool unlockCursorOnEscape = true;

    private float m_Yaw;
    private float m_Pitch;

    private void OnEnable()
    {
        Vector3 euler = transform.eulerAngles;
        m_Yaw = euler.y;
        // eulerAngles.x is reported from 0 to 360, so a pitch of 350 becomes -10 here and fits the
        // ±89 clamp used in HandleMouseLook.
        m_Pitch = NormalizePitch(euler.x);

        if (lockCursorOnEnable)
            SetCursorLocked(true);
    }

    private void OnDisable()
    {
        if (lockCursorOnEnable)
            SetCursorLocked(false);
    }

    private void Update()
    {
        HandleCursorState();
        HandleMouseLook();
        HandleMovement();
    }

    private void HandleCursorState()
    {
        if (unlockCursorOnEscape && Input.GetKeyDown(KeyCode.Escape))
        {
            SetCursorLocked(false);
            // Returning skips the re-lock checks below for this frame. In the default mode, a
            // later click locks the cursor again.
            return;
        }

        if (requireRightMouseButtonToLook)
        {
            if (Input.GetMouseButtonDown(1))
                SetCursorLocked(true);
            else if (Input.GetMouseButtonUp(1))
                SetCursorLocked(false);
            // In right-button mode the lock simply follows the button, and clicks with the other
            // buttons never lock the cursor.
            return;
        }

        if (Cursor.lockState != CursorLockMode.Locked &&
            (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)))
        {
            SetCursorLocked(true);
        }
    }

    private void HandleMouseLook()
    {
        if (requireRightMouseButtonToLook && !Input.GetMouseButton(1))
            return;

        if (Cursor.lockState != CursorLockMode.Locked)
            return;

        m_Yaw += Input.GetAxisRaw("Mouse X") * mouseSensitivity;
        m_Pitch -= Input.GetAxisRaw("Mouse Y") * mouseSensitivity;
        // The clamp stops just short of straight up or down, so yaw keeps a usable horizontal
        // direction.
        m_Pitch = Mathf.Clamp(m_Pitch, -89f, 89f);

        transform.rotation = Quaternion.Euler(m_Pitch, m_Yaw, 0f);
    }

    private void HandleMovement()
    {
        Vector3 forwardDirection = moveWithPitch
            ? transform.forward
            : Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;

        Vector3 rightDirection = moveWithPitch
            ? transform.right
            : Vector3.ProjectOnPlane(transform.right, Vector3.up).normalized;

        Vector3 moveDirection = Vector3.zero;

        if (Input.GetKey(KeyCode.W))
            moveDirection += forwardDirection;
        if (Input.GetKey(KeyCode.S))
            moveDirection -= forwardDirection;
        if (Input.GetKey(KeyCode.D))
            moveDirection += rightDirection;
        if (Input.GetKey(KeyCode.A))
            moveDirection -= rightDirection;

        // No keys held, or opposite keys held together such as W with S, give a zero vector and no
        // movement.
        if (moveDirection.sqrMagnitude <= 0f)
            return;

        float currentMoveSpeed = moveSpeed;
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            currentMoveSpeed *= sprintMultiplier;

        // Normalizing keeps diagonal movement at the same speed as straight movement. With the
        // defaults, moving with Shift held gives 10 × 3 = 30 units per second.
        transform.position += moveDirection.normalized * currentMoveSpeed * Time.deltaTime;
    }

    private static float NormalizePitch(float pitch)
    {
        return pitch > 180f ? pitch - 360f : pitch;
    }

    private static void SetCursorLocked(bool locked)
    {
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        // The cursor is hidden while locked and shown again when unlocked.
        Cursor.visible = !locked;
    }
}
