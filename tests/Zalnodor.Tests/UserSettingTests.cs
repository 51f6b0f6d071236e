/*
 * Saves user settings through one UserSettingAccesser and reads them back through a second one.
 * XDG_CONFIG_HOME points at a new temporary folder, so the real configuration is left alone and
 * the second reader sees only what the first one wrote.
 */
using System;
using System.IO;
using Xunit;
using Zalnodor.DataManager;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
    public class UserSettingTests
    {
        [Fact]
        public void SettingsAreSavedAndLoadedAgain()
        {
            string home = Path.Combine(Path.GetTempPath(), "zal-settings-" + Guid.NewGuid().ToString("N"));
            string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                var setting = new UserSettingAccesser();
                // In a fresh folder the mask has every file type switched on.
                Assert.Equal(FileMask.All, setting.LoadFileSettingFileMask());
                setting.Volume = 17;
                setting.SortedColumnName = "ALBUM_NAME";
                setting.Items[0].visible = false;
                var types = setting.LoadFileSettingInfo();
                types.EnableWMA = false;
                types.EnableAVI = false;
                setting.SaveFileSettingInfo(types);
                setting.SaveBackgroundAnalysisSetting(0);
                setting.SaveLookupSongSettingInfo(new LookupSongSettingInfo(3, "ja-JP"));

                var loaded = new UserSettingAccesser();
                Assert.Equal(17, loaded.Volume);
                Assert.Equal("ALBUM_NAME", loaded.SortedColumnName);
                Assert.False(loaded.Items[0].visible);
                // A column item that was hidden is left out of SelectedItems.
                Assert.DoesNotContain(loaded.Items[0], loaded.SelectedItems);
                // Only the two unticked types leave the mask, and FLAC stays on.
                Assert.Equal(FileMask.All & ~FileMask.WMA & ~FileMask.AVI, loaded.LoadFileSettingFileMask());
                Assert.False(loaded.LoadFileSettingInfo().EnableWMA);
                Assert.True(loaded.LoadFileSettingInfo().EnableFLAC);
                Assert.Equal(0, loaded.LoadBackgroundAnalysisSetting());
                Assert.Equal("ja-JP", loaded.LoadLookupSongSettingInfo().Language);
            }
            finally
            {
                // The old value is restored even when an assertion fails; if it was null, setting
                // null removes the variable.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
                if (Directory.Exists(home)) { Directory.Delete(home, true); }
            }
        }
    }
}
