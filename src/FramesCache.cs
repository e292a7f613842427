/*
 * Holds an animation name map and an animation list handed over together at construction.
 */
using System.Collections;

public class FramesCache
{
    public Hashtable animNameMap;
    public ArrayList anims;
    
    public FramesCache(Hashtable pAnimNameMap, ArrayList pAnims)
    {
        animNameMap = pAnimNameMap;
        anims = pAnims;
    }
}
