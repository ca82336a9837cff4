/*
 * Share target that always reports it cannot share; Share only logs an error. Its description
 * helper fills localized text from hash paths, as the Facebook one does.
 */
using Vellatix;
using UnityEngine;

public class SharingKamcord : SharingBase
{

    public string youtubeTagsKey;
    public string fbTitleKey;
    public string fbCaptionKey;
    public string descriptionKey;
    public string[] descriptionArgs;

    public override bool CanShare(Hash hash)
    {
        return false;
    }

    public override void Share(Hash hash)
    {
        Debug.LogError("Can't share kamcord on this platform");
    }

    protected virtual string GetDescription(Hash data)
    {
        var args = descriptionArgs.Select(p => GetDataValue(data, p)).ToArray();
        return descriptionKey.Localize(args);
    }

    private string GetDataValue(Hash hash, string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return hash.GetString(path, string.Empty);
    }
}
