/*
 * Converts leaderboard JSON into records that pair two users with a score, and back again. Users
 * are stored as parallel ids and names arrays, so Encode writes the same keys Decode reads.
 */
using Vellatix;

public class OnlineLeaderboardUser : ICodingJsonHash, IDecodingJsonHash
{
	public string id;
	public string userName;

	public void Decode(Hash hash)
	{
		this.id = hash.GetString("id", string.Empty);
		this.userName = hash.GetString("userName", string.Empty);
	}

	public void Encode(Hash hash)
	{
		hash.Set("id", this.id);
		hash.Set("userName", this.userName);
	}
}

public class OnlineLeaderboardRecord : ICodingJsonHash, IDecodingJsonHash
{
	public OnlineLeaderboardUser user1, user2;
	public int scores;
	public int index;

	public void Decode(Hash hash)
	{
		// Both arrays need at least two entries: element 0 fills user1 and element 1 fills user2.
		var names = hash.GetEnumerable<string>("names").ToArray();
		var ids = hash.GetEnumerable<string>("ids").ToArray();

		this.user1 = new OnlineLeaderboardUser
		{
			id = ids[0],
			userName = names[0]
		};

		this.user2 = new OnlineLeaderboardUser
		{
			id = ids[1],
			userName = names[1]
		};

		this.scores = hash.GetInt32("scores", 0);
		// index is -1 when the key is absent.
		this.index = hash.GetInt32("index", -1);
	}

	public void Encode(Hash hash)
	{
		hash.Set("names", new string[2] 
		{
			this.user1.userName,
			this.user2.userName
		});
		hash.Set("ids", new string[2] 
		{
			this.user1.id,
			this.user2.id
		});
		hash.Set("scores", this.scores);
		hash.Set("index", this.index);
	}

}
