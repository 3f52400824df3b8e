/*
 * Collects root boxes that enter this object's trigger and, every three seconds, forces each
 * collected box whose collider is still enabled to root, plays one sound, and empties the list.
 * The trigger callbacks only add and remove entries, without duplicates. The Start coroutine is
 * the only code that acts on them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Eagle : MonoBehaviour
{
    public Transform modelTrans;

    private List<RootBox> rootBoxList = new List<RootBox>();

    private void Awake()
    {
        if (modelTrans == null)
        {
            modelTrans = transform.Find("Model");
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        RootBox box = other.transform.GetComponent<RootBox>();
        if(box != null && !rootBoxList.Contains(box))
        {
            rootBoxList.Add(box);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        RootBox box = other.transform.GetComponent<RootBox>();
        if (box != null && rootBoxList.Contains(box))
        {
            rootBoxList.Remove(box);
        }
    }
    
    private IEnumerator Start()
    {
        float checkTerm = 3.0f;
        WaitForSeconds wait = new WaitForSeconds(checkTerm);
        while (true)
        {
            if(rootBoxList.Count > 0)
            {
                foreach(RootBox box in rootBoxList)
                {
                    if(box != null && box.collider.enabled)
                    {
                        box.ForceRoot();
                    }
                }

                AudioManager.Instance.PlaySFX("item_root");
                // Clearing the list means a box still inside the trigger is not collected again
                // until it exits and enters again, because OnTriggerEnter fires only on entry.
                rootBoxList.Clear();
            }

            yield return wait;
            // This resumes right after a physics step, so trigger events from that step are
            // already in the list at the next check.
            yield return new WaitForFixedUpdate();
        }

        
    }

 


}
