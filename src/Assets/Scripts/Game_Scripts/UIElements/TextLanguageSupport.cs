/*
 * Fills a UI Text with a fixed menu or tutorial string in the current subtitle language,
 * optionally lower- or uppercased. On enable it subscribes to GameSettings.OnSubtitleChange and
 * sets the text at once. Later language changes call OnLanguageChange again, and disabling
 * unsubscribes. GetDescription turns a TextLabel into a string by using the label's integer value
 * as an index into the per-language array chosen from GameSettings.Instance.SubtitleLanguage.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLanguageSupport : MonoBehaviour 
{
    /// <summary>
    /// Which string to show; its integer value is the index used in every language array.
    /// </summary>
    public TextLabel Label;
    /// <summary>
    /// Case transform applied after lookup.
    /// </summary>
    public StringType Type;

    UnityEngine.UI.Text Text;	
	
	/// <summary>
	/// RequireComponent guarantees a Text on this object, and Awake runs before the first OnEnable,
	/// so the field is set before OnLanguageChange first uses it.
	/// </summary>
	void Awake()
    {
		if(Text == null)
        {
			Text = GetComponent<Text>();
		}
	}

	void OnLanguageChange(GameSettings.subtitleType type)
    {
		// The string comes from GetDescription, which reads the language from
		// GameSettings.Instance, then the chosen case is applied.
		switch(Type)
        {
		case StringType.None:
			Text.text = GetDescription(Label);
			break;
		case StringType.lower:
			// ToLower and ToUpper without arguments use the current culture's casing rules.
			Text.text = GetDescription(Label).ToLower();
			break;
		case StringType.upper:
			Text.text = GetDescription(Label).ToUpper();
			break;
		}
	}

	void OnEnable()
    {
		GameSettings.OnSubtitleChange += OnLanguageChange;
		// Applies the current language immediately, so the text is right even if no change event
		// fires after enabling.
		OnLanguageChange(GameSettings.Instance.SubtitleLanguage);
	}

	void OnDisable()
    {
		// Unsubscribing matters because the event is static and would otherwise keep calling into
		// a disabled or destroyed component.
		GameSettings.OnSubtitleChange -= OnLanguageChange;
	}

	/// <summary>
	/// Position i holds the text for the TextLabel member with value i, so adding, removing or
	/// reordering a label means changing every language array at the same position. Used when
	/// SubtitleLanguage is ENG.
	/// </summary>
	private static string[] descriptionsENG = { 
        "继续游戏",
		"收藏",
        "章节选择",
		"设置",
		"退出游戏",
		"星火本地化",
		
		"继续游戏",
		"控制",
		"档案",
		"道具",

		"通用设置",
		"图形",
		"音量",
		"灵敏度",
		"反转X轴",
		"反转Y轴",
		"字幕",
		"语言",
		"字幕",
		"质量",
			
		"低",	
		"中",
		"高",	
		"最佳",
		"分辨率",
		"亮度",
		"窗口模式",
		"控制器",
		"键盘",
		
		"菜单",
		"Sneak",
		"互动",
		"跑",
		"移动",
		"Camera",
		
		"ClickFlashlight",
		
		"调查",
		"后退",
		"放大",
		"缩小",
		"平移",
		"挪威西部",

		"按住LEFT TRIGGER潜行",
		"按住RIGHT TRIGGER跑动",
		"按X摇动火把",
		"按下RIGHT STICK使用手电筒",
		
		"按住WASD移动",
		"按住CTRL潜行",
		"按住SHIFT跑动",
		"按E摇动火把",
		"按LMB使用手电筒",
		"使用LEFT STICK移动"
        };

	
	/// <summary>
	/// Same positional layout as the other arrays; used for NOR.
	/// </summary>
	private static string[] descriptionsNOR = { 
        "fortsett",
		"samling",
		"kapitler",
		"instillinger",
		"avslutt",
		"rulletekst",
		"fortsett",
        "kontroller",
		"arkiv",
		"objekter",
		
		"generelt",
		"grafikk",
		"volum",
		"sensitivitet",
		"omvendt x-akse",
		"omvendt y-akse",
		"undertekst",
		"tale",
		"tekst",
		"kvalitet",
			
		"lav",
		"中",
		"høy",	
		"最佳",
		"oppløsning",
		"lysstyrke",
		"vindusmodus",
		"kontroll",
		"tastatur",
		
		"MENY",
		"snike",
		"interaksjon",
		"løpe",
		"bevegelse",
		"kamera",

		"klikk lommelykt",
		
		"tekst",
		"tilbake",
		"zoom",
		"zoom ut",
		"panorere",
		"Vestlandet",

		"hold VENSTRE TRIGGER for å snike",
		"hold HØYRE TRIGGER for å løpe",
		"trykk X for å veive fakkelen",
		"trykk HØYRE ANALOG for lommelykt",
		
		"trykk WASD for å gå",
		"hold CTRL for å snike",
		"hold SHIFT for å løpe",
		"trykk E for å veive fakkelen",
		"trykk VMT for lommelykt",
		"bruk VENSTRE ANALOG for å gå"
        };

	
	/// <summary>
	/// Same positional layout; used for RUS.
	/// </summary>
	private static string[] descriptionsRUS = { 
        "Продолжить",
		"Коллекция",
		"Главы",
		"Настройки",
		"Выход",
		"Авторы",
		
		"Продолжить",
        "Управление",
		"архив",
		"Предметы",
		
		"Общие",
		"Графика",
		"Громкость",
		"Чувствительность",
		"Инвертировать ось X",
		"Инвертировать ось Y",
		"Субтитры",
		"Язык речи",
		"Язык субтитров",
		"Качество",
			
		"низкое",
		"среднее",
		"высокое",
		"лучшее",
		"Разрешение",
		"Яркость",
		"Оконный режим",
		"Контроллер",
		"Клавиатура",
		
		"МЕНЮ",
		"Красться",
		"Действие",
		"Бег",
		"Движение",
		"Камера",
		
		"Включить фонарик",
		
		"Описание",
		"Назад",
		"Приблизить",
		"Отдалить",
		"панорамирование",
		"Западная Норвегия",

		"удерживайте ЛЕВЫЙ ТРИГГЕР, чтобы красться",
		"удерживайте ПРАВЫЙ ТРИГГЕР, чтобы бежать",
		"нажмите X, чтобы взмахнуть факелом",
		"нажмите ПРАВЫЙ МИНИ-ДЖОЙСТИК, чтобы включить фонарик",
		
		"удерживайте WASD, чтобы идти",
		"удерживайте CTRL, чтобы красться",
		"удерживайте SHIFT, чтобы бежать",
		"нажмите E, чтобы взмахнуть факелом",
		"нажмите левую кнопку мыши, чтобы включить фонарик",
		"используйте ЛЕВЫЙ МИНИ-ДЖОЙСТИК, чтобы идти"
        };

	/// <summary>
	/// Same positional layout; used for FRA.
	/// </summary>
	private static string[] descriptionsFRA = { 
        "continuer",
		"收藏",
		"chapitres",
		"Paramètres",
		"quitter le jeu",
		"Crédits",
		
		"reprendre",
        "Commandes",
		"档案",
		"objets",

		"général",
		"graphismes",
		"volume",
		"Sensibilité",
		"inverser l'axe x",
		"inverser l'axe y",
		"sous-titres",
		"langue parlée",
		"Langue des sous-titres",
		"qualité",
			
		"basse",
		"moyenne",
		"élevée",
		"meilleur",
		"résolution",
		"luminosité",
		"mode fenêtré",
		"manette",
		"Clavier",
		
		"菜单",
		"se faufiler",
		"interagir",
		"courir",
		"se déplacer",
		"Caméra",
		
		"Lampe de poche (clic)",
		
		"texte",
		"retour",
		"Zoom avant",
		"Zoom arrière",
		"se déplacer",
		"Vestlandet",

		"maintenez GÂCHETTE GAUCHE pour se faufiler",
		"maintenez GÂCHETTE DROIT pour courir",
		"appuyez sur X pour agiter le flambeau",
		"appuyez sur STICK DROIT pour la lampe",
		
		"maintenez WASD pour marcher",
		"maintenez CTRL pour se faufiler",
		"maintenez SHIFT pour courir",
		"appuyez sur E pour agiter le flambeau",
		"appuyez sur BGS pour la lampe",
		"utilisez STICK GAUCHE pour marcher"
	};

	/// <summary>
	/// Same positional layout; used for DEU.
	/// </summary>
	private static string[] descriptionsDEU = { 
        "fortfahren",
		"sammlung",
		"kapitel",
		"Einstellungen",
		"Beenden",
		"mitwirkende",
		
		"Fortsetzen",
        "steuerung",
		"Archiv",
		"Gegenstände",

		"allgemein",
		"grafik",
		"lautstärke",
		"Sensitivität",
		"x-achse umkehren",
		"y-achse umkehren",
		"untertitel",
		"Sprachausgabe",
		"Untertitelsprache",
		"qualität",
			
		"niedrig",
		"mittel",
		"hoch",		
		"sehr hoch",
		"auflösung",
		"helligkeit",
		"fenstermodus",
		"控制器",
		"tastatur",
		
		"MENÜ",
		"schleichen",
		"Interagieren",
		"Rennen",
		"bewegung",
		"Kamera",
		
		"Klicken: Taschenlampe",
		
		"texte",
		"zurück",
		"Heranzoomen",
		"Herauszoomen",
		"Bewegen",
		"Vestlandet",

		"halten LINKER SCHALTER zu schleichen",
		"halten sie RECHTER SCHALTER zum laufen",
		"drücken sie X zum schwenken die fackel",
		"drücken sie RECHTER STICK für taschenlampe",
		
		"halten WASD zu gehen",
		"halten CTRL zu schleichen",
		"halten SHIFT zu laufen",
		"drücken sie E zum schwenken die fackel",
		"drücken sie LMT für taschenlampe",
		"benutzen sie LINKER STICK zum gehen"
	};



	/// <summary>
	/// Same positional layout; used for ESP.
	/// </summary>
	private static string[] descriptionsESP = { 
        "continuar",
		"Colecciones",
		"Capítulos",
		"Ajustes",
		"salir",
		"créditos",
		
		"Continuar",
        "controles",
		"archivos",
		"objetos",

		"general",
		"gráficos",
		"volumen",
		"sensibilidad",
		"invertir eje x",
		"invertir eje y",
		"Subtítulos",
		"Idioma hablado",
		"Idioma de subtítulos",
		"calidad",
			
		"baja",
		"media",
		"alta",
		"la mejor",
		"resolución",
		"brillo",
		"modo ventana",
		"Mando",
		"Teclado",
		
		"MENÚ",
		"sigilo",
		"Interactuar",
		"Correr",
		"Moverse",
		"Cámara",
		
		"Haz clic: Linterna",

		"texto",
		"atrás",
		"Acercar",
		"Alejar",
		"Panorámica",
		"Vestlandet",

		"mantener pulsado el GATILLO IZQUIERDO para modo sigiloso",
		"mantener pulsado el GATILLO DERECHO para esprintar",
		"presione X para agitar la antorcha",
		"presione STICK DERECHO para encender/apagar la linterna",
		
		"mantener pulsado WASD para caminar",
		"mantener pulsado CTRL para modo sigiloso",
		"mantener pulsado SHIFT para esprintar",
		"presione E para agitar la antorcha",
		"presione BOTÓN IZQUIERDO del ratón para encender/apagar la linterna",
		"usar STICK IZQUIERDO para caminar"
	};
	
	/// <summary>
	/// Same positional layout; used for ITA.
	/// </summary>
	private static string[] descriptionsITA = { 
        "continua",
		"Raccolta",
		"capitoli",
		"Impostazioni",
		"Esci",
		"Crediti",
		
		"Riprendi",
        "Controlli",
		"archivio",
		"oggetti",

		"generale",
		"Grafica",
		"volume",
		"sensibilità",
		"inverti asse x",
		"inverti asse y",
		"sottotitoli",
		"Lingua Audio",
		"Lingua Sottotitoli",
		"qualità",
			
		"bassa",
		"media",
		"alta",		
		"massima",
		"Risoluzione",
		"luminosità",
		"Modalità finestra",
		"controller",
		"Tastiera",
		
		"菜单",
		"di nascosto",
		"interazione",
		"correre",
		"movimento",
		"guardarsi",
		
		"clicca per torcia",
		
		"Testo",
		"indietro",
		"Zoom vicino",
		"Zoom lontano",
		"panoramica",
		"Vestlandet",

		"tenere GRILLETTO SINOSTRO per di nascosto",
		"tenere GRILLETTO DESTRO per correre",
		"premete X per onda il fuoco",
		"premere LEVETTA DESTRA per la torcia",
		
		"tenere WASD per muoversi",
		"tenere premuto CTRL di nascosto",
		"tenere SHIFT DESTRO per correre",
		"premete E per onda il fuoco",
		"premete TSM per correre",
		"usare LEVETTA SINISTRA per muoversi"
	};



	/// <summary>
	/// Member order is the array index, so new labels must be inserted in the same place in every
	/// description array.
	/// </summary>
	public enum TextLabel
    {
		//Main Menu
		Continue,
		Collection,
		Chapters,
		Settings,
		Quit,
		Credits,
	
		//Collection Menu
		Resume,
		Controls,
		Records,
		Items,
	
		//Settings Menu
		GeneralSettings,
		GraphicsSettings,
		Volume,
        Sensitivity,
        InvertHorizontalAxis, 
        InvertVerticalAxis,
        Subtitles,
        SpokenLanguage,
        SubtitleLanguage,
		QualityDescription,
		
		LowQuality,
		MedQuality,
		HighQuality,
		BestQuality,
		Resolution,
		Brightness,
		WindowedMode,
		Controller,
		Keyboard,
		
		//Info Screen
		Menu,
		Sneak,
		Interact,
		Run,
		Move,
		Camera,
		
		ClickFlashlight,
		
		Text,
		Back,
		Zoom,
		ZoomOut,
		Pan,
		WesternNorway,
		SneakTutorialGamepad,
		RunTutorialGamepad,
		TorchTutorialGamepad,
		FlashlightTutorialGamepad,
		WalkTutorialKeyboard,
		SneakTutorialKeyboard,
		RunTutorialKeyboard,
		TorchTutorialKeyboard,
		FlashlightTutorialKeyboard,
		/// <summary>
		/// Comes after the keyboard tutorial labels, so its text sits after the keyboard tutorial
		/// texts in each array, not next to the other gamepad ones.
		/// </summary>
		WalkTutorialGamepad
	}

	/// <summary>
	/// None leaves the looked-up text as written.
	/// </summary>
	public enum StringType
    {
		None,
		lower,
		upper
	}

	/// <summary>
	/// Picks the array for the current subtitle language and indexes it by the label's integer
	/// value. Example: with ENG, TextLabel.Settings (value 3) returns descriptionsENG[3].
	/// </summary>
	public static string GetDescription(TextLabel tType)
    {
		switch(GameSettings.Instance.SubtitleLanguage)
        {
			case GameSettings.subtitleType.ENG:
            {
                // An array shorter than the enum throws IndexOutOfRangeException here.
                return descriptionsENG[(int)tType];
            }
			case GameSettings.subtitleType.NOR:
            {
                return descriptionsNOR[(int)tType];
            }
			case GameSettings.subtitleType.RUS:
            {
                return descriptionsRUS[(int)tType];
            }
			case GameSettings.subtitleType.FRA:
            {
                return descriptionsFRA[(int)tType];
            }
			case GameSettings.subtitleType.DEU:
            {
                return descriptionsDEU[(int)tType];
            }
			case GameSettings.subtitleType.ESP:
            {
                return descriptionsESP[(int)tType];
            }
			case GameSettings.subtitleType.ITA:
            {
                return descriptionsITA[(int)tType];
            }
		}
		// A language with no case here yields an empty string rather than falling back to another
		// language.
		return string.Empty;
	}
}
