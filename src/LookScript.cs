/*
 * Turns this object toward the player's movement-stick direction and keeps it 0.554 units below
 * its parent.
 */
using UnityEngine;
using Rewired;

public class LookScript : MonoBehaviour
{
    private Player player;
    public int playerId;
    private Vector3 lastRot;
    void Awake()
    {
        // Get the Rewired Player object for this player.
        player = ReInput.players.GetPlayer(playerId);
    }
    private void rotation()
    {
        if (Mathf.Abs(player.GetAxis("Move Horizontal")) > 0.001f || Mathf.Abs(player.GetAxis("Move Vertical")) > 0.001f)
        {
            // The angle is negated to match Unity's clockwise yaw, and 90 is added below. Stick
            // right gives yaw 90, facing +x, and stick up gives -90 + 90 = 0, facing +z. A
            // near-zero stick keeps the last value.
            lastRot = new Vector3(0, Mathf.Atan2(player.GetAxis("Move Vertical"), player.GetAxis("Move Horizontal")) * -180 / Mathf.PI, 0);

        }
        transform.eulerAngles = new Vector3(lastRot.x, lastRot.y + 90, lastRot.z);
        transform.position = new Vector3(transform.parent.transform.position.x, transform.parent.transform.position.y - 0.554f, transform.parent.transform.position.z);
    }
    void Update()
    {
        rotation();
    }
}
