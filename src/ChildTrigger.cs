/*
 * Relays this child collider's trigger enter and exit, with the other collider, to the parent as
 * OnChildTriggerEnter and OnChildTriggerExit messages, logging each.
 */
using UnityEngine;

public class ChildTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Child Trigger Enter");
        transform.parent.SendMessage("OnChildTriggerEnter", other);
    }

    private void OnTriggerExit(Collider other)
    {
        Debug.Log("Child Trigger Exit");
        transform.parent.SendMessage("OnChildTriggerExit", other);
    }
}
