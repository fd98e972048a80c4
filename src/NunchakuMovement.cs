/*
 * Drives a hinge joint's motor to spin a nunchaku from spin events sent by the wielder's input.
 * OnSpinChange records the new spin, picks a target speed and sets a starting progress;
 * FixedUpdate then adds fixed time times deltaStopTorque to progress each step and lerps the motor
 * speed toward the target. Stopping ramps the motor down and switches it off past 0.8, while
 * falling switches it off at once.
 */
using UnityEngine;

public class NunchakuMovement : MonoBehaviour {
    public HingeJoint2D rotatingPart;
    private CharacterInputControl.CharacterMovementType spin;
    
    public float clockwiseSpeed;
    public float antiClockwiseSpeed;
    private float desiredSpeed;
    /// <summary>
    /// Working copy of the joint motor; JointMotor2D is a struct, so edits take effect only once
    /// written back to rotatingPart.motor.
    /// </summary>
    private JointMotor2D motorek;

    private float currentProgress;
    public float deltaStopTorque = 500f;

    void Awake()
    {
        motorek = rotatingPart.motor;
        Singleton.EventManager.AddListener<CharacterInputControl.CharacterSpinEvent>(OnSpinChange);
    }

    void OnDestroy() {
        if (Singleton.IsValid) {
            Singleton.EventManager.RemoveListener<CharacterInputControl.CharacterSpinEvent>(OnSpinChange);
        }
    }

    void FixedUpdate()
    {
        currentProgress += Singleton.TimeMachine.fixedTimeDelta * deltaStopTorque;

        if (spin == CharacterInputControl.CharacterMovementType.NO_MOVE) {
            // Lerp clamps progress to 0..1, so once progress reaches 1 the speed is exactly the
            // target.
            motorek.motorSpeed = Mathf.Lerp(rotatingPart.motor.motorSpeed, 0, currentProgress);
            rotatingPart.motor = motorek;
            if (currentProgress > 0.8f)
            {
                rotatingPart.useMotor = false;
            }
        }
        else if (spin == CharacterInputControl.CharacterMovementType.FALLING_DOWN) {
            motorek.motorSpeed = 0;
            rotatingPart.motor = motorek;
            rotatingPart.useMotor = false;
        }
        else {
            motorek.motorSpeed = Mathf.Lerp(rotatingPart.motor.motorSpeed, desiredSpeed, currentProgress);
            rotatingPart.motor = motorek;
        }
    }

    void OnSpinChange(CharacterInputControl.CharacterSpinEvent evt) {
        if (this.gameObject.GetComponent<BaseWeaponControl>().GetPlayer() == null) {
            return;
        }

        // Reacts only to events for this weapon's own player, and only when the spin actually
        // changes.
        if (this.gameObject.GetComponent<BaseWeaponControl>().GetPlayer().GetComponent<Character>().PlayerId == evt.player && evt.spin != spin)
        {
            spin = evt.spin;

            switch(spin) {
                case CharacterInputControl.CharacterMovementType.MOVE_RIGHT:
                    rotatingPart.useMotor = true;
                    desiredSpeed = clockwiseSpeed;
                    // Starting progress is where the current speed sits between 0 and the target,
                    // e.g. speed 150 toward 300 gives 0.5.
                    currentProgress = CalculateProgress(0, desiredSpeed, rotatingPart.motor.motorSpeed);
                    break;

                case CharacterInputControl.CharacterMovementType.MOVE_LEFT:
                    rotatingPart.useMotor = true;
                    desiredSpeed = antiClockwiseSpeed;
                    currentProgress = CalculateProgress(0, desiredSpeed, rotatingPart.motor.motorSpeed);
                    break;

                case CharacterInputControl.CharacterMovementType.NO_MOVE:
                    desiredSpeed = 0;
                    // Measures from 300 down to 0 on the absolute speed, so speed 300 gives 0 and
                    // speed 150 gives (150-300)/(0-300) = 0.5.
                    currentProgress = CalculateProgress(300,0, Mathf.Abs(rotatingPart.motor.motorSpeed));
                    break;

                case CharacterInputControl.CharacterMovementType.FALLING_DOWN:
                    desiredSpeed = 0;
                    currentProgress = 1;
                    break;

                default:
                    break;
            }
        }
    }

    private float CalculateProgress(float startValue, float endValue, float currentValue) {
        return (currentValue - startValue) / (endValue - startValue);
    }
}
