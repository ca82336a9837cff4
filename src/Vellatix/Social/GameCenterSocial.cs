/*
 * Adds nothing to SocialBase, so all of its behaviour comes from the base class.
 */
using UnityEngine;

namespace Vellatix.Social
{
    public class GameCenterSocial : SocialBase
    {
    }
}
