/// <summary>
/// Группа квестов
/// </summary>
public class QuestGroupInfo : Asset 
{
	/// <summary>
	/// Квесты из группы
	/// </summary>
	public QuestInfo[] quests;

	/// <summary>
	/// Синхронизация группы с сюжетом.
	/// </summary>
	public bool sync;

	/// <summary>
	/// Основная группа.
	/// Если true, то группа будет участвовать в авто выборе сюжета для показа в интерфейсе.
	/// </summary>
	public bool activeGroup;

	/// <summary>
	/// Пропустить процесс постройки порта.
	/// </summary>
	public bool noCells;
}
