/*
 * Each frame, pins this trigger 0.352 units below its parent, and tells myChar it is grounded
 * while it touches a collider tagged "Ground".
 */
using UnityEngine;

public class GroundDetection : MonoBehaviour
{
    public MyCharacter myChar;
    private void Update()
    {
        transform.position = new Vector3(transform.parent.transform.position.x, transform.parent.transform.position.y - 0.352f, transform.parent.transform.position.z);
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Ground")
        {
            myChar.groundCheck(true);
        }
    }
}
