/*
 * Lets the player drag with the left mouse button to draw a slash line on screen. On release, it
 * cuts every cuttable object inside this object's trigger volume along the plane through the
 * camera and the two drag ends. The shared cutList is filled and emptied by trigger events and by
 * Cutable.OnDisable, and Update copies it before cutting. New pieces get a Cutable so they can be
 * cut again, while a cut object carrying a Title starts the title animation and is dropped from
 * the list. Each frame also sets the depth-of-field focus to the distance to lookAt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

public class Cut : MonoBehaviour
{
    public AudioMixerSnapshot snapGame;
    public AudioSource cutting;
    public AudioSource finalCut;
    public Animator animCam;
    public PostProcessProfile profile;
    DepthOfField depth;
    public Transform lookAt;
    public static List<Cutable> cutList;
    public Material testMat;
    public Image cutImg;
    public Vector3 pos;
    bool isCut;

    /// <summary>
    /// Creates a new shared list each time an instance is constructed, replacing any earlier one.
    /// </summary>
    Cut()
    {
        cutList = new List<Cutable>();
    }

    void Start()
    {
        // Start must run before Update reads depth; TryGetSettings leaves it null if the profile
        // has no DepthOfField.
        profile.TryGetSettings<DepthOfField>(out depth);
        snapGame.TransitionTo(5);
    }

    // Update is called once per frame
    void Update()
    {
        depth.focusDistance.Override(Vector3.Distance(transform.position, lookAt.position));
        if (Input.GetMouseButton(0))
        {
            if (!cutting.isPlaying)
            {
                cutting.Play();
            }

            if (!isCut)
            {
                pos = Input.mousePosition;
                cutImg.rectTransform.position = pos;
                cutImg.rectTransform.sizeDelta = new Vector3(5, 0);
                cutImg.rectTransform.eulerAngles = new Vector3(0, 0, 0);
                isCut = true;
            }
            else
            {
                Vector3 line = Input.mousePosition - pos;
                cutImg.rectTransform.position = pos;
                cutImg.rectTransform.sizeDelta = new Vector3(5, line.magnitude);

                // Atan2 measures from screen +x and the image's length runs along its local y, so
                // 90 is subtracted; a straight upward drag gives 0 degrees.
                cutImg.rectTransform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(line.y, line.x) * Mathf.Rad2Deg - 90f);
            }
        }
        else
        {
            if (cutting.isPlaying)
            {
                cutting.Stop();
            }

            if (isCut)
            {
                // A squared pixel distance above 5 counts as a cut, so a release 2 pixels from the
                // start (4) does nothing.
                if ((pos - Input.mousePosition).sqrMagnitude > 5f)
                {
                    finalCut.Play();
                    Ray r = GetComponent<Camera>().ViewportPointToRay(new Vector3(pos.x / Screen.width, pos.y / Screen.height, 0));
                    Ray r2 = GetComponent<Camera>().ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0));
                    List<GameObject> temp = new List<GameObject>();

                    List<Cutable> rCutList = new List<Cutable>(cutList);
                    Cutable titleObj = null;
                    foreach (Cutable i in rCutList)
                    {
                        // Both rays start at the camera, so the cross product of their directions
                        // is the normal of the plane through the camera and the drawn line.
                        GameObject[] newObj = MeshCut.Cut(i.gameObject, transform.position, Vector3.Cross(r.direction, r2.direction), testMat);
                        if(i.GetComponent<Title>() && newObj.Length > 0)
                        {
                            animCam.SetTrigger("titleCut");
                            i.GetComponent<Title>().fadeText();
                            titleObj = i;
                        }
                        else
                        {
                            temp.AddRange(newObj);
                        }
                    }
                    if (titleObj)
                    {
                        cutList.Remove(titleObj);
                    }
                    
                    foreach (GameObject i in temp)
                    {
                        if (i)
                        {
                            if (!i.GetComponent<Cutable>())
                            {
                                i.AddComponent<Cutable>();
                            }
                        }
                    }
                    cutImg.rectTransform.position = new Vector3(-100, -100);
                    cutImg.rectTransform.sizeDelta = new Vector3(0, 0);
                    cutImg.rectTransform.eulerAngles = new Vector3(0, 0, 0);
                }
            }

            isCut = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Cutable temp = other.GetComponent<Cutable>();
        if (temp)
        {
            cutList.Add(temp);
        }
    }
    void OnTriggerExit(Collider other)
    {
        Cutable temp = other.GetComponent<Cutable>();
        if (temp)
        {
            cutList.Remove(temp);
        }
    }
}
