/*
 * Spins the object about its Y axis each frame by the curve's value at elapsed time, times speed.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public AnimationCurve curve;

    public float speed;

    private float time;

    void Update()
    {
        time += Time.deltaTime;

        var val = curve.Evaluate(time);
        // Pitch and roll are forced to zero; only yaw accumulates.
        transform.rotation = Quaternion.Euler(new(0, transform.rotation.eulerAngles.y + val * speed, 0));
    }
}
