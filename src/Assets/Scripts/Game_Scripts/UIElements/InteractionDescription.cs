//The words shown beside an interaction button, in the subtitle language
public static class InteractionDescription
{
	//INTERACT first: it is what an EventPlay shows unless its Inspector says otherwise
	public enum DescriptionTypes
	{
		INTERACT,
		SAVE_ESPEN,
		ACCEPT
	}

	//The ENG texts are this build's Chinese ones, as in TextLanguageSupport
	private static string[] descriptionsENG = {
		"互动",
		"拯救埃斯彭",
		"接受"
	};

	private static string[] descriptionsNOR = {
		"interaksjon",
		"redd Espen",
		"aksepter"
	};

	private static string[] descriptionsRUS = {
		"Действие",
		"Спасти Эспена",
		"Смириться"
	};

	private static string[] descriptionsFRA = {
		"interagir",
		"sauver Espen",
		"accepter"
	};

	private static string[] descriptionsDEU = {
		"Interagieren",
		"Espen retten",
		"Akzeptieren"
	};

	private static string[] descriptionsESP = {
		"Interactuar",
		"Salvar a Espen",
		"Aceptar"
	};

	private static string[] descriptionsITA = {
		"interazione",
		"salva Espen",
		"accetta"
	};

	public static string GetDescription(DescriptionTypes type)
	{
		switch(GameSettings.Instance.SubtitleLanguage)
		{
			case GameSettings.subtitleType.ENG:
				return descriptionsENG[(int)type];
			case GameSettings.subtitleType.NOR:
				return descriptionsNOR[(int)type];
			case GameSettings.subtitleType.RUS:
				return descriptionsRUS[(int)type];
			case GameSettings.subtitleType.FRA:
				return descriptionsFRA[(int)type];
			case GameSettings.subtitleType.DEU:
				return descriptionsDEU[(int)type];
			case GameSettings.subtitleType.ESP:
				return descriptionsESP[(int)type];
			case GameSettings.subtitleType.ITA:
				return descriptionsITA[(int)type];
		}
		return string.Empty;
	}
}
