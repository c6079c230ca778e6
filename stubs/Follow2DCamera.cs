// Stand-in for the Standard Assets 2D follow camera (UnityStandardAssets._2D). Not the asset; a plain
// stand-in: after the frame's moves, the camera eases toward its target, looking ahead along the
// target's last movement, and keeps its own z.
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class Follow2DCamera : MonoBehaviour
    {
        public Transform target;
        public float damping = 0.3f;
        public float lookAheadFactor = 3;

        Transform lastTarget;
        Vector3 lastTargetPosition;
        Vector3 lookAheadDirection;

        void LateUpdate()
        {
            if (target == null) return;
            Vector3 targetPosition = target.position;
            if (target != lastTarget)
            {
                lastTarget = target;
                lastTargetPosition = targetPosition;
                lookAheadDirection = Vector3.zero;
            }
            Vector3 moved = targetPosition - lastTargetPosition;
            moved.z = 0;
            if (moved.magnitude > 0.0001f) lookAheadDirection = moved.normalized;
            lastTargetPosition = targetPosition;

            Vector3 goal = targetPosition + lookAheadDirection * lookAheadFactor;
            goal.z = transform.position.z;
            float t = damping > 0 ? Mathf.Clamp01(Time.deltaTime / damping) : 1;
            transform.position = Vector3.Lerp(transform.position, goal, t);
        }
    }
}
