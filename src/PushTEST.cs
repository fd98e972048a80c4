/*
 * On a 2D collision with a Character, applies a PushBackForce impulse against the first contact's
 * normal, at that contact point.
 */
using UnityEngine;

public class PushTEST : MonoBehaviour
{
    public float PushBackForce = 1f;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.GetComponent<Character>() != null)
        {
            collision.gameObject.GetComponent<Rigidbody2D>().AddForceAtPosition ((-collision.contacts [0].normal) *PushBackForce ,collision.contacts [0].point, ForceMode2D.Impulse);
        }
    }

}
