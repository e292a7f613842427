/*
 * Maps named animation stages onto frame ranges of a sprite sheet movie clip and plays them by id
 * or by name. Awake and changeSymbolTo both stop the clip and then call ParseAnimations.
 * ParseAnimations either reuses the frame tables cached for the current symbol name or builds them
 * from the SWF's frame labels and caches them. The cache is static, so every Anim with the same
 * symbol name shares one animNameMap and one anims list.
 */
using pumpkin.display;
using System.Collections.Generic;
using UnityEngine;

public class Anim : MonoBehaviour
{
    /// <summary>
    /// Stage names looked up as frame labels; a label named the stage plus "_end" marks that
    /// stage's last frame.
    /// </summary>
    public string[] Stages;
    private SpriteSheetMovieClipBehaviour mc;
    /// <summary>
    /// Keyed only by symbol name, not by swf, and shared by all Anim instances.
    /// </summary>
    private static Dictionary<string, Anim.FramesCache> FramesCacheDict = new Dictionary<string, Anim.FramesCache>();

    private void Awake()
    {
        this.mc = this.GetComponent<SpriteSheetMovieClipBehaviour>();
        this.mc.spriteSheet.stop();
        this.ParseAnimations();
    }

    public void play(int id, bool loop = false)
    {
        this.mc.spriteSheet.playAnim(id);
        this.mc.spriteSheet.loop = loop;
    }

    public void play(string name, bool loop = false)
    {
        this.mc.spriteSheet.playAnim(name);
        this.mc.spriteSheet.loop = loop;
    }

    public void changeSymbolTo(string swf, string symbolName)
    {
        this.mc.swf = swf;
        this.mc.symbolName = symbolName;
        // Awake is called again after swf and symbolName are reassigned, then the clip is stopped
        // and the stages are parsed again.
        this.mc.Awake();
        this.mc.spriteSheet.stop();
        this.ParseAnimations();
    }

    private void ParseAnimations()
    {
        if (Anim.FramesCacheDict.ContainsKey(this.mc.symbolName))
        {
            // The cached collections are assigned by reference, so this sprite sheet uses the same
            // objects as the first one that parsed this symbol.
            this.mc.spriteSheet.animNameMap = Anim.FramesCacheDict[this.mc.symbolName].animNameMap;
            this.mc.spriteSheet.anims = Anim.FramesCacheDict[this.mc.symbolName].anims;
        }
        else
        {
            MovieClip swfMC = new MovieClip(mc.swf, this.mc.symbolName);
            foreach (string Stage in this.Stages)
            {
                int frameLabel = swfMC.getFrameLabel(Stage);
                // A stage with no frame label above zero is skipped and gets no animation entry.
                if (frameLabel > 0)
                {
                    int endLabel;
                    int length;
                    // Example: a label at frame 5 and its "_end" label at 8 give length 4 and
                    // frame IDs 4, 5, 6 and 7, one less than each label frame. With no end label
                    // the stage is one frame.
                    if ((endLabel = swfMC.getFrameLabel(Stage + "_end")) > 0)
                        length = endLabel - frameLabel + 1;
                    else
                        length = 1;
                    // addAnim returns an index into anims; the entry at that index is cast to
                    // AnimInfo and given a fresh frame array.
                    AnimInfo anim;
                    (anim = this.mc.spriteSheet.anims[this.mc.spriteSheet.addAnim(Stage)] as AnimInfo).frameIDs = new int[length];
                    for (int index = 0; index < length; ++index)
                        anim.frameIDs[index] = frameLabel + index - 1;
                }
            }
            // Stores this sprite sheet's own collections, which later instances with the same
            // symbol name then reuse.
            Anim.FramesCacheDict.Add(this.mc.symbolName, new Anim.FramesCache(this.mc.spriteSheet.animNameMap, this.mc.spriteSheet.anims));
        }
    }

    /// <summary>
    /// Pairs the name map and anim list built for one symbol.
    /// </summary>
    private class FramesCache
    {
        public System.Collections.Hashtable animNameMap;
        public System.Collections.ArrayList anims;

        public FramesCache(System.Collections.Hashtable pAnimNameMap, System.Collections.ArrayList pAnims)
        {
            this.animNameMap = pAnimNameMap;
            this.anims = pAnims;
        }
    }
}
