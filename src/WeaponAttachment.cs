using UnityEngine;
using View.VisualEffects;
using Adapter.Characters;
using Core;
/// <summary>
/// Record left hand or right hand. From this attachment the weapons should start.
/// </summary>
public class WeaponAttachment: MonoBehaviour
{
    /// <summary>
    /// Names which hand the weapons start from.
    /// </summary>
    public string _handName = "right";
}
