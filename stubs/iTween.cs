// Stand-in for iTween: ScaleTo and MoveTo bring an object's scale or position to the target,
// evenly over the given seconds of the player loop.
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    internal class Tween
    {
        internal Transform target;
        internal bool scale;
        internal Vector3 from, to;
        internal float duration, elapsed;
    }

    internal static List<Tween> tweens = new List<Tween>();

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Add(new Tween { target = target.transform, scale = true, from = target.transform.localScale, to = scale, duration = time });
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Add(new Tween { target = target.transform, from = target.transform.position, to = position, duration = time });
    }

    static void Add(Tween tween)
    {
        tweens.RemoveAll(t => t.target == tween.target && t.scale == tween.scale);
        tweens.Add(tween);
    }

    internal static void Tick(float deltaTime)
    {
        foreach (Tween tween in tweens.ToArray())
        {
            tween.elapsed += deltaTime;
            // Progress is linear here, unlike iTween, whose default easing is not.
            Vector3 value = Vector3.Lerp(tween.from, tween.to, tween.duration > 0 ? tween.elapsed / tween.duration : 1);
            if (tween.scale) tween.target.localScale = value;
            else tween.target.position = value;
            if (tween.elapsed >= tween.duration) tweens.Remove(tween);
        }
    }
}
