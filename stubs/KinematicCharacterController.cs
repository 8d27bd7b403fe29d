// Stand-in for KinematicCharacterController: the motor that places a character. Not the real library.
using UnityEngine;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
        }
    }
}
