/*
 * Spins the object continuously around the axes chosen by the X, Y and Z flags at speed degrees
 * per second. Rotate pauses or resumes it, and InverseRotation reverses the direction.
 */
using UnityEngine;

public class RotateBehaviour : MonoBehaviour
{
    public bool X = false;
    public bool Y = false;
    public bool Z = true;
    public float speed = 1.0f;
    private bool rotate = true;
    Vector3 rotateVectror;

    void Start()
    {
        // The axis vector is built once here, so changing X, Y or Z after Start has no effect.
        // Example: X and Z set gives (1,0,1), and with speed 90 that means 90° per second on each
        // of those axes.
        rotateVectror = new Vector3(0.0f, 0.0f, 0.0f);
        if (X)
        {
            rotateVectror += new Vector3(1.0f,0.0f,0.0f);
        }
        if (Y)
        {
            rotateVectror += new Vector3(0.0f, 1.0f, 0.0f);
        }
        if (Z)
        {
            rotateVectror += new Vector3(0.0f, 0.0f, 1.0f);
        }
    }
    
    public void Rotate(bool isRotate)
    {
        rotate = isRotate;
        
    }

    // Update is called once per frame
    void Update()
    {
        if (rotate)
        {
            transform.Rotate(rotateVectror * speed * Time.deltaTime);
        }
    }

    public void InverseRotation()
    {
        // Flips the sign of every component. Calling it twice restores the original direction.
        rotateVectror *= -1.0f;
    }

}
