/*
 * A type that writes itself into a Hash and reads itself back from it.
 */
namespace Vellatix
{
	public interface ICodingJsonHash
	{
		void Encode(Hash hash);
		void Decode(Hash hash);
	}
}
