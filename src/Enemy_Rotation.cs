/*
 * Holds three rotation settings and calls Rotate on every frame from Update.
 */
using UnityEngine;

public class Enemy_Rotation : MonoBehaviour
{
    public float sweepAngle;
    public float frequency;
    public float rotationSpeed;

    void Update()
    {
        Rotate();
    }

    void Rotate()
    {

    }
}
