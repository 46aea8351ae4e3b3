/*
 * Builds a chapter-select menu panel. Each chapter's checkpoints become instantiated buttons under
 * one shared Content object, and only the current chapter's buttons are active at a time. Awake
 * picks a localized chapter table from the subtitle setting and creates every button once.
 * OnEnable picks the table again, resets to the first chapter, and rewrites each button's name and
 * icon depending on whether the save file's Progression has reached that checkpoint's Id.
 * Left/right menu input in Update moves between chapters through NextChapter and PreviousChapter,
 * which both end in SelectChapterMenu. Pointer and submit listeners attached in SetupButton select
 * a checkpoint, scroll to it or load it, and loading happens only if the checkpoint is unlocked
 * when the event fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#pragma warning disable
/// <summary>
/// Derives from BasePanel. The base Update still runs first each frame, and this class sets the
/// base's FirstSelectedObject. The nested holder classes and the localized tables at the end of the
/// class are the panel's only source of chapter and checkpoint data.
/// </summary>
public class ChapterPanel : BasePanel
{
    /// <summary>
    /// One checkpoint entry. Id is both the unlock threshold compared against the save's
    /// Progression and the value passed to SceneHandler.LoadCheckPoint. The gameobject and
    /// buttonGUIHelper fields are filled in by SetupButton, so they are set only on the holders of
    /// the table that was active when Awake ran.
    /// </summary>
    public class CheckpointHolder
    {
        /// <summary>
        /// Ids ascend through each table in display order, so a single Progression value unlocks a
        /// leading run of checkpoints. They are grouped in tens but are not contiguous; for
        /// example, 22 is followed by 30.
        /// </summary>
        public int Id = 0;
        /// <summary>
        /// Written to the button's Name text when the checkpoint is unlocked; locked entries show
        /// "???" instead.
        /// </summary>
        public string Name = string.Empty;
        public Sprite Img;
        /// <summary>
        /// The instance cloned from CheckpointPrefab for this entry, assigned in SetupButton's
        /// chained assignment.
        /// </summary>
        public GameObject gameobject;
        /// <summary>
        /// The CheckpointButton component on that instance, giving access to its Button,
        /// EventTrigger, Name, StageName and Icon.
        /// </summary>
        public CheckpointButton buttonGUIHelper;
    }

    /// <summary>
    /// A named group of checkpoints. Its position in a table is the chapter index used by
    /// menuindex, checkpointHelpers and SelectChapterMenu.
    /// </summary>
    public class ChapterHolder
    {
        /// <summary>
        /// Shown in textfield whenever this chapter becomes the selected one.
        /// </summary>
        public string Name = string.Empty;
        /// <summary>
        /// List order decides the button order, the index passed to ContentHelper.SetSelectedItem,
        /// and the position in the flat ChapterIcons sequence.
        /// </summary>
        public List<CheckpointHolder> Checkpoints;
    }

    /// <summary>
    /// Label that displays the current chapter's Name, rewritten on every chapter switch.
    /// </summary>
    public Text textfield;
    /// <summary>
    /// Indexed as one flat sequence over all checkpoints of all chapters in table order, not per
    /// chapter. With the current tables (2+3+14+4+4+4 checkpoints), it needs at least 31 entries
    /// for OnEnable to stay in range.
    /// </summary>
    public Sprite[] ChapterIcons;
    /// <summary>
    /// Icon assigned to every checkpoint whose Id is above the saved Progression.
    /// </summary>
    public Sprite BlankSprite;

    /// <summary>
    /// Single parent for every checkpoint button of every chapter. Switching chapters works by
    /// toggling which children are active, not by rebuilding them.
    /// </summary>
    public GameObject Content;
    /// <summary>
    /// Template cloned once per checkpoint during Awake; its CheckpointButton must expose an
    /// EventTrigger for the listeners added in SetupButton.
    /// </summary>
    public CheckpointButton CheckpointPrefab;
    /// <summary>
    /// Receives the within-chapter index of whichever checkpoint button raises its Select trigger.
    /// </summary>
    public ScrollRectHelper ContentHelper;
    /// <summary>
    /// Index of the chapter currently shown. NextChapter and PreviousChapter wrap it so it stays
    /// within 0 to chapters.Length-1, and each OnEnable resets it to 0.
    /// </summary>
    int menuindex = 0;
    /// <summary>
    /// Button components indexed as [chapter][checkpoint], built in Awake from the table active at
    /// that time and reused afterwards. Every localized table must therefore have the same chapter
    /// count and the same checkpoint count per chapter; otherwise OnEnable and SelectChapterMenu
    /// will index past the end of a list.
    /// </summary>
    List<List<CheckpointButton>> checkpointHelpers = new List<List<CheckpointButton>>();
    
    /// <summary>
    /// Backing cache for the eventSystem property; it starts null.
    /// </summary>
    private EventSystem _es;
    /// <summary>
    /// Looks up the scene's EventSystem on first access and returns the cached instance afterwards.
    /// If none exists, the lookup yields null and is repeated on the next access.
    /// </summary>
    private EventSystem eventSystem
    {
        get
        {
            if (this._es == null)
            {
                this._es = FindObjectOfType<EventSystem>();
            }
            return this._es;
        }
    }

    /// <summary>
    /// Unity runs Awake once, before the first OnEnable, so the button lists exist by the time
    /// OnEnable indexes them.
    /// </summary>
    private void Awake()
    {
        // Must come before the loop, because chapters stays null until a language table is chosen.
        OnSubLanguageChange(GameSettings.Instance.SubtitleLanguage);



        // Creates one list per chapter and one button per checkpoint. The index i restarts at 0
        // for each chapter, so it is the button's position inside its own chapter, not across the
        // whole table.
        for (int x = 0; x < chapters.Length; x++)
        {
            var chapter = chapters[x];
            this.checkpointHelpers.Add(new List<CheckpointButton>());

            for (int i = 0; i < chapter.Checkpoints.Count; i++)
            {
                this.checkpointHelpers[x].Add(SetupButton(Content.transform, i, chapter.Checkpoints[i]));
            }
        }
        
        
    }

    /// <summary>
    /// Runs each time the panel is shown. It refreshes the language and the locked or unlocked
    /// state of every button from the current settings and save file.
    /// </summary>
    private void OnEnable()
    {
        // Picks the table again, so a subtitle language changed since Awake is reflected in the
        // names written below. Buttons are only relabeled here, not recreated.
        OnSubLanguageChange(GameSettings.Instance.SubtitleLanguage);
        SaveManager.SaveFile save = SaveManager.ReadSaveFile();

        // The panel always reopens on chapter 0 rather than on the last chapter viewed.
        menuindex = 0;
        // Hands BasePanel the first button of chapter 0 as its initial selection target.
        FirstSelectedObject = this.checkpointHelpers[0][0].Button.gameObject;
        // Activates only chapter 0's buttons and selects its first button before the labels are
        // refreshed below.
        SelectChapterMenu(menuindex);
        
        // Counts across chapters without resetting, so it equals the checkpoint's position in the
        // flat list. For example, the first checkpoint of chapter 1 (Id 10) gets ChapterIcons[2],
        // after the two checkpoints of chapter 0.
        int iconIndex = 0;
        for (int o = 0; o < chapters.Length; o++)
        {
            for (int i = 0; i < chapters[o].Checkpoints.Count; i++)
            {
                CheckpointHolder cp = chapters[o].Checkpoints[i];
                CheckpointButton ch = this.checkpointHelpers[o][i];
                ch.Name.text = cp.Name;
                // Unlock rule: a checkpoint is open when Progression is at least its Id. With
                // Progression 21, Ids 0, 1, 10, 11, 12, 20 and 21 show their names and icons, and
                // Id 22 onward show "???" and BlankSprite.
                if (SaveManager.ReadSaveFile().Progression >= cp.Id)
                {
                    ch.Name.text = cp.Name;
                    ch.StageName.text = string.Empty;
                    // An unlocked checkpoint takes the icon at its flat position.
                    ch.Icon.sprite = ChapterIcons[iconIndex];
                }
                else
                {
                    // A locked checkpoint hides its real name behind a fixed placeholder and shows
                    // no stage name.
                    ch.Name.text = "???";
                    ch.StageName.text = string.Empty;
                    ch.Icon.sprite = BlankSprite;
                }
    
                // Also advanced for locked entries, which keeps every later icon aligned with its
                // flat position.
                iconIndex++;
            }
        }
    }
    
    /// <summary>
    /// Points chapters at the table for the given subtitle language. It only reassigns the
    /// reference, so buttons already built keep the holders they captured in Awake.
    /// </summary>
    void OnSubLanguageChange(GameSettings.subtitleType language)
    {
        switch (language)
        {
            case GameSettings.subtitleType.ENG:
                chapters = chaptersENG;
                break;

            case GameSettings.subtitleType.NOR:
                chapters = chaptersNOR;
                break;
            case GameSettings.subtitleType.ESP:
                chapters =  chaptersESP;
                break;
            case GameSettings.subtitleType.DEU:
                chapters = chaptersDEU;
                break;
            case GameSettings.subtitleType.ITA:
                chapters =  chaptersITA;
                break;
            case GameSettings.subtitleType.RUS:
                chapters = chaptersRUS;
                break;
            case GameSettings.subtitleType.FRA:
                chapters =  chaptersFRA;
                break;
            // Any enum value not listed above falls back to the ENG table, so chapters is never
            // left null after this call.
            default: chapters = chaptersENG; break;
        }
    }
    
    /// <summary>
    /// Per-frame input handling for switching chapters.
    /// </summary>
    protected override void Update()
    {
        // The base panel's own per-frame handling runs before chapter switching.
        base.Update();

        // Acts once per press, not every frame while the button is held.
        if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_LEFT_RIGHT))
        {
            // A negative value goes back one chapter; any other value, zero included, goes
            // forward.
            if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT) < 0)
            {
                PreviousChapter();
            }
            else
            {
                NextChapter();
            }
        }
    }

    /// <summary>
    /// Public, so it can be called from outside as well as from Update.
    /// </summary>
    public void NextChapter()
    {

        // Wraps from the last chapter to the first: with six chapters, index 5 becomes (5+1)%6 =
        // 0.
        menuindex = (menuindex + 1) % chapters.Length;

        SelectChapterMenu(menuindex);
    }
    /// <summary>
    /// Public counterpart of NextChapter that steps backwards.
    /// </summary>
    public void PreviousChapter()
    {
        // Wraps from the first chapter to the last: index 0 becomes chapters.Length-1, which is 5
        // with six chapters. Any other index steps down by one.
        menuindex = (menuindex -1 < 0) ? chapters.Length -1 : menuindex-1;

        SelectChapterMenu(menuindex);
    }

    /// <summary>
    /// Clones the prefab for one checkpoint, attaches four EventTrigger entries (pointer enter,
    /// select, submit, click), parents the clone under Content and returns its CheckpointButton.
    /// Each listener closes over this call's cp, clone and index.
    /// </summary>
    CheckpointButton SetupButton(Transform parent, int index, CheckpointHolder cp)
    {
        // Chained assignment: the prefab's GameObject is cloned and stored in cp.gameobject, and
        // its CheckpointButton component is stored both in cp.buttonGUIHelper and in the local
        // button.
        CheckpointButton button = cp.buttonGUIHelper = (cp.gameobject = Instantiate<GameObject>(CheckpointPrefab.gameObject)).GetComponent<CheckpointButton>();
        // Local reference captured by the pointer-enter listener below.
        GameObject clone = cp.gameobject;

        // Hovering with the pointer makes this clone the current selection, so mouse movement
        // feeds the same selection state that keyboard or gamepad navigation uses.
        var entryEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
        entryEnter.callback.AddListener((data) =>
        {
            EventSystem.current.SetSelectedGameObject(clone);
        });
        button.EventTrigger.triggers.Add(entryEnter);

        // On selection, tells the scroll helper the button's position within its chapter, captured
        // per button as index.
        var entrySelect = new EventTrigger.Entry { eventID = EventTriggerType.Select };
        entrySelect.callback.AddListener((data) =>
        {
            ContentHelper.SetSelectedItem(index);
        });
        button.EventTrigger.triggers.Add(entrySelect);

        // Submit re-reads the save file when it fires, so the lock check uses the current
        // Progression rather than the value at build time. A locked checkpoint does nothing.
        var entrySubmit = new EventTrigger.Entry { eventID = EventTriggerType.Submit };
        entrySubmit.callback.AddListener((data) =>
        {
            if (SaveManager.ReadSaveFile().Progression >= cp.Id)
            {
                // Sets Menu.MenuType to Pause before asking SceneHandler to load the checkpoint
                // with this entry's Id.
                Menu.MenuType = Menu.MenuTypes.Pause;
                SceneHandler.LoadCheckPoint(cp.Id, true);
            }
            
        });
        button.EventTrigger.triggers.Add(entrySubmit);

        // A pointer click runs the same lock check and load as Submit.
        var entryClick = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        entryClick.callback.AddListener((data) =>
        {
            if (SaveManager.ReadSaveFile().Progression >= cp.Id)
            {
                Menu.MenuType = Menu.MenuTypes.Pause;
                SceneHandler.LoadCheckPoint(cp.Id, true);
            }
        });
        button.EventTrigger.triggers.Add(entryClick);
        
        // Passing false keeps the clone's local position, rotation and scale instead of preserving
        // its world transform, so it is placed relative to Content.
        clone.transform.SetParent(Content.transform, false);
        return button;
    }

    

    /// <summary>
    /// Shows one chapter: it sets the title, activates that chapter's buttons, deactivates all
    /// others and selects the chapter's first button. It expects index to be in range and the
    /// chapter to have at least one checkpoint.
    /// </summary>
    void SelectChapterMenu(int index)
    {
        // Reads the title from the current language table, which may differ from the table the
        // buttons were built from.
        textfield.text = chapters[index].Name;

        for (int i = 0; i < checkpointHelpers.Count; i++)
        {
            List<CheckpointButton> helpers = checkpointHelpers[i];
            for (int j = 0; j < helpers.Count; j++)
            {
                // The comparison i == index is true only for the chosen chapter's list, so every
                // other chapter's buttons are hidden.
                helpers[j].Button.gameObject.SetActive(i == index);
            }
        }

        // Uses the cached eventSystem property, whereas the pointer-enter listener uses
        // EventSystem.current.
        eventSystem.SetSelectedGameObject(checkpointHelpers[index][0].gameObject);
    }


    
    /// <summary>
    /// The table currently in use, chosen by OnSubLanguageChange; it is null until Awake calls that
    /// method.
    /// </summary>
    ChapterHolder[] chapters;
    /// <summary>
    /// Selected for ENG and for any language not listed in OnSubLanguageChange. It has six chapters
    /// with 2, 3, 14, 4, 4 and 4 checkpoints; every other table repeats this shape and Id sequence,
    /// which the shared button lists depend on.
    /// </summary>
    ChapterHolder[] chaptersENG = new ChapterHolder[]
    {
        //Chapter 0
        new ChapterHolder()
            {
                // Shown in textfield when menuindex is 0.
                Name = "章节：0",
                Checkpoints = new List<CheckpointHolder>()
                {
                    new CheckpointHolder()
                    {
                        // Id 0 unlocks whenever Progression is 0 or more, so this first checkpoint
                        // is open from a fresh save unless Progression is negative.
                        Id = 0,
                        Name = "小屋",
                    },
                    new CheckpointHolder()
                    {
                        Id = 1,
                        Name = "埃斯彭？",
                    }
                }
            },
            //Chapter 1 
            new ChapterHolder()
            {
                Name = "章节：1",
                Checkpoints = new List<CheckpointHolder>()
                {
                    new CheckpointHolder()
                    {
                        // Chapter 1 Ids start at 10, so they need a Progression of at least 10
                        // before they unlock.
                        Id = 10,
                        Name = "潮湿的着陆"
                    },
                    new CheckpointHolder()
                    {
                        Id = 11,
                        Name = "Myrkstad"
                    },
                    new CheckpointHolder()
                    {
                        Id = 12,
                        Name = "失而复得"
                    }
                }
            },

            //Chapter 2 
            new ChapterHolder()
            {
                Name = "章节： 2",
                Checkpoints = new List<CheckpointHolder>()
                {
                    new CheckpointHolder()
                    {
                        // Chapter 2 holds Ids 20–22, 30–33, 40–44 and 50–51, so its 14 buttons
                        // span four groups of tens and unlock one by one as Progression rises
                        // through them.
                        Id = 20,
                        Name = "图塞土地"
                    },
                    new CheckpointHolder()
                    {
                        Id = 21,
                        Name = "初遇"
                    },
                    new CheckpointHolder()
                    {
                        Id = 22,
                        Name = "Thursvik"
                    },
                    new CheckpointHolder()
                    {
                        Id = 30,
                        Name = "往上！"
                    },
                    new CheckpointHolder()
                    {
                        Id = 31,
                        Name = "Forsborg"
                    },
                    new CheckpointHolder()
                    {
                        Id = 32,
                        Name = "Huldrvei"
                    },
                    new CheckpointHolder()
                    {
                        Id = 33,
                        Name = "Beware the Huldr"
                    },
                    new CheckpointHolder()
                    {
                        Id = 40,
                        Name = "穿过她的树林"
                    },
                    new CheckpointHolder()
                    {
                        Id = 41,
                        Name = "Reidvind"
                    },
                    new CheckpointHolder()
                    {
                        Id = 42,
                        Name = "不安定的路"
                    },
                    new CheckpointHolder()
                    {
                        Id = 43,
                        Name = "与巨魔战斗"
                    },
                    new CheckpointHolder()
                    {
                        Id = 44,
                        Name = "就快到了"
                    },
                    new CheckpointHolder()
                    {
                        Id = 50,
                        Name = "埃里克的小屋"
                    },
                    new CheckpointHolder()
                    {
                        Id = 51,
                        Name = "又离去"
                    }
                }
            },


            new ChapterHolder()
            {
                Name = "章节： 3",
                Checkpoints = new List<CheckpointHolder>()
                {
                    new CheckpointHolder()
                    {
                        // Chapter 3 covers Ids 60 to 63.
                        Id = 60,
                        Name = "山涧"
                    },
                    new CheckpointHolder()
                    {
                        Id = 61,
                        Name = "闻起来像人类"
                    },
                    new CheckpointHolder()
                    {
                        Id = 62,
                        Name = "Portalgap"
                    },
                    new CheckpointHolder()
                    {
                        Id = 63,
                        Name = "奋战！"
                    }
                }
            },


            new ChapterHolder()
            {
                Name = "章节： 4",
                Checkpoints = new List<CheckpointHolder>()
                {
                    new CheckpointHolder()
                    {
                        // Chapter 4 covers Ids 70 to 73.
                        Id = 70,
                        Name = "Vidarsby"
                    },
                    new CheckpointHolder()
                    {
                        Id = 71,
                        Name = "泥沼"
                    },
                    new CheckpointHolder()
                    {
                        Id = 72,
                        Name = "地狱之门"
                    },
                    new CheckpointHolder()
                    {
                        Id = 73,
                        Name = "幻觉",
                    }
                }
            },


            new ChapterHolder()
            {
                Name = "章节： 5",
                Checkpoints = new List<CheckpointHolder>()
                {
                    new CheckpointHolder()
                    {
                        // Chapter 5 ends with Id 90 after 80–82. Because 90 is the highest Id,
                        // only a Progression of 90 or more unlocks every checkpoint.
                        Id = 80,
                        Name = "Utheim",
                    },
                    new CheckpointHolder()
                    {
                        Id = 81,
                        Name = "Vidar's Rest",
                    },
                    new CheckpointHolder()
                    {
                        Id = 82,
                        Name = "结束时间",
                    },
                    new CheckpointHolder()
                    {
                        Id = 90,
                        Name = "Bravest Hero",
                    }
                }
            }
    };
    /// <summary>
    /// Chosen for NOR. It has the same chapter and checkpoint counts and the same Ids in the same
    /// order as the ENG table; only the Name strings differ.
    /// </summary>
    ChapterHolder[] chaptersNOR = new ChapterHolder[]
    {
        //Chapter 0 
        new ChapterHolder()
        {
            // Chapter title shown in textfield for chapter index 0 when NOR is active.
            Name = "Kapittel: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Same Id as the ENG entry at this position, so the lock state and loaded
                    // checkpoint are the same whichever language is active.
                    Id = 0,
                    Name = "Hytta",
                },
                new CheckpointHolder()
                {
                    Id = 1,
                    Name = "埃斯彭？",
                }
            }
        },
        //Chapter 1
        new ChapterHolder()
        {
            Name = "Kapittel: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Ids 10–12 again form chapter 1, matching the ENG button layout.
                    Id = 10,
                    Name = "Våt landing"
                },
                new CheckpointHolder()
                {
                    Id = 11,
                    Name = "Myrkstad"
                },
                new CheckpointHolder()
                {
                    Id = 12,
                    Name = "Mistet og funnet"
                }
            }
        },

        //Chapter 2 
        new ChapterHolder()
        {
            Name = "Kapittel: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // The 14 entries of chapter 2 carry the same Ids as in ENG, which keeps icon
                    // positions and button counts aligned.
                    Id = 20,
                    Name = "Tusse land"
                },
                new CheckpointHolder()
                {
                    Id = 21,
                    Name = "Første møte"
                },
                new CheckpointHolder()
                {
                    Id = 22,
                    Name = "Thursvik"
                },
                new CheckpointHolder()
                {
                    Id = 30,
                    Name = "Oppoverbakke!"
                },
                new CheckpointHolder()
                {
                    Id = 31,
                    Name = "Forsborg"
                },
                new CheckpointHolder()
                {
                    Id = 32,
                    Name = "Huldrvei"
                },
                new CheckpointHolder()
                {
                    Id = 33,
                    Name = "Pass Deg For Huldra"
                },
                new CheckpointHolder()
                {
                    Id = 40,
                    Name = "Inni Hennes Skog"
                },
                new CheckpointHolder()
                {
                    Id = 41,
                    Name = "Reidvind"
                },
                new CheckpointHolder()
                {
                    Id = 42,
                    Name = "Ustødig Vei"
                },
                new CheckpointHolder()
                {
                    Id = 43,
                    Name = "Kjempende Troll"
                },
                new CheckpointHolder()
                {
                    Id = 44,
                    Name = "Nesten Der"
                },
                new CheckpointHolder()
                {
                    Id = 50,
                    Name = "Erik's Hytte"
                },
                new CheckpointHolder()
                {
                    Id = 51,
                    Name = "Borte Igjen"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Kapittel: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 3 entries keep Ids 60–63.
                    Id = 60,
                    Name = "山涧"
                },
                new CheckpointHolder()
                {
                    Id = 61,
                    Name = "Lukter Menneske"
                },
                new CheckpointHolder()
                {
                    Id = 62,
                    Name = "Portalgap"
                },
                new CheckpointHolder()
                {
                    Id = 63,
                    Name = "Sloss For Det!"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Kapittel: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 4 entries keep Ids 70–73.
                    Id = 70,
                    Name = "Vidarsby"
                },
                new CheckpointHolder()
                {
                    Id = 71,
                    Name = "Myra"
                },
                new CheckpointHolder()
                {
                    Id = 72,
                    Name = "Hel's Port"
                },
                new CheckpointHolder()
                {
                    Id = 73,
                    Name = "Syn",
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Kapittel: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Final chapter with Ids 80, 81, 82 and 90, as in the other tables.
                    Id = 80,
                    Name = "Utheim",
                },
                new CheckpointHolder()
                {
                    Id = 81,
                    Name = "Vidar's Hvilested",
                },
                new CheckpointHolder()
                {
                    Id = 82,
                    Name = "Sluttider",
                },
                new CheckpointHolder()
                {
                    Id = 90,
                    Name = "Modigste Helten",
                }
            }
        }
    
    };
    
    /// <summary>
    /// Chosen for RUS. It uses the same chapter and checkpoint layout and the same Ids as ENG, with
    /// localized names.
    /// </summary>
    ChapterHolder[] chaptersRUS = new ChapterHolder[]
    {
        //Chapter 0
        new ChapterHolder()
        {
            // Chapter 0 title for RUS.
            Name = "глава: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Ids 0 and 1 form chapter 0, as in every table.
                    Id = 0,
                    Name = "Хижина",
                },
                new CheckpointHolder()
                {
                    Id = 1,
                    Name = "Эспен?",
                }
            }
        },
        //Chapter 1
        new ChapterHolder()
        {
            Name = "глава: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 1, Ids 10–12.
                    Id = 10,
                    Name = "Мокрая посадка"
                },
                new CheckpointHolder()
                {
                    Id = 11,
                    Name = "Мыркстад"
                },
                new CheckpointHolder()
                {
                    Id = 12,
                    Name = "Бюро находок"
                }
            }
        },

        //Chapter 2
        new ChapterHolder()
        {
            Name = "глава: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 2, the longest chapter, with 14 entries from Id 20 to Id 51.
                    Id = 20,
                    Name = "Страна гномов"
                },
                new CheckpointHolder()
                {
                    Id = 21,
                    Name = "Первая встреча"
                },
                new CheckpointHolder()
                {
                    Id = 22,
                    Name = "Тхурсвик"
                },
                new CheckpointHolder()
                {
                    Id = 30,
                    Name = "Вверх!"
                },
                new CheckpointHolder()
                {
                    Id = 31,
                    Name = "Форсборг"
                },
                new CheckpointHolder()
                {
                    Id = 32,
                    Name = "Хулдрвеи"
                },
                new CheckpointHolder()
                {
                    Id = 33,
                    Name = "Осторожно, хульдра"
                },
                new CheckpointHolder()
                {
                    Id = 40,
                    Name = "В ее лесу"
                },
                new CheckpointHolder()
                {
                    Id = 41,
                    Name = "Реидвинд"
                },
                new CheckpointHolder()
                {
                    Id = 42,
                    Name = "Зыбкая тропа"
                },
                new CheckpointHolder()
                {
                    Id = 43,
                    Name = "Дерущиеся тролли"
                },
                new CheckpointHolder()
                {
                    Id = 44,
                    Name = "Почти на месте"
                },
                new CheckpointHolder()
                {
                    Id = 50,
                    Name = "Хижина Эрика"
                },
                new CheckpointHolder()
                {
                    Id = 51,
                    Name = "Снова пропал"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "глава: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 3, Ids 60–63.
                    Id = 60,
                    Name = "Ущелье"
                },
                new CheckpointHolder()
                {
                    Id = 61,
                    Name = "Запах человека"
                },
                new CheckpointHolder()
                {
                    Id = 62,
                    Name = "Portalgap"
                },
                new CheckpointHolder()
                {
                    Id = 63,
                    Name = "Сражайся за победу!"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "глава: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 4, Ids 70–73.
                    Id = 70,
                    Name = "Видарсбы"
                },
                new CheckpointHolder()
                {
                    Id = 71,
                    Name = "Болото"
                },
                new CheckpointHolder()
                {
                    Id = 72,
                    Name = "Ворота Хель"
                },
                new CheckpointHolder()
                {
                    Id = 73,
                    Name = "Видения",
                }
            }
        },


        new ChapterHolder()
        {
            Name = "глава: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 5, Ids 80–82 and 90.
                    Id = 80,
                    Name = "Утхеим",
                },
                new CheckpointHolder()
                {
                    Id = 81,
                    Name = "Отдых Видара",
                },
                new CheckpointHolder()
                {
                    Id = 82,
                    Name = "Конец Времен",
                },
                new CheckpointHolder()
                {
                    Id = 90,
                    Name = "Отважный герой",
                }
            }
        }
    
    };
    
    /// <summary>
    /// Chosen for ESP. Its layout and Ids match ENG.
    /// </summary>
    ChapterHolder[] chaptersESP = new ChapterHolder[]
    {
        //Chapter 0
        new ChapterHolder()
        {
            // Chapter 0 title for ESP.
            Name = "Capítulo: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Same Id 0 start as every other table.
                    Id = 0,
                    Name = "La Cabaña",
                },
                new CheckpointHolder()
                {
                    Id = 1,
                    Name = "¿Espen?",
                }
            }
        },
        //Chapter 1
        new ChapterHolder()
        {
            Name = "Capítulo: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 1, Ids 10–12.
                    Id = 10,
                    Name = "Empantanada"
                },
                new CheckpointHolder()
                {
                    Id = 11,
                    Name = "Myrkstad"
                },
                new CheckpointHolder()
                {
                    Id = 12,
                    Name = "Objetos Perdidos"
                }
            }
        },

        //Chapter 2
        new ChapterHolder()
        {
            Name = "Capítulo: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 2 with Ids 20–22, 30–33, 40–44 and 50–51.
                    Id = 20,
                    Name = "¡Hay Tusses!"
                },
                new CheckpointHolder()
                {
                    Id = 21,
                    Name = "Primer encontronazo"
                },
                new CheckpointHolder()
                {
                    Id = 22,
                    Name = "Thursvik"
                },
                new CheckpointHolder()
                {
                    Id = 30,
                    Name = "¡Cuesta arriba!"
                },
                new CheckpointHolder()
                {
                    Id = 31,
                    Name = "Forsborg"
                },
                new CheckpointHolder()
                {
                    Id = 32,
                    Name = "Huldrvei"
                },
                new CheckpointHolder()
                {
                    Id = 33,
                    Name = "Cuidado Con la Huldra"
                },
                new CheckpointHolder()
                {
                    Id = 40,
                    Name = "En Su Aposentos"
                },
                new CheckpointHolder()
                {
                    Id = 41,
                    Name = "Reidvind"
                },
                new CheckpointHolder()
                {
                    Id = 42,
                    Name = "Camino Inestable"
                },
                new CheckpointHolder()
                {
                    Id = 43,
                    Name = "Trols Luchando"
                },
                new CheckpointHolder()
                {
                    Id = 44,
                    Name = "Casi Estamos"
                },
                new CheckpointHolder()
                {
                    Id = 50,
                    Name = "La cabaña de Erik"
                },
                new CheckpointHolder()
                {
                    Id = 51,
                    Name = "Desaparecidos Otra Vez"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Capítulo: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 3, Ids 60–63.
                    Id = 60,
                    Name = "Barranco"
                },
                new CheckpointHolder()
                {
                    Id = 61,
                    Name = "Huele a Humana"
                },
                new CheckpointHolder()
                {
                    Id = 62,
                    Name = "Portalgap"
                },
                new CheckpointHolder()
                {
                    Id = 63,
                    Name = "¡Lucha Por Ello!"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Capítulo: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 4, Ids 70–73.
                    Id = 70,
                    Name = "Vidarsby"
                },
                new CheckpointHolder()
                {
                    Id = 71,
                    Name = "La Ciénaga"
                },
                new CheckpointHolder()
                {
                    Id = 72,
                    Name = "La Puerta de Hel"
                },
                new CheckpointHolder()
                {
                    Id = 73,
                    Name = "Visiones",
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Capítulo: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 5, Ids 80–82 and 90.
                    Id = 80,
                    Name = "Utheim",
                },
                new CheckpointHolder()
                {
                    Id = 81,
                    Name = "El Descanso de Vidar",
                },
                new CheckpointHolder()
                {
                    Id = 82,
                    Name = "El Fin de los Tiempos",
                },
                new CheckpointHolder()
                {
                    Id = 90,
                    Name = "El Héroe Más Valiente",
                }
            }
        }
    
    };
    
    /// <summary>
    /// Chosen for FRA. Its layout and Ids match ENG.
    /// </summary>
    ChapterHolder[] chaptersFRA = new ChapterHolder[]
    {
        //Chapter 0
        new ChapterHolder()
        {
            // Chapter 0 title for FRA.
            Name = "Chapitre: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Id 0 again opens the table.
                    Id = 0,
                    Name = "La cabine",
                },
                new CheckpointHolder()
                {
                    Id = 1,
                    Name = "埃斯彭？",
                }
            }
        },
        //Chapter 1
        new ChapterHolder()
        {
            Name = "Chapitre: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 1, Ids 10–12.
                    Id = 10,
                    Name = "Atterrissage mouillé"
                },
                new CheckpointHolder()
                {
                    Id = 11,
                    Name = "Myrkstad"
                },
                new CheckpointHolder()
                {
                    Id = 12,
                    Name = "Objets Trouvés"
                }
            }
        },

        //Chapter 2
        new ChapterHolder()
        {
            Name = "Chapitre: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 2, 14 entries from Id 20 to Id 51.
                    Id = 20,
                    Name = "La Pays des Tussers"
                },
                new CheckpointHolder()
                {
                    Id = 21,
                    Name = "Première Confrontation"
                },
                new CheckpointHolder()
                {
                    Id = 22,
                    Name = "Thursvik"
                },
                new CheckpointHolder()
                {
                    Id = 30,
                    Name = "Ça Monte !"
                },
                new CheckpointHolder()
                {
                    Id = 31,
                    Name = "Forsborg"
                },
                new CheckpointHolder()
                {
                    Id = 32,
                    Name = "Huldrvei"
                },
                new CheckpointHolder()
                {
                    Id = 33,
                    Name = "Attention aux Huldres"
                },
                new CheckpointHolder()
                {
                    Id = 40,
                    Name = "Dans Ses Bois"
                },
                new CheckpointHolder()
                {
                    Id = 41,
                    Name = "Reidvind"
                },
                new CheckpointHolder()
                {
                    Id = 42,
                    Name = "Une Route Escarpée"
                },
                new CheckpointHolder()
                {
                    Id = 43,
                    Name = "Combat de Trolls"
                },
                new CheckpointHolder()
                {
                    Id = 44,
                    Name = "On y est Presque"
                },
                new CheckpointHolder()
                {
                    Id = 50,
                    Name = "La Cabine d'Erik"
                },
                new CheckpointHolder()
                {
                    Id = 51,
                    Name = "À Nouveau Disparus"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Chapitre: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    Id = 60,
                    Name = "Le Ravin"
                },
                new CheckpointHolder()
                {
                    Id = 61,
                    Name = "Ça Sent l'Humain"
                },
                new CheckpointHolder()
                {
                    Id = 62,
                    Name = "Portalgap"
                },
                new CheckpointHolder()
                {
                    Id = 63,
                    Name = "Bats-toi\u00A0!"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Chapitre: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 4, Ids 70–73.
                    Id = 70,
                    Name = "Vidarsby"
                },
                new CheckpointHolder()
                {
                    Id = 71,
                    Name = "Le Bourbier"
                },
                new CheckpointHolder()
                {
                    Id = 72,
                    Name = "La Porte de Hel"
                },
                new CheckpointHolder()
                {
                    Id = 73,
                    Name = "Les Visions",
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Chapitre: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 5, Ids 80–82 and 90.
                    Id = 80,
                    Name = "Utheim",
                },
                new CheckpointHolder()
                {
                    Id = 81,
                    Name = "Le Repos de Vidar",
                },
                new CheckpointHolder()
                {
                    Id = 82,
                    Name = "La Fin des Temps",
                },
                new CheckpointHolder()
                {
                    Id = 90,
                    Name = "Le Plus Courageux des Héro",
                }
            }
        }
    
    };
    
    /// <summary>
    /// Chosen for ITA. Its layout and Ids match ENG.
    /// </summary>
    ChapterHolder[] chaptersITA = new ChapterHolder[]
    {
        //Chapter 0
        new ChapterHolder()
        {
            // Chapter 0 title for ITA.
            Name = "Capitolo: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Id 0 again opens the table.
                    Id = 0,
                    Name = "La Capanna",
                },
                new CheckpointHolder()
                {
                    Id = 1,
                    Name = "埃斯彭？",
                }
            }
        },
        //Chapter 1
        new ChapterHolder()
        {
            Name = "Capitolo: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 1, Ids 10–12.
                    Id = 10,
                    Name = "Atterraggio sul bagnato"
                },
                new CheckpointHolder()
                {
                    Id = 11,
                    Name = "Myrkstad"
                },
                new CheckpointHolder()
                {
                    Id = 12,
                    Name = "Oggetti smarriti"
                }
            }
        },

        //Chapter 2
        new ChapterHolder()
        {
            Name = "Capitolo: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 2, 14 entries from Id 20 to Id 51.
                    Id = 20,
                    Name = "Il paese di Tusse"
                },
                new CheckpointHolder()
                {
                    Id = 21,
                    Name = "Primo Incontro"
                },
                new CheckpointHolder()
                {
                    Id = 22,
                    Name = "Thursvik"
                },
                new CheckpointHolder()
                {
                    Id = 30,
                    Name = "In salita!"
                },
                new CheckpointHolder()
                {
                    Id = 31,
                    Name = "Forsborg"
                },
                new CheckpointHolder()
                {
                    Id = 32,
                    Name = "Huldrvei"
                },
                new CheckpointHolder()
                {
                    Id = 33,
                    Name = "Attenti a Huldr"
                },
                new CheckpointHolder()
                {
                    Id = 40,
                    Name = "Nei Suoi Boschi"
                },
                new CheckpointHolder()
                {
                    Id = 41,
                    Name = "Reidvind"
                },
                new CheckpointHolder()
                {
                    Id = 42,
                    Name = "Strada Precaria"
                },
                new CheckpointHolder()
                {
                    Id = 43,
                    Name = "Battaglia tra Troll"
                },
                new CheckpointHolder()
                {
                    Id = 44,
                    Name = "Quasi al Traguardo"
                },
                new CheckpointHolder()
                {
                    Id = 50,
                    Name = "La Capanna di Erik"
                },
                new CheckpointHolder()
                {
                    Id = 51,
                    Name = "Via Ancora Una Volta"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Capitolo: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 3, Ids 60–63.
                    Id = 60,
                    Name = "Burrone"
                },
                new CheckpointHolder()
                {
                    Id = 61,
                    Name = "Odore di Umano"
                },
                new CheckpointHolder()
                {
                    Id = 62,
                    Name = "Portalgap"
                },
                new CheckpointHolder()
                {
                    Id = 63,
                    Name = "Combatti!"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Capitolo: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 4, Ids 70–73.
                    Id = 70,
                    Name = "Vidarsby"
                },
                new CheckpointHolder()
                {
                    Id = 71,
                    Name = "La Palude"
                },
                new CheckpointHolder()
                {
                    Id = 72,
                    Name = "Il Cancello di Hel"
                },
                new CheckpointHolder()
                {
                    Id = 73,
                    Name = "Visioni",
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Capitolo: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 5, Ids 80–82 and 90.
                    Id = 80,
                    Name = "Utheim",
                },
                new CheckpointHolder()
                {
                    Id = 81,
                    Name = "Il Riposo di Vidar",
                },
                new CheckpointHolder()
                {
                    Id = 82,
                    Name = "La Fine dei Tempi",
                },
                new CheckpointHolder()
                {
                    Id = 90,
                    Name = "L’Eroe Più Coraggioso",
                }
            }
        }
    
    };
    
    /// <summary>
    /// Chosen for DEU. Its layout and Ids match ENG, so switching to it changes only the text
    /// written in OnEnable and SelectChapterMenu.
    /// </summary>
    ChapterHolder[] chaptersDEU = new ChapterHolder[]
    {
        //Chapter 0
        new ChapterHolder()
        {
            // Chapter 0 title for DEU.
            Name = "Kapitel: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Id 0 again opens the table.
                    Id = 0,
                    Name = "Die Hütte",
                },
                new CheckpointHolder()
                {
                    Id = 1,
                    Name = "埃斯彭？",
                }
            }
        },
        //Chapter 1
        new ChapterHolder()
        {
            Name = "Kapitel: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 1, Ids 10–12.
                    Id = 10,
                    Name = "Nasse Ankunft"
                },
                new CheckpointHolder()
                {
                    Id = 11,
                    Name = "Myrkstad"
                },
                new CheckpointHolder()
                {
                    Id = 12,
                    Name = "Fundbüro"
                }
            }
        },

        //Chapter 2
        new ChapterHolder()
        {
            Name = "Kapitel: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 2, 14 entries from Id 20 to Id 51.
                    Id = 20,
                    Name = "Tusse-Land"
                },
                new CheckpointHolder()
                {
                    Id = 21,
                    Name = "Erste Begegnung"
                },
                new CheckpointHolder()
                {
                    Id = 22,
                    Name = "Thursvik"
                },
                new CheckpointHolder()
                {
                    Id = 30,
                    Name = "Bergauf!"
                },
                new CheckpointHolder()
                {
                    Id = 31,
                    Name = "Forsborg"
                },
                new CheckpointHolder()
                {
                    Id = 32,
                    Name = "Huldrvei"
                },
                new CheckpointHolder()
                {
                    Id = 33,
                    Name = "Warnung vor der Huldra"
                },
                new CheckpointHolder()
                {
                    Id = 40,
                    Name = "In ihren Wald"
                },
                new CheckpointHolder()
                {
                    Id = 41,
                    Name = "Reidvind"
                },
                new CheckpointHolder()
                {
                    Id = 42,
                    Name = "Unsichere Straße"
                },
                new CheckpointHolder()
                {
                    Id = 43,
                    Name = "Kämpfende Trolle"
                },
                new CheckpointHolder()
                {
                    Id = 44,
                    Name = "Fast da"
                },
                new CheckpointHolder()
                {
                    Id = 50,
                    Name = "Eriks Hütte"
                },
                new CheckpointHolder()
                {
                    Id = 51,
                    Name = "Wieder fort"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Kapitel: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 3, Ids 60–63.
                    Id = 60,
                    Name = "Schlucht"
                },
                new CheckpointHolder()
                {
                    Id = 61,
                    Name = "Riecht wie Mensch"
                },
                new CheckpointHolder()
                {
                    Id = 62,
                    Name = "Portalgap"
                },
                new CheckpointHolder()
                {
                    Id = 63,
                    Name = "Kämpfe dafür!"
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Kapitel: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 4, Ids 70–73.
                    Id = 70,
                    Name = "Vidarsby"
                },
                new CheckpointHolder()
                {
                    Id = 71,
                    Name = "Der Sumpf"
                },
                new CheckpointHolder()
                {
                    Id = 72,
                    Name = "Hels Tor"
                },
                new CheckpointHolder()
                {
                    Id = 73,
                    Name = "Visionen",
                }
            }
        },


        new ChapterHolder()
        {
            Name = "Kapitel: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder()
                {
                    // Chapter 5, Ids 80–82 and 90, closing the last table with the same highest Id
                    // as the others.
                    Id = 80,
                    Name = "Utheim",
                },
                new CheckpointHolder()
                {
                    Id = 81,
                    Name = "Vidars Ruhestätte",
                },
                new CheckpointHolder()
                {
                    Id = 82,
                    Name = "Endzeit",
                },
                new CheckpointHolder()
                {
                    Id = 90,
                    Name = "Mutigster Held",
                }
            }
        }
    
    };
    
}
