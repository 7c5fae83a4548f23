// Stand-in for DOTween (DG.Tweening): DOTween.To moves a value from the getter's to endValue over
// duration seconds of frames, calling the setter each frame, driven by a hidden updater object.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        static Updater updater;

        public static void To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            if (updater == null)
            {
                updater = new GameObject("[DOTween]").AddComponent<Updater>();
            }
            updater.StartCoroutine(run(getter(), setter, endValue, duration));
        }

        static IEnumerator run(float startValue, DOSetter<float> setter, float endValue, float duration)
        {
            for (float elapsed = 0; elapsed < duration;)
            {
                yield return null;
                elapsed += Time.deltaTime;
                setter(Mathf.Lerp(startValue, endValue, elapsed / duration));
            }
        }

        class Updater : MonoBehaviour { }
    }
}
