// Stand-in for uTools' uTweenScale (compiled into Program, beside src's uTools enums): Play scales
// the object from `from` to `to` (or back) over `duration`, frame by frame.
using UnityEngine;

namespace uTools
{
    public class uTweenScale : MonoBehaviour
    {
        public Vector3 from = Vector3.zero;
        public Vector3 to = Vector3.one;
        public float duration = 0.2f;
        float progress = 1f;
        int direction;

        public void Play(PlayDirection dir)
        {
            direction = dir == PlayDirection.Reverse ? -1 : 1;
            progress = 0f;
            Apply();
        }

        void Update()
        {
            if (progress >= 1f) return;
            progress = duration <= 0 ? 1f : Mathf.Min(1f, progress + Time.deltaTime / duration);
            Apply();
        }

        void Apply()
        {
            var t = direction < 0 ? 1f - progress : progress;
            transform.localScale = Vector3.Lerp(from, to, t);
        }
    }
}
