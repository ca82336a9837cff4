/*
 * The server's per-country settings (the "countrySettings" command). The game reads no key of it
 * yet, so the whole hash is kept as it came and shown by ToString.
 */
using System;
using UnityEngine;
using Vellatix;

public class CountrySettings : ICodingJsonHash, IDecodingJsonHash
{
	private Hash _settings = new Hash();

	public void Decode(Hash hash)
	{
		_settings = hash;
	}

	public void Encode(Hash hash)
	{
		hash.Set("settings", _settings);
	}

	public override string ToString()
	{
		return _settings.ToString();
	}
}
