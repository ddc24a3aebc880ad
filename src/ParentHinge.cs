/*
 * Records the object whose hinge joints attach here, so that a cut can move those joints to the
 * new piece.
 */
using UnityEngine;

public class ParentHinge : MonoBehaviour
{
    public GameObject hingeParent;
}
