using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Carries the speed value for the toggle it belongs to.
/// </summary>
public class SpeedToggle : TwoImageToggle {
    // speed points to scale
    public int speed;
}
