/*
 * Cooldown timer: InProtect stays true until SwitchMax seconds have passed since Reset, counted by
 * calling Update each frame; construction and Start leave it already expired.
 */
using UnityEngine;

public class DelayProtector
{
    float lastswitch = 0;
    float SwitchMax;

    public DelayProtector(float max)
    {
        SwitchMax = max;
        lastswitch = SwitchMax;
    }

    public bool InProtect
    {
        get { return lastswitch < SwitchMax; }
    }

    public void Start()
    {
        lastswitch = SwitchMax;
    }

    public void Update()
    {
        lastswitch += Time.deltaTime;
    }

    public void Reset()
    {
        lastswitch = 0;
    }
}
