// Stand-in for Unity's MonoBehaviour (UnityEngine): coroutines and Invoke; messages are found by reflection.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Begin(routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MessageMethod m = PlayerLoop.FindMessage(GetType(), methodName);
            IEnumerator routine = m != null ? PlayerLoop.Call(this, m, value) as IEnumerator : null;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin(routine);
        }

        private Coroutine Begin(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (destroyed || gameObject == null || !gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(co);
            PlayerLoop.Advance(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            AddInvoke(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeatRate of zero or less turns this into a single delayed call here, while Unity
            // rejects such a rate with an exception.
            AddInvoke(methodName, time, repeatRate);
        }

        private void AddInvoke(string methodName, float time, float rate)
        {
            if (!destroyed)
            {
                PlayerLoop.invokes.Add(new InvokeEntry { owner = this, name = methodName, due = Time.timeD + time, rate = rate });
            }
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.invokes.RemoveAll(e => e.owner == this && e.name == methodName);
        }
    }
}
