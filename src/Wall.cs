/*
 * Holds a wall's terrain numbers, myTerr and nextTo, defaulting to 0 and -1, with no behaviour of
 * its own.
 */
using UnityEngine;

public class Wall : MonoBehaviour 
{
    public int myTerr=0;
    public int nextTo = -1;
}
