/*
 * End-to-end tests for saving, reloading and releasing trucks with trailers. Each test drives a
 * fresh GameFolder with scripted commands through Play. It then checks the printed output and the
 * XML save files in a character's folder. Field and Id read the links between the two files: the
 * truck's TrailerID and the trailer's TruckerID must each hold the other's id, which is the
 * file-name prefix.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VehiclesPersistence.Tests
{
    public class TrailerTests
    {
        /// <summary>
        /// Plain text search rather than an XML parser: it returns the text between the first
        /// opening tag and the first closing tag with that name.
        /// </summary>
        static string Field(string file, string name)
        {
            string xml = File.ReadAllText(file);
            // The added 2 skips the angle brackets; for TrailerID (9 characters), start is the
            // tag's index plus 11.
            int start = xml.IndexOf("<" + name + ">") + name.Length + 2;
            return xml.Substring(start, xml.IndexOf("</" + name + ">") - start);
        }

        /// <summary>
        /// The id is everything before the first dash, so a file named 12-PHANTOM.xml gives 12.
        /// </summary>
        static string Id(string file) => Path.GetFileName(file).Split('-')[0];

        [Fact]
        public void TheSaveKeySavesATruckAndItsTrailerLinkedAndBothComeBackAfterARestart()
        {
            using (var game = new GameFolder())
            {
                // F9 is pressed twice on purpose. The first press saves both vehicles, and the
                // second must only report that they are already saved.
                string output = game.Play("spawn phantom 300 300 0", "goto 300 302 0", "enter", "trailer trailers", "tick 2",
                    "press F9", "tick 3", "press F9", "tick 3", "exit", "tick 3");
                Assert.Contains("[big message] Truck-Trailer Saved | Total Number Of Saved Vehicles Now 2", output);
                Assert.Contains("[notification] Vehicle And Trailer Already Saved", output);
                string[] saves = game.Saves("Franklin");
                string truck = saves.Single(f => f.EndsWith("-PHANTOM.xml")), trailer = saves.Single(f => f.EndsWith("-TRAILERS.xml"));
                Assert.Equal("true", Field(truck, "HasTrailer"));
                Assert.Equal(Id(trailer), Field(truck, "TrailerID"));
                Assert.Equal("true", Field(trailer, "AttachedTrailer"));
                Assert.Equal(Id(truck), Field(trailer, "TruckerID"));

                // Standing near the stored truck after the restart should make both vehicles
                // appear and be recognized as a saved pair.
                output = game.Play("tick", "goto 301 302 0", "tick 3", "enter", "tick 3");
                Assert.Contains("appeared: PHANTOM", output);
                Assert.Contains("appeared: TRAILERS", output);
                Assert.Contains("[notification] In Saved Vehicle Saved Trailer", output);
            }
        }

        [Fact]
        public void TheBlipsOfATrailerWhoseTruckWasWreckedAreDrawnWithThePlayerOnFoot()
        {
            using (var game = new GameFolder())
            {
                // The truck is wrecked after saving, which should leave only the trailer's file.
                // F6 is pressed twice while the player is on foot, and neither press may log a
                // failure.
                string output = game.Play("spawn phantom 300 300 0", "goto 300 302 0", "enter", "trailer trailers", "tick 2", "press F9", "tick 3",
                    "wreck", "tick 5", "exit", "press F6", "tick 2", "press F6", "tick 2");
                Assert.DoesNotContain("failed", output);
                Assert.EndsWith("-TRAILERS.xml", Assert.Single(game.Saves("Franklin")));
            }
        }

        [Fact]
        public void HoldingTSavesOnlyTheTrailer()
        {
            using (var game = new GameFolder())
            {
                string output = game.Play("spawn phantom 3 0 0", "enter", "trailer trailers", "tick 2", "down T", "press F9", "up T", "tick 3");
                Assert.Contains("[big message] Trailer Saved | Total Number Of Saved Vehicles Now 1", output);
                string trailer = Assert.Single(game.Saves("Franklin"));
                Assert.EndsWith("-TRAILERS.xml", trailer);
                // When only the trailer is saved, it records 0 as its trucker id instead of a
                // truck's id.
                Assert.Equal("0", Field(trailer, "TruckerID"));
            }
        }

        [Fact]
        public void ASavedTruckTakesItsTrailerOnlyWithTHeld()
        {
            using (var game = new GameFolder())
            {
                // The truck is saved first with no trailer. Pressing F9 again after hooking one up
                // only shows a hint, so the file count stays at one.
                string output = game.Play("spawn phantom 3 0 0", "enter", "press F9", "tick 2", "trailer trailers", "tick 2",
                    "press F9", "tick 3");
                Assert.Contains("[notification] To Save Trailer Hold T And Press F9", output);
                Assert.Single(game.Saves("Franklin"));
            }
            using (var game = new GameFolder())
            {
                // With T held, the trailer is saved and the already saved truck's file gets
                // HasTrailer set to true, so each file points at the other.
                string output = game.Play("spawn phantom 3 0 0", "enter", "press F9", "tick 2", "trailer trailers", "tick 2",
                    "down T", "press F9", "up T", "tick 3", "exit", "tick 3");
                Assert.Contains("[big message] Trailer Saved | Total Number Of Saved Vehicles Now", output);
                Assert.DoesNotContain("failed", output);
                string[] saves = game.Saves("Franklin");
                // Filtered on HasTrailer so the test finds the truck file that carries the link.
                string truck = saves.Single(f => f.EndsWith("-PHANTOM.xml") && Field(f, "HasTrailer") == "true");
                string trailer = saves.Single(f => f.EndsWith("-TRAILERS.xml"));
                Assert.Equal(Id(trailer), Field(truck, "TrailerID"));
                Assert.Equal(Id(truck), Field(trailer, "TruckerID"));
            }
        }

        [Fact]
        public void WithUpdatesOffATruckAndTrailerOfTwoCharactersComeBackToTheirStoredPlaces()
        {
            using (var game = new GameFolder())
            {
                // Makes every character's vehicles available and stops position updates. Moving
                // the truck to 700,700 must then not change where it reappears.
                game.Set("ALL_CHARACTERS_VEHICLES_AVAILABLE", "1");
                game.Set("UPDATE_SAVED_VEHICLES_POSITIONS", "0");
                string output = game.Play("tick", "spawn phantom 300 300 0", "goto 300 302 0", "enter", "trailer trailers", "tick 2",
                    "down T", "press F9", "up T", "tick 3", "exit", "switch Michael", "tick 10", "enter", "press F9", "tick 3",
                    "exit", "tick 3", "enter", "goto 700 700 0", "tick 3", "exit", "goto 1500 1500 0", "tick 5", "goto 300 302 0", "tick 10");
                Assert.DoesNotContain("failed", output);
                // The trailer and the truck reappear at their first saved spots, with their stored
                // plates and colours.
                Assert.Contains("appeared: TRAILERS '02SAN074' #3 MetallicRed/MetallicGreen at (300, 290, 0)", output);
                Assert.Contains("appeared: PHANTOM '01SAN037' #4 MetallicSilver/MetallicBlue at (300, 300, 0)", output);
            }
        }

        [Fact]
        public void TheReleaseKeyReleasesTruckAndTrailerOrWithTOnlyTheTrailer()
        {
            using (var game = new GameFolder())
            {
                // Holding T with F10 releases only the trailer, leaving the truck's file.
                string output = game.Play("spawn phantom 3 0 0", "enter", "trailer trailers", "tick 2", "press F9", "tick 3",
                    "down T", "press F10", "up T", "tick 3");
                Assert.Contains("[big message] TRAILER RELEASED | TOTAL NUMBER OF SAVED VEHICLES NOW 1", output);
                Assert.EndsWith("-PHANTOM.xml", Assert.Single(game.Saves("Franklin")));
            }
            using (var game = new GameFolder())
            {
                // F10 without T releases both, leaving the folder empty.
                string output = game.Play("spawn phantom 3 0 0", "enter", "trailer trailers", "tick 2", "press F9", "tick 3", "press F10", "tick 3");
                Assert.Contains("[big message] TRUCKER & TRAILER RELEASED | TOTAL NUMBER OF SAVED VEHICLES NOW 0", output);
                Assert.Empty(game.Saves("Franklin"));
            }
        }
    }
}
