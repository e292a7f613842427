/*
 * Keeps a count as two parts with a random split. Only the sum is exposed, and Add and Dec change
 * just the second part.
 */
using UnityEngine;

public class counter
{
    public counter(int cnt)
    {
        count = cnt; 
    }
    int cnt1 = 0;
    int cnt2 = 0;
    public int count
    {
        set
        {
            cnt1 = Random.Range(0, value);
            cnt2 = value - cnt1;
        }
        get
        {
            return cnt1 + cnt2;
        }
    }
    public void Add(int cnt)
    {
        cnt2 += cnt;
    }
    public void Dec(int cnt)
    {
        cnt2 -= cnt;
    }
}
