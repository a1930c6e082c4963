/*
 * Adds nothing of its own and only inherits all of PlayerMovement's behaviour.
 */
using UnityEngine;

public class FreeCameraController : PlayerMovement
{
}
