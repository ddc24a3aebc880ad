/*
 * Adds its Cutable to Cut.cutList on Start, and when fadeText is called fades the text from 0.9
 * alpha white to fully transparent over about 0.9 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Title : MonoBehaviour {

    public TextMesh mesh;

    void Start () {

        Cut.cutList.Add(GetComponent<Cutable>());
    }

    public void fadeText()
    {
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        float t = 0;
        while(t < 0.9)
        {
            t += Time.deltaTime;
            mesh.color = new Color(1, 1, 1, 0.9f - t);
            yield return new WaitForEndOfFrame();
        }
        mesh.color = new Color(1, 1, 1, 0);
    }
}
