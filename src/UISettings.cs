/*
 * Settings window that shows and changes sound, music and language, displays build and device
 * info, and offers a social relogin and a forum link. All button handlers are attached once in
 * Awake. Init rereads SoundControl and Language.CurrentLanguage on every open so the toggles match
 * state changed elsewhere. Each language button switches the game language through
 * Language.SwitchLanguage and also updates the local highlight. Opening disables Control and
 * closing enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK.Tools;

public class UISettings : WindowBase
{
    [SerializeField] private Button closeButton;
    [SerializeField] private SpriteToggle soundButton;
    [SerializeField] private SpriteToggle musicButton;
    [SerializeField] private Button facebookButton;
    [SerializeField] private Button rusButton;
    [SerializeField] private Button engButton;
    [SerializeField] private Button korButton;
    [SerializeField] private Button jaButton;
    [SerializeField] private Button deButton;
    [SerializeField] private Button ptButton;
    [SerializeField] private Button forumButton;
    [SerializeField] private Text infoText;
    
    public static UISettings Instance;

    private void Init()
    {
        soundButton.active = SoundControl.instance.enableSounds;
        musicButton.active = SoundControl.enableMusic;
        SwitchLanguage(Language.CurrentLanguage);
        // Renders the identifier, then " v." and the version, the revision in parentheses, " - "
        // and the platform, with NativeTools.IMEI on a second line.
        infoText.text = string.Format("{0} v.{1} ({2}) - {3}\n{4}", CurrentBundle.identifier, CurrentBundle.version, CurrentBundle.revision, Game.platform, NativeTools.IMEI);
    }

    public override void OnOpen()
    {
        Init();
        Control.Disable();
        base.OnOpen();
    }
    public override void OnClose()
    {
        Control.Enable();
    }

    protected override void Awake()
    {
        Instance = this;

        closeButton.onClick.AddListener(() => Close(false));
        // Sets WrapperBase.firstLogin before calling reLogin, then closes the window.
        facebookButton.onClick.AddListener(() => { WrapperBase.firstLogin = true; WrapperBase.instance.reLogin(); Close(false); });
        forumButton.onClick.AddListener(() => Application.OpenURL("https://community.example/forum/"));
        engButton.onClick.AddListener(() => { Language.SwitchLanguage(LanguageCode.EN); SwitchLanguage(LanguageCode.EN);});
        rusButton.onClick.AddListener(() => { Language.SwitchLanguage(LanguageCode.RU); SwitchLanguage(LanguageCode.RU); });
        korButton.onClick.AddListener(() => { Language.SwitchLanguage(LanguageCode.KO); SwitchLanguage(LanguageCode.KO); });
        jaButton.onClick.AddListener(() => { Language.SwitchLanguage(LanguageCode.JA); SwitchLanguage(LanguageCode.JA); });
        ptButton.onClick.AddListener(() => { Language.SwitchLanguage(LanguageCode.PT); SwitchLanguage(LanguageCode.PT); });
        deButton.onClick.AddListener(() => { Language.SwitchLanguage(LanguageCode.DE); SwitchLanguage(LanguageCode.DE); });
        // The toggles are SpriteToggle components, so their clicks come from the Button on the
        // same object.
        soundButton.GetComponent<Button>().onClick.AddListener(SetSound);
        musicButton.GetComponent<Button>().onClick.AddListener(SetMusic);
    }

    /// <summary>
    /// Flips the stored setting first and then mirrors it on the toggle, so the icon shows the
    /// saved value.
    /// </summary>
    private void SetSound()
    {
        SoundControl.instance.enableSounds = !SoundControl.instance.enableSounds;
        soundButton.active = SoundControl.instance.enableSounds;
    }

    private void SetMusic()
    {
        SoundControl.enableMusic = !SoundControl.enableMusic;
        musicButton.active = SoundControl.enableMusic;
    }

    /// <summary>
    /// Clears all six highlights and then marks one; any code without its own button falls to
    /// English, so exactly one button is lit for every code.
    /// </summary>
    private void SwitchLanguage(LanguageCode code)
    {
        rusButton.GetComponent<LanguageToggleButton>().SetActive(false);
        engButton.GetComponent<LanguageToggleButton>().SetActive(false);
        korButton.GetComponent<LanguageToggleButton>().SetActive(false);
        jaButton.GetComponent<LanguageToggleButton>().SetActive(false);
        ptButton.GetComponent<LanguageToggleButton>().SetActive(false);
        deButton.GetComponent<LanguageToggleButton>().SetActive(false);

        switch (code)
        {
            case LanguageCode.RU:
                rusButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.EN:
                engButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.KO:
                korButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.JA:
                jaButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.PT:
                ptButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            case LanguageCode.DE:
                deButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
            default:
                engButton.GetComponent<LanguageToggleButton>().SetActive(true);
                break;
        }
    }
}
