/*
 * A UI layer: each layer keeps its own stack of frames, so a frame shown on one layer does not
 * hide the frames of another (messages and splashes over the screen frames).
 */

public class UILayerInfo : Asset
{
}
