// Stand-in for the WSP High Rez Laser asset-store effect: it keeps whether the beam fires and the
// target it points at. Nothing is drawn.
using UnityEngine;

public class WSP_HighRezLaser : MonoBehaviour
{
    public bool LaserFiring;
    public Transform CurrentTarget;
    public void FireLaser() => LaserFiring = true;
    public void StopLaserFire() => LaserFiring = false;
}
