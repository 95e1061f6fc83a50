/*
 * Moves a character by its Animator's root motion and, once animation has run each frame, mirrors
 * two child bones across the character's local X axis when the current clip is flagged as
 * mirrored. Start caches both bones and the Animator. OnAnimatorMove copies the root position and
 * rotation onto the transform. LateUpdate looks up an index for the layer-0 state and rewrites the
 * bone poses from it.
 */
namespace Game
{
    using UnityEngine;

    class TestAnimationPlayer : MonoBehaviour
    {
        Animator _animator;

        Transform _ballJoint;

        Transform _movementJoint;

        void Start()
        {
            _ballJoint = this.transform.Find("Bone001");
            _movementJoint = this.transform.Find("Bone002");

            _animator = this.GetComponent<Animator>();
        }

        void OnAnimatorMove()
        {
            this.transform.position = _animator.rootPosition;

            this.transform.rotation = _animator.rootRotation;
        }

        void LateUpdate()
        {
            AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);

            int index = AnimationNameDefinition.GetNameByHash(info.shortNameHash);

            // States the lookup does not know return a negative index and keep their animated bone
            // poses.
            if (index < 0) return;

            //adjust ball
            Vector3 ball = this.transform.InverseTransformPoint(_ballJoint.position);
            if (AnimationHelper.IsMirror(index))
            {
                ball.x = -1 * ball.x;
            }
            // Bone001 is found as a direct child, so its point relative to this transform is also
            // its local position.
            _ballJoint.localPosition = ball;

            //adjust body
            Vector3 ePos = this.transform.InverseTransformPoint(_movementJoint.position);
            Quaternion eRot = Quaternion.Inverse(this.transform.rotation) * _movementJoint.rotation;

            if (AnimationHelper.IsMirror(index))
            {
                ePos.x = -1 * ePos.x;
                Vector3 v = eRot.eulerAngles;
                // Yaw becomes 180 minus yaw, so 30 degrees turns into 150, while pitch and roll
                // are kept.
                v.y = 180 - v.y;
                eRot.eulerAngles = v;
            }

            _movementJoint.localPosition = ePos;
            _movementJoint.localRotation = eRot;
        }
    }
}
