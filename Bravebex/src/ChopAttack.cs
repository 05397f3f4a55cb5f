/*
 * Plain SimpleAttack with nothing added, usable as its own component type.
 */
using UnityEngine;

public class ChopAttack : SimpleAttack {
}
