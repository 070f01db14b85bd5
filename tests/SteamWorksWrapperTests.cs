/*
 * Exercises the wrapper object from SWManager.instance() and the Form1 window through xunit facts.
 * The constructor gives each test its own temporary working directory holding the app id file, and
 * Dispose shuts the wrapper down and removes that directory. Most facts call init before touching
 * achievements, cloud files or the user data folder, and several delete the app id file to make
 * start-up fail.
 */
namespace SteamWorksWrapper.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    // The native stand-in keeps one state a process, and each test changes the working directory.
    [CollectionDefinition("Steam", DisableParallelization = true)]
    public class SteamCollection { }

    /// <summary>
    /// Each test runs in a new working directory holding steam_appid.txt with app id 241600, and
    /// ends with shutdown.
    /// </summary>
    [Collection("Steam")]
    public class SteamWorksWrapperTests : IDisposable
    {
        const int AppId = 241600;
        /// <summary>
        /// Kept so Dispose can leave the temporary directory before deleting it.
        /// </summary>
        readonly string m_oldDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random name under the temp path, so every test writes its app id file into a folder of
        /// its own.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// xunit builds a new class instance for each fact, so this initializer runs once per test.
        /// </summary>
        readonly SWManager sw = SWManager.instance();

        public SteamWorksWrapperTests()
        {
            Directory.CreateDirectory(m_dir);
            Directory.SetCurrentDirectory(m_dir);
            // The file holds the app id and a newline; tests that delete it expect init to fail.
            File.WriteAllText("steam_appid.txt", AppId + "\n");
        }

        public void Dispose()
        {
            // Runs even when a test already shut down, so started state never carries into the
            // next test.
            sw.shutdown();
            Directory.SetCurrentDirectory(m_oldDir);
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Searches only the form's direct children; Single throws unless exactly one control
        /// matches, and the cast throws on a wrong type.
        /// </summary>
        static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, false).Single();
        }

        [Fact]
        public void StartShowsButtonLabelAndReadOnlyStatusBox()
        {
            using (Form1 form = new Form1())
            {
                Assert.Equal("Call Steam init", Control<Button>(form, "button1").Text);
                Assert.Equal("Status", Control<Label>(form, "statusLabel").Text);
                Assert.True(Control<TextBox>(form, "statusBox").ReadOnly);
            }
        }

        [Fact]
        public void ClickRunsFullCycleAndReportsIt()
        {
            using (Form1 form = new Form1())
            {
                // Button.PerformClick raises Click only when the button can be selected, which
                // requires a visible form.
                form.Show();
                TextBox status = Control<TextBox>(form, "statusBox");

                Control<Button>(form, "button1").PerformClick();
                Assert.Equal("SteamWorks inited!", status.Text);
                // The click handler ends its own cycle, so the wrapper is stopped again
                // afterwards.
                Assert.False(sw.isInited());

                File.Delete("steam_appid.txt");
                Control<Button>(form, "button1").PerformClick();
                Assert.StartsWith("SteamWorks failed.", status.Text);
            }
        }

        [Fact]
        public void InitStartsAndShutdownStops()
        {
            Assert.True(sw.init(true, false, AppId));
            Assert.True(sw.isInited());
            // Already started: true at once, even with steps that would fail.
            Assert.True(sw.init(true, true, AppId + 1));
            Assert.False(sw.initCEGLibrary());
            sw.shutdown();
            Assert.False(sw.isInited());
        }

        [Fact]
        public void InitStopsAtRelaunchCegOrMissingAppId()
        {
            // A wrong app id with the first flag set, the second flag set, or no app id file each
            // make init return false.
            Assert.False(sw.init(true, false, AppId + 1));
            Assert.False(sw.init(false, true, AppId));
            Assert.False(sw.isInited());
            File.Delete("steam_appid.txt");
            Assert.False(sw.init(false, false, AppId));
        }

        [Fact]
        public void NothingReachesTheLibraryBeforeInit()
        {
            // Constructed directly and never started, it stays off while sw runs, so started state
            // belongs to each object.
            SWManager fresh = new SWManager();
            Assert.True(sw.init(false, false, AppId));
            Assert.False(fresh.isInited());
            Assert.False(fresh.unlockAchievement("ACH_WIN"));
            Assert.False(fresh.isSteamCloudEnabled());
            Assert.False(fresh.writeToCloud("save.dat", new byte[1], 1));
            Assert.Equal(0, fresh.getCloudFileSize("save.dat"));
        }

        [Fact]
        public void UnlockedAchievementReadsBack()
        {
            Assert.True(sw.init(false, false, AppId));
            Assert.True(sw.unlockAchievement("ACH_WIN"));
            Assert.True(sw.isAchievementUnlocked("ACH_WIN"));
            Assert.False(sw.isAchievementUnlocked("ACH_LOSE"));
            Assert.False(sw.unlockAchievement(""));
        }

        [Fact]
        public void CloudOptionIsManagedAndCloudFollowsStartUp()
        {
            // Cloud reports off before init; the user option can be set and read back without
            // init, and cloud is on after init even with the option cleared.
            Assert.False(sw.isSteamCloudEnabled());
            sw.setUserCloudOption(true);
            Assert.True(sw.userEnabledCloudOption());
            sw.setUserCloudOption(false);
            Assert.True(sw.init(false, false, AppId));
            Assert.True(sw.isSteamCloudEnabled());
        }

        [Fact]
        public void CloudFileWritesReadsBackAndDeletes()
        {
            Assert.True(sw.init(false, false, AppId));
            byte[] data = { 1, 2, 3, 4, 5 };
            Assert.True(sw.writeToCloud("save.dat", data, data.Length));
            Assert.Equal(5, sw.getCloudFileSize("save.dat"));
            // Unix seconds, allowed to lag the current time by up to 60 seconds.
            Assert.InRange(sw.getCloudTimestamp("save.dat"), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, long.MaxValue);

            byte[] read = new byte[3];
            // Reads are capped by the count given: three of the five bytes come back.
            Assert.Equal(3, sw.readFromCloud("save.dat", read, read.Length));
            Assert.Equal(new byte[] { 1, 2, 3 }, read);

            // Deleting succeeds once; afterwards size and read both give 0.
            Assert.True(SWManager.SteamSDKWrapper_DeleteFile("save.dat"));
            Assert.False(SWManager.SteamSDKWrapper_DeleteFile("save.dat"));
            Assert.Equal(0, sw.getCloudFileSize("save.dat"));
            Assert.Equal(0, sw.readFromCloud("save.dat", read, read.Length));
        }

        [Fact]
        public void UserDataFolderExists()
        {
            Assert.True(sw.init(false, false, AppId));
            string folder = SWManager.SteamSDKWrapper_GetUserDataFolder();
            Assert.True(Path.IsPathRooted(folder));
            Assert.True(Directory.Exists(folder));
        }
    }
}
