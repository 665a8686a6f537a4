/*
 * Holds one public integer, userInteger, and has no behaviour.
 */
using UnityEngine;

public class HandleTarget : MonoBehaviour
{
    public int userInteger;
}
