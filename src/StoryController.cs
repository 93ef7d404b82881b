/*
 * Plays story cutscenes as numbered groups of scenes: BuildScenes fills the group table and the
 * character-name table, Hajimete opens the requested group, and each call to GotoNext advances one
 * scene. LoadScene hides everything and shows the scene's background. It then shows its characters
 * and effect objects through ShowCharacter, puts the first speaking character's text in the frame
 * with an optional name caption, and starts the scene's music. All visuals come from the inspector
 * arrays, indexed by ids stored in the scene data, so those ids must stay within the arrays. When
 * a group runs out of scenes, GotoNext leaves for another game scene chosen by which group just
 * ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Effekseer;

/// <summary>
/// Keeps the current group and scene between calls. GotoNext indexes sceneGroups, so BuildScenes
/// must have run first, which Hajimete does.
/// </summary>
public class StoryController : MonoBehaviour
{
    /// <summary>
    /// Group that the next Hajimete opens. It is static, so it can be set while no StoryController
    /// exists. Out-of-range values are clamped when it is read.
    /// </summary>
    public static int RequestedSceneGroup = 0;
    /// <summary>
    /// Group ids that GotoNext routes specially when they end. They must match the keys used in
    /// BuildScenes.
    /// </summary>
    public static readonly int PROLOGUE = 0;
    public static readonly int HIDEOUT = 2;
    public static readonly int ENDING = 16;

    /// <summary>
    /// Scene data indexes these arrays directly: backgrounds by background_id, texts by text_id,
    /// characters by StoryCharacterType value and extra by special.
    /// </summary>
    public GameObject[] backgrounds;
    public TMP_Text[] texts;
    public GameObject[] characters;
    public GameObject[] extra;
    public GameObject frame;
    public CharNameBox charNameBox;
    public GameObject[] decorations;

    /// <summary>
    /// musics is indexed by StoryScene.music_id, and sounds by the SoundSFX value.
    /// </summary>
    public AudioSource[] musics;
    public AudioSource[] sounds;

    const int SILENT = -1;
    /// <summary>
    /// Default local Y of the dialogue frame. The same -300 is also used as the X of LEFT_2
    /// characters and of left name captions.
    /// </summary>
    const float DEFAULT_Y_FRAME = -300f;
    const int MUSIC_DARK = 1;
    const int MUSIC_ENDING = 2;

    public enum StoryPosition
    {
        FREE,
        LEFT,
        RIGHT,
        CENTER,
        LEFT_2,
        RIGHT_2
    }
    public enum SoundSFX
    {
        NONE = -1,
        MEOW = 0,
        EVIL_APPEARS = 1,
        SWOOSH = 2,
        TREE_HEALS = 3,
    }
    public enum StoryCharShowSFX
    {
        NONE,
        LATERAL_SLIDE,
        UP_SLIDE,
        BOOM,
        SHAKING,
        FADE_OUT
    }
    public enum TextFrameSFX
    {
        NONE,
        LITTLE_SLIDE,
        LITTLE_SLIDE_DELAY
    }
    public enum StoryCharacterType
    {
        TIM = 0,
        MARY = 1,
        FAIRY_LUCY = 2,
        FAIRY_SAMMY = 3,
        LORD_DEVIOUS = 4,
        TIM_SCALED = 5,
        TIM_FAIRIES = 6,
        TIM_FISH = 7,
        FAIRY_LUCY_WORRIED = 8,
        FAIRY_SAMMY_WORRIED = 9,
        NONE = 10
    }
    /// <summary>
    /// Values for StoryCharacter.textCaption. NONE hides the name box and AUTO shows the speaker's
    /// own name. Any value from 0 up is read as a StoryCharacterType whose name is shown instead.
    /// </summary>
    const int TEXT_CAPTION_NONE = -2;
    const int TEXT_CAPTION_AUTO = -1;

    // specials
    const int SPECIAL_NONE = -1;
    /// <summary>
    /// Value for textCaptionPos meaning the caption follows the speaker's position. Any other value
    /// is cast to StoryPosition.
    /// </summary>
    const int TEXT_CAPTION_POS_AUTO = -1;


    /// <summary>
    /// One character's entry in a scene. A text_id of -1 means the entry is shown but does not
    /// speak. The first entry with another text_id is the speaker, and that id indexes texts. A
    /// special of 0 or more, below extra.Length, switches on that extra object. y_frame is the
    /// dialogue frame's local Y.
    /// </summary>
    public class StoryCharacter
    {
        public StoryCharacterType type;
        public int text_id;
        public StoryPosition pos;
        public float x, y;
        public StoryCharShowSFX showSFX;
        public float y_frame;
        public TextFrameSFX textFrameSFX;
        public int textCaption;
        public int special;
        public int textCaptionPos;
        public SoundSFX sound;

        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, float x, float y, StoryCharShowSFX showSFX, float y_frame, TextFrameSFX textFrameSFX, int textCaption, int special, int textCaptionPos, SoundSFX sound)
        {
            this.type = type;
            this.text_id = text_id;
            this.pos = pos;
            this.x = x;
            this.y = y;
            this.showSFX = showSFX;
            this.y_frame = y_frame;
            this.textFrameSFX = textFrameSFX;
            this.textCaption = textCaption;
            this.special = special;
            this.textCaptionPos = textCaptionPos;
            this.sound = sound;
        }

        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, float x, float y, StoryCharShowSFX showSFX, float y_frame, TextFrameSFX textFrameSFX, int textCaption, int special, int textCaptionPos) : this(type, text_id, pos, x, y, showSFX, y_frame, textFrameSFX, textCaption, special, textCaptionPos, SoundSFX.NONE)
        {
        }

        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, float x, float y, StoryCharShowSFX showSFX, float y_frame, TextFrameSFX textFrameSFX, int textCaption) : this(type, text_id, pos, x, y, showSFX, y_frame, textFrameSFX, textCaption, SPECIAL_NONE, TEXT_CAPTION_POS_AUTO)
        {

        }

        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, float x, float y, StoryCharShowSFX showSFX, float y_frame, TextFrameSFX textFrameSFX) : this(type, text_id, pos, x, y, showSFX, y_frame, textFrameSFX, TEXT_CAPTION_AUTO)
        {

        }

        /// <summary>
        /// Keeps the automatic caption defaults but attaches a sound, which is played when the
        /// scene loads.
        /// </summary>
        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, float x, float y, StoryCharShowSFX showSFX, float y_frame, TextFrameSFX textFrameSFX, SoundSFX sound) : this(type, text_id, pos, x, y, showSFX, y_frame, textFrameSFX, TEXT_CAPTION_AUTO, SPECIAL_NONE, TEXT_CAPTION_POS_AUTO, sound)
        {

        }

        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, StoryCharShowSFX showSFX, float y_frame, TextFrameSFX textFrameSFX) : this(type, text_id, pos, 0f, -100f, showSFX, y_frame, textFrameSFX)
        {

        }

        /// <summary>
        /// Shortest form. Through the constructor chain it fills x 0, y -100, frame Y -300,
        /// automatic caption and caption position, no special and no sound.
        /// </summary>
        public StoryCharacter(StoryCharacterType type, int text_id, StoryPosition pos, StoryCharShowSFX showSFX, TextFrameSFX textFrameSFX) : this(type, text_id, pos, 0f, -100f, showSFX, -300, textFrameSFX)
        {

        }
    }

    /// <summary>
    /// background_id indexes backgrounds and music_id indexes musics. The two-argument constructor
    /// uses music 0.
    /// </summary>
    public class StoryScene
    {
        public int background_id;
        public int music_id;
        public List<StoryCharacter> characters;
        public StoryScene(int bk, List<StoryCharacter> characters): this(bk, 0, characters)
        {

        }

        public StoryScene(int bk, int music, List<StoryCharacter> characters)
        {
            this.background_id = bk;
            this.music_id = music;
            this.characters = characters;
        }
    }

    /// <summary>
    /// Keyed by group id. Activate and LoadStoryGroup compare ids with Count, so keys must run from
    /// 0 to Count-1 without gaps, as BuildScenes adds 0 to 16.
    /// </summary>
    Dictionary<int, List<StoryScene>> sceneGroups = new Dictionary<int, List<StoryScene>>();

    /// <summary>
    /// Filled for every enum value, with an empty string for names that were not found. Lookups by
    /// a defined type therefore never miss.
    /// </summary>
    Dictionary<StoryCharacterType, string> characterNames = new Dictionary<StoryCharacterType, string>();

    void BuildScenes()
    {
        // Clearing first matters because Dictionary.Add throws on an existing key, so a second
        // BuildScenes would fail without it.
        sceneGroups.Clear();
        characterNames.Clear();

        // Enum.GetValues returns the values sorted, here 0 to 10 in declaration order. So i equals
        // each value, and FAIRY_LUCY reads charname-2. Adding or reordering enum values changes
        // which key each name comes from.
        int i = 0;
        foreach (StoryCharacterType type in System.Enum.GetValues(typeof(StoryCharacterType)))
        {
            if (MiscStrings.HasKey($"charname-{i}"))
            {
                characterNames.Add(type, MiscStrings.Get($"charname-{i}"));
            }
            else
            {
                // A missing key still adds an empty name, so the caption box later shows blank
                // instead of throwing.
                Debug.LogWarning("Story character name for found in MiscStrings for character: " + type);
                characterNames.Add(type, "");
            }
            ++i;
        }

        // bye, tim
        sceneGroups.Add(0, new List<StoryScene>()
        {
            new StoryScene(9,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.MARY, 0, StoryPosition.LEFT_2, StoryCharShowSFX.LATERAL_SLIDE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.TIM_SCALED, -1, StoryPosition.RIGHT_2, 0f, -130f, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.LITTLE_SLIDE, TEXT_CAPTION_NONE, 0, -1),
                }
            ),
            new StoryScene(10, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.NONE, 1, StoryPosition.CENTER, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
            new StoryScene(10, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 2, StoryPosition.CENTER, 0f, -130f, StoryCharShowSFX.BOOM, DEFAULT_Y_FRAME, TextFrameSFX.NONE, -1, 1, -1),
                }
            ),
        });

        // lucy and sammy
        sceneGroups.Add(1, new List<StoryScene>()
        {
            new StoryScene(1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY_WORRIED, 3, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY_WORRIED, -1, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY_WORRIED, -1, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY_WORRIED, 4, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.TIM_FAIRIES, 5, StoryPosition.CENTER, 0f, 0f, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.NONE, TEXT_CAPTION_NONE, -1, -1, SoundSFX.MEOW),
                }
            ),
            new StoryScene(1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.TIM_FAIRIES, 6, StoryPosition.CENTER, 0f, 0f, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.NONE, 2, -1, 1),
                }
            ),
            new StoryScene(1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.TIM_FAIRIES, 7, StoryPosition.CENTER, 0f, 0f, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.NONE, 3, -1, 2),
                }
            ),
            new StoryScene(1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.TIM_FAIRIES, -1, StoryPosition.CENTER, 0f, 0f, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.NONE),
                    new StoryCharacter(StoryCharacterType.NONE, 8, StoryPosition.CENTER, StoryCharShowSFX.NONE, DEFAULT_Y_FRAME, TextFrameSFX.NONE),
                }
            ),
        });

        // lord, another worry
        sceneGroups.Add(2, new List<StoryScene>()
        {
            new StoryScene(13,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, 10, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, -1, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(13,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, -1, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, 11, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
        });
        // Groups 3 to 15 are mostly single scenes with one centred character. Every Lord-only
        // scene passes music 1, while the fairy scenes fall back to music 0.
        sceneGroups.Add(3, new List<StoryScene>()
        {
            new StoryScene(2, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 9, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(4, new List<StoryScene>()
        {
            new StoryScene(3,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY_WORRIED, 12, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(5, new List<StoryScene>()
        {
            new StoryScene(3, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 13, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(6, new List<StoryScene>()
        {
            new StoryScene(3,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, 14, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(7, new List<StoryScene>()
        {
            new StoryScene(4, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 15, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        // Two-speaker scenes repeat both characters and move the text id from one to the other, so
        // the silent one stays on screen between lines.
        sceneGroups.Add(8, new List<StoryScene>()
        {
            new StoryScene(5,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, 16, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, -1, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(5,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, -1, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, 17, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
        });
        sceneGroups.Add(9, new List<StoryScene>()
        {
            new StoryScene(7, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 18, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });

        // TIM, L O R D
        sceneGroups.Add(10, new List<StoryScene>()
        {
            new StoryScene(4, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 19, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(11, new List<StoryScene>()
        {
            new StoryScene(5, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 20, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(12, new List<StoryScene>()
        {
            new StoryScene(6, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 21, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(13, new List<StoryScene>()
        {
            new StoryScene(6,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, 22, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, -1, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(6,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, -1, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, 23, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
        });
        sceneGroups.Add(14, new List<StoryScene>()
        {
            new StoryScene(7, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 24, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        sceneGroups.Add(15, new List<StoryScene>()
        {
            new StoryScene(8, 1,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 25, StoryPosition.CENTER, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                }
            ),
        });
        // Group 16 is ENDING. Its fourth scene, a NONE entry with FADE_OUT, is what LoadScene
        // detects as the final fade, and its special 2 fires the extra 2 and 3 effects. The last
        // scene switches to music 2, slides TIM_FISH up and uses special 4.
        sceneGroups.Add(16, new List<StoryScene>()
        {
            new StoryScene(10,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 26, StoryPosition.CENTER, StoryCharShowSFX.SHAKING, TextFrameSFX.LITTLE_SLIDE)
                }
            ),
            new StoryScene(10,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, 27, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, -1, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(10,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.LORD_DEVIOUS, 28, StoryPosition.CENTER, StoryCharShowSFX.SHAKING, TextFrameSFX.LITTLE_SLIDE)
                }
            ),
            new StoryScene(11,
                new List<StoryCharacter>()
                {
                    // wait a bit to show
                    new StoryCharacter(StoryCharacterType.NONE, 29, StoryPosition.CENTER, 0f, -130f, StoryCharShowSFX.FADE_OUT, DEFAULT_Y_FRAME, TextFrameSFX.LITTLE_SLIDE_DELAY, TEXT_CAPTION_AUTO, 2, -1)
                }
            ),
            new StoryScene(8,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, 30, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.LITTLE_SLIDE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, -1, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(8,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.FAIRY_LUCY, -1, StoryPosition.LEFT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                    new StoryCharacter(StoryCharacterType.FAIRY_SAMMY, 31, StoryPosition.RIGHT, StoryCharShowSFX.NONE, TextFrameSFX.NONE),
                }
            ),
            new StoryScene(8, 2,
                new List<StoryCharacter>()
                {
                    new StoryCharacter(StoryCharacterType.TIM_FISH, -1, StoryPosition.CENTER, 0f, -130f, StoryCharShowSFX.UP_SLIDE, DEFAULT_Y_FRAME, TextFrameSFX.NONE, TEXT_CAPTION_AUTO, 4, -1),
                }
            ),
        });
    }

    
    /// <summary>
    /// Entry point: builds the tables, opens RequestedSceneGroup, then shows the decorations.
    /// </summary>
    public void Hajimete()
    {
        BuildScenes();
        
        // Out-of-range requests are clamped and not saved, so -3 opens group 0 and 20 opens group
        // 16. Only the other branch writes lastStorySeen to the profile.
        if (RequestedSceneGroup < 0 || RequestedSceneGroup >= sceneGroups.Count)
        {
            Activate(Mathf.Clamp(RequestedSceneGroup, 0, sceneGroups.Count - 1));
        }
        else
        {
            Activate(RequestedSceneGroup);

            if (SessionPlayerProfile.active != null)
            {
                SessionPlayerProfile.active.lastStorySeen = RequestedSceneGroup;
                SessionPlayerProfile.WriteActivePlayer();
            }
        }

        // show all decorations
        foreach(var deco in decorations)
        {
            // HideAll never touches decorations, so once switched on here they stay on through
            // every scene.
            deco.SetActive(true);
        }
    }

    /// <summary>
    /// Turns off every background, character, extra effect object and the dialogue UI. Each scene
    /// then shows only what it lists.
    /// </summary>
    private void HideAll()
    {
        foreach (var background in backgrounds)
        {
            background.SetActive(false);
        }

        foreach (var character in characters)
        {
            character.SetActive(false);
        }

        foreach (var e in extra)
        {
            e.SetActive(false);
        }

        HideText();
    }

    /// <summary>
    /// Hides all dialogue texts, the frame and the name caption, leaving backgrounds and characters
    /// as they are.
    /// </summary>
    private void HideText()
    {
        foreach (var text in texts)
        {
            text.gameObject.SetActive(false);
        }

        frame.SetActive(false);

        charNameBox.Deactivate();
    }

    /// <summary>
    /// Only the y argument comes from the scene data. LEFT and RIGHT sit at ±500 and LEFT_2 and
    /// RIGHT_2 at ±300, while FREE leaves the object where it already is.
    /// </summary>
    private void SetCharacterCoordinates(GameObject character, StoryPosition position, float y)
    {
        switch (position)
        {
            case StoryPosition.LEFT:
                character.GetComponent<RectTransform>().localPosition = new Vector2(-500f, y);
                break;
            case StoryPosition.CENTER:
                character.GetComponent<RectTransform>().localPosition = new Vector2(0f, y);
                break;
            case StoryPosition.RIGHT:
                character.GetComponent<RectTransform>().localPosition = new Vector2(500f, y);
                break;
            case StoryPosition.LEFT_2:
                character.GetComponent<RectTransform>().localPosition = new Vector2(DEFAULT_Y_FRAME, y);
                break;
            case StoryPosition.RIGHT_2:
                character.GetComponent<RectTransform>().localPosition = new Vector2(300f, y);
                break;
        }
    }

    /// <summary>
    /// Hides everything, then loads the group only if its id is below the group count. A higher id
    /// leaves the screen blank.
    /// </summary>
    public void Activate(int scene_group_id)
    {
        HideAll();

        if (scene_group_id >= sceneGroups.Count)
            return;

        LoadStoryGroup(scene_group_id);
    }

    private void PlaySceneMusic(StoryScene scene)
    {
        // music_id is used directly as an index, so every scene's id must be below musics.Length.
        // This call is made for every scene, including consecutive scenes with the same id.
        SessionsAudioManager.PlayNewMusic(musics[scene.music_id]);
    }

    private void PlaySound(AudioSource source)
    {
        SessionsAudioManager.PlaySoundFree(source);
    }

    /// <summary>
    /// The enum value is the index into sounds, so TREE_HEALS (3) plays sounds[3] and NONE (-1)
    /// plays nothing.
    /// </summary>
    private void PlaySound(SoundSFX sound)
    {
        if (sound != SoundSFX.NONE)
            PlaySound(sounds[(int)sound]);
    }

    /// <summary>
    /// X for the name caption: left positions give -300, right positions 300 and the rest 0. These
    /// match the LEFT_2 and RIGHT_2 character X, not the ±500 of LEFT and RIGHT.
    /// </summary>
    private float GetCharNameXPos(StoryPosition pos)
    {
        switch(pos)
        {
            case StoryPosition.LEFT:
            case StoryPosition.LEFT_2:
                return DEFAULT_Y_FRAME;
            case StoryPosition.RIGHT:
            case StoryPosition.RIGHT_2:
                return 300;
            case StoryPosition.CENTER:
                return 0;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Resets cur_scene to 0 and shows the first scene. An empty group logs a warning and calls
    /// GotoNext, which moves cur_scene to 1, finds it past the end and leaves for that group's exit
    /// scene.
    /// </summary>
    private void LoadStoryGroup(int scene_group_id)
    {
        HideText();

        if (scene_group_id >= sceneGroups.Count)
            return;

        cur_scene_group = scene_group_id;
        cur_scene = 0;

        var group = sceneGroups[scene_group_id];

        if (cur_scene < group.Count)
        {
            LoadScene(group[0]);
        }
        else
        {
            Debug.LogWarning("Empty scene group: " + scene_group_id);
            GotoNext();
        }
    }

    /// <summary>
    /// The enum value doubles as the index into characters, so TIM_FISH (7) needs at least eight
    /// entries. NONE or an index past the array gives null, and ShowCharacter then shows nothing.
    /// </summary>
    private GameObject GetCharacterObject(StoryCharacterType type)
    {
        if (type == StoryCharacterType.NONE)
            return null;

        int char_id = (int)type;

        if (char_id < characters.Length)
            return characters[(int)char_id];
        return null;
    }

    private void ShowCharacter(StoryCharacter character)
    {
        var go = GetCharacterObject(character.type);

        if (go == null)
            return;

        // Stops tweens left from an earlier scene, such as the endless SHAKING loops, before new
        // ones start on the same transform.
        DG.Tweening.DOTween.Kill(go.transform);

        if (go.GetComponent<Image>() != null)
        {
            // Resets alpha to 1 at once, because SHAKING and FADE_OUT leave the image partly or
            // fully transparent.
            DG.Tweening.DOTween.Kill(go.GetComponent<Image>());
            go.GetComponent<Image>().DOFade(1f, 0f);
        }

        // Positioning comes before the slide effects read localPosition, so their offsets are
        // relative to the final spot.
        SetCharacterCoordinates(go, character.pos, character.y);
        go.SetActive(true);

        switch (character.showSFX)
        {
            case StoryCharShowSFX.LATERAL_SLIDE:
                {
                    // Jumps 30 to the left, then slides back in 0.3 s. For LEFT_2 at x -300 it
                    // runs from -330 to -300.
                    float x = go.transform.localPosition.x;
                    go.transform.DOLocalMoveX(x - 30, 0f);
                    go.transform.DOLocalMoveX(x, 0.3f);
                }
                break;
            case StoryCharShowSFX.UP_SLIDE:
                {
                    // Same pattern vertically: starts 90 below and rises back over 1.5 s.
                    float y = go.transform.localPosition.y;
                    go.transform.DOLocalMoveY(y - 90, 0f);
                    go.transform.DOLocalMoveY(y, 1.5f);
                }
                break;
            case StoryCharShowSFX.BOOM:
                // A single half-second scale shake, paired with the EVIL_APPEARS sound.
                go.transform.DOShakeScale(0.5f, strength: 0.5f, randomness: 90);
                PlaySound(SoundSFX.EVIL_APPEARS);
                break;
            case StoryCharShowSFX.SHAKING:
                // Loops forever: the position shake restarts every second and alpha swings between
                // 1 and 0.65 over 3 s each way. Only the next ShowCharacter on this object kills
                // them. This case and FADE_OUT need an Image on the object, as they call
                // GetComponent<Image>() without a check.
                go.transform.DOShakePosition(1f, strength: 3f, randomness: 90).SetLoops(-1, LoopType.Restart);
                go.GetComponent<Image>().DOFade(0.65f, 3f).SetLoops(-1, LoopType.Yoyo);
                break;
            case StoryCharShowSFX.FADE_OUT:
                // Starts from the alpha LoadScene stored before hiding everything, then fades to 0
                // over 3 s.
                go.GetComponent<Image>().DOFade(LordDeviousFinalFadeOutStartAlpha, duration: 0f);
                go.GetComponent<Image>().DOFade(0f, duration: 3f);
                break;
            case StoryCharShowSFX.NONE:
            default:
                break;
        }
    }

    /// <summary>
    /// Written by LoadScene when it detects the final fade and read by the FADE_OUT effect. It
    /// stays 1 until then.
    /// </summary>
    private float LordDeviousFinalFadeOutStartAlpha = 1f;

    private void LoadScene(StoryScene scene)
    {
        // A scene counts as the final fade when its first entry is NONE with FADE_OUT, as in the
        // fourth ENDING scene.
        bool isFinalFadeOut = scene.characters.Count > 0 && scene.characters[0].type == StoryCharacterType.NONE && scene.characters[0].showSFX == StoryCharShowSFX.FADE_OUT;

        if (isFinalFadeOut)
        {
            var lordGo = GetCharacterObject(StoryCharacterType.LORD_DEVIOUS);
            if (lordGo != null)
            {
                // Read before HideAll, so it captures the Lord's alpha wherever his SHAKING fade
                // has it, between 0.65 and 1.
                var alpha = lordGo.GetComponent<Image>().color.a;
                LordDeviousFinalFadeOutStartAlpha = alpha;
            }
        }

        HideAll();

        if(!isFinalFadeOut)
        {
            backgrounds[scene.background_id].SetActive(true);
            // Kills any earlier fade on this background and forces full alpha, since the 6 s fade
            // of the final scene may have left it part-way.
            backgrounds[scene.background_id].GetComponent<Image>().DOKill();
            backgrounds[scene.background_id].GetComponent<Image>().DOFade(1f, 0f);
        }
        else
        {
            // Background 10 stays on while the scene's own background fades from alpha 0 to 1 over
            // 6 s. The index is fixed, so the backgrounds array must keep that object at position
            // 10.
            backgrounds[10].SetActive(true);
            backgrounds[scene.background_id].SetActive(true);
            backgrounds[scene.background_id].GetComponent<Image>().DOFade(0f, 0f);
            backgrounds[scene.background_id].GetComponent<Image>().DOFade(1f, 6f);
        }

        // The entry whose text and frame settings drive the dialogue for this scene.
        StoryCharacter speaker = null;
        foreach (var character in scene.characters)
        {
            ShowCharacter(character);

            if (character.sound != SoundSFX.NONE)
            {
                PlaySound(character.sound);
            }

            // The first entry with a text id wins. Later entries with text are shown, but their
            // text stays hidden.
            if (speaker == null && character.text_id != -1)
            {
                speaker = character;
            }

            // Specials outside the extra array are ignored. Specials 0 and 1 only switch on and
            // play their own effect.
            if(character.special > -1 && character.special < extra.Length)
            {
                extra[character.special].SetActive(true);

                if (extra[character.special].GetComponent<EffekseerEmitter>() !=  null)
                {
                    extra[character.special].GetComponent<EffekseerEmitter>().Play();
                }

                // Special 2 also plays extra 3 at a tenth of normal speed along with the swoosh
                // and tree sounds, so extra must hold at least four objects.
                if (character.special == 2)
                {
                    extra[3].SetActive(true);
                    if (extra[3].GetComponent<EffekseerEmitter>() != null)
                    {
                        extra[3].GetComponent<EffekseerEmitter>().speed = 0.1f;
                        extra[3].GetComponent<EffekseerEmitter>().Play();
                    }
                    PlaySound(SoundSFX.SWOOSH);
                    PlaySound(SoundSFX.TREE_HEALS);
                }

                // Special 4 turns on extra 5 to 8 and slides extra 7 in from 300 to its left over
                // 2 s, so extra needs at least nine objects.
                if (character.special == 4)
                {
                    extra[5].SetActive(true);
                    extra[6].SetActive(true);
                    extra[7].SetActive(true);
                    float x = extra[7].transform.localPosition.x;
                    extra[7].transform.DOLocalMoveX(x - 300f, 0f);
                    extra[7].transform.DOLocalMoveX(x, 2f);
                    extra[8].SetActive(true);
                    PlaySound(SoundSFX.MEOW);
                }
            }
        }

        if (speaker != null)
        {
            // character dialog
            texts[speaker.text_id].gameObject.SetActive(true);
            // Keeps the frame's X and sets Y to the speaker's y_frame, so frames without a slide
            // still land at the right height.
            frame.GetComponent<RectTransform>().localPosition = new Vector2(frame.GetComponent<RectTransform>().localPosition.x, speaker.y_frame);

            if (speaker.textFrameSFX == TextFrameSFX.LITTLE_SLIDE)
            {
                // Snaps 90 below and rises in 0.7 s, e.g. from -390 to -300 with the default frame
                // Y.
                frame.transform.DOLocalMoveY(speaker.y_frame - 90f, 0f);
                frame.transform.DOLocalMoveY(speaker.y_frame, 0.7f);
            }

            // No caption for a narrator entry (NONE) or a caption set to NONE, as in the Lord's
            // line in the first group's third scene.
            if (speaker.type != StoryCharacterType.NONE && speaker.textCaption != TEXT_CAPTION_NONE)
            {
                if (speaker.textCaption == TEXT_CAPTION_AUTO)
                {
                    charNameBox.Activate(characterNames[speaker.type], GetCharNameXPos(speaker.pos));
                }
                else
                {
                    // A fixed caption names another character. In the second group, caption 2 with
                    // caption position 1 shows FAIRY_LUCY's name at x -300 over the TIM_FAIRIES
                    // picture.
                    StoryCharacterType type = (StoryCharacterType)speaker.textCaption;
                    StoryPosition pos = speaker.pos;

                    if (speaker.textCaptionPos != TEXT_CAPTION_POS_AUTO)
                    {
                        pos = (StoryPosition)speaker.textCaptionPos;
                    }

                    charNameBox.Activate(characterNames[type], GetCharNameXPos(pos));
                }
            }
            else
            {
                charNameBox.Deactivate();
            }

            // LITTLE_SLIDE_DELAY leaves the frame hidden and lets the coroutine show it after 3 s.
            // Every other frame effect shows it at once.
            if (speaker.textFrameSFX != TextFrameSFX.LITTLE_SLIDE_DELAY)
            {
                frame.SetActive(true);
            }
            else
            {
                // little wait before showing
                StartCoroutine(ShowFrameWithDelay(speaker.y_frame, 3f));
            }
        }
        else
        {
            charNameBox.Deactivate();
        }

        PlaySceneMusic(scene);
    }

    /// <summary>
    /// Hides the frame and drops its pending tweens, waits, then runs the same 90-unit rise as
    /// LITTLE_SLIDE.
    /// </summary>
    private IEnumerator ShowFrameWithDelay(float y_frame, float delay)
    {
        frame.transform.DOKill();
        frame.SetActive(false);
        yield return new WaitForSeconds(delay);
        frame.transform.DOLocalMoveY(y_frame - 90f, 0f);
        frame.SetActive(true);
        frame.transform.DOLocalMoveY(y_frame, 0.7f);
    }

    /// <summary>
    /// Position in sceneGroups: set by LoadStoryGroup and advanced by GotoNext.
    /// </summary>
    private int cur_scene_group;
    private int cur_scene;

    /// <summary>
    /// Advances one scene. After the last one it leaves for another game scene, chosen by which
    /// group just ended.
    /// </summary>
    public void GotoNext()
    {
        ++cur_scene;

        var group = sceneGroups[cur_scene_group];

        if (cur_scene < group.Count)
        {
            LoadScene(group[cur_scene]);
        }
        else
        {
            // ended with current sceneGroup
            if(cur_scene_group == PROLOGUE)
            {
                // The end of the PROLOGUE group leads to mode select.
                SceneManager.GotoScene(Scene.ModeSelect);
            }
            else if(cur_scene_group == HIDEOUT)
            {
                // The first time HIDEOUT ends with an active profile, it unlocks the store, saves
                // the profile and opens the Store. Afterwards, or with no profile, it goes to M3.
                if (SessionPlayerProfile.active != null && !SessionPlayerProfile.active.store_unlocked)
                {
                    SessionPlayerProfile.active.store_unlocked = true;
                    SessionPlayerProfile.WriteActivePlayer();
                    SceneManager.GotoScene(Scene.Store);

                }
                else
                {
                    SceneManager.GotoScene(Scene.M3);
                }
            }
            else if(cur_scene_group == ENDING)
            {
                // The end of ENDING leads to the ThanksForPlaying scene.
                SceneManager.GotoScene(Scene.ThanksForPlaying);
            }
            else
            {
                // Every other group continues to M3.
                SceneManager.GotoScene(Scene.M3);
            }
        }
    }

    /// <summary>
    /// Points the next Hajimete at the PROLOGUE group.
    /// </summary>
    public static void SetFirstScene()
    {
        StoryController.RequestedSceneGroup = 0;
    }

    /// <summary>
    /// Non-null while a shake runs. ShakeScreen ignores calls until it is cleared.
    /// </summary>
    Sequence seqShake = null;
    public Camera shakeCamera;

    public void ShakeScreen()
    {
        if (seqShake == null)
        {
            seqShake = DOTween.Sequence();
            // Half a second of shaking with strength 0.7 and vibrato 20.
            seqShake.Append(shakeCamera.transform.DOShakePosition(0.5f, 0.7f, 20));
            // Runs when the sequence is killed, which DOTween's default auto-kill does on
            // completion. It clears the field so the next shake can start, and puts the camera
            // back at (0, 0, -10).
            seqShake.OnKill(() =>
            {
                seqShake = null;
                shakeCamera.transform.position = new Vector3(0f, 0f, -10f);
            });
            seqShake.Play();
        }
    }
}
