/*
 * Relays this child's trigger enter and exit to the parent as OnChildTriggerZone messages, so the
 * parent can tell this area from another trigger child.
 */
using UnityEngine;

public class ChildTriggerZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        transform.parent.SendMessage("OnChildTriggerZoneEnter", other);
    }

    private void OnTriggerExit(Collider other)
    {
        transform.parent.SendMessage("OnChildTriggerZoneExit", other);
    }
}
