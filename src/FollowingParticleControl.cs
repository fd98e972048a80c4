using UnityEngine;

public class FollowingParticleControl : ParticleControl {
    public delegate void TargetReached(GameObject go);
    /// <summary>
    /// The empty default delegate lets the event be raised without a null check.
    /// </summary>
    public event TargetReached OnTargetReached = delegate { };

    public float Speed = 2f;

    protected Transform _target;
    protected const float MIN_TARGET_DISTANCE = 0.4f;

    public void PlayParticleAndFollowTargetTransform(Transform target, float playbackSpeed = 1, bool destroyAfterPlaying = false) {
        Play(playbackSpeed, destroyAfterPlaying);
        _target = target;
    }

    protected override void Update() {
        base.Update();

        if (_target == null) {
            return;
        }
        // Stops once within 0.4 units rather than on an exact hit. It moves by real delta time, so
        // it keeps moving while game time is scaled.
        if (Vector3.Distance(transform.position, _target.position) > MIN_TARGET_DISTANCE) {
            transform.position = Vector3.MoveTowards(transform.position, _target.position, Speed * Singleton.TimeMachine.deltaTimeReal);
        }
        else {
            // Stop() defaults to destroyAfterPlaying true, so the particle is removed once its
            // remaining emission ends. The target is let go, so arrival is reported once.
            OnTargetReached(_target.gameObject);
            Stop();
            _target = null;
        }
    }
}
