// The jobs of the start, played with the host's taps on a fresh world in a fresh save folder.
using System.IO;
using Example;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Play;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Plays the game's start-up flow end to end: each test boots with Start (or Boot.Start on a
    /// new folder), drives the UI through Host.Tap and Host.Settle, and asserts on loaded scenes,
    /// shown objects, singletons and Engine.Exceptions. Several tests keep the folder the first
    /// boot returns and call Start(folder) again, so saves and settings written to disk must be
    /// read back by a fresh boot. The singletons checked here are global, and test parallelization
    /// is disabled for the assembly, so no two tests run over that state at once.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Looked up on every access, so after a second boot it reads the new SoundManager's
        /// source.
        /// </summary>
        static AudioSource Bgm => SoundManager.Instance.GetComponent<AudioSource>();

        [Fact]
        public void BootShowsTheTitle()
        {
            Start();
            Assert.True(Loaded("常駐") && Loaded("タイトル"));
            Assert.False(Fade.IsFade());
            Assert.NotEqual("", ItemData.GetName(ItemData.Id.キャンディー));
            Assert.Equal("タイトル", Bgm.clip.name);
            Assert.True(Bgm.isPlaying);
            Assert.True(Shown("はじめから"));
            // A fresh save folder holds no save, so only new game is offered.
            Assert.False(Shown("つづきから"));
            Assert.False(GameControllerManager.Instance.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void NewGameLoadsTheFirstRoom()
        {
            Start();
            var before = SaveData.Instance;
            Host.Tap("はじめから");
            // New game replaces the SaveData singleton with a new object rather than resetting the
            // old one.
            Assert.NotSame(before, SaveData.Instance);
            Assert.Equal("洋館外観", SaveData.Instance.RoomScene);
            Assert.True(Loaded("洋館外観"));
            Assert.False(Loaded("タイトル"));
            Assert.True(Shown("Menu") && Shown("Sound") && Shown("Axis"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ContinueLoadsTheSavedRoom()
        {
            // Boots without settling, so the save file and the 庭 scene are in place before
            // Host.Settle lets the title look for saves.
            Boot.Start(NewFolder());
            // Written as slot1.json, this save shows on the row labelled slot2; in
            // SaveIsFoundAtTheNextBoot, row slot1 writes slot0.json, so file numbers start at zero
            // and row labels at one.
            MyCommon.Save("slot1.json", new SaveData { RoomScene = "庭", Position = new Vector3(3, -2, 0), Direction = IxledexActor.Direction.Left });
            // The room's first root object, as its scene holds it.
            Engine.RegisterScene("庭", scene => new GameObject("庭").AddComponent<DefaultBgm>().bgm = SoundManager.Bgm.洋館外観);
            Host.Settle();

            Host.Tap("つづきから");
            Assert.StartsWith("slot2", TextOf("選択1"));
            // Tapping the choice's background cancels it and leaves the title as it was.
            Host.Tap("選択の背景");
            Assert.True(Loaded("タイトル") && Shown("はじめから"));

            Host.Tap("つづきから");
            Host.Tap("選択1");
            Assert.True(Loaded("庭"));
            Assert.False(Loaded("タイトル"));
            Assert.True(FieldPlayer.Instance.gameObject.activeSelf);
            Assert.Equal(new Vector3(3, -2, 0), FieldPlayer.Instance.transform.position);
            Assert.Equal(IxledexActor.Direction.Left, FieldPlayer.Instance.Actor.GetDirection());
            // The music comes from the DefaultBgm on the room's root object, while position and
            // direction come from the save.
            Assert.Equal("洋館外観", Bgm.clip.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SaveIsFoundAtTheNextBoot()
        {
            var folder = Start();
            NewGameOnField();
            FieldPlayer.Instance.transform.position = new Vector3(1, 2, 0);
            Host.Tap("Menu");
            Host.Tap("セーブ");
            Assert.Equal("slot1 セーブデータはありません", TextOf("選択1"));
            Host.Tap("選択1");
            Assert.Equal("セーブしました", GameDialog.Instance.text.text);
            // Choosing the first row writes slot0.json straight away, with the position set just
            // before the save.
            Assert.Equal(new Vector3(1, 2, 0), MyCommon.Load<SaveData>("slot0.json").Position);
            Assert.Empty(Engine.Exceptions);

            Start(folder);
            Assert.True(Shown("つづきから"));
            Host.Tap("つづきから");
            // After the reboot the row no longer reads as empty, which proves the file was found
            // on disk.
            Assert.StartsWith("slot1 2", TextOf("選択1"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MenuGoesBackToTheTitle()
        {
            Start();
            NewGameOnField();
            Host.Tap("Menu");
            Host.Tap("タイトル");
            Assert.Equal("タイトルにもどりますか？", TextOf("質問"));
            Host.Tap("選択1");
            Assert.True(Loaded("タイトル"));
            Assert.False(Loaded("洋館外観"));
            Assert.False(Shown("メニュー画面"));
            // Leaving through the menu must also clear the pause and hide the controller, as at a
            // fresh boot.
            Assert.False(PauseManager.Instance.pausing);
            Assert.False(GameControllerManager.Instance.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ShareReviewAndOtherApps()
        {
            Start();
            Host.Tap("シェア");
            var shared = Assert.Single(SocialConnector.SocialConnector.Shared);
            Assert.Equal("謎解きＲＰＧ はっぴーはろうぃん", shared.Text);
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.halloween", shared.Url);
            // The shared image must match the streaming asset byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Engine.StreamingAssetsPath, "shareimage.png")), File.ReadAllBytes(shared.ImagePath));
            Host.Tap("レビュー");
            Host.Tap("ほかのアプリ");
            // OpenedUrls keeps tap order: review opens the same store page the share used, then
            // other apps opens the store's front page.
            Assert.Equal(new[] { shared.Url, "https://play.google.com/store" }, Engine.OpenedUrls);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SoundVolumesGoToTheMixerAndTheConfig()
        {
            var folder = Start();
            Host.Tap("サウンド");
            Assert.Equal("10", TextOf("マスター"));
            Host.Tap("マスター-");
            Host.Tap("BGM-");
            Host.Tap("BGM-");
            Host.Tap("SE-");
            Assert.Equal("9", TextOf("マスター"));
            SoundManager.Instance.AudioMixer.GetFloat("BgmVolume", out var bgm);
            // Each step is 8 dB below level 10: BGM 10 → 8 gives (8 − 10) × 8 = −16, and master 9
            // gives −8.
            Assert.Equal(-16, bgm);
            Host.Tap("とじる");
            Assert.False(Shown("サウンド設定"));

            Start(folder);
            // After the reboot the stored master volume and the mixer's SE volume still hold −8.
            Assert.Equal(-8, ConfigData.Instance.masterVolume);
            SoundManager.Instance.AudioMixer.GetFloat("SeVolume", out var se);
            Assert.Equal(-8, se);
            NewGameOnField();
            Host.Tap("Sound");
            // The field's Sound panel reads the same config, so BGM shows level 8 there too.
            Assert.Equal("8", TextOf("BGM"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SettingsChangeFpsAndKeepTheButtonLayout()
        {
            var folder = Start();
            NewGameOnField();
            Host.Tap("Menu");
            Host.Tap("設定");
            Host.Tap("30fps");
            Assert.Equal(30, ConfigData.Instance.fps);
            Assert.Equal(30, Application.targetFrameRate);
            // Each fps change shows a dialog that has to be tapped away before the next control
            // can be reached.
            Host.Tap("ダイアログ");
            Host.Tap("60fps");
            Assert.Equal(60, Application.targetFrameRate);
            Host.Tap("ダイアログ");
            Host.Tap("60fps"); // the one on stays on
            // Tapping the toggle that is already on changes nothing and shows no dialog.
            Assert.True(ConfigUi.Instance.fps60.isOn && !ConfigUi.Instance.fps30.isOn && !GameDialog.Instance.IsShow);

            Host.Tap("ボタン設定");
            Assert.True(GameControllerManager.Instance.IsConfig);
            Host.Tap("ダイアログ");
            Host.Tap("大きく");
            Host.Tap("ダイアログ");
            Host.Tap("Search");
            Host.Tap("終了");
            Assert.False(GameControllerManager.Instance.IsConfig);
            Host.Tap("とじる");
            // One 大きく tap leaves Search at scale 1.1, compared to three decimal places.
            Assert.Equal(1.1f, GameControllerManager.Instance.Search.transform.localScale.x, 3);

            Start(folder);
            Assert.Equal(1.1f, GameControllerManager.Instance.Search.transform.localScale.x, 3);
            // The last choice, 60, is what the config keeps across the reboot.
            Assert.Equal(60, ConfigData.Instance.fps);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MenuPausesTheField()
        {
            Start();
            NewGameOnField();
            var player = FieldPlayer.Instance;
            Assert.True(player.enabled);
            Host.Tap("Menu");
            Assert.True(Shown("セーブ") && Shown("名前1"));
            // Opening the menu disables the player and its Move component and deactivates
            // DelayActionManager, so the field stops; closing the menu restores all three.
            Assert.False(player.enabled || player.Move.enabled);
            Assert.False(DelayActionManager.Instance.gameObject.activeSelf);
            Host.Tap("とじる");
            Assert.True(player.enabled && player.Move.enabled);
            Assert.True(DelayActionManager.Instance.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
