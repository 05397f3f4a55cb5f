/*
 * Marker buff: its presence alone sets BuffPool's Invincible flag for the frame.
 */
using UnityEngine;

public class InvincibleBuff : BaseBuff
{
}
