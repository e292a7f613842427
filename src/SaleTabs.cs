/*
 * Holds tab objects set in the inspector and has no behaviour of its own.
 */
using UnityEngine;


public class SaleTabs : MonoBehaviour 
{
    public GameObject[] Tabs;
}
