/*
 * Plays the camera's dialog trigger the first time an object with a Controller enters this
 * trigger. It then moves that object toward posPlayer for four seconds with its inCine flag set,
 * switching its walk animation on and off as it goes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PNJInterract : MonoBehaviour
{
    public Animator animCam;
    public GameObject bubble;
    public Vector3 posPlayer;
    bool dialogPlay;
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Controller>() && !dialogPlay)
        {
            animCam.SetTrigger("dialog");
            dialogPlay = true;
            StartCoroutine(moveTo(other.gameObject));
        }
    }
    IEnumerator moveTo(GameObject obj)
    {
        float t = 0;
        Animator anim =  obj.GetComponentInChildren<Animator>();
        obj.GetComponent<Controller>().inCine = true;
        while (t < 4)
        {
            t += Time.deltaTime;
            Vector3 move = Vector3.MoveTowards(obj.transform.position, posPlayer, Time.deltaTime * 2.5f);
            // Walking shows only while this frame's step is longer than 0.01 units, so it switches
            // off once the object reaches posPlayer.
            anim.SetBool("isWalking", (move - obj.transform.position).magnitude > 0.01f);
            obj.transform.position = move;
            yield return new WaitForEndOfFrame();
        }
        obj.GetComponent<Controller>().inCine = false;
    }
}
