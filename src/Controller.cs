/*
 * Turns the object to face away from the camera on the horizontal plane, walks it at 2.5 units per
 * second from the input axes and jumps with an upward impulse, driving the animator from the same
 * state. While inCine is true, walking and jumping stop, but turning and landing still update.
 */
using UnityEngine;

public class Controller : MonoBehaviour
{
    public Animator anim;
    public Camera cam;
    private bool jump;
    public bool inCine;
    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.Euler(0, Quaternion.LookRotation(transform.position - cam.transform.position).eulerAngles.y, 0);

        if (!inCine)
        {
            Vector3 move = transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical");
            transform.localScale = new Vector3(1 * Mathf.Sign(Input.GetAxis("Horizontal")), 1, 1);

            if (move.sqrMagnitude > 0.01f)
            {
                transform.position += move * Time.deltaTime * 2.5f;
                anim.SetBool("isWalking", true);
            }
            else
            {
                anim.SetBool("isWalking", false);
            }
        }
        
        // Landing clears jump only while falling, when a 0.3-unit downward ray cast from 0.3 above
        // the pivot hits something.
        if(GetComponent<Rigidbody>().velocity.y < 0 && Physics.Raycast(transform.position + new Vector3(0, 0.3f, 0), -Vector3.up, 0.3f))
        {
            jump = false;
        }
        
        if (Input.GetButtonDown("Jump") && !jump && !inCine)
        {
            jump = true;
            GetComponent<Rigidbody>().AddForce(0, 4, 0, ForceMode.Impulse);
            anim.SetTrigger("jump");
        }
        
        anim.SetBool("isGrounded", !jump);
    }
}
