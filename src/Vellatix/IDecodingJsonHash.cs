/*
 * A type that only reads itself from a Hash; CreateInstance checks this interface first.
 */
namespace Vellatix
{
	public interface IDecodingJsonHash
	{
		void Decode(Hash hash);
	}
}
