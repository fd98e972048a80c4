// Host-facing driver (UnityStub): delivers physics contacts as Unity's 2D physics would report them.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStub
{
    public static class Contacts
    {
        // A contact begins between a and b: OnTriggerEnter2D when either collider is a trigger,
        // else OnCollisionEnter2D, to both sides. A particle system with no collider of its own
        // touches with its particles (OnParticleCollision), and has none while it is not playing.
        public static void Contact(GameObject a, GameObject b)
        {
            if (FindCollider(a) == null && a.GetComponent<ParticleSystem>() != null)
            {
                Particle(a, b);
                return;
            }
            if (FindCollider(b) == null && b.GetComponent<ParticleSystem>() != null)
            {
                Particle(b, a);
                return;
            }
            Deliver(a, b);
        }

        // A particle of the system on particleSystemObject hits other, while the system plays:
        // OnParticleCollision to both, each told the other object.
        public static void Particle(GameObject particleSystemObject, GameObject other)
        {
            if (!particleSystemObject.GetComponent<ParticleSystem>().isPlaying)
            {
                return;
            }
            Engine.SendMessageTo(particleSystemObject, "OnParticleCollision", other);
            foreach (GameObject target in Receivers(other, FindCollider(other)))
            {
                Engine.SendMessageTo(target, "OnParticleCollision", particleSystemObject);
            }
        }

        private static void Deliver(GameObject a, GameObject b)
        {
            Collider2D ca = FindCollider(a);
            Collider2D cb = FindCollider(b);
            bool trigger = (ca != null && ca.isTrigger) || (cb != null && cb.isTrigger);
            List<GameObject> ra = Receivers(a, ca);
            List<GameObject> rb = Receivers(b, cb);
            if (trigger)
            {
                foreach (GameObject target in ra)
                {
                    Engine.SendMessageTo(target, "OnTriggerEnter2D", cb);
                }
                foreach (GameObject target in rb)
                {
                    Engine.SendMessageTo(target, "OnTriggerEnter2D", ca);
                }
                return;
            }
            Vector2 pa = ca != null ? (Vector2)ca.transform.TransformPoint(ca.offset) : (Vector2)a.transform.position;
            Vector2 pb = cb != null ? (Vector2)cb.transform.TransformPoint(cb.offset) : (Vector2)b.transform.position;
            Collision2D forA = Describe(cb, pb, pa);
            Collision2D forB = Describe(ca, pa, pb);
            foreach (GameObject target in ra)
            {
                Engine.SendMessageTo(target, "OnCollisionEnter2D", forA);
            }
            foreach (GameObject target in rb)
            {
                Engine.SendMessageTo(target, "OnCollisionEnter2D", forB);
            }
        }

        // What the receiver (at ownPos) is told about the other collider (at otherPos).
        private static Collision2D Describe(Collider2D other, Vector2 otherPos, Vector2 ownPos)
        {
            Collision2D c = new Collision2D();
            c.collider = other;
            c.rigidbody = other != null ? other.attachedRigidbody : null;
            Vector2 normal = (ownPos - otherPos).normalized;
            if (normal == Vector2.zero)
            {
                normal = new Vector2(0f, 1f);
            }
            ContactPoint2D p = new ContactPoint2D();
            p.point = (ownPos + otherPos) / 2f;
            p.normal = normal;
            c.contacts = new ContactPoint2D[] { p };
            return c;
        }

        // The object's enabled collider, else one on its children.
        private static Collider2D FindCollider(GameObject go)
        {
            foreach (Collider2D c in go.GetComponents<Collider2D>())
            {
                if (c.enabled)
                {
                    return c;
                }
            }
            foreach (Collider2D c in go.GetComponentsInChildren<Collider2D>())
            {
                if (c.enabled)
                {
                    return c;
                }
            }
            return null;
        }

        // The collider's object, and its body's object when the body sits on a parent.
        private static List<GameObject> Receivers(GameObject go, Collider2D collider)
        {
            List<GameObject> list = new List<GameObject>();
            GameObject own = collider != null ? collider.gameObject : go;
            list.Add(own);
            Rigidbody2D body = collider != null ? collider.attachedRigidbody : null;
            if (body != null && body.gameObject != own)
            {
                list.Add(body.gameObject);
            }
            return list;
        }
    }
}
