/*
 * Stores a display color and a size value; the class itself defines no behaviour.
 */
using UnityEngine;
public class drawPoints : MonoBehaviour
{
    public Color showColor = Color.blue;
    public float Range = 0.1f;
}
