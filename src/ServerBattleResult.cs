/*
 * A battle result from the server: the updated profile plus money and special resource, stored
 * under 'serverProfile', 'money' and 'specRes'. Missing amounts decode as zero.
 */
using Vellatix;

public class ServerBattleResult: ICodingJsonHash, IDecodingJsonHash {
	public ServerProfile		serverProfile;	// user profile
	public int					money;			// money - for visual effect and logging
	public int					specialResource;// specialResource - for visual effect and logging
	
	public void Decode(Hash hash) {
		serverProfile = JsonUtils.CreateInstance<ServerProfile>(hash.GetChild("serverProfile", false));
		money = hash.GetInt32("money", 0);
		specialResource = hash.GetInt32("specRes", 0);		
	}
	
	public void Encode(Hash hash) {
		hash.Set("serverProfile", JsonUtils.ToJsonHash(serverProfile));
		hash.Set("money", money);
		hash.Set("specRes", specialResource);
	}
}
