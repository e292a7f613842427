/*
 * Picks one random color in Awake and reapplies that same color to the material whenever state or
 * view changes.
 */
using UnityEngine;


public class RandomDiffuse : MonoBehaviour
{

	public Color[] colors;
    private int colorId;

	void Awake ()
	{
        // Integer Random.Range excludes the upper bound, so 3 colors give an index from 0 to 2.
        colorId = Random.Range(0, colors.Length);
        UpdateDiffuse();
	}

	void OnStateChange ()
	{
		UpdateDiffuse ();
	}

	void OnViewChange ()
	{
		UpdateDiffuse ();
	}

	void UpdateDiffuse ()
	{		
		if (this.colors.Length == 0 || !GetComponent<Renderer>())
			return;

        GetComponent<Renderer>().material.color = colors[colorId];      
	}
}
