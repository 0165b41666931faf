/*
 * Checks the first start and the guest login as a player meets them: the intro with its garage
 * music, then the Garage scene with the login view. A guest login must be confirmed, does nothing
 * if cancelled, connects online, and is restored without the login view after a restart.
 */
using System.Linq;
using FenteRel.CSD;
using FenteRel.CSD.UI;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace CSD.Tests
{
    // Jobs 1 and 3: the start, the intro, the initial scene and the login.
    [Collection("world")]
    public class StartTests : WorldTest
    {
        static bool Shown<T>() where T : View
        {
            // A view counts as shown only while its object is active in the hierarchy.
            return Object.FindObjectsOfType<T>().Any(v => v.gameObject.activeInHierarchy);
        }

        [Fact]
        public void FirstStartShowsTheIntroThenTheGarageAndTheLoginView()
        {
            StartGame();
            Run(0.5f);
            Assert.NotNull(Manager.GameManager);
            Assert.NotNull(Manager.DataManager);
            Assert.True(Shown<IntroView>());
            Assert.Contains(FMODUnity.Hosting.FmodRecord.Instances, i => i.Path == "event:/Music/Garage");

            // Five more seconds carry the game past the intro into the Garage scene.
            Run(5f);
            Assert.Equal("Garage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.False(Shown<IntroView>());
            Assert.True(Shown<GameLoginView>());
        }

        [Fact]
        public void GuestLoginIsConfirmedSavedAndReconnectedAfterARestart()
        {
            StartGame();
            Run(5f);
            Tap("GameLoginView", "OnLoginAsGuest");
            Run(0.5f);
            // Cancelling the confirmation leaves no profile and keeps the login view up.
            Tap("MessageView", "OnCancelButton");
            Run(0.5f);
            Assert.Equal(ProfileType.None, Manager.ProfileManager.ProfileType);
            Assert.True(Shown<GameLoginView>());

            Tap("GameLoginView", "OnLoginAsGuest");
            Run(0.5f);
            Tap("MessageView", "OnOkButton");
            Run(2f);
            Assert.Equal(ProfileType.Guest, Manager.ProfileManager.ProfileType);
            Assert.Equal("Guest", Manager.DataManager.UserName);
            Assert.False(Shown<GameLoginView>());
            Assert.True(com.FenteRel.Network.NetworkManager.Instance.IsConnectedToPhoton()); // online on the first login

            // Restarting reads the saved guest profile, so the login view must not return and the
            // profile is connected again.
            Restart();
            Run(5f);
            Assert.False(Shown<GameLoginView>());
            Assert.True(Manager.ProfileManager.currentProfile.isConnected);
            Assert.Equal(ProfileType.Guest, Manager.ProfileManager.currentProfile.ProfileType);
        }
    }
}
