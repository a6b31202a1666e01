/*
 * Checks startup: constructing MainScript fails with FileNotFoundException when the working
 * directory has no ini file. In a game folder that has one, construction fills SCRIPT_HEART with
 * the four character keys and creates one save folder per character under SaveVehicles.
 */
using System;
using System.IO;
using System.Linq;
using GTA5_VEHICLES_PERSISTENCE;
using Xunit;

namespace VehiclesPersistence.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainScriptReadsTheShippedIniAndMakesTheCharacterFolders()
        {
            // MainScript looks for its files relative to the process working directory, so the
            // test changes it and must put it back.
            string before = Environment.CurrentDirectory;
            using (var game = new GameFolder())
            using (var bare = new GameFolder(withIni: false))
            {
                try
                {
                    Environment.CurrentDirectory = bare.Root;
                    Assert.Throws<FileNotFoundException>(() => new MainScript());

                    Environment.CurrentDirectory = game.Root;
                    new MainScript();
                    Assert.Equal(new[] { "FRANKLIN", "MICHAEL", "TREVOR", "OTHERS" }, MainScript.SCRIPT_HEART.Keys);
                    // The folder names are sorted before comparing, which is why Others comes
                    // before Trevor here.
                    Assert.Equal(new[] { "Franklin", "Michael", "Others", "Trevor" },
                        Directory.GetDirectories(Path.Combine(game.ModFolder, "SaveVehicles")).Select(Path.GetFileName).OrderBy(n => n));
                }
                finally
                {
                    // Restored in finally so a failed assertion does not leave later tests running
                    // in a temporary folder.
                    Environment.CurrentDirectory = before;
                }
            }
        }
    }
}
