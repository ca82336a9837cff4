/*
 * Base for share targets; CanShare defaults to true, and subclasses implement Share.
 */
using Vellatix;

public abstract class SharingBase : UnityEngine.MonoBehaviour
{
    public virtual bool CanShare(Hash hash)
    {
        return true;
    }

    public abstract void Share(Hash hash);
}
