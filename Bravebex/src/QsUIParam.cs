/*
 * Holds an int, a float and a string set per UI object.
 */
using UnityEngine;

public class QsUIParam : MonoBehaviour
{
    public int      IntParam;
    public float    FloatParam;
    public string   StringParam;
}
