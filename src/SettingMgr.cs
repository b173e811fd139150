/*
 * Runs the settings screen. Start loads UI text, sets the volume sliders from SoundMgr, darkens
 * locked entries in the character list, and hides and repositions story buttons for worlds not yet
 * opened. Update drives a state machine in mState_, reading one DialogMgr result each frame.
 * Button handlers mostly act only in Wait and move to another state, so one dialog or panel is
 * active at a time. Deleting save data takes two confirmations, each preceded by a half-second
 * pause, then resets and saves, and leaves for the Title scene. Volume changes are written to save
 * data only when leaving the screen.
 */
using UnityEngine;
using ELDETEC;
using UnityEngine.UI;

public class SettingMgr : MonoBehaviour
{
    /// <summary>
    /// Dialog object shown and hidden with SetActive; Start caches its DialogMgr component.
    /// </summary>
    [SerializeField] public GameObject mDialogMgr;

    /// <summary>
    /// Wait is the idle state most handlers require. TransitScene has no case in Update and no
    /// handler accepts it, so input is ignored once a scene change has begun.
    /// </summary>
    private enum State
    {
        Wait,
        Tutorial0,
        Tutorial1,
        Tutorial2,
        DeleteConfirm0,
        DeleteConfirm1,
        DeleteConfirm2,
        DeleteDone0,
        DeleteDone1,
        Credit,
        Character,
        Story,
        TransitScene,
    }

    /// <summary>
    /// Order matters: values before Walker map to CharPanel{i}, values from Walker on to
    /// EnemPanel{i - Walker}. Max is the count and the loop bound.
    /// </summary>
    private enum Character
    {
        Sorao,
        Himari,
        Miyako,
        Umeko,
        Noppo,
        Tono,
        Mame,
        Akappachi,

        Walker,
        Scout,
        Runner,
        Shield,
        Kite,
        Archer,
        Sword,
        Gun,

        Max,
    }

    private DialogMgr mDialogMgrScript_ = null;
    private State mState_;
    /// <summary>
    /// Counts frames for the half-second pauses in DeleteConfirm1 and DeleteDone0; reset to 0 on
    /// entering each.
    /// </summary>
    private int mFrame_;
    /// <summary>
    /// Set by the volume slider handlers; saveVolume_ writes save data only when it is true.
    /// </summary>
    private bool mIsVolumeChanged_;

    void Awake()
    {
        // Loads the text table in Awake so it is ready before Start calls ApplyAllUIText.
        Singleton<TranslateManager>.Instance.Read("Texts/game_texts");
    }

    void Start()
    {
        Singleton<TranslateManager>.Instance.ApplyAllUIText();

		// dialog manager
        if (mDialogMgr != null)
        {
            mDialogMgrScript_ = mDialogMgr.GetComponent<DialogMgr>();
        }

		// soundmgrの状態を反映
		GameObject BgmSlider = GameObject.Find("BgmVolSlider");
		Slider BgmSliderscript = BgmSlider.GetComponent<Slider>();
		// Sliders start at SoundMgr's current master volumes.
		BgmSliderscript.value = SoundMgr.Instance.BgmMasterVolume;

		GameObject SeSlider = GameObject.Find("SeVolSlider");
		Slider SeSliderScript = SeSlider.GetComponent<Slider>();
        SeSliderScript.value = SoundMgr.Instance.SeMasterVolume;

        // Starts the map BGM only when nothing is playing, so a track carried over from the
        // previous scene keeps going.
        if (!SoundMgr.Instance.isBgmPlaying())
        {
            SoundMgr.Instance.playBgm(Common.Const.BGM.Map);
        }

        // キャラ図鑑の解放状況
        Transform parentTrans = GameObject.Find("PanelCanvas").transform.Find("CharacterPanel").Find("Panel").Find("Mask").Find("Content");

        for (int i = 0; i < (int)Character.Max; ++i)
        {
            Character chara = (Character)i;
            bool isOpened = false;
            switch (chara)
            {
                // The first two characters are always unlocked.
                case Character.Sorao:
                case Character.Himari:
                    isOpened = true;
                    break;
                case Character.Miyako:
                    isOpened = SaveDataMgr.Instance.IsShopOpen;
                    break;
                case Character.Umeko:
                case Character.Noppo:
                case Character.Tono:
                case Character.Mame:
                case Character.Akappachi:
                    // Maps the five characters to worlds 1 to 5: Umeko needs OpenedWorldIndex >=
                    // 1, Akappachi >= 5.
                    int openWorldNum = i - (int)Character.Umeko + 1;
                    isOpened = SaveDataMgr.Instance.OpenedWorldIndex >= openWorldNum;
                    break;
                case Character.Walker:
                case Character.Scout:
                case Character.Runner:
                case Character.Shield:
                case Character.Kite:
                case Character.Archer:
                case Character.Sword:
                case Character.Gun:
                    // Each enemy unlocks once the level at this index in Common.Const.cLevelName
                    // reaches Cleared1 or higher.
                    int levelNameIndex
                        = chara == Character.Walker ? 1
                        : chara == Character.Scout ? 10
                        : chara == Character.Runner ? 13
                        : chara == Character.Shield ? 21
                        : chara == Character.Kite ? 41
                        : chara == Character.Archer ? 61
                        : chara == Character.Sword ? 81
                        : 101 // Character.Gun
                        ;
                    isOpened = SaveDataMgr.Instance.getLevelState(Common.Const.cLevelName[levelNameIndex]) >= Common.Const.LevelState.Cleared1;
                    break;
            }

            // For example Himari (1) finds CharPanel1, and Scout (9) finds EnemPanel1.
            Transform t = chara < Character.Walker ? parentTrans.Find("CharPanel" + i) : parentTrans.Find("EnemPanel" + (i - (int)Character.Walker));
            if (!isOpened)
            {
                // A locked entry is blacked out and its name cleared. Shield also has a nested
                // Image that must be blacked out.
                t.Find("Image").GetComponent<Image>().color = new Color(0f, 0f, 0f);
                t.Find("Text").GetComponent<Text>().text = string.Empty;
                if (chara == Character.Shield)
                {
                    t.Find("Image").Find("Image").GetComponent<Image>().color = new Color(0f, 0f, 0f);
                }
            }
        }

        Transform storyParentTrans = GameObject.Find("PanelCanvas").transform.Find("StoryPanel").Find("Panel").Find("Mask").Find("Content");

        // Button i is shown when i < OpenedWorldIndex + 1, so button 0, the prologue, always
        // shows.
        int nowOpenedWorldNum = SaveDataMgr.Instance.OpenedWorldIndex + 1;
        for (int i = 0; i < Common.Const.cWorldMax; ++i)
        {
            bool isOpened = i < nowOpenedWorldNum;

            Transform t = i == 0 ? storyParentTrans.Find("ButtonPrologue") : storyParentTrans.Find("ButtonWorld" + i);
            t.gameObject.SetActive(isOpened);

            if (isOpened)
            {
                Vector2 t_pos = t.localPosition;
                // Moves each visible button down 65 per hidden button. With cWorldMax = 6 and
                // OpenedWorldIndex = 2, three buttons show and each moves 195 down.
                t_pos.y -= 65f * (Common.Const.cWorldMax - nowOpenedWorldNum);
                t.localPosition = t_pos;
            }
        }

        RectTransform storyParentRectTrans = storyParentTrans.GetComponent<RectTransform>();
        Vector2 sizeDelta = storyParentRectTrans.sizeDelta;
        // Shrinks the scroll content 130 per hidden button; the same example removes 390 from its
        // height.
        sizeDelta.y -= 130f * (Common.Const.cWorldMax - nowOpenedWorldNum);
        storyParentRectTrans.sizeDelta = sizeDelta;
    }

    void Update()
    {
        // Read once before the switch so the state handled this frame sees this frame's result.
        DialogMgr.Result dial_result = mDialogMgrScript_.popResult();
        // Escape acts as the back or close input in the idle and panel states.
        bool input_escape = Input.GetKeyDown(KeyCode.Escape);

        switch (mState_)
        {
            case State.Wait:
                if (input_escape)
                {
                    onClickBackButton();
                }
                break;
            // The three tutorial pages advance on the image button; the close button on any page
            // returns to Wait.
            case State.Tutorial0:
                if (dial_result == DialogMgr.Result.ClickCloseBtn)
                {
                    mDialogMgr.SetActive(false);
                    mState_ = State.Wait;
                }
                else if (dial_result == DialogMgr.Result.ClickImgBtn)
                {
                    mDialogMgrScript_.setupImg("Tutorial_01",
                                                          Singleton<TranslateManager>.Instance.GetText("game_dlg_tutorial_01"),
                                                          Singleton<TranslateManager>.Instance.GetText("cmn_next")
                                                          );
                    mState_ = State.Tutorial1;
                }
                break;
            case State.Tutorial1:
                if (dial_result == DialogMgr.Result.ClickCloseBtn)
                {
                    mDialogMgr.SetActive(false);
                    mState_ = State.Wait;
                }
                else if (dial_result == DialogMgr.Result.ClickImgBtn)
                {
                    mDialogMgrScript_.setupImg("Tutorial_02",
                                              Singleton<TranslateManager>.Instance.GetText("game_dlg_tutorial_02"),
                                              Singleton<TranslateManager>.Instance.GetText("cmn_ok")
                                              );
                    mState_ = State.Tutorial2;
                }
                break;
            case State.Tutorial2:
                // On the last page any dialog result closes it.
                if (dial_result != DialogMgr.Result.None)
                {
                    mDialogMgr.SetActive(false);
                    mState_ = State.Wait;
                }
                break;
            // Only Alt1 moves on to the second confirmation; any other result cancels back to
            // Wait.
            case State.DeleteConfirm0:
                if (dial_result != DialogMgr.Result.None)
                {
                    if (dial_result == DialogMgr.Result.ClickAlt1Btn)
                    {
                        mDialogMgr.SetActive(false);
                        mState_ = State.DeleteConfirm1;
                        mFrame_ = 0;
                    }
                    else
                    {
                        mDialogMgr.SetActive(false);
                        mState_ = State.Wait;
                    }
                }
                break;
            case State.DeleteConfirm1:
                // Pauses with the dialog hidden for targetFrameRate/2 frames, e.g. 30 frames at a
                // target of 60, before the second confirmation.
                if (++mFrame_ == Application.targetFrameRate/2)
                {
                    mDialogMgr.SetActive(true);
                    mDialogMgrScript_.setupAlt1(Singleton<TranslateManager>.Instance.GetText("shop_dlg_delete_confirm_1"),
                        Singleton<TranslateManager>.Instance.GetText("shop_dlg_alt_delete"));
                    mState_ = State.DeleteConfirm2;
                }
                break;
            // Second confirmation, with the same rule: Alt1 goes ahead, anything else cancels.
            case State.DeleteConfirm2:
                if (dial_result != DialogMgr.Result.None)
                {
                    if (dial_result == DialogMgr.Result.ClickAlt1Btn)
                    {
                        mDialogMgr.SetActive(false);
                        mState_ = State.DeleteDone0;
                        mFrame_ = 0;
                    }
                    else
                    {
                        mDialogMgr.SetActive(false);
                        mState_ = State.Wait;
                    }
                }
                break;
            case State.DeleteDone0:
                // Same half-second pause, then the save data is reset and saved only after both
                // confirmations.
                if (++mFrame_ == Application.targetFrameRate/2)
                {
                    SaveDataMgr.Instance.reset();
                    SaveDataMgr.Instance.save();
                    mDialogMgr.SetActive(true);
                    mDialogMgrScript_.setupAlt1(Singleton<TranslateManager>.Instance.GetText("shop_dlg_delete_done"),
                                                          Singleton<TranslateManager>.Instance.GetText("cmn_ok"));
                    mState_ = State.DeleteDone1;
                }
                break;
            case State.DeleteDone1:
                // Only Alt1 leaves this state. Sound volumes are reloaded from the reset save data
                // before the Title scene loads.
                if (dial_result == DialogMgr.Result.ClickAlt1Btn)
                {
                    SoundMgr.Instance.BgmMasterVolume = SaveDataMgr.Instance.BgmMasterVolume;
                    SoundMgr.Instance.SeMasterVolume = SaveDataMgr.Instance.SeMasterVolume;
                    SceneMgr.Instance.transitScene("Title", false, true);
                    mDialogMgr.SetActive(false);
                    mState_ = State.TransitScene;
                }
                break;
            case State.Credit:
                // In each panel state Escape calls the same handler as that panel's close button.
                if(input_escape)
                {
                    onClickCloseCreditButton();
                }
                break;
            case State.Character:
                if(input_escape)
                {
                    onClickCloseCharacterButton();
                }
                break;
            case State.Story:
                if (input_escape)
                {
                    onClickCloseStoryButton();
                }
                break;
        }
    }

	/// <summary>
	/// Works only from Wait. It saves changed volumes, moves to the level select scene and enters
	/// TransitScene to block further input.
	/// </summary>
	public void onClickBackButton()
    {
        if (mState_ != State.Wait)
            return;

        saveVolume_();

        SceneMgr.Instance.transitToLevelSelectScene(false, false);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogClick, 1.0f);

        mState_ = State.TransitScene;
    }

    /// <summary>
    /// Skipped when no slider changed, so visiting the screen without changes does not save.
    /// </summary>
    private void saveVolume_()
    {
        // sound設定を保存
        if (mIsVolumeChanged_)
        {
            SaveDataMgr.Instance.BgmMasterVolume = SoundMgr.Instance.BgmMasterVolume;
            SaveDataMgr.Instance.SeMasterVolume = SoundMgr.Instance.SeMasterVolume;
            SaveDataMgr.Instance.save();
        }
    }

    public void onClickTutorialButton()
    {
        if (mState_ != State.Wait)
            return;
        
        mDialogMgr.SetActive(true);
        // Opens the first tutorial page; Update walks the later pages.
        mDialogMgrScript_.setupImg("Tutorial_00", 
						Singleton<TranslateManager>.Instance.GetText("game_dlg_tutorial_00"),
						Singleton<TranslateManager>.Instance.GetText("cmn_next")
	        			);
        mState_ = State.Tutorial0;
    }

    public void onClickDeleteButton()
    {
        if (mState_ != State.Wait)
            return;

        // First of two delete confirmations; Update handles the rest of the flow.
        mDialogMgr.SetActive(true);
        mDialogMgrScript_.setupAlt1(Singleton<TranslateManager>.Instance.GetText("shop_dlg_delete_confirm_0"),
                                              Singleton<TranslateManager>.Instance.GetText("shop_dlg_alt_delete"));
        mState_ = State.DeleteConfirm0;
    }

    /// <summary>
    /// Open handlers need Wait and close handlers need the matching panel state, so only one panel
    /// can be open.
    /// </summary>
    public void onClickCreditButton()
    {
        if (mState_ != State.Wait)
            return;

        GameObject panel = GameObject.Find("PanelCanvas").transform.Find("CreditPanel").gameObject;
        panel.SetActive(true);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen, 1.0f);
        
        mState_ = State.Credit;
    }

    public void onClickCloseCreditButton()
    {
        if (mState_ != State.Credit)
            return;
        
        GameObject panel = GameObject.Find("PanelCanvas").transform.Find("CreditPanel").gameObject;
        panel.SetActive(false);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogCancel, 1.0f);

        mState_ = State.Wait;
    }

    public void onClickCharacterButton()
    {
        if (mState_ != State.Wait)
            return;

        GameObject panel = GameObject.Find("PanelCanvas").transform.Find("CharacterPanel").gameObject;
        panel.SetActive(true);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen, 1.0f);

        mState_ = State.Character;
    }

    public void onClickCloseCharacterButton()
    {
        if (mState_ != State.Character)
            return;

        GameObject panel = GameObject.Find("PanelCanvas").transform.Find("CharacterPanel").gameObject;
        panel.SetActive(false);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogCancel, 1.0f);

        mState_ = State.Wait;
    }

    public void onClickStoryButton()
    {
        if (mState_ != State.Wait)
            return;

        GameObject panel = GameObject.Find("PanelCanvas").transform.Find("StoryPanel").gameObject;
        panel.SetActive(true);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen, 1.0f);

        mState_ = State.Story;
    }

    public void onClickCloseStoryButton()
    {
        if (mState_ != State.Story)
            return;

        GameObject panel = GameObject.Find("PanelCanvas").transform.Find("StoryPanel").gameObject;
        panel.SetActive(false);
        SoundMgr.Instance.playSE(Common.Const.SE.DialogCancel, 1.0f);

        mState_ = State.Wait;
    }

    /// <summary>
    /// Has no state guard. Index 0 plays the prologue; otherwise world index - 1 goes to
    /// InterludeMgr, so ButtonWorld3 shows world 2's interlude.
    /// </summary>
    public void onClickViewStoryButton(int index)
    {
        saveVolume_();

        if (index == 0)
        {
            // プロローグを見る
            SceneMgr.Instance.transitScene("Prologue", false, true);
        }
        else
        {
            // ○節幕を見る
            InterludeMgr.SetWorldIndex(index - 1);
            SceneMgr.Instance.transitScene("Interlude", false, true);
        }
        SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen, 1.0f);

        mState_ = State.TransitScene;
    }

    public void onClickLinkButton()
    {
        if (mState_ != State.Wait)
            return;

        SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen, 1.0f);
        // Opens the game's external site.
        Application.OpenURL("http://game-site.example/");
    }

    /// <summary>
    /// Slider changes take effect on SoundMgr at once and are flagged for saving on exit.
    /// </summary>
    public void onChangeBgmVolume()
    {
        if (mState_ != State.Wait)
            return;

        SoundMgr.Instance.BgmMasterVolume = GameObject.Find("BgmVolSlider").GetComponent<Slider>().value;
        mIsVolumeChanged_ = true;
    }

    public void onChangeSeVolume()
    {
        if (mState_ != State.Wait)
            return;

        SoundMgr.Instance.SeMasterVolume = GameObject.Find("SeVolSlider").GetComponent<Slider>().value;
        mIsVolumeChanged_ = true;
    }

	/// <summary>
	/// Plays the DialogOpen effect with no state check.
	/// </summary>
	public void onEndChangeSeVolume()
	{
			SoundMgr.Instance.playSE(Common.Const.SE.DialogOpen, 1.0f);
	}
}
