/*
 * Component that only exposes a BattlerAnimationType value for editing on a Unity object.
 */
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public class BattlerDebug : MonoBehaviour
    {
        public BattlerAnimationType Animation;
    }
}
