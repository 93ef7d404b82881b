// Stand-in for FreeFirefly (sparkle effect asset): from where it starts, circles a centre Radius to
// its left, turning Speed full turns a second (a negative Speed turns the other way); nothing is drawn.
using UnityEngine;

public class FreeFirefly : MonoBehaviour
{
    public float Radius = 1f;
    public float Speed = 1f;

    Vector3 _centre;
    float _angle;

    void Start()
    {
        _centre = transform.localPosition - new Vector3(Radius, 0f, 0f);
    }

    void Update()
    {
        _angle += Speed * 2f * System.MathF.PI * Time.deltaTime;
        transform.localPosition = _centre + new Vector3(System.MathF.Cos(_angle), System.MathF.Sin(_angle), 0f) * Radius;
    }
}
