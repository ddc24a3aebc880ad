/*
 * Marks an object as cuttable; when disabled, it removes itself from the shared list of cut
 * candidates.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cutable : MonoBehaviour
{
    public Cutable()
    {

    }

    public void OnDisable()
    {
        Cut.cutList.Remove(this);
    }
}
