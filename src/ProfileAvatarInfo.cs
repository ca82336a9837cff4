/// <summary>
/// Avatar asset type with no members, picked by the profile's userAvatar.
/// </summary>
public class ProfileAvatarInfo : Asset {

}
