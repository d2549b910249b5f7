using UnityEngine;

/// <summary>
/// The player's movement, switched on by tap-to-start. The movement itself is not part of this code.
/// </summary>
public class PlayerMovementController_01 : MonoBehaviour
{
}
