/*
 * Pickup trigger that reacts only to colliders tagged "Player" or "Npc". It restarts one effect
 * object, hides a second object and its own collider for a set time, and sends the collector a
 * message chosen by mType. No receiver is required, so collectors without a handler are left
 * unaffected.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SphereCollider))]
public class PickableController : MonoBehaviour
{
    public enum eType
    {
        kSpeedBoostRing = 0,
        kRepairPickUp = 1,
        kSpeedGaugePickUp = 2
    }

    public eType mType;

    public GameObject mOnCollectActivate;
    public GameObject mOnCollectDeactivate;
    public float mDeActivateForSecs = 5;

    void OnTriggerEnter(Collider other)
    {
        Collected(other);
    }

    private void Collected(Collider other)
    {
        if (!other.CompareTag("Player") && !other.CompareTag("Npc"))
            return;

        if(mOnCollectActivate)
        {
            // Switching the object off before on makes it go through activation again even if it
            // was already active.
            if(mOnCollectActivate.activeSelf)
            {
                mOnCollectActivate.SetActive(false);
            }

            mOnCollectActivate.SetActive(true);
        }

        if (mOnCollectDeactivate)
        {
            StartCoroutine(DeactivateForSecs(mOnCollectDeactivate, mDeActivateForSecs));
        }

        if (mType == eType.kSpeedBoostRing)
            other.SendMessage("SpeedBoostMessage", SendMessageOptions.DontRequireReceiver);
        else if (mType == eType.kRepairPickUp)
            other.SendMessage("RepairMessage", SendMessageOptions.DontRequireReceiver);
        else if (mType == eType.kSpeedGaugePickUp)
            other.SendMessage("SpeedGaugeFillUpMessage", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The collider stays off while the object is hidden, so the pickup can't be collected again
    /// until both come back after the given seconds (5 by default).
    /// </summary>
    private IEnumerator DeactivateForSecs(GameObject go, float seconds)
    {
        GetComponent<Collider>().enabled = false;

        go.SetActive(false);

        yield return new WaitForSeconds(seconds);

        GetComponent<Collider>().enabled = true;
        go.SetActive(true);
    }
} // PickableController
