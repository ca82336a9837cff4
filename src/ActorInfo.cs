/*
 * Supplies an actor's icon texture. When _useProfileLevelForIcon is set, the icon is loaded by
 * name using a number derived from the player profile's level. Otherwise the actor's own icon is
 * loaded through AssetUtils, which has a fallback.
 */
using UnityEngine;

public class ActorInfo : Asset
{
	//Параметр показывающий нужно дать иконку корабля игрока или свою конкретную
	[SerializeField]
	private bool _useProfileLevelForIcon;

	/// <summary>
	/// Получить иконку актёра
	/// </summary>
	/// <returns>Иконка актёра</returns>
	public Texture GetActorIcon()
	{
		//Если нужно взять иконку корабля игрока получаем шаблон для параметра порядкового номера иконки на основании уровня актёра
		if (_useProfileLevelForIcon)
		{
			int templNumIcon = (int)(Mathf.Clamp01(Profile.instance.level * 0.1f) * 5) + 1;
			return Load<Texture>("icon_" + templNumIcon);
		}

		//Иначе получаем иконку корабля
		return AssetUtils.LoadTexIconOrDefault(this);
	}
}
