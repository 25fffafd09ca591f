// Stand-in for the Google Cardboard SDK's Cardboard object: the head rotation is set by the host
// (the simulated head); the other settings are kept as told. No device is read.
using UnityEngine;

public class Cardboard
{
    public static Cardboard SDK = new Cardboard();
    public Quaternion HeadRotation = Quaternion.identity;
    public bool VRModeEnabled = true;
    public bool EnableSettingsButton = true;
    public bool nativeDistortionCorrection = true;

    // The way the head faces now becomes straight ahead: its turn (yaw) is dropped.
    public void Recenter() => HeadRotation = Quaternion.Euler(HeadRotation.eulerAngles.x, 0f, 0f);
}
