// iTween (an outside tweening library, not served by any registry): a small working replacement with
// only the members the game calls. Each tween is a component that does its work over the frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none, loop }

    static GameObject cameraFade;

    bool fading, begun;
    float from, to, time, delay, elapsed;
    Transform[] path;
    float speed, travelled;
    bool orientToPath, loop;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    static float Number(Hashtable args, string key, float fallback) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;

    /// <summary>The overlay that covers the screen: its colour is its texture's, its opacity the fade's amount.</summary>
    public static GameObject CameraFadeAdd()
    {
        if (!cameraFade)
        {
            cameraFade = new GameObject("iTween Camera Fade");
            var overlay = cameraFade.AddComponent<GUITexture>();
            overlay.texture = CameraTexture(Color.black);
            overlay.color = new Color(0.5f, 0.5f, 0.5f, 0);
        }
        return cameraFade;
    }

    public static Texture2D CameraTexture(Color color)
    {
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        return texture;
    }

    public static void CameraFadeSwap(Texture2D texture)
    {
        if (cameraFade)
            cameraFade.GetComponent<GUITexture>().texture = texture;
    }

    public static void CameraFadeTo(float amount, float time) => CameraFadeTo(Hash("amount", amount, "time", time));

    /// <summary>Takes the overlay's opacity to "amount" over "time" after "delay", linearly.</summary>
    public static void CameraFadeTo(Hashtable args)
    {
        if (!cameraFade)
            return;
        var tween = cameraFade.AddComponent<iTween>();
        tween.fading = true;
        tween.to = Number(args, "amount", 0);
        tween.time = Number(args, "time", 1);
        tween.delay = Number(args, "delay", 0);
    }

    /// <summary>Moves along the path's points at "speed", facing the way with "orienttopath".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.path = (Transform[])args["path"];
        tween.speed = Number(args, "speed", 1);
        tween.orientToPath = args["orienttopath"] is true;
        tween.loop = args["looptype"] is LoopType type && type == LoopType.loop;
    }

    public static void LookUpdate(GameObject target, Vector3 looktarget, float time) =>
        Turn(target.transform, Quaternion.LookRotation(looktarget - target.transform.position), time);

    public static void RotateUpdate(GameObject target, Vector3 rotation, float time) =>
        Turn(target.transform, Quaternion.Euler(rotation), time);

    // Called each frame: turns at a pace that makes even a half turn within the given time.
    static void Turn(Transform transform, Quaternion goal, float time)
    {
        float angle = Quaternion.Angle(transform.rotation, goal), step = 180 * Time.deltaTime / time;
        transform.rotation = angle <= step ? goal : Quaternion.Slerp(transform.rotation, goal, step / angle);
    }

    void Update()
    {
        if (fading)
            Fade();
        else if (path != null)
            Follow();
    }

    void Fade()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        var overlay = GetComponent<GUITexture>();
        var color = overlay.color;
        if (!begun)
            from = color.a;
        begun = true;
        float done = time > 0 ? Mathf.Clamp((elapsed - delay) / time, 0, 1) : 1;
        color.a = Mathf.Lerp(from, to, done);
        overlay.color = color;
        if (done >= 1)
            Destroy(this);
    }

    void Follow()
    {
        travelled += speed * Time.deltaTime;
        float left = travelled;
        for (int i = 1; i < path.Length; i++)
        {
            Vector3 a = path[i - 1].position, b = path[i].position;
            float length = Vector3.Distance(a, b);
            if (left <= length && length > 0)
            {
                transform.position = a + (b - a) * (left / length);
                if (orientToPath)
                    transform.forward = b - a;
                return;
            }
            left -= length;
        }
        transform.position = path[path.Length - 1].position;
        if (loop)
            travelled = 0;
        else
            Destroy(this);
    }
}
