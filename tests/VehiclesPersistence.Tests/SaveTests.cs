using System.IO;
using Xunit;

namespace VehiclesPersistence.Tests
{
    public class SaveTests
    {
        [Fact]
        public void TheSaveKeySavesTheVehicleOnceAndDoesNothingOnFoot()
        {
            using (var game = new GameFolder())
            {
                string output = game.Play("press F9", "spawn adder 3 0 0", "enter", "press F9", "tick 3", "press F9");
                string save = Assert.Single(game.Saves("Franklin"));
                Assert.EndsWith("-ADDER.xml", save);
                Assert.Contains("[big message] Vehicle Saved | Total Number Of Saved Vehicles Now 1", output);
                Assert.Contains("[blip] created", output);
                Assert.Contains("[notification] Vehicle Already  Saved", output);
            }
        }
    }
}
