/*
 * Drives the settings screen and a few small widgets against a game started on the fake test
 * server, checking what each button changes in GameManager, PlayerPrefs, the opened URL and the
 * server's records. Screen starts the game and builds the SettingManager, and Field reads its
 * private members by reflection so sprites, texts and objects that are not public can still be
 * checked. Buttons are fired by number through OnClick. Host.Run and Host.Step advance simulated
 * time so server replies land before each assertion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingTests
{
    /// <summary>
    /// Passing the same token to a later TestGame.Start logs back in as the same member. The single
    /// Host.Step lets the manager's start-up code fill its texts before callers read them.
    /// </summary>
    static SettingManager Screen(string token = null)
    {
        TestGame.Start(token);
        SettingManager settings = Host.Create<SettingManager>("Settings");
        Host.Step();
        return settings;
    }

    /// <summary>
    /// Only non-public instance fields are searched, so a public or static name gives no field and
    /// the call throws, as does a field holding some other type than T.
    /// </summary>
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    [Fact]
    public void SoundAndVibrationSwitchAndAreKept()
    {
        SettingManager settings = Screen();
        Assert.Equal($"<size=40>Member No. :</size> {GameManager.Instance.MemberNo}", settings.idText.text);
        Assert.EndsWith("******", settings.pwText.text);
        Assert.Equal(GameManager.Instance.nickname, settings.nickNameText.text);

        // OnClick(0) toggles sound: it mutes the AudioListener, clears the flag and swaps the
        // button to the off sprite.
        Image sound = Field<Image>(settings, "btnSound");
        settings.OnClick(0);
        Assert.False(GameManager.Instance.isSoundOn);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(Field<Sprite>(settings, "soundOff"), sound.sprite);
        settings.OnClick(6);
        Assert.False(GameManager.Instance.isVibrateOn);
        Assert.Same(Field<Sprite>(settings, "vibrateOff"), Field<Image>(settings, "btnVibrate").sprite);
        // GetInt defaults to 1 here, so the assertion fails unless the toggle actually wrote
        // SOUND_ON to PlayerPrefs.
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND_ON", 1));

        // The second sound click restores full volume, and the three OnClick calls give three
        // plays of the click sound.
        settings.OnClick(0);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(3, GameManager.Instance.audioClick.playCount);
    }

    [Fact]
    public void SignInIsRefusedAndTheBoardsSayNotSignedIn()
    {
        SettingManager settings = Screen();
        // After the sign-in button the agreement flag stays false, so the board buttons 1 and 2
        // alert instead of opening anything.
        settings.OnClickGpgsBtn();
        Assert.False(GooglePlayManager.Instance.IsUserAgreeGpgsLogin);
        settings.OnClick(1);
        Assert.Equal("Not signed in.", GameManager.Instance.alertText.text);
        // Clearing the alert proves button 2 wrote its own message instead of leaving button 1's
        // in place.
        GameManager.Instance.alertText.text = "";
        settings.OnClick(2);
        Assert.Equal("Not signed in.", GameManager.Instance.alertText.text);
        // The sum is zero only if neither the leaderboard nor the achievements view was shown.
        Assert.Equal(0, Social.leaderboardShown + Social.achievementsShown);
    }

    [Fact]
    public void TheLinksOpenTheirAddresses()
    {
        SettingManager settings = Screen();
        settings.OnClick(4);
        Assert.Equal("https://www.facebook.com/SYNORIO", Application.lastOpenedURL);
        settings.OnClick(5);
        Assert.Equal(Const.CafeURL, Application.lastOpenedURL);
        settings.MoreGamesBtn();
        Assert.Equal(SettingManager.MoreGamesURL, Application.lastOpenedURL);
        // Button 5 already left the cafe URL in place, so clearing it makes the cafe icon's own
        // call the one that sets it.
        Application.lastOpenedURL = null;
        Host.Create<CafeIcon>("cafe").CafeUrlOpen();
        Assert.Equal(Const.CafeURL, Application.lastOpenedURL);
    }

    [Fact]
    public void TheWipeNeedsTheCodeShownAndTheDeviceStaysTheSameMember()
    {
        // A fresh token gives a new member, so this test shares no saved state with the others.
        string token = System.Guid.NewGuid().ToString("N");
        SettingManager settings = Screen(token);
        int number = GameManager.Instance.MemberNo;
        // The flag is cleared first, so the later true can only come from the confirmed wipe.
        Application.isQuitting = false;
        settings.OnClick(7);
        Text left = Field<Text>(settings, "leftText"), right = Field<Text>(settings, "rightText");
        // The wipe dialog shows a five-digit code in leftText that the user must copy into
        // rightText.
        Assert.InRange(int.Parse(left.text), 10000, 99999);
        // Sound is muted before the wipe so that SOUND_ON reading 1 afterwards shows the local
        // preferences were cleared.
        settings.OnClick(0);
        // The code always lies between 10000 and 99999, so "00000" never matches. The app keeps
        // running, the dialog closes and the muted setting survives.
        right.text = "00000";
        settings.DataInitializeOkBtn();
        Assert.False(Application.isQuitting);
        Assert.False(Field<GameObject>(settings, "alertObj").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND_ON", 1));

        // Copying the shown code confirms the wipe, which quits the app and resets local
        // preferences.
        settings.OnClick(7);
        right.text = left.text;
        settings.DataInitializeOkBtn();
        Assert.True(Application.isQuitting);
        Assert.Equal(1, PlayerPrefs.GetInt("SOUND_ON", 1));
        // Starting again with the same token returns the same member number, so the wipe leaves
        // the server membership in place.
        Assert.Equal(number, TestGame.Start(token).MemberNo);
    }

    [Fact]
    public void AnAccountMovesWithItsNumberAndPasswordAndTheDeviceLogsInAsIt()
    {
        string oldToken = System.Guid.NewGuid().ToString("N");
        // The server holds 777 coin and 8 dia for this member before the screen starts, so a later
        // login can show them arriving.
        TestGame.Server.Give(oldToken, coin: 777, cash: 8);
        SettingManager settings = Screen(oldToken);
        int number = GameManager.Instance.MemberNo;
        // The password request completes within half a second of simulated time. The reply puts
        // the server's password into pwText and hides the request button.
        settings.ReceivePasswordBtn();
        Host.Run(0.5f);
        string password = TestGame.Server.MemberOf(oldToken).password;
        Assert.EndsWith(password, settings.pwText.text);
        Assert.False(settings.getPwBtn.activeSelf);

        string newToken = System.Guid.NewGuid().ToString("N");
        // A second device with a new token plays the role of the phone the account moves to.
        settings = Screen(newToken);
        // A member number the server doesn't know gives the no-such-member alert, and the typed
        // password is cleared.
        settings.input_load_id.text = "1";
        settings.input_load_pw.text = password;
        settings.LoadBtn();
        Host.Run(0.5f);
        Assert.Equal("No such member.", GameManager.Instance.alertText.text);
        Assert.Equal("", settings.input_load_pw.text);

        // The right number with the wrong password is refused with its own message.
        settings.input_load_id.text = number.ToString();
        settings.input_load_pw.text = "wrong";
        settings.LoadBtn();
        Host.Run(0.5f);
        Assert.Equal("Wrong password.", GameManager.Instance.alertText.text);

        settings.input_load_id.text = number.ToString();
        settings.input_load_pw.text = password;
        settings.LoadBtn();
        // With the correct pair the game passes through the migration scene into the menu, each
        // within 5 simulated seconds. The device then holds the old member's number and goods and
        // has reloaded all 10 runes.
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "MigrationLoad", 5f));
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "NewMenu", 5f));
        Assert.Equal(number, GameManager.Instance.MemberNo);
        Assert.Equal(777, GameManager.Instance.Coin);
        Assert.Equal(8, GameManager.Instance.Cash);
        Assert.Equal(10, RuneManager.dataRuneList.Count);
    }

    [Fact]
    public void TheCouponButtonWaitsForTenCharactersAndSendsTheCode()
    {
        TestGame.Start();
        CouponInputField field = Host.Create<CouponInputField>("coupon");
        // The setup callback adds the Button whose interactable state this component controls.
        BtnCouponReset button = Host.Create<BtnCouponReset>("couponButton", null, b => b.gameObject.AddComponent<Button>());
        // Five characters are too few, so the button stays disabled after a frame.
        field.inputField.text = "SHORT";
        Host.Step();
        Assert.False(button.GetComponent<Button>().interactable);

        // Exactly ten characters enable the button, and clicking it sends the code.
        field.inputField.text = "ABCDEFGHIJ";
        Host.Step();
        Host.Click(button.gameObject);
        Host.Run(0.5f);
        // After the reply the field is cleared, which leaves the button disabled again. The
        // unknown code gives one beep and an alert, and the last coupon request carries the typed
        // code.
        Assert.Equal("", field.inputField.text);
        Assert.Equal("Unknown coupon.", GameManager.Instance.alertText.text);
        Assert.Equal("ABCDEFGHIJ", TestGame.Server.requests.Last(r => r.path == "coupon/use.php").fields["coupon"]);
        Assert.Equal(1, GameManager.Instance.audioBeep.playCount);
        Assert.False(button.GetComponent<Button>().interactable);
    }

    [Fact]
    public void AKnownCouponIsTakenOncePerMember()
    {
        TestGame.Start();
        // The fake server accepts only codes added to its coupon list.
        TestGame.Server.coupons.Add("WELCOME001");
        GameManager.Instance.CouponSubmit("WELCOME001");
        Host.Run(0.5f);
        Assert.Equal("Coupon used.", GameManager.Instance.alertText.text);
        // A second submit of the same code by the same member is refused.
        GameManager.Instance.CouponSubmit("WELCOME001");
        Host.Run(0.5f);
        Assert.Equal("Coupon already used.", GameManager.Instance.alertText.text);
    }

    [Fact]
    public void TheHotTimeRewardAddsItsDiaOnce()
    {
        string token = System.Guid.NewGuid().ToString("N");
        TestGame.Start(token);
        // The finally block puts the reward back to 0 so later tests on the shared server get no
        // hot-time dia.
        TestGame.Server.hotRewardCash = 30;
        try
        {
            TestGame.Network.CheckHotTime();
            Host.Run(0.5f);
            // The second check must pay nothing, so client and server both hold 30 dia, not 60.
            TestGame.Network.CheckHotTime();
            Host.Run(0.5f);
        }
        finally
        {
            TestGame.Server.hotRewardCash = 0;
        }
        Assert.Equal(30, GameManager.Instance.Cash);
        Assert.Equal("Hot time! 30 dia", GameManager.Instance.alertText.text);
        Assert.Equal(30, TestGame.Server.MemberOf(token).cash);
    }

    [Fact]
    public void DigitSpritesComeFromTheChosenSetAndTheBackgroundFromTheMap()
    {
        TestGame.Start();
        // The manager's own lists are left empty, and the digit sprites it returns come from
        // ResourceManager's numbered sets.
        BitmapFontManager fonts = Host.Create<BitmapFontManager>("fonts", null, f =>
        {
            f.whiteNumberSprites = new List<Sprite>();
            f.redNumberSprites = new List<Sprite>();
        });
        Assert.Same(ResourceManager.Instance.whiteNumberSprites1[3], fonts.GetWhiteSprite(3));
        // Setting bitmapFontNum switches the red digits to other ResourceManager sets without
        // recreating the manager.
        LocalizeManager.instance.bitmapFontNum = 10;
        Assert.Same(ResourceManager.Instance.redNumberSprites2[3], fonts.GetRedSprite(3));
        Assert.Same(ResourceManager.Instance.redNumberSprites3[9], fonts.GetRedSprite(99));

        // The map is chosen before the canvas is created and stepped, so its start-up picks
        // BackgroundImgs[1].
        DataMap.SetCurrentMap(1);
        BackgroundCanvas background = Host.Create<BackgroundCanvas>("background", null, b => b.gameObject.AddComponent<Canvas>());
        Host.Step();
        Assert.Same(ResourceManager.Instance.BackgroundImgs[1], background.image.sprite);
    }
}
